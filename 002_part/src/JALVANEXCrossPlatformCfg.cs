using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-build distribution settings, "key=value" lines in the resource JALVANEXCrossPlatformCfg
/// ('#' starts a comment). A key that is not set reads as an empty string.
/// </summary>
public class JALVANEXCrossPlatformCfg
{
	static Dictionary<string, string> ms_values = new Dictionary<string, string>();

	public static void StaticInitialize( )
	{
		ms_values.Clear( );
		TextAsset cfg = Resources.Load( "JALVANEXCrossPlatformCfg", typeof( TextAsset ) ) as TextAsset;
		if ( cfg == null )
		{
			Debug.LogWarning( "No cross platform config found" );
			return;
		}
		foreach ( string line in cfg.text.Split( '\n' ) )
		{
			string entry = line.Trim( );
			int eq = entry.IndexOf( '=' );
			if ( entry.StartsWith( "#" ) || eq <= 0 )
				continue;
			ms_values[entry.Substring( 0, eq ).Trim( )] = entry.Substring( eq + 1 ).Trim( );
		}
	}

	public static string GetValue( string key )
	{
		string value;
		return ms_values.TryGetValue( key, out value ) ? value : string.Empty;
	}
}
