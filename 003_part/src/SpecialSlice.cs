using UnityEngine;

public class SpecialSlice : Slice
{
	//Top order matters - linked to controller.try sprites!!!!
	public enum eTypes
	{
		Ginger,
		Wasabi
	}

	public eTypes m_specialType;

	/// <summary>
	/// Condiments don't wait for the tray to be ready. A null target counts as wasted.
	/// </summary>
	protected override void GetTargetLocation()
	{
		//find target:
		GameManager gm = GameManager.Instance;
		Tray t = gm.m_activeTray;

		if(t != null)
		{
			m_targetSlice = t.FulfillSpecial(m_specialType);
		}
	}
}
