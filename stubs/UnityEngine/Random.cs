// Stand-in for the engine's UnityEngine.Random: a seeded generator, so runs repeat.
namespace UnityEngine
{
	public sealed class Random
	{
		/// <summary>
		/// Every run starts from seed 0 in this stub, unlike Unity, which seeds its generator
		/// differently at each start.
		/// </summary>
		static System.Random ms_rng = new System.Random( 0 );

		public static int seed { set { ms_rng = new System.Random( value ); } }
		public static float value { get { return (float)ms_rng.NextDouble( ); } }

		// The float form includes max, the int form excludes it, as the engine's do.
		public static float Range( float min, float max ) { return min + (float)ms_rng.NextDouble( ) * ( max - min ); }
		public static int Range( int min, int max ) { return max <= min ? min : min + (int)( ms_rng.NextDouble( ) * ( (long)max - min ) ); }

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range( -1f, 1f ), a = Range( 0f, 2f * Mathf.PI ), r = Mathf.Sqrt( 1f - z * z );
				return new Vector3( r * Mathf.Cos( a ), r * Mathf.Sin( a ), z );
			}
		}

		public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow( value, 1f / 3f ); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = Range( 0f, 2f * Mathf.PI ), r = Mathf.Sqrt( value );
				return new Vector2( r * Mathf.Cos( a ), r * Mathf.Sin( a ) );
			}
		}

		public static Quaternion rotation { get { return rotationUniform; } }
		public static Quaternion rotationUniform { get { return Quaternion.AngleAxis( Range( 0f, 360f ), onUnitSphere ); } }
	}
}
