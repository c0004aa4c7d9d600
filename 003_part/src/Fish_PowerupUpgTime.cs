/*
 * A powerup whose duration is the upgrade-level value from GetValue.
 */
using UnityEngine;

public class Fish_PowerupUpgTime : Fish_Powerup
{
	public override float GetDuration()
	{
		return GetValue();
	}
}
