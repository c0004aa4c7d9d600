// Stand-in for the engine's immediate-mode GUI: nothing is drawn and nothing is clicked, so every control
// returns the value it was given.
namespace UnityEngine
{
	public class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
	}

	public sealed class GUILayout
	{
		public static void Label( string text ) { }
		public static bool Button( string text ) { return false; }
		public static bool Toggle( bool value, string text ) { return value; }
		public static int SelectionGrid( int selected, string[] texts, int xCount ) { return selected; }
		public static float HorizontalSlider( float value, float leftValue, float rightValue ) { return value; }
		public static string TextField( string text ) { return text; }
		public static void BeginHorizontal( ) { }
		public static void EndHorizontal( ) { }
	}
}
