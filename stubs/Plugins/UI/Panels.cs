// Stand-in for the UI toolkit's panels and panel manager: the manager keeps its current panel and history; a panel brought in is activated and sent OnPanelEnable, a dismissed one is deactivated when its transition ends after a fixed time on the unscaled game clock. Nothing moves on screen.
using System;
using System.Collections.Generic;
using UnityEngine;

// Describes the transition a panel has just finished.
public class EZTransition
{
	public string name;

	public EZTransition( string name )
	{
		this.name = name;
	}
}

public class UIPanelBase : MonoBehaviour
{
	/// <summary>The number UIPanelManager.BringIn(int) finds the panel by.</summary>
	public int index;
	/// <summary>Length of each transition in unscaled seconds.</summary>
	const float transitionDuration = 0.3f;
	/// <summary>Bringing in activates every object below the panel, dismissing deactivates them all; false: only the panel's own object.</summary>
	public bool deactivateAllOnDismiss = true;
	readonly List<Action<UIPanelBase, EZTransition>> m_tempDelegates = new List<Action<UIPanelBase, EZTransition>>( );
	EZTransition m_transition;
	bool m_dismissing;
	float m_endTime;

	public bool IsTransitioning { get { return m_transition != null; } }

	/// <summary>Called once when the running (or next) transition ends, then dropped.</summary>
	public void AddTempTransitionDelegate( Action<UIPanelBase, EZTransition> del )
	{
		m_tempDelegates.Add( del );
	}

	internal void StartTransition( bool bringIn, bool immediate )
	{
		m_dismissing = !bringIn;
		m_transition = new EZTransition( bringIn ? "Bring In" : "Dismiss" );
		m_endTime = Time.realtimeSinceStartup + transitionDuration;
		if ( bringIn )
		{
			if ( deactivateAllOnDismiss )
			{
				gameObject.SetActiveRecursively( true );
				// Panels of managers inside this one stay as their own manager has them.
				foreach ( UIPanelManager inner in GetComponentsInChildren<UIPanelManager>( true ) )
					inner.HideOtherPanels( );
			}
			else
				gameObject.SetActive( true );
			BroadcastMessage( "OnPanelEnable", SendMessageOptions.DontRequireReceiver );
		}
		if ( immediate )
			EndTransition( );
	}

	void Update( )
	{
		if ( m_transition != null && Time.realtimeSinceStartup >= m_endTime )
			EndTransition( );
	}

	// Out of sight: the panel with everything below it, or only its own object.
	internal void Hide( )
	{
		if ( deactivateAllOnDismiss )
			gameObject.SetActiveRecursively( false );
		else
			gameObject.SetActive( false );
	}

	internal void EndTransition( )
	{
		EZTransition transition = m_transition;
		if ( transition == null )
			return;
		m_transition = null;
		if ( m_dismissing )
			Hide( );
		Action<UIPanelBase, EZTransition>[] dels = m_tempDelegates.ToArray( );
		m_tempDelegates.Clear( );
		foreach ( Action<UIPanelBase, EZTransition> del in dels )
			del( this, transition );
	}
}

public class UIPanel : UIPanelBase
{
}

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION
	{
		Auto,
		Forwards
	}

	/// <summary>Brought in at Start when no panel is current yet.</summary>
	public UIPanelBase initialPanel;
	readonly List<UIPanelBase> m_history = new List<UIPanelBase>( );	// last = current, when there is one
	UIPanelBase m_current;

	public UIPanelBase CurrentPanel { get { return m_current; } }

	// The panels other than the current one start inactive.
	void Start( )
	{
		if ( m_current == null && initialPanel != null )
			BringIn( initialPanel );
		HideOtherPanels( );
	}

	internal void HideOtherPanels( )
	{
		foreach ( UIPanelBase p in Panels( ) )
			if ( p != m_current && !p.IsTransitioning && p.gameObject.activeSelf )
				p.Hide( );
	}

	// The panels are the manager's direct children that carry a UIPanelBase.
	List<UIPanelBase> Panels( )
	{
		List<UIPanelBase> panels = new List<UIPanelBase>( );
		foreach ( Transform t in transform )
		{
			UIPanelBase p = t.GetComponent<UIPanelBase>( );
			if ( p != null )
				panels.Add( p );
		}
		return panels;
	}

	UIPanelBase Find( string name )
	{
		UIPanelBase p = Panels( ).Find( x => x.name == name );
		if ( p == null )
			UnityEngine.Debug.LogWarning( "UIPanelManager " + this.name + ": no panel named " + name );
		return p;
	}

	UIPanelBase Find( int index )
	{
		UIPanelBase p = Panels( ).Find( x => x.index == index );
		if ( p == null )
			UnityEngine.Debug.LogWarning( "UIPanelManager " + this.name + ": no panel with index " + index );
		return p;
	}

	public void BringIn( string panelName, MENU_DIRECTION dir = MENU_DIRECTION.Forwards )
	{
		BringIn( Find( panelName ), dir );
	}

	public void BringIn( int panelIndex, MENU_DIRECTION dir = MENU_DIRECTION.Forwards )
	{
		BringIn( Find( panelIndex ), dir );
	}

	public void BringIn( UIPanelBase panel, MENU_DIRECTION dir = MENU_DIRECTION.Forwards )
	{
		DoBringIn( panel, false );
	}

	public void BringInImmediate( string panelName, MENU_DIRECTION dir = MENU_DIRECTION.Forwards )
	{
		DoBringIn( Find( panelName ), true );
	}

	// The current panel goes out while the new one comes in; bringing in the current panel does nothing.
	void DoBringIn( UIPanelBase panel, bool immediate )
	{
		if ( panel == null || panel == m_current )
			return;
		UIPanelBase old = m_current;
		m_current = panel;
		m_history.Add( panel );
		if ( old != null )
			old.StartTransition( false, immediate );
		panel.StartTransition( true, immediate );
	}

	/// <summary>Takes the current panel out, leaving none current; it leaves the history too.</summary>
	public void Dismiss( MENU_DIRECTION dir = MENU_DIRECTION.Forwards )
	{
		DoDismiss( false );
	}

	public void DismissImmediate( )
	{
		DoDismiss( true );
	}

	void DoDismiss( bool immediate )
	{
		if ( m_current == null )
			return;
		UIPanelBase old = m_current;
		m_current = null;
		m_history.RemoveAt( m_history.Count - 1 );
		old.StartTransition( false, immediate );
	}

	/// <summary>Returns to the panel before the current one in the history (after a Dismiss: the one before the dismissed panel).</summary>
	public void MoveBack( )
	{
		if ( m_current != null )
		{
			if ( m_history.Count < 2 )
				return;
			m_history.RemoveAt( m_history.Count - 1 );
			m_current.StartTransition( false, false );
		}
		else if ( m_history.Count == 0 )
			return;
		m_current = m_history[m_history.Count - 1];
		m_current.StartTransition( true, false );
	}

	public static void SetLayerRecursively( GameObject obj, int layer )
	{
		foreach ( Transform t in obj.GetComponentsInChildren<Transform>( true ) )
			t.gameObject.layer = layer;
	}
}
