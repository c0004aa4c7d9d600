// Stand-in for the engine's rendering types. Nothing is drawn; cameras do real projection math, and
// renderers, materials and textures keep the state the game sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FogMode { ExponentialSquared }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect( 0f, 0f, 1f, 1f );

		public static Camera main
		{
			get
			{
				foreach ( Camera c in allCameras )
					if ( c.CompareTag( "MainCamera" ) )
						return c;
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public static Camera[] allCameras
		{
			get
			{
				List<Object> all = Engine.FindLive( typeof( Camera ), false );
				return all.ConvertAll( o => (Camera)o ).ToArray( );
			}
		}

		public Rect pixelRect
		{
			get { return new Rect( rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height ); }
			set { rect = new Rect( value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height ); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return pixelWidth / pixelHeight; } }

		// Half the view's height and width at distance 1 (perspective) or in units (orthographic).
		Vector2 HalfExtents( float distance )
		{
			float h = orthographic ? orthographicSize : Mathf.Tan( fieldOfView * 0.5f * Mathf.Deg2Rad ) * distance;
			return new Vector2( h * aspect, h );
		}

		public Vector3 WorldToViewportPoint( Vector3 world )
		{
			Vector3 p = Quaternion.Inverse( transform.rotation ) * ( world - transform.position );
			Vector2 half = HalfExtents( p.z );
			return new Vector3( ( p.x / half.x + 1f ) * 0.5f, ( p.y / half.y + 1f ) * 0.5f, p.z );
		}

		public Vector3 ViewportToWorldPoint( Vector3 v )
		{
			Vector2 half = HalfExtents( v.z );
			Vector3 p = new Vector3( ( v.x * 2f - 1f ) * half.x, ( v.y * 2f - 1f ) * half.y, v.z );
			return transform.position + transform.rotation * p;
		}

		public Vector3 WorldToScreenPoint( Vector3 world )
		{
			Vector3 v = WorldToViewportPoint( world );
			Rect r = pixelRect;
			return new Vector3( r.x + v.x * r.width, r.y + v.y * r.height, v.z );
		}

		public Vector3 ScreenToWorldPoint( Vector3 screen )
		{
			Rect r = pixelRect;
			return ViewportToWorldPoint( new Vector3( ( screen.x - r.x ) / r.width, ( screen.y - r.y ) / r.height, screen.z ) );
		}

		public Ray ScreenPointToRay( Vector3 screen )
		{
			Vector3 near = ScreenToWorldPoint( new Vector3( screen.x, screen.y, nearClipPlane ) );
			Vector3 far = ScreenToWorldPoint( new Vector3( screen.x, screen.y, nearClipPlane + 1f ) );
			return new Ray( near, far - near );
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	// A blank texture: the pixels of downloaded images are not decoded, only their size.
	public class Texture2D : Texture
	{
		public Texture2D( int width, int height )
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// JPG data returns false here, while the engine decodes both PNG and JPG and returns true
		/// for either.
		/// </summary>
		public bool LoadImage( byte[] data )
		{
			// PNG: the size is in the IHDR chunk; other formats keep their size.
			if ( data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G' )
				return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>( );
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>( );
		public Texture mainTexture;

		public Material( Material source )
		{
			name = source.name;
			mainTexture = source.mainTexture;
			m_colors = new Dictionary<string, Color>( source.m_colors );
			m_floats = new Dictionary<string, float>( source.m_floats );
		}

		/// <summary>
		/// The shader argument is ignored, so the material starts with no colors or floats; the
		/// engine builds the material from the given shader and its properties.
		/// </summary>
		public Material( Shader shader ) { }

		public Color color { get { return GetColor( "_Color" ); } set { SetColor( "_Color", value ); } }
		public void SetColor( string property, Color c ) { m_colors[property] = c; }
		public Color GetColor( string property ) { Color c; return m_colors.TryGetValue( property, out c ) ? c : Color.white; }
	}

	public class Renderer : Component
	{
		Material[] m_shared = new Material[0];
		bool m_instanced;
		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return m_shared.Length > 0 ? m_shared[0] : null; }
			set { m_shared = new Material[] { value }; m_instanced = false; }
		}

		public Material[] sharedMaterials { get { return (Material[])m_shared.Clone( ); } set { m_shared = (Material[])value.Clone( ); m_instanced = false; } }

		// The first read gives this renderer its own copies, as the engine does.
		public Material[] materials
		{
			get
			{
				if ( !m_instanced )
				{
					m_shared = Array.ConvertAll( m_shared, m => m == null ? null : new Material( m ) { name = m.name + " (Instance)" } );
					m_instanced = true;
				}
				return (Material[])m_shared.Clone( );
			}
			set { sharedMaterials = value; m_instanced = true; }
		}

		public Material material
		{
			get { Material[] all = materials; return all.Length > 0 ? all[0] : null; }
			set { sharedMaterial = value; m_instanced = true; }
		}
		/// <summary>
		/// Here the bounds are a box centred on the transform, sized by its lossy scale, ignoring
		/// the mesh and rotation; the engine's bounds enclose the rendered geometry in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds( transform.position, transform.lossyScale ); } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
	}

	public class TrailRenderer : Renderer
	{
	}

	public sealed class RenderSettings
	{
		public static bool fog;
		public static Color fogColor;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogDensity, fogStartDistance, fogEndDistance = 300f;
	}

	public sealed class QualitySettings
	{
		static int ms_level = 3;
		/// <summary>
		/// A fixed list of the engine's six default level names; the engine reads the names from
		/// the project's quality settings.
		/// </summary>
		public static string[] names { get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel( ) { return ms_level; }
		public static void SetQualityLevel( int index ) { ms_level = Mathf.Clamp( index, 0, names.Length - 1 ); }
	}

	public sealed class Gizmos
	{
		public static Color color;
		/// <summary>
		/// Both draw calls do nothing here; the engine draws them in the Scene view while gizmos
		/// are shown.
		/// </summary>
		public static void DrawLine( Vector3 from, Vector3 to ) { }
		public static void DrawSphere( Vector3 center, float radius ) { }
	}
}
