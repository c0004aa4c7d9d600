/*
 * Turns delimited text into a list of KapiNode rows, each a dictionary keyed by the trimmed
 * first-line headers. The overloads without a separator use a comma.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSVParser
{
	public static List<KapiNode> LoadCSV( TextAsset textAsset, char separator )
	{
		return LoadCSV( textAsset.text, separator );
	}

	public static List<KapiNode> LoadCSV( string text, char separator )
	{
		// Splitting on both '\n' and '\r' with RemoveEmptyEntries makes CRLF endings and blank
		// lines produce no rows. Empty text leaves no lines[0] and throws.
		string[ ] lines = text.Split( new char[ ] {
			'\n',
			'\r'
		}, System.StringSplitOptions.RemoveEmptyEntries );

		string[ ] headers = lines[ 0 ].Split( new char[ ] { separator } );
		// Nulling the header line lets the loop below skip it.
		lines[ 0 ] = null;

		for ( int i = 0; i < headers.Length; i++ )
			headers[ i ] = headers[ i ].Trim( );

		List<KapiNode> data = new List<KapiNode>( );
		foreach ( string line in lines )
			if ( line != null && !line.StartsWith( "#" ) && !line.StartsWith( "\"#" ) )
			{
				string[ ] fields = line.Split( new char[ ] { separator } );
				// Rows whose first field is empty are dropped. Quotes are not interpreted, so a
				// quoted separator still splits.
				if ( fields.Length > 0 && fields[ 0 ].Length > 0 )
				{
					KapiNode n = new KapiNode( );
					n.SetValue( new Dictionary<string, KapiNode>( ) );
					for ( int i = 0; i < fields.Length; ++i )
					{
						// A row with more fields than headers throws IndexOutOfRangeException.
						n[ headers[ i ] ].SetValue( fields[ i ] );
					}
					data.Add( n );
				}
			}

		return data;
	}

	public static List<KapiNode> LoadCSV( string text )
	{
		return LoadCSV( text, ',' );
	}

	public static List<KapiNode> LoadCSV( TextAsset textAsset )
	{
		return LoadCSV( textAsset.text, ',' );
	}
}
