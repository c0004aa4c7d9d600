// Stand-in for the engine's physics, in its plainest form: rigid bodies move under gravity and their
// velocities, casts and trigger contacts are found by sampling against the colliders' shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for ( Transform t = transform; t != null; t = t.parent )
				{
					Rigidbody r = t.GetComponent<Rigidbody>( );
					if ( r != null )
						return r;
				}
				return null;
			}
		}

		// The nearest point of the shape to p, p itself when inside.
		internal virtual Vector3 ClosestPoint( Vector3 p ) { return transform.TransformPoint( center ); }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override Vector3 ClosestPoint( Vector3 p )
		{
			Vector3 c = transform.TransformPoint( center ), s = transform.lossyScale;
			float r = radius * Mathf.Max( Mathf.Abs( s.x ), Mathf.Max( Mathf.Abs( s.y ), Mathf.Abs( s.z ) ) );
			Vector3 d = p - c;
			return d.magnitude <= r ? p : c + d.normalized * r;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float maxAngularVelocity = 7f;
		public bool useGravity = true;
		Vector3 m_force;

		public void AddForce( Vector3 force ) { m_force += force; }

		internal void Step( float dt )
		{
			velocity += ( m_force + ( useGravity ? Physics.gravity : Vector3.zero ) ) * dt;
			m_force = Vector3.zero;
			angularVelocity *= Mathf.Clamp01( 1f - 0.05f * dt );	// the engine's default angular drag
			if ( angularVelocity.magnitude > maxAngularVelocity )
				angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if ( w > 0f )
				transform.rotation = Quaternion.AngleAxis( w * dt * Mathf.Rad2Deg, angularVelocity ) * transform.rotation;
		}
	}

	public sealed class Physics
	{
		public static Vector3 gravity = new Vector3( 0f, -9.81f, 0f );
		static readonly HashSet<string> ms_contacts = new HashSet<string>( );

		internal static Vector3 ClosestOnSegment( Vector3 a, Vector3 b, Vector3 p )
		{
			Vector3 ab = b - a;
			float len = Vector3.Dot( ab, ab );
			return len < 1e-12f ? a : a + ab * Mathf.Clamp01( Vector3.Dot( p - a, ab ) / len );
		}

		// Distance from the segment a-b to a collider, by alternating nearest points (the shapes are convex).
		static float Distance( Collider c, Vector3 a, Vector3 b, out Vector3 onCollider )
		{
			Vector3 q = ( a + b ) * 0.5f;
			onCollider = c.ClosestPoint( q );
			for ( int i = 0; i < 8; i++ )
			{
				q = ClosestOnSegment( a, b, onCollider );
				onCollider = c.ClosestPoint( q );
			}
			return ( q - onCollider ).magnitude;
		}

		static List<Collider> Colliders( int layerMask )
		{
			return Engine.FindLive( typeof( Collider ), false ).ConvertAll( o => (Collider)o )
				.FindAll( c => c.enabled && ( ( 1 << c.gameObject.layer ) & layerMask ) != 0 );
		}

		// Sweeps a capsule (segment p1-p2 inflated by radius) along dir; the first contact within maxDistance.
		// The distance between two convex shapes moving apart along a line is convex in the distance
		// moved, so its least value is found by ternary search and the first contact by bisection.
		internal static bool Cast( Collider c, Vector3 p1, Vector3 p2, float radius, Vector3 dir, float maxDistance, out RaycastHit hit )
		{
			hit = new RaycastHit( );
			dir = dir.normalized;
			Vector3 point;
			float lo = 0f, hi = maxDistance;
			for ( int i = 0; i < 40; i++ )
			{
				float a = lo + ( hi - lo ) / 3f, b = hi - ( hi - lo ) / 3f;
				if ( Distance( c, p1 + dir * a, p2 + dir * a, out point ) <= Distance( c, p1 + dir * b, p2 + dir * b, out point ) )
					hi = b;
				else
					lo = a;
			}
			float closest = ( lo + hi ) * 0.5f;
			if ( Distance( c, p1 + dir * closest, p2 + dir * closest, out point ) > radius + 1e-4f )
				return false;
			lo = 0f;
			hi = closest;
			if ( Distance( c, p1, p2, out point ) > radius + 1e-4f )
				for ( int i = 0; i < 24; i++ )
				{
					float mid = ( lo + hi ) * 0.5f;
					if ( Distance( c, p1 + dir * mid, p2 + dir * mid, out point ) > radius + 1e-4f ) lo = mid; else hi = mid;
				}
			else
				hi = 0f;
			Distance( c, p1 + dir * hi, p2 + dir * hi, out point );
			hit.point = point;
			hit.distance = hi;
			hit.normal = ( ClosestOnSegment( p1 + dir * hi, p2 + dir * hi, point ) - point ).normalized;
			hit.collider = c;
			return true;
		}

		static bool CastAll( Vector3 p1, Vector3 p2, float radius, Vector3 dir, out RaycastHit hit, float maxDistance, int layerMask )
		{
			hit = new RaycastHit( );
			bool found = false;
			foreach ( Collider c in Colliders( layerMask ) )
			{
				RaycastHit h;
				if ( !c.isTrigger && Cast( c, p1, p2, radius, dir, maxDistance, out h ) && ( !found || h.distance < hit.distance ) )
				{
					hit = h;
					found = true;
				}
			}
			return found;
		}

		public static bool CapsuleCast( Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = -1 )
		{
			return CastAll( point1, point2, radius, direction, out hit, Mathf.Min( distance, 1000f ), layerMask );
		}

		// One fixed step: bodies move, then trigger contacts that began send OnTriggerEnter to both sides.
		internal static void Simulate( float dt )
		{
			foreach ( Object o in Engine.FindLive( typeof( Rigidbody ), false ) )
				( (Rigidbody)o ).Step( dt );
			List<Collider> all = Colliders( -1 );
			HashSet<string> now = new HashSet<string>( );
			for ( int i = 0; i < all.Count; i++ )
				for ( int j = i + 1; j < all.Count; j++ )
				{
					Collider a = all[i], b = all[j];
					if ( !( a.isTrigger || b.isTrigger ) || ( a.attachedRigidbody == null && b.attachedRigidbody == null ) )
						continue;
					Vector3 pa = a.transform.TransformPoint( a.center ), onB;
					if ( Distance( b, pa, pa, out onB ) > 0f && ( a.ClosestPoint( onB ) - onB ).magnitude > 1e-4f )
						continue;
					string key = a.GetInstanceID( ) + ":" + b.GetInstanceID( );
					now.Add( key );
					if ( ms_contacts.Contains( key ) )
						continue;
					a.gameObject.SendMessage( "OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver );
					b.gameObject.SendMessage( "OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver );
				}
			ms_contacts.Clear( );
			ms_contacts.UnionWith( now );
		}
	}
}
