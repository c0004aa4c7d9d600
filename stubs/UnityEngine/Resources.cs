// Stand-in for the engine's UnityEngine.Resources: objects registered under a path (Engine.RegisterResource)
// first, then files under the program's Resources/ folder, text files as TextAsset.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;

		public TextAsset( string name, byte[] bytes )
		{
			this.name = name;
			m_bytes = bytes;
		}

		public string text { get { return new System.Text.UTF8Encoding( false ).GetString( m_bytes ).TrimStart( '\uFEFF' ); } }
		public override string ToString( ) { return text; }
	}

	public sealed class Resources
	{
		public static Object Load( string path ) { return Load( path, typeof( Object ) ); }

		public static Object Load( string path, Type type )
		{
			Object o = Engine.LoadResource( path );
			if ( o == null )
			{
				string dir = Path.Combine( AppContext.BaseDirectory, "Resources", Path.GetDirectoryName( path ) ?? "" );
				if ( Directory.Exists( dir ) )
					foreach ( string file in Directory.GetFiles( dir, Path.GetFileName( path ) + ".*" ) )
						if ( Path.GetFileNameWithoutExtension( file ) == Path.GetFileName( path ) )
						{
							o = new TextAsset( Path.GetFileName( path ), File.ReadAllBytes( file ) );
							break;
						}
			}
			return o != null && type.IsInstanceOfType( o ) ? o : null;
		}
		public static Object[] FindObjectsOfTypeAll( Type type ) { return Engine.FindLive( type, true ).ToArray( ); }
	}

	// A downloaded bundle of assets; this program has none, so a bundle holds only what its maker put in.
	public sealed class AssetBundle : Object
	{
		public Object mainAsset;
	}
}
