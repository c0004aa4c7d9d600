using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Channel logger over the engine's Debug. A message with a channel is printed only once its
/// channel has been enabled; plain messages, warnings and errors always are.
/// </summary>
public class Debug
{
	static HashSet<string> ms_enabledChannels = new HashSet<string>();

	public static void EnableChannel( string channel, bool bEnable = true )
	{
		if ( bEnable )
			ms_enabledChannels.Add( channel );
		else
			ms_enabledChannels.Remove( channel );
	}

	public static void Log( object msg )
	{
		UnityEngine.Debug.Log( msg );
	}

	public static void Log( object msg, string channel )
	{
		if ( ms_enabledChannels.Contains( channel ) )
			UnityEngine.Debug.Log( "[" + channel + "] " + msg );
	}

	public static void LogWarning( object msg )
	{
		UnityEngine.Debug.LogWarning( msg );
	}

	public static void LogWarning( object msg, string channel )
	{
		UnityEngine.Debug.LogWarning( "[" + channel + "] " + msg );
	}

	public static void LogError( object msg )
	{
		UnityEngine.Debug.LogError( msg );
	}

	public static void DrawLine( Vector3 start, Vector3 end, Color color )
	{
		UnityEngine.Debug.DrawLine( start, end, color );
	}
}
