// Stand-in for the engine's UnityEngine.Screen: a screen of a size the player or a test sets.
using System.Collections.Generic;
namespace UnityEngine
{
	public enum ScreenOrientation { LandscapeLeft, AutoRotation }

	public struct Resolution
	{
		public int width, height;
	}

	public sealed class Screen
	{
		public static int width = 960;
		public static int height = 640;
		public static bool fullScreen;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		// A few common desktop sizes, the current one among them.
		public static Resolution[] resolutions
		{
			get
			{
				List<Resolution> list = new List<Resolution>( );
				foreach ( int[] s in new int[][] { new int[] { 960, 640 }, new int[] { 1024, 768 }, new int[] { 1280, 720 }, new int[] { 1366, 768 }, new int[] { 1920, 1080 } } )
					list.Add( new Resolution { width = s[0], height = s[1] } );
				if ( !list.Exists( r => r.width == width && r.height == height ) )
					list.Add( currentResolution );
				return list.ToArray( );
			}
		}

		public static void SetResolution( int w, int h, bool full )
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}
}
