// Stand-in for the engine's UnityEngine.Rect, Ray, RaycastHit and Bounds.
namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;

		public Rect( float left, float top, float width, float height ) { x = left; y = top; this.width = width; this.height = height; }

		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 center { get { return new Vector2( x + width / 2f, y + height / 2f ); } }
		public bool Contains( Vector2 p ) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains( Vector3 p ) { return Contains( (Vector2)p ); }
	}

	public struct Ray
	{
		Vector3 m_direction;

		public Ray( Vector3 origin, Vector3 direction ) { this.origin = origin; m_direction = direction.normalized; }

		public Vector3 origin;
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
		public Vector3 GetPoint( float distance ) { return origin + m_direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct Bounds
	{
		public Vector3 center, extents;

		public Bounds( Vector3 center, Vector3 size ) { this.center = center; extents = size * 0.5f; }

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
		public bool Contains( Vector3 p ) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z; }
	}
}
