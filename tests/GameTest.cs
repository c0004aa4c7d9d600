using System;
using System.IO;
using UnityEngine;

// Each test starts the engine afresh, with its save folder in a new temporary directory.
public abstract class GameTest : IDisposable
{
	protected readonly string m_dataPath = Path.Combine( Path.GetTempPath( ), "gametest-" + Guid.NewGuid( ).ToString( "N" ) );

	protected GameTest( )
	{
		Engine.Reset( );
		Directory.CreateDirectory( m_dataPath );
		Application.persistentDataPath = m_dataPath;
		Engine.NetworkWait = 10f;
	}

	public virtual void Dispose( )
	{
		Engine.Reset( );
		Directory.Delete( m_dataPath, true );
	}

	protected string WriteFile( string name, string text )
	{
		string path = Path.Combine( m_dataPath, name );
		File.WriteAllText( path, text );
		return path;
	}
}
