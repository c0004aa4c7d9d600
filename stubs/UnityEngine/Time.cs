// Stand-in for the engine's UnityEngine.Time: a simulated clock that only the frame loop advances.
namespace UnityEngine
{
	public sealed class Time
	{
		static float ms_timeScale = 1f;

		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		/// <summary>
		/// The cap is fixed here, while the engine lets code set Time.maximumDeltaTime.
		/// </summary>
		const float maximumDeltaTime = 0.3333333f;

		public static float timeScale
		{
			get { return ms_timeScale; }
			set { ms_timeScale = Mathf.Max( 0f, value ); }
		}

		internal static void Advance( float dt )
		{
			unscaledDeltaTime = dt;
			realtimeSinceStartup += dt;
			deltaTime = Mathf.Min( dt, maximumDeltaTime ) * ms_timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			frameCount++;
		}

		internal static void LevelLoaded( ) { timeSinceLevelLoad = 0f; }

		internal static void Reset( )
		{
			deltaTime = time = realtimeSinceStartup = timeSinceLevelLoad = unscaledDeltaTime = 0f;
			frameCount = 0;
			ms_timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
