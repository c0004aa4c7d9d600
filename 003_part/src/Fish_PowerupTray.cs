/*
 * After activating the powerup, it marks any active tray as not scoring and moves that tray
 * offscreen.
 */
using UnityEngine;

public class Fish_PowerupTray : Fish_PowerupFixedTime
{
	public override void ApplyEffects()
	{
		base.ApplyEffects();
		
		GameManager gm = GameManager.Instance;
		
		if ( gm.m_activeTray != null )
		{
            gm.m_activeTray.m_bNoScore = true;
			gm.m_activeTray.MoveOffscreen();
		}
	}
}
