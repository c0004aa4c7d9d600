// Stand-in for the Etcetera Android plugin's event manager: it keeps the open alerts, newest on top, as the
// device stacks them; a button pressed on the top one (the player's button command, or a test) closes it and
// fires alertButtonClickedEvent with the button's text.
using System;
using System.Collections.Generic;

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	static readonly List<string[]> ms_openAlerts = new List<string[]>( );

	/// <summary>The buttons of the alert on top, or null when no alert is open.</summary>
	public static string[] OpenAlertButtons
	{
		get { return ms_openAlerts.Count > 0 ? ms_openAlerts[ms_openAlerts.Count - 1] : null; }
	}

	internal static void Open( string title, string message, string[] buttons )
	{
		ms_openAlerts.Add( buttons );
		UnityEngine.Debug.Log( "Alert: " + title + ( string.IsNullOrEmpty( message ) ? "" : " / " + message ) + " [" + string.Join( "] [", buttons ) + "]" );
	}

	/// <summary>Presses the button with this text on the alert on top; false, and nothing happens, when it has none.</summary>
	public static bool Answer( string button )
	{
		string[] buttons = OpenAlertButtons;
		if ( buttons == null || Array.IndexOf( buttons, button ) < 0 )
		{
			UnityEngine.Debug.LogWarning( "Alert: no open alert has the button \"" + button + "\"" );
			return false;
		}
		ms_openAlerts.RemoveAt( ms_openAlerts.Count - 1 );
		UnityEngine.Debug.Log( "Alert: pressed [" + button + "]" );
		if ( alertButtonClickedEvent != null )
			alertButtonClickedEvent( button );
		return true;
	}
}
