// Stand-in for the XML parser library the game used: the elements of one name under a node, in document order.
using System.Collections.Generic;

public class XMLNodeList
{
	private List<XMLNode> m_nodes = new List<XMLNode>();

	internal void Add( XMLNode node )
	{
		m_nodes.Add( node );
	}

	public int GetCount()
	{
		return( m_nodes.Count );
	}

	public XMLNode GetElement( int index )
	{
		return( m_nodes[index] );
	}
}
