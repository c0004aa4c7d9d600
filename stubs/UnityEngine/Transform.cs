// Stand-in for the engine's UnityEngine.Transform: the hierarchy and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>( );

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if ( (object)value == m_parent )
					return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if ( (object)m_parent != null )
					m_parent.m_children.Remove( this );
				m_parent = value;
				if ( (object)value != null )
					value.m_children.Add( this );
				position = pos;
				rotation = rot;
				Vector3 ps = (object)value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3( Div( scale.x, ps.x ), Div( scale.y, ps.y ), Div( scale.z, ps.z ) );
				Engine.RefreshActivation( gameObject );
			}
		}

		static float Div( float a, float b ) { return b == 0f ? a : a / b; }

		public Transform root { get { Transform t = this; while ( (object)t.m_parent != null ) t = t.m_parent; return t; } }
		public int GetChildCount( ) { return m_children.Count; }
		public Transform GetChild( int index ) { return m_children[index]; }
		public IEnumerator GetEnumerator( ) { return m_children.ToArray( ).GetEnumerator( ); }

		public Transform Find( string name )
		{
			Transform t = this;
			foreach ( string part in name.Split( '/' ) )
			{
				t = t.m_children.Find( c => c.gameObject.name == part && !c.m_destroyed );
				if ( t == null )
					return null;
			}
			return t;
		}

		public Transform FindChild( string name ) { return Find( name ); }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS( localPosition, localRotation, localScale );
				return (object)m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return (object)m_parent == null ? localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4( localPosition ); }
			set { localPosition = (object)m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4( value ); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = (object)m_parent == null ? value : Quaternion.Inverse( m_parent.rotation ) * value; }
		}

		public Vector3 lossyScale { get { return (object)m_parent == null ? localScale : Vector3.Scale( m_parent.lossyScale, localScale ); } }

		public Vector3 TransformPoint( Vector3 p ) { return localToWorldMatrix.MultiplyPoint3x4( p ); }
		public Vector3 InverseTransformPoint( Vector3 p ) { return worldToLocalMatrix.MultiplyPoint3x4( p ); }
		public void Rotate( float x, float y, float z ) { Rotate( new Vector3( x, y, z ), Space.Self ); }
		public void Rotate( float x, float y, float z, Space relativeTo ) { Rotate( new Vector3( x, y, z ), relativeTo ); }
		public void Rotate( Vector3 eulers, Space relativeTo ) { Rotate( Quaternion.Euler( eulers ), relativeTo ); }

		void Rotate( Quaternion q, Space relativeTo )
		{
			if ( relativeTo == Space.Self )
				localRotation = localRotation * q;
			else
				rotation = q * rotation;
		}

		internal T GetComponentInChildren<T>( )
		{
			T[] all = GetComponentsInChildren<T>( false );
			return all.Length > 0 ? all[0] : default( T );
		}

		internal T[] GetComponentsInChildren<T>( bool includeInactive )
		{
			return Array.ConvertAll( GetComponentsInChildren( typeof( T ), includeInactive ), c => (T)(object)c );
		}

		internal Component[] GetComponentsInChildren( Type type, bool includeInactive )
		{
			List<Component> found = new List<Component>( );
			Collect( type, includeInactive, found );
			return found.ToArray( );
		}

		void Collect( Type type, bool includeInactive, List<Component> found )
		{
			if ( !includeInactive && !gameObject.activeInHierarchy )
				return;
			found.AddRange( gameObject.GetComponents( type ) );
			foreach ( Transform c in m_children )
				if ( !c.m_destroyed )
					c.Collect( type, includeInactive, found );
		}
	}
}
