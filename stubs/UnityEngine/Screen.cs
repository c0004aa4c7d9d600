// Stand-in for the engine's UnityEngine.Screen: a screen of a size the player or a test sets.
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public sealed class Screen
	{
		public static int width = 960;
		public static int height = 640;
		public static float dpi = 160f;
		public static bool fullScreen;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
		public static int sleepTimeout;

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return new Resolution[] { currentResolution }; } }

		public static void SetResolution( int w, int h, bool full )
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}
}
