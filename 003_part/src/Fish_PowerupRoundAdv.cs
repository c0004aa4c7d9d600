/*
 * Skips ahead by the upgrade value, truncated to an int, in waves. It has zero duration.
 */
using UnityEngine;

public class Fish_PowerupRoundAdv : Fish_Powerup
{
	public override void ApplyEffects()
	{
		GameManager.Instance.SkipToNextWave((int) GetValue());
	}

	public override float GetDuration()
	{
		return 0.0f;
	}
}
