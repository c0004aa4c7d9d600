/*
 * The first Ebi fish sliced in a sibling group loses perfect eligibility and marks each sibling as
 * buddy-chopped. It also removes itself from their lists, so slices that come later count as
 * perfectable.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fish_Ebi : Fish
{
	protected bool m_bBuddyChopped = false;
	
	override public void SlicedAt(Vector3 point, Vector3 sliceVec)
	{
		if( m_bRecentlyChopped || m_halves == null || m_halves.Length == 0 || !Sliceable)
		{
			return;
		}

		if(m_bBuddyChopped)
		{
			m_bPerfectable = true;
		}
		else
		{
			m_bPerfectable = false;
			foreach(Fish fish in m_siblings)
			{
				Fish_Ebi fishE = fish as Fish_Ebi;
				fishE.m_bBuddyChopped = true;
				fishE.m_siblings.Remove(this);
			}
			m_siblings.Clear();
		}

		base.SlicedAt(point, sliceVec);
	}
}
