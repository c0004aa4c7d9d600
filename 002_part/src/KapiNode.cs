using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One node of the player's value tree: a value (kept as text, as the save file stores it), a
/// dictionary of named children or a list. Reading a missing child creates it empty; an empty
/// value reads as 0, false or "".
/// </summary>
public class KapiNode
{
	private object m_value;

	/// <summary>
	/// Set by every SetValue, anywhere in any tree; the player clears it after saving.
	/// </summary>
	public static bool bIsKapiDirty { get; set; }

	public bool Dirty { get; set; }
	public KapiNode Parent { get; set; }
	public object Value { get { return m_value; } }

	public KapiNode( )
	{
	}

	public KapiNode( string value )
	{
		m_value = value;
	}

	public KapiNode this[string key]
	{
		get
		{
			if ( m_value == null )
				m_value = new Dictionary<string, KapiNode>();
			Dictionary<string, KapiNode> children = m_value as Dictionary<string, KapiNode>;
			if ( children == null )
				return new KapiNode( );
			KapiNode child;
			if ( !children.TryGetValue( key, out child ) )
			{
				child = new KapiNode( );
				child.Parent = this;
				children[key] = child;
			}
			return child;
		}
	}

	private void Set( object value )
	{
		m_value = value;
		Dirty = true;
		bIsKapiDirty = true;
	}

	public void SetValue( string value ) { Set( value ); }
	public void SetValue( int value ) { Set( value.ToString( CultureInfo.InvariantCulture ) ); }
	public void SetValue( long value ) { Set( value.ToString( CultureInfo.InvariantCulture ) ); }
	public void SetValue( float value ) { Set( value.ToString( "R", CultureInfo.InvariantCulture ) ); }
	public void SetValue( Dictionary<string, KapiNode> value ) { Set( value ); }
	public void SetValue( List<KapiNode> value ) { Set( value ); }

	public bool ContainsKey( string key )
	{
		Dictionary<string, KapiNode> children = m_value as Dictionary<string, KapiNode>;
		return children != null && children.ContainsKey( key );
	}

	public void DeleteKey( string key )
	{
		Dictionary<string, KapiNode> children = m_value as Dictionary<string, KapiNode>;
		if ( children != null && children.Remove( key ) )
			bIsKapiDirty = true;
	}

	public Dictionary<string, KapiNode> AsDictionary( )
	{
		return m_value as Dictionary<string, KapiNode> ?? new Dictionary<string, KapiNode>();
	}

	public string AsString( )
	{
		return m_value as string ?? string.Empty;
	}

	public long AsLong( )
	{
		long l;
		double d;
		if ( long.TryParse( AsString( ), NumberStyles.Integer, CultureInfo.InvariantCulture, out l ) )
			return l;
		return double.TryParse( AsString( ), NumberStyles.Float, CultureInfo.InvariantCulture, out d ) ? (long)d : 0;
	}

	public int AsInt( )
	{
		return (int)AsLong( );
	}

	public float AsFloat( )
	{
		float f;
		return float.TryParse( AsString( ), NumberStyles.Float, CultureInfo.InvariantCulture, out f ) ? f : 0f;
	}

	// Flags are saved as "1"; values that came from the server as JSON booleans read "True".
	public bool AsBool( )
	{
		bool b;
		return bool.TryParse( AsString( ), out b ) ? b : AsFloat( ) != 0f;
	}

	public override string ToString( )
	{
		return AsString( );
	}
}
