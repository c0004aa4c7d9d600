// Stand-in for the engine's Component, Behaviour and MonoBehaviour: the shortcut properties, messages,
// coroutines and invokes, run by the frame loop in Engine.cs.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public Renderer renderer { get { return m_gameObject.renderer; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public ParticleEmitter particleEmitter { get { return m_gameObject.particleEmitter; } }

		/// <summary>
		/// Any string is compared as it stands; the engine reports an error for a tag that is not
		/// defined.
		/// </summary>
		public bool CompareTag( string t ) { return m_gameObject.tag == t; }
		public T GetComponent<T>( ) { return m_gameObject.GetComponent<T>( ); }
		public T[] GetComponents<T>( ) { return m_gameObject.GetComponents<T>( ); }
		public T GetComponentInChildren<T>( ) { return transform.GetComponentInChildren<T>( ); }
		public T[] GetComponentsInChildren<T>( ) { return transform.GetComponentsInChildren<T>( false ); }
		public T[] GetComponentsInChildren<T>( bool includeInactive ) { return transform.GetComponentsInChildren<T>( includeInactive ); }

		public void SendMessage( string methodName ) { m_gameObject.SendMessage( methodName ); }
		public void BroadcastMessage( string methodName ) { m_gameObject.BroadcastMessage( methodName ); }
		public void BroadcastMessage( string methodName, SendMessageOptions options ) { m_gameObject.BroadcastMessage( methodName, options ); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if ( m_enabled == value )
					return;
				m_enabled = value;
				Engine.EnabledChanged( this );
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_liveEnabled;	// OnEnable sent and OnDisable not yet

		public Coroutine StartCoroutine( IEnumerator routine ) { return Engine.StartCoroutine( this, routine, null ); }
		public Coroutine StartCoroutine( string methodName ) { return StartCoroutine( methodName, null ); }

		public Coroutine StartCoroutine( string methodName, object value )
		{
			object routine = Engine.Invoke( this, methodName, value );
			return routine is IEnumerator ? Engine.StartCoroutine( this, (IEnumerator)routine, methodName ) : null;
		}

		public void StopCoroutine( string methodName ) { Engine.StopCoroutines( this, c => c.m_methodName == methodName ); }

		public void Invoke( string methodName, float time ) { Engine.ScheduleInvoke( this, methodName, time, -1f ); }
	}
}
