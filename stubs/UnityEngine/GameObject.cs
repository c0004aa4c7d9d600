// Stand-in for the engine's UnityEngine.GameObject: components, hierarchy activation, tags and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>( );
		internal bool m_activeSelf = true;
		internal bool m_liveActive;		// activeInHierarchy as the life cycle last saw it
		internal bool m_isAsset;		// a prefab or other loaded asset: never in the scene
		internal bool m_keepOnLoad;

		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject( ) : this( "New Game Object" ) { }

		public GameObject( string name, params Type[] components )
		{
			this.name = name;
			m_isAsset = Engine.BuildingAsset;
			m_components.Add( new Transform( ) );
			m_components[0].m_gameObject = this;
			Engine.Register( this );
			foreach ( Type t in components )
				AddComponent( t );
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>( ); } }
		public AudioSource audio { get { return GetComponent<AudioSource>( ); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>( ); } }
		public Collider collider { get { return GetComponent<Collider>( ); } }
		public Animation animation { get { return GetComponent<Animation>( ); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>( ); } }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform p = transform.parent;
				return m_activeSelf && !m_destroyed && ( (object)p == null || p.gameObject.activeInHierarchy );
			}
		}

		public bool active { get { return activeInHierarchy; } set { SetActive( value ); } }

		public void SetActive( bool value )
		{
			if ( m_activeSelf == value )
				return;
			m_activeSelf = value;
			Engine.RefreshActivation( this );
		}

		public void SetActiveRecursively( bool state )
		{
			foreach ( Transform t in transform.GetComponentsInChildren<Transform>( true ) )
				t.gameObject.m_activeSelf = state;
			Engine.RefreshActivation( this );
		}

		public Component AddComponent( Type type )
		{
			foreach ( RequireComponent req in type.GetCustomAttributes( typeof( RequireComponent ), true ) )
				if ( GetComponent( req.m_Type0 ) == null )
					AddComponent( req.m_Type0 );
			Component c = (Component)Activator.CreateInstance( type );
			c.m_gameObject = this;
			m_components.Add( c );
			Engine.Added( c );
			return c;
		}

		public T AddComponent<T>( ) where T : Component { return (T)AddComponent( typeof( T ) ); }

		public Component GetComponent( Type type )
		{
			foreach ( Component c in m_components )
				if ( type.IsInstanceOfType( c ) && !c.m_destroyed )
					return c;
			return null;
		}

		public T GetComponent<T>( ) { return (T)(object)GetComponent( typeof( T ) ); }
		public Component[] GetComponents( Type type ) { return m_components.FindAll( c => type.IsInstanceOfType( c ) && !c.m_destroyed ).ToArray( ); }
		public T[] GetComponents<T>( ) { return Array.ConvertAll( GetComponents( typeof( T ) ), c => (T)(object)c ); }
		public T GetComponentInChildren<T>( ) { return transform.GetComponentInChildren<T>( ); }
		public T[] GetComponentsInChildren<T>( ) { return transform.GetComponentsInChildren<T>( false ); }
		public T[] GetComponentsInChildren<T>( bool includeInactive ) { return transform.GetComponentsInChildren<T>( includeInactive ); }

		public void SendMessage( string methodName ) { SendMessage( methodName, null, SendMessageOptions.RequireReceiver ); }

		public void SendMessage( string methodName, object value, SendMessageOptions options )
		{
			bool received = false;
			foreach ( Component c in m_components.ToArray( ) )
				if ( c is MonoBehaviour && !c.m_destroyed )
					received |= Engine.Call( c, methodName, value );
			if ( !received && options == SendMessageOptions.RequireReceiver )
				Debug.LogError( "SendMessage " + methodName + " has no receiver!" );
		}

		public void BroadcastMessage( string methodName ) { BroadcastMessage( methodName, null, SendMessageOptions.RequireReceiver ); }
		public void BroadcastMessage( string methodName, SendMessageOptions options ) { BroadcastMessage( methodName, null, options ); }

		/// <summary>
		/// The options argument is ignored and each child gets DontRequireReceiver, so no error is
		/// logged when nothing receives the message. The engine, given RequireReceiver, prints an
		/// error in that case.
		/// </summary>
		public void BroadcastMessage( string methodName, object parameter, SendMessageOptions options )
		{
			foreach ( Transform t in transform.GetComponentsInChildren<Transform>( false ) )
				t.gameObject.SendMessage( methodName, parameter, SendMessageOptions.DontRequireReceiver );
		}

		public static GameObject Find( string name )
		{
			bool path = name.Contains( "/" );
			foreach ( GameObject go in Engine.LiveObjects( ) )
			{
				if ( !go.activeInHierarchy )
					continue;
				string p = path ? Engine.PathOf( go ) : null;
				if ( !path ? go.name == name : name.StartsWith( "/" ) ? p == name.Substring( 1 ) : p == name || p.EndsWith( "/" + name ) )
					return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag( string tag )
		{
			GameObject[] all = FindGameObjectsWithTag( tag );
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// A tag that is not defined just matches nothing here, which gives an empty array (and
		/// null from FindGameObjectWithTag). Unity throws for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag( string tag )
		{
			return Engine.LiveObjects( ).FindAll( go => go.tag == tag && go.activeInHierarchy ).ToArray( );
		}
	}
}
