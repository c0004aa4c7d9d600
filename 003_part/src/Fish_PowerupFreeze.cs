/*
 * Activates the timed powerup, then freezes every object tagged Rotten, each expected to carry a
 * FishRotten.
 */
using UnityEngine;

public class Fish_PowerupFreeze : Fish_PowerupUpgTime
{	
	public override void ApplyEffects()
	{
		base.ApplyEffects();	
		
		GameObject[] rottenFish = GameObject.FindGameObjectsWithTag("Rotten");
		
		foreach ( GameObject fish in rottenFish )
		{
			fish.GetComponent<FishRotten>().Freeze();
		}
	}
}
