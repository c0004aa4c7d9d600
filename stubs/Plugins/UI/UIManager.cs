// Stand-in for the UI toolkit's UIManager: the scene's UI singleton, which only keeps whether control input is blocked (screen taps are not routed to controls here: buttons are pressed through OnInput).
using UnityEngine;

public class UIManager : MonoBehaviour
{
	static UIManager ms_instance;
	/// <summary>While true, no control takes input.</summary>
	public bool blockInput;
	bool m_blockAllBut;
	object m_except;

	public static UIManager instance
	{
		get
		{
			if ( ms_instance == null )
				ms_instance = (UIManager)FindObjectOfType( typeof( UIManager ) );
			return ms_instance;
		}
	}

	void Awake( )
	{
		ms_instance = this;
	}

	/// <summary>block: every control but except (a control or its object; null for none) stops taking input; false lifts all blocking, blockInput too.</summary>
	public static void BlockAllBut( object except, bool block )
	{
		UIManager m = instance;
		if ( m == null )
			return;
		m.m_blockAllBut = block;
		m.m_except = except;
		if ( !block )
			m.blockInput = false;
	}

	internal static bool IsBlocked( Component control )
	{
		UIManager m = instance;
		if ( m == null )
			return false;
		if ( m.blockInput )
			return true;
		return m.m_blockAllBut && m.m_except != (object)control && m.m_except != (object)control.gameObject;
	}
}
