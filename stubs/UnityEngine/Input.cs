// Stand-in for the engine's UnityEngine.Input: state that the player's script or a test sets before a
// frame, read by the game as usual. Presses and releases last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Ended, Canceled }
	public enum DeviceOrientation { LandscapeLeft }

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;

		public Touch( int fingerId, Vector2 position, TouchPhase phase )
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
		}
	}

	public sealed class Input
	{
		static readonly Dictionary<string, int> ms_state = new Dictionary<string, int>( );	// bit 0 held, 1 pressed, 2 released
		static readonly List<Touch> ms_touches = new List<Touch>( );

		public static Vector3 mousePosition;
		public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;

		public static Touch[] touches { get { return ms_touches.ToArray( ); } }
		public static int touchCount { get { return ms_touches.Count; } }

		// ---- set by the player or a test ----

		/// <summary>Adds a touch for the next frame only.</summary>
		public static void AddTouch( Touch touch ) { ms_touches.Add( touch ); }

		public static void SetButton( string name, bool down ) { Set( "button:" + name, down ); }
		public static void SetKey( KeyCode key, bool down ) { Set( "key:" + key, down ); }

		static void Set( string id, bool down )
		{
			int s;
			ms_state.TryGetValue( id, out s );
			if ( down && ( s & 1 ) == 0 )
				s |= 3;
			else if ( !down && ( s & 1 ) != 0 )
				s = ( s & ~1 ) | 4;
			ms_state[id] = s;
		}

		static bool Is( string id, int bit ) { int s; return ms_state.TryGetValue( id, out s ) && ( s & bit ) != 0; }

		// ---- read by the game ----

		public static bool GetButton( string name ) { return Is( "button:" + name, 1 ); }
		public static bool GetButtonDown( string name ) { return Is( "button:" + name, 2 ); }
		public static bool GetButtonUp( string name ) { return Is( "button:" + name, 4 ); }
		public static bool GetKeyDown( KeyCode key ) { return Is( "key:" + key, 2 ); }
		public static bool GetKeyUp( KeyCode key ) { return Is( "key:" + key, 4 ); }

		internal static void EndFrame( )
		{
			foreach ( string id in new List<string>( ms_state.Keys ) )
				ms_state[id] &= 1;
			ms_touches.Clear( );
		}

		internal static void Reset( )
		{
			ms_state.Clear( );
			ms_touches.Clear( );
			mousePosition = Vector3.zero;
		}
	}
}
