// Stand-in for the JSON parser library the game used (JSONObject): reads text with System.Text.Json into a value tree.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, BOOL, OBJECT, ARRAY }

	public Type type = Type.NULL;
	public string str;
	public double n;
	public bool b;
	// OBJECT: member names, with their values at the same place in list
	public List<string> keys;
	// ARRAY: the elements; OBJECT: the member values
	public List<JSONObject> list;
	// NUMBER: the number as written, for ToDictionary
	private string m_text;

	// Empty or invalid text gives type NULL
	public JSONObject( string text )
	{
		if( string.IsNullOrEmpty( text ) )
		{
			return;
		}
		try
		{
			using( JsonDocument doc = JsonDocument.Parse( text ) )
			{
				Read( doc.RootElement );
			}
		}
		catch( JsonException )
		{
			type = Type.NULL;
		}
	}

	private JSONObject( JsonElement value )
	{
		Read( value );
	}

	private void Read( JsonElement value )
	{
		switch( value.ValueKind )
		{
		case JsonValueKind.String:
			type = Type.STRING;
			str = value.GetString();
			break;
		case JsonValueKind.Number:
			type = Type.NUMBER;
			n = value.GetDouble();
			m_text = value.GetRawText();
			break;
		case JsonValueKind.True:
		case JsonValueKind.False:
			type = Type.BOOL;
			b = value.GetBoolean();
			break;
		case JsonValueKind.Object:
			type = Type.OBJECT;
			keys = new List<string>();
			list = new List<JSONObject>();
			foreach( JsonProperty member in value.EnumerateObject() )
			{
				keys.Add( member.Name );
				list.Add( new JSONObject( member.Value ) );
			}
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY;
			list = new List<JSONObject>();
			foreach( JsonElement item in value.EnumerateArray() )
			{
				list.Add( new JSONObject( item ) );
			}
			break;
		default:
			type = Type.NULL;
			break;
		}
	}

	// The member of that name, or null when absent (or this is not an object)
	public JSONObject this[string key]
	{
		get
		{
			int index = ( keys != null ) ? keys.IndexOf( key ) : -1;
			return( index >= 0 ? list[index] : null );
		}
	}

	// An object's string, number and bool members as text (nested objects, arrays and nulls left out); null if this is not an object
	public Dictionary<string, string> ToDictionary()
	{
		if( type != Type.OBJECT )
		{
			return( null );
		}
		Dictionary<string, string> dict = new Dictionary<string, string>();
		for( int i = 0; i < keys.Count; i++ )
		{
			JSONObject value = list[i];
			switch( value.type )
			{
			case Type.STRING:
				dict[keys[i]] = value.str;
				break;
			case Type.NUMBER:
				dict[keys[i]] = value.m_text;
				break;
			case Type.BOOL:
				dict[keys[i]] = value.b ? "true" : "false";
				break;
			}
		}
		return( dict );
	}
}
