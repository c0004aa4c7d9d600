// Stand-in for the XML parser library the game used: one element of the parsed tree.
using System.Xml;

public class XMLNode
{
	private XmlNode m_node;

	internal XMLNode( XmlNode node )
	{
		m_node = node;
	}

	// Path "name>index" (repeatable, e.g. "store>0>item>2"): the index-th child element of that name, or null
	public XMLNode GetNode( string path )
	{
		string[] parts = path.Split( '>' );
		if( parts.Length % 2 != 0 )
		{
			return( null );
		}
		XMLNode node = this;
		for( int i = 0; i < parts.Length && node != null; i += 2 )
		{
			int index;
			if( !int.TryParse( parts[i + 1], out index ) )
			{
				return( null );
			}
			XMLNodeList list = node.Children( parts[i] );
			node = ( index >= 0 && index < list.GetCount() ) ? list.GetElement( index ) : null;
		}
		return( node );
	}

	// Path "[name>index>...]name": all child elements of that name (empty list when none), or null when the path leads nowhere
	public XMLNodeList GetNodeList( string path )
	{
		int split = path.LastIndexOf( '>' );
		XMLNode parent = ( split < 0 ) ? this : GetNode( path.Substring( 0, split ) );
		if( parent == null )
		{
			return( null );
		}
		return( parent.Children( path.Substring( split + 1 ) ) );
	}

	// "@attr": the attribute's text, or null when the element has no such attribute
	public string GetValue( string key )
	{
		XmlAttribute attr = Attribute( key );
		return( attr != null ? attr.Value : null );
	}

	// "@attr": whether the element has that attribute
	public bool ContainsKey( string key )
	{
		return( Attribute( key ) != null );
	}

	private XmlAttribute Attribute( string key )
	{
		if( m_node.Attributes == null || !key.StartsWith( "@" ) )
		{
			return( null );
		}
		return( m_node.Attributes[key.Substring( 1 )] );
	}

	private XMLNodeList Children( string name )
	{
		XMLNodeList list = new XMLNodeList();
		foreach( XmlNode child in m_node.ChildNodes )
		{
			if( child.NodeType == XmlNodeType.Element && child.Name == name )
			{
				list.Add( new XMLNode( child ) );
			}
		}
		return( list );
	}
}
