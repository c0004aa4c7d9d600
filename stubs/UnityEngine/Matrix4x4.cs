// Stand-in for the engine's UnityEngine.Matrix4x4 (real 4x4 matrix math, column vectors).
namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		/// <summary>
		/// Any row and column with row * 4 + column outside 0 to 15 reads and writes m33 here.
		/// Unity throws an exception for an invalid index.
		/// </summary>
		public float this[int row, int column]
		{
			get
			{
				switch ( row * 4 + column )
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; default: return m33;
				}
			}
			set
			{
				switch ( row * 4 + column )
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; default: m33 = value; break;
				}
			}
		}

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 r = new Matrix4x4( );
				r[0, 0] = r[1, 1] = r[2, 2] = r[3, 3] = 1f;
				return r;
			}
		}

		public static Matrix4x4 Scale( Vector3 s )
		{
			Matrix4x4 r = identity;
			r[0, 0] = s.x;
			r[1, 1] = s.y;
			r[2, 2] = s.z;
			return r;
		}

		public static Matrix4x4 TRS( Vector3 pos, Quaternion q, Vector3 s )
		{
			Matrix4x4 r = identity;
			Vector3[] axes = { q * new Vector3( s.x, 0f, 0f ), q * new Vector3( 0f, s.y, 0f ), q * new Vector3( 0f, 0f, s.z ) };
			for ( int c = 0; c < 3; c++ )
				for ( int row = 0; row < 3; row++ )
					r[row, c] = axes[c][row];
			r[0, 3] = pos.x;
			r[1, 3] = pos.y;
			r[2, 3] = pos.z;
			return r;
		}

		public static Matrix4x4 operator *( Matrix4x4 a, Matrix4x4 b )
		{
			Matrix4x4 r = new Matrix4x4( );
			for ( int i = 0; i < 4; i++ )
				for ( int j = 0; j < 4; j++ )
				{
					float sum = 0f;
					for ( int k = 0; k < 4; k++ )
						sum += a[i, k] * b[k, j];
					r[i, j] = sum;
				}
			return r;
		}

		public Vector3 MultiplyPoint3x4( Vector3 p )
		{
			return new Vector3( this[0, 0] * p.x + this[0, 1] * p.y + this[0, 2] * p.z + this[0, 3],
				this[1, 0] * p.x + this[1, 1] * p.y + this[1, 2] * p.z + this[1, 3],
				this[2, 0] * p.x + this[2, 1] * p.y + this[2, 2] * p.z + this[2, 3] );
		}

		// General inverse by Gauss-Jordan elimination.
		public Matrix4x4 inverse
		{
			get
			{
				float[,] a = new float[4, 8];
				for ( int i = 0; i < 4; i++ )
				{
					for ( int j = 0; j < 4; j++ )
						a[i, j] = this[i, j];
					a[i, i + 4] = 1f;
				}
				for ( int c = 0; c < 4; c++ )
				{
					int p = c;
					for ( int r = c + 1; r < 4; r++ )
						if ( Mathf.Abs( a[r, c] ) > Mathf.Abs( a[p, c] ) )
							p = r;
					if ( a[p, c] == 0f )
						return new Matrix4x4( );
					for ( int j = 0; j < 8; j++ )
					{
						float t = a[c, j];
						a[c, j] = a[p, j];
						a[p, j] = t;
					}
					float d = a[c, c];
					for ( int j = 0; j < 8; j++ )
						a[c, j] /= d;
					for ( int r = 0; r < 4; r++ )
						if ( r != c && a[r, c] != 0f )
						{
							float f = a[r, c];
							for ( int j = 0; j < 8; j++ )
								a[r, j] -= f * a[c, j];
						}
				}
				Matrix4x4 inv = new Matrix4x4( );
				for ( int i = 0; i < 4; i++ )
					for ( int j = 0; j < 4; j++ )
						inv[i, j] = a[i, j + 4];
				return inv;
			}
		}
	}
}
