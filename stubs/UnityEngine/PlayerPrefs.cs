// Stand-in for the engine's UnityEngine.PlayerPrefs: kept in a file under Application.persistentDataPath,
// written on every change. Each value keeps its type, as the engine's do: a key set as an int reads back
// the default through GetFloat or GetString.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, string> ms_values;

		static string FilePath { get { return Path.Combine( Application.persistentDataPath, "PlayerPrefs.txt" ); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if ( ms_values == null )
				{
					ms_values = new Dictionary<string, string>( );
					if ( File.Exists( FilePath ) )
						foreach ( string line in File.ReadAllLines( FilePath ) )
						{
							int tab = line.IndexOf( '\t' );
							if ( tab > 0 )
								ms_values[Unescape( line.Substring( 0, tab ) )] = Unescape( line.Substring( tab + 1 ) );
						}
				}
				return ms_values;
			}
		}

		static string Escape( string s ) { return s.Replace( "\\", "\\\\" ).Replace( "\t", "\\t" ).Replace( "\n", "\\n" ).Replace( "\r", "\\r" ); }

		static string Unescape( string s )
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder( );
			for ( int i = 0; i < s.Length; i++ )
			{
				if ( s[i] == '\\' && i + 1 < s.Length )
				{
					char c = s[++i];
					b.Append( c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c );
				}
				else
					b.Append( s[i] );
			}
			return b.ToString( );
		}

		internal static void Reload( ) { ms_values = null; }

		static void Set( string key, string value )
		{
			Values[key] = value;
			Save( );
		}

		/// <summary>
		/// The engine writes preferences to disk only when Save is called or the application quits,
		/// but here every Set and DeleteKey calls this, so each change rewrites the whole file at
		/// once.
		/// </summary>
		public static void Save( )
		{
			List<string> lines = new List<string>( );
			foreach ( KeyValuePair<string, string> kv in Values )
				lines.Add( Escape( kv.Key ) + "\t" + Escape( kv.Value ) );
			File.WriteAllLines( FilePath, lines );
		}

		public static void SetInt( string key, int value ) { Set( key, "i" + value.ToString( CultureInfo.InvariantCulture ) ); }
		public static void SetFloat( string key, float value ) { Set( key, "f" + value.ToString( "R", CultureInfo.InvariantCulture ) ); }
		public static void SetString( string key, string value ) { Set( key, "s" + value ); }

		static string Get( string key, char type )
		{
			string s;
			return Values.TryGetValue( key, out s ) && s.Length > 0 && s[0] == type ? s.Substring( 1 ) : null;
		}

		public static int GetInt( string key, int defaultValue = 0 )
		{
			int v;
			return int.TryParse( Get( key, 'i' ), NumberStyles.Integer, CultureInfo.InvariantCulture, out v ) ? v : defaultValue;
		}

		public static float GetFloat( string key, float defaultValue = 0f )
		{
			float v;
			return float.TryParse( Get( key, 'f' ), NumberStyles.Float, CultureInfo.InvariantCulture, out v ) ? v : defaultValue;
		}

		public static string GetString( string key, string defaultValue = "" )
		{
			return Get( key, 's' ) ?? defaultValue;
		}

		public static bool HasKey( string key ) { return Values.ContainsKey( key ); }

		public static void DeleteKey( string key )
		{
			if ( Values.Remove( key ) )
				Save( );
		}
	}
}
