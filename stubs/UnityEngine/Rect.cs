// Stand-in for the engine's UnityEngine.Rect, Ray, RaycastHit and Bounds.
namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;

		public Rect( float left, float top, float width, float height ) { x = left; y = top; this.width = width; this.height = height; }
	}

	public struct Ray
	{
		Vector3 m_direction;

		public Ray( Vector3 origin, Vector3 direction ) { this.origin = origin; m_direction = direction.normalized; }

		public Vector3 origin;
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public struct Bounds
	{
		public Vector3 center, extents;

		public Bounds( Vector3 center, Vector3 size ) { this.center = center; extents = size * 0.5f; }

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
	}
}
