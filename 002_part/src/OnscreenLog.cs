using UnityEngine;

/// <summary>
/// Debug console of the game: while m_bEnableLog is on, its lines go to the log.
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
