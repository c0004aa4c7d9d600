/*
 * Static flags shared across the process; CheckIsPirate reads only bCheckedForPirate and changes
 * no state.
 */
using UnityEngine;

public class PirateCheck
{
	public static bool bCheckedForPirate = false;
	static protected int plistSize;

	public static bool bHackiPadHasFullscreenAds = false;
	
	
	static public bool bIsPirate = false;
	
	static public void CheckIsPirate()
	{
		if(bCheckedForPirate) {
			return;
		}
	}
}
