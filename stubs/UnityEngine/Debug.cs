// Stand-in for the engine's UnityEngine.Debug: each message is a line on standard output.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log( object message ) { Console.WriteLine( message ); }
		public static void LogWarning( object message ) { Console.WriteLine( "Warning: " + message ); }
		public static void LogError( object message ) { Console.WriteLine( "Error: " + message ); }
		public static void LogException( Exception e ) { Engine.Report( e ); }
		public static void DrawLine( Vector3 start, Vector3 end, Color color ) { }
	}
}
