/*
 * When sliced, a blowfish spawns a pop prefab, but only if sound effects are on and the usual
 * slice guards pass.
 */
using UnityEngine;

public class Fish_Blowfish : Fish
{
	public GameObject m_popPrefab = null;

	override public void SlicedAt(Vector3 point, Vector3 sliceVec)
	{
		if( m_bRecentlyChopped || m_halves == null || m_halves.Length == 0 || !Sliceable)
		{
			return;
		}

		if( OptionsHandler.m_bSfxOn )
			Object.Instantiate(m_popPrefab, transform.position, transform.rotation);
		
		base.SlicedAt(point, sliceVec);
	}
}
