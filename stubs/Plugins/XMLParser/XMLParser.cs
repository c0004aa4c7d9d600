// Stand-in for the XML parser library the game used: parses text with System.Xml.
using System.Xml;

public class XMLParser
{
	// The returned root holds the document element, so GetNode("data>0") finds <data>.
	// Text that is not well-formed XML gives null, which the callers check for.
	public XMLNode Parse( string content )
	{
		XmlDocument doc = new XmlDocument();
		try
		{
			doc.LoadXml( content );
		}
		catch( XmlException )
		{
			return( null );
		}
		return( new XMLNode( doc ) );
	}
}
