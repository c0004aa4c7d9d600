using UnityEngine;

/// <summary>
/// Debug console shown over the game; lines are kept only while m_bEnableLog is on. This program
/// has no screen to draw it on, so the lines go to the log.
/// </summary>
public class OnscreenLog
{
	public static bool m_bEnableLog = false;

	public static void Log( string msg )
	{
		if ( m_bEnableLog )
			UnityEngine.Debug.Log( "[Onscreen] " + msg );
	}

	public static void LogData( string tag, string msg )
	{
		Log( tag + ": " + msg );
	}
}
