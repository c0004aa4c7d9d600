/*
 * A powerup whose duration is the fixed m_duration, whatever the upgrade level.
 */
using UnityEngine;

public class Fish_PowerupFixedTime : Fish_Powerup
{
	public float m_duration;
	
	public override float GetDuration()
	{
		return m_duration;
	}
}
