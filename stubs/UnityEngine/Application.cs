// Stand-in for the engine's UnityEngine.Application: the program runs headless, never in the editor.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer, WindowsEditor, Android, LinuxPlayer
	}

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public sealed class Application
	{
		static string ms_dataPath;
		static bool ms_cancelQuit;
		internal static string m_loadedLevelName = "";

		// Set by the player or a test; never an editor value.
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool runInBackground;
		public static int targetFrameRate = -1;

		public static bool isEditor { get { return false; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd( '/', '\\' ); } }

		/// <summary>True once Quit has run and no OnApplicationQuit handler cancelled it.</summary>
		public static bool HasQuit { get; private set; }

		/// <summary>The save folder: set by the player or a test, else a folder under the user's data folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				if ( ms_dataPath == null )
					ms_dataPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "quameren-game" );
				Directory.CreateDirectory( ms_dataPath );
				return ms_dataPath;
			}
			set
			{
				ms_dataPath = value;
				PlayerPrefs.Reload( );
			}
		}

		public static string loadedLevelName { get { return m_loadedLevelName; } }
		public static bool isLoadingLevel { get { return Engine.Loading; } }

		public static void LoadLevel( string name ) { Engine.QueueLoad( name, false ); }
		public static AsyncOperation LoadLevelAsync( string name ) { return Engine.QueueLoad( name, false ); }
		public static AsyncOperation LoadLevelAdditiveAsync( string name ) { return Engine.QueueLoad( name, true ); }

		public static void OpenURL( string url ) { Debug.Log( "Application.OpenURL: " + url ); }

		public static void Quit( )
		{
			ms_cancelQuit = false;
			Engine.SendToAll( "OnApplicationQuit" );
			HasQuit = !ms_cancelQuit;
		}

		public static void CancelQuit( ) { ms_cancelQuit = true; }

		internal static void Reset( )
		{
			m_loadedLevelName = "";
			HasQuit = false;
		}
	}
}
