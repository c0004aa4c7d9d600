// Stand-in for the engine's UnityEngine.Quaternion (real rotation math, Euler angles in the engine's Z-X-Y order).
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion( 0f, 0f, 0f, 1f ); } }

		public static Quaternion AngleAxis( float angle, Vector3 axis )
		{
			Vector3 n = axis.normalized;
			double h = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin( h );
			return new Quaternion( n.x * s, n.y * s, n.z * s, (float)Math.Cos( h ) );
		}

		public static Quaternion Euler( float x, float y, float z )
		{
			return AngleAxis( y, Vector3.up ) * AngleAxis( x, Vector3.right ) * AngleAxis( z, Vector3.forward );
		}

		public static Quaternion Euler( Vector3 e ) { return Euler( e.x, e.y, e.z ); }

		public Vector3 eulerAngles
		{
			get
			{
				Vector3 f = this * Vector3.forward, u = this * Vector3.up;
				float ex = (float)Math.Asin( Mathf.Clamp( -f.y, -1f, 1f ) ) * Mathf.Rad2Deg;
				float ey, ez;
				if ( Math.Abs( f.y ) < 0.9999f )
				{
					ey = (float)Math.Atan2( f.x, f.z ) * Mathf.Rad2Deg;
					Vector3 r = this * Vector3.right;
					ez = (float)Math.Atan2( r.y, u.y ) * Mathf.Rad2Deg;
				}
				else
				{
					Vector3 r = this * Vector3.right;
					ey = (float)Math.Atan2( -r.z, r.x ) * Mathf.Rad2Deg;
					ez = 0f;
				}
				return new Vector3( Mathf.Repeat( ex, 360f ), Mathf.Repeat( ey, 360f ), Mathf.Repeat( ez, 360f ) );
			}
			set { this = Euler( value ); }
		}

		public static Quaternion Inverse( Quaternion q ) { return new Quaternion( -q.x, -q.y, -q.z, q.w ); }
		public static float Dot( Quaternion a, Quaternion b ) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion LookRotation( Vector3 forward ) { return LookRotation( forward, Vector3.up ); }

		public static Quaternion LookRotation( Vector3 forward, Vector3 upwards )
		{
			Vector3 f = forward.normalized;
			// A zero forward returns identity with no message here, while the engine also logs
			// that the look rotation viewing vector is zero.
			if ( f == Vector3.zero )
				return identity;
			Vector3 r = Vector3.Cross( upwards, f ).normalized;
			if ( r == Vector3.zero )
				r = Vector3.Cross( Vector3.forward, f ).normalized;
			Vector3 u = Vector3.Cross( f, r );
			// From the rotation matrix with columns r, u, f.
			float trace = r.x + u.y + f.z;
			if ( trace > 0f )
			{
				float s = (float)Math.Sqrt( trace + 1f ) * 2f;
				return new Quaternion( ( u.z - f.y ) / s, ( f.x - r.z ) / s, ( r.y - u.x ) / s, 0.25f * s );
			}
			if ( r.x > u.y && r.x > f.z )
			{
				float s = (float)Math.Sqrt( 1f + r.x - u.y - f.z ) * 2f;
				return new Quaternion( 0.25f * s, ( u.x + r.y ) / s, ( f.x + r.z ) / s, ( u.z - f.y ) / s );
			}
			if ( u.y > f.z )
			{
				float s = (float)Math.Sqrt( 1f + u.y - r.x - f.z ) * 2f;
				return new Quaternion( ( u.x + r.y ) / s, 0.25f * s, ( f.y + u.z ) / s, ( f.x - r.z ) / s );
			}
			float s2 = (float)Math.Sqrt( 1f + f.z - r.x - u.y ) * 2f;
			return new Quaternion( ( f.x + r.z ) / s2, ( f.y + u.z ) / s2, 0.25f * s2, ( r.y - u.x ) / s2 );
		}

		public static Quaternion Lerp( Quaternion a, Quaternion b, float t )
		{
			t = Mathf.Clamp01( t );
			if ( Dot( a, b ) < 0f )
				b = new Quaternion( -b.x, -b.y, -b.z, -b.w );
			Quaternion q = new Quaternion( a.x + ( b.x - a.x ) * t, a.y + ( b.y - a.y ) * t, a.z + ( b.z - a.z ) * t, a.w + ( b.w - a.w ) * t );
			float m = (float)Math.Sqrt( Dot( q, q ) );
			return new Quaternion( q.x / m, q.y / m, q.z / m, q.w / m );
		}

		public static Quaternion operator *( Quaternion a, Quaternion b )
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z );
		}

		public static Vector3 operator *( Quaternion q, Vector3 v )
		{
			Vector3 u = new Vector3( q.x, q.y, q.z );
			Vector3 t = 2f * Vector3.Cross( u, v );
			return v + q.w * t + Vector3.Cross( u, t );
		}

		public static bool operator ==( Quaternion a, Quaternion b ) { return Dot( a, b ) > 0.999999f; }
		public static bool operator !=( Quaternion a, Quaternion b ) { return !( a == b ); }
		public override bool Equals( object o ) { return o is Quaternion && this == (Quaternion)o; }
		public override int GetHashCode( ) { return x.GetHashCode( ) ^ y.GetHashCode( ) << 2 ^ z.GetHashCode( ) >> 2 ^ w.GetHashCode( ) >> 1; }
		public override string ToString( ) { return string.Format( "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w ); }
	}
}
