// Stand-in for the Skillz tournament SDK: calls are logged, no match starts; Skillz.Random is the tournament's own seeded random stream.
using System.Collections.Generic;
using UnityEngine;

public static class Skillz
{
	// Nothing in the game shows the SDK's message text, so this reads a simple form:
	// key=value pairs separated by '&', e.g. "mode=1&powerups=0&time_limit=90".
	public static Dictionary<string, string> stringToDictionary( string message )
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		if ( message == null )
			return result;
		foreach ( string pair in message.Split( '&' ) )
		{
			int eq = pair.IndexOf( '=' );
			if ( eq > 0 )
				result[pair.Substring( 0, eq )] = pair.Substring( eq + 1 );
		}
		return result;
	}

	public static void ReportFinalScore( Dictionary<string, string> score )
	{
		string text = "";
		foreach ( KeyValuePair<string, string> kv in score )
			text += " " + kv.Key + "=" + kv.Value;
		UnityEngine.Debug.Log( "Skillz: ReportFinalScore" + text );
	}

	public static void AbortGame()
	{
		UnityEngine.Debug.Log( "Skillz: AbortGame" );
	}

	public static void StartSkillzActivity()
	{
		UnityEngine.Debug.Log( "Skillz: StartSkillzActivity" );
	}

	// The tournament's shared random stream, with the same maths as UnityEngine.Random over its own generator.
	public static class Random
	{
		static System.Random ms_rng = new System.Random( 0 );

		// The SDK seeds the stream per tournament; here a test does.
		public static void SetSeed( int seed )
		{
			ms_rng = new System.Random( seed );
		}

		public static float Value()
		{
			return (float)ms_rng.NextDouble();
		}

		// The float form includes max, the int form excludes it.
		public static float Range( float min, float max )
		{
			return min + (float)ms_rng.NextDouble() * ( max - min );
		}

		public static int Range( int min, int max )
		{
			return max <= min ? min : min + (int)( ms_rng.NextDouble() * ( (long)max - min ) );
		}

		public static Vector3 OnUnitSphere()
		{
			float z = Range( -1f, 1f ), a = Range( 0f, 2f * Mathf.PI ), r = Mathf.Sqrt( 1f - z * z );
			return new Vector3( r * Mathf.Cos( a ), r * Mathf.Sin( a ), z );
		}

		public static Vector3 InsideUnitSphere()
		{
			return OnUnitSphere() * Mathf.Pow( Value(), 1f / 3f );
		}

		public static Vector2 InsideUnitCircle()
		{
			float a = Range( 0f, 2f * Mathf.PI ), r = Mathf.Sqrt( Value() );
			return new Vector2( r * Mathf.Cos( a ), r * Mathf.Sin( a ) );
		}

		public static Quaternion Rotation()
		{
			return RotationUniform();
		}

		public static Quaternion RotationUniform()
		{
			return Quaternion.AngleAxis( Range( 0f, 360f ), OnUnitSphere() );
		}
	}
}
