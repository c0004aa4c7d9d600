// Stand-in for the engine's player loop, which the real engine keeps to itself: the live objects, the
// life-cycle messages in the engine's order, coroutines, invokes, destruction at the end of the frame,
// scene loading by name, and the registries of scenes and resources that the player and tests fill.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> ms_objects = new List<GameObject>( );
		static readonly List<GameObject> ms_assets = new List<GameObject>( );
		static readonly List<MonoBehaviour> ms_behaviours = new List<MonoBehaviour>( );
		static readonly List<Coroutine> ms_coroutines = new List<Coroutine>( );
		static readonly List<Invocation> ms_invokes = new List<Invocation>( );
		static readonly List<KeyValuePair<Object, float>> ms_destroyQueue = new List<KeyValuePair<Object, float>>( );
		static readonly List<PendingLoad> ms_loads = new List<PendingLoad>( );
		static readonly List<MonoBehaviour> ms_deferred = new List<MonoBehaviour>( );
		static readonly Dictionary<string, Action> ms_scenes = new Dictionary<string, Action>( );
		static readonly List<string> ms_sceneOrder = new List<string>( );
		static readonly Dictionary<string, Func<Object>> ms_resources = new Dictionary<string, Func<Object>>( );
		static readonly Dictionary<string, Object> ms_loadedResources = new Dictionary<string, Object>( );
		static readonly Dictionary<string, MethodInfo> ms_methods = new Dictionary<string, MethodInfo>( );
		static int ms_assetDepth, ms_deferDepth;
		static bool ms_inEndOfFrame;
		static float ms_fixedAccumulator;

		/// <summary>Exceptions that a script threw: the engine logs them and goes on, tests read them here.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>( );

		/// <summary>Longest wall-clock wait, once per request, for a pending web request before a frame runs.</summary>
		public static float NetworkWait = 10f;

		class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }
		class PendingLoad { public string name; public bool additive; public AsyncOperation op; }

		// ---- registries (player and tests) ----

		public static void RegisterScene( string name, Action build )
		{
			if ( !ms_scenes.ContainsKey( name ) )
				ms_sceneOrder.Add( name );
			ms_scenes[name] = build;
		}

		public static void RegisterResource( string path, Func<Object> build )
		{
			ms_resources[path] = build;
			ms_loadedResources.Remove( path );
		}

		/// <summary>Builds an asset (a prefab): its objects are never in the scene and get no messages.</summary>
		public static T Asset<T>( Func<T> build ) where T : Object
		{
			ms_assetDepth++;
			try { return build( ); }
			finally { ms_assetDepth--; }
		}

		/// <summary>Builds scene objects as a scene load does: every Awake after all of them exist.</summary>
		public static void Build( Action build )
		{
			ms_deferDepth++;
			try { build( ); }
			finally { EndDefer( ); }
		}

		internal static bool BuildingAsset { get { return ms_assetDepth > 0; } }
		internal static int LevelIndex( string name ) { return ms_sceneOrder.IndexOf( name ); }

		internal static Object LoadResource( string path )
		{
			Object o;
			if ( ms_loadedResources.TryGetValue( path, out o ) && o != null )
				return o;
			Func<Object> build;
			if ( !ms_resources.TryGetValue( path, out build ) )
				return null;
			o = Asset( build );
			ms_loadedResources[path] = o;
			return o;
		}

		// ---- frame loop ----

		/// <summary>Runs one frame of dt seconds of unscaled time.</summary>
		public static void Step( float dt = 1f / 30f )
		{
			WaitForNetwork( );
			Time.Advance( dt );
			ms_fixedAccumulator += Time.deltaTime;
			while ( Time.fixedDeltaTime > 0f && ms_fixedAccumulator >= Time.fixedDeltaTime )
			{
				ms_fixedAccumulator -= Time.fixedDeltaTime;
				Physics.Simulate( Time.fixedDeltaTime );
			}
			foreach ( MonoBehaviour b in ms_behaviours.ToArray( ) )
				if ( b.m_liveEnabled && !b.m_started && !b.m_destroyed )
				{
					b.m_started = true;
					object routine = Invoke( b, "Start", null );
					if ( routine is IEnumerator )
						StartCoroutine( b, (IEnumerator)routine, null );
				}
			CallAll( "Update" );
			ResumeCoroutines( false );
			RunInvokes( );
			Animation.AdvanceAll( );
			CallAll( "LateUpdate" );
			ms_inEndOfFrame = true;
			ResumeCoroutines( true );
			ms_inEndOfFrame = false;
			RunDestroyQueue( );
			RunLoads( );
			Input.EndFrame( );
		}

		public static void Run( float seconds, float dt = 1f / 30f )
		{
			for ( float t = 0f; t < seconds - dt * 0.001f; t += dt )
				Step( dt );
		}

		/// <summary>Steps frames until the condition holds; false if it did not within maxSeconds.</summary>
		public static bool RunUntil( Func<bool> condition, float maxSeconds = 60f, float dt = 1f / 30f )
		{
			for ( float t = 0f; !condition( ); t += dt )
			{
				if ( t >= maxSeconds )
					return false;
				Step( dt );
			}
			return true;
		}

		/// <summary>Destroys every object and clears the clock, input and loaded assets: a fresh start.</summary>
		public static void Reset( )
		{
			// An OnDestroy may make an object (a singleton it asks for): destroy until none is left.
			for ( int pass = 0; pass < 10 && ms_objects.Count > 0; pass++ )
				foreach ( GameObject go in ms_objects.ToArray( ) )
					if ( (object)go.transform.parent == null )
						DestroyNow( go );
			ms_objects.Clear( );
			ms_behaviours.Clear( );
			ms_assets.Clear( );
			ms_coroutines.Clear( );
			ms_invokes.Clear( );
			ms_destroyQueue.Clear( );
			ms_loads.Clear( );
			ms_loadedResources.Clear( );
			Exceptions.Clear( );
			ms_fixedAccumulator = 0f;
			Time.Reset( );
			Input.Reset( );
			Application.Reset( );
		}

		static void CallAll( string method )
		{
			foreach ( MonoBehaviour b in ms_behaviours.ToArray( ) )
				if ( b.m_liveEnabled && b.m_started && !b.m_destroyed )
					Invoke( b, method, null );
		}

		static void WaitForNetwork( )
		{
			foreach ( WWW w in WWW.Pending( ) )
				w.Wait( NetworkWait );
		}

		// ---- object registry and life cycle ----

		internal static void Register( GameObject go )
		{
			if ( go.m_isAsset )
				ms_assets.Add( go );
			else
			{
				ms_objects.Add( go );
				go.m_liveActive = true;
			}
		}

		internal static List<GameObject> LiveObjects( ) { return ms_objects.FindAll( go => !go.m_destroyed ); }

		internal static List<Object> FindLive( Type type, bool includeAssets )
		{
			List<Object> found = new List<Object>( );
			List<GameObject> all = new List<GameObject>( ms_objects );
			if ( includeAssets )
				all.AddRange( ms_assets );
			foreach ( GameObject go in all )
			{
				if ( go.m_destroyed || ( !includeAssets && !go.activeInHierarchy ) )
					continue;
				if ( type.IsInstanceOfType( go ) )
					found.Add( go );
				foreach ( Component c in go.m_components )
					if ( type.IsInstanceOfType( c ) && !c.m_destroyed && ( includeAssets || !( c is Behaviour ) || ( (Behaviour)c ).m_enabled ) )
						found.Add( c );
			}
			return found;
		}

		internal static string PathOf( GameObject go )
		{
			Transform p = go.transform.parent;
			return (object)p == null ? go.name : PathOf( p.gameObject ) + "/" + go.name;
		}

		internal static void Added( Component c )
		{
			MonoBehaviour b = c as MonoBehaviour;
			if ( b == null || c.m_gameObject.m_isAsset )
				return;
			ms_behaviours.Add( b );
			if ( ms_deferDepth > 0 )
				ms_deferred.Add( b );
			else
				Refresh( b );
		}

		static void EndDefer( )
		{
			if ( --ms_deferDepth > 0 )
				return;
			while ( ms_deferred.Count > 0 )
			{
				MonoBehaviour[] batch = ms_deferred.ToArray( );
				ms_deferred.Clear( );
				foreach ( MonoBehaviour b in batch )
					Refresh( b );
			}
		}

		internal static void EnabledChanged( Behaviour b )
		{
			if ( b is MonoBehaviour && !b.m_gameObject.m_isAsset && ms_deferDepth == 0 )
				Refresh( (MonoBehaviour)b );
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity.
		static void Refresh( MonoBehaviour b )
		{
			if ( b.m_destroyed || b.m_gameObject.m_isAsset )
				return;
			bool active = b.m_gameObject.activeInHierarchy;
			if ( active && !b.m_awoken )
			{
				b.m_awoken = true;
				Invoke( b, "Awake", null );
				if ( b.m_destroyed )
					return;
				active = b.m_gameObject.activeInHierarchy;
			}
			bool enable = active && b.m_enabled;
			if ( enable == b.m_liveEnabled )
				return;
			b.m_liveEnabled = enable;
			Invoke( b, enable ? "OnEnable" : "OnDisable", null );
		}

		internal static void RefreshActivation( GameObject go )
		{
			if ( go.m_isAsset || ms_deferDepth > 0 )
				return;
			foreach ( Transform t in go.transform.GetComponentsInChildren<Transform>( true ) )
			{
				GameObject g = t.gameObject;
				bool now = g.activeInHierarchy;
				if ( now == g.m_liveActive )
					continue;
				g.m_liveActive = now;
				foreach ( Component c in g.m_components.ToArray( ) )
					if ( c is MonoBehaviour )
					{
						if ( !now )
							StopCoroutines( (MonoBehaviour)c, r => true );
						Refresh( (MonoBehaviour)c );
					}
			}
		}

		internal static void QueueDestroy( Object obj, float delay )
		{
			ms_destroyQueue.Add( new KeyValuePair<Object, float>( obj, Time.time + delay ) );
		}

		static void RunDestroyQueue( )
		{
			foreach ( KeyValuePair<Object, float> d in ms_destroyQueue.ToArray( ) )
				if ( Time.time >= d.Value )
				{
					ms_destroyQueue.Remove( d );
					if ( !d.Key.m_destroyed )
						DestroyNow( d.Key );
				}
		}

		internal static void DestroyNow( Object obj )
		{
			GameObject go = obj as GameObject;
			if ( go != null )
			{
				foreach ( Transform child in go.transform.m_children.ToArray( ) )
					DestroyNow( child.gameObject );
				for ( int i = go.m_components.Count - 1; i > 0; i-- )
					DestroyComponent( go.m_components[i] );
				if ( (object)go.transform.m_parent != null )
					go.transform.m_parent.m_children.Remove( go.transform );
				go.transform.m_destroyed = true;
				go.m_destroyed = true;
				ms_objects.Remove( go );
				ms_assets.Remove( go );
			}
			else if ( obj is Transform )
				Debug.LogError( "Destroying the transform component is not permitted." );
			else if ( obj is Component )
			{
				DestroyComponent( (Component)obj );
				( (Component)obj ).m_gameObject.m_components.Remove( (Component)obj );
			}
			else
				obj.m_destroyed = true;
		}

		static void DestroyComponent( Component c )
		{
			if ( c.m_destroyed )
				return;
			MonoBehaviour b = c as MonoBehaviour;
			if ( b != null )
			{
				if ( b.m_liveEnabled )
				{
					b.m_liveEnabled = false;
					Invoke( b, "OnDisable", null );
				}
				if ( b.m_awoken )
					Invoke( b, "OnDestroy", null );
				StopCoroutines( b, r => true );
				CancelInvokes( b, null );
				ms_behaviours.Remove( b );
				ms_deferred.Remove( b );
			}
			c.m_destroyed = true;
		}

		// ---- messages by name ----

		internal static MethodInfo FindMethod( Type type, string name )
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if ( ms_methods.TryGetValue( key, out m ) )
				return m;
			for ( Type t = type; t != null && t != typeof( MonoBehaviour ) && m == null; t = t.BaseType )
				foreach ( MethodInfo mi in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					if ( mi.Name == name && mi.GetParameters( ).Length <= 1 && !mi.IsGenericMethodDefinition )
					{
						m = mi;
						break;
					}
			ms_methods[key] = m;
			return m;
		}

		/// <summary>Calls a method by name as the engine's messages do; false when there is none.</summary>
		internal static bool Call( Component target, string name, object arg )
		{
			if ( FindMethod( target.GetType( ), name ) == null )
				return false;
			Invoke( target, name, arg );
			return true;
		}

		internal static object Invoke( Component target, string name, object arg )
		{
			MethodInfo m = FindMethod( target.GetType( ), name );
			if ( m == null )
				return null;
			ParameterInfo[] ps = m.GetParameters( );
			AnimationEvent ev = arg as AnimationEvent;
			if ( ev != null && ps.Length == 1 && ps[0].ParameterType != typeof( AnimationEvent ) )
				arg = ps[0].ParameterType == typeof( string ) ? ev.stringParameter : ps[0].ParameterType == typeof( float ) ? ev.floatParameter
					: ps[0].ParameterType == typeof( int ) ? (object)ev.intParameter : ev.objectReferenceParameter;
			// A method with one parameter called without a value gets the parameter type's default
			// here; the engine's SendMessage instead logs an error that the function requires a
			// parameter.
			object[] args = ps.Length == 0 ? null : new object[] { arg ?? ( ps[0].ParameterType.IsValueType ? Activator.CreateInstance( ps[0].ParameterType ) : null ) };
			try
			{
				return m.Invoke( target, args );
			}
			catch ( TargetInvocationException e )
			{
				Report( e.InnerException );
				return null;
			}
		}

		internal static void Report( Exception e )
		{
			Exceptions.Add( e );
			Debug.LogError( e.GetType( ).Name + ": " + e.Message + "\n" + e.StackTrace );
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine( MonoBehaviour owner, IEnumerator routine, string methodName )
		{
			if ( !owner.m_gameObject.activeInHierarchy )
			{
				Debug.LogError( "Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!" );
				return null;
			}
			Coroutine c = new Coroutine( owner, routine, methodName );
			ms_coroutines.Add( c );
			Advance( c );
			return c;
		}

		internal static void StopCoroutines( MonoBehaviour owner, Predicate<Coroutine> which )
		{
			foreach ( Coroutine c in ms_coroutines.ToArray( ) )
				if ( c.m_owner == (object)owner && which( c ) )
					Finish( c );
		}

		static void Finish( Coroutine c )
		{
			c.m_done = true;
			ms_coroutines.Remove( c );
		}

		static void Advance( Coroutine c )
		{
			while ( c.m_stack.Count > 0 )
			{
				IEnumerator top = c.m_stack.Peek( );
				bool more;
				try
				{
					more = top.MoveNext( );
				}
				catch ( Exception e )
				{
					Report( e );
					Finish( c );
					return;
				}
				if ( c.m_done )
					return;
				if ( !more )
				{
					c.m_stack.Pop( );
					continue;
				}
				object y = top.Current;
				if ( y is IEnumerator )
				{
					c.m_stack.Push( (IEnumerator)y );
					continue;
				}
				c.m_wait = y;
				c.m_frame = Time.frameCount + ( ms_inEndOfFrame ? 1 : 0 );
				if ( y is WaitForSeconds )
					c.m_resumeAt = Time.time + ( (WaitForSeconds)y ).m_seconds;
				return;
			}
			Finish( c );
		}

		static bool Ready( Coroutine c, bool endOfFrame )
		{
			object y = c.m_wait;
			if ( y is WaitForEndOfFrame )
				return endOfFrame && Time.frameCount >= c.m_frame;
			if ( endOfFrame )
				return false;
			if ( y is Coroutine )
				return ( (Coroutine)y ).m_done;
			if ( y is WWW )
				return ( (WWW)y ).isDone;
			if ( y is AsyncOperation )
				return ( (AsyncOperation)y ).isDone;
			if ( Time.frameCount <= c.m_frame )
				return false;
			return !( y is WaitForSeconds ) || Time.time >= c.m_resumeAt;
		}

		static void ResumeCoroutines( bool endOfFrame )
		{
			foreach ( Coroutine c in ms_coroutines.ToArray( ) )
			{
				if ( c.m_done )
					continue;
				if ( c.m_owner.m_destroyed || !c.m_owner.m_gameObject.activeInHierarchy )
					Finish( c );
				else if ( Ready( c, endOfFrame ) )
					Advance( c );
			}
		}

		// ---- invokes ----

		internal static void ScheduleInvoke( MonoBehaviour owner, string method, float delay, float repeat )
		{
			ms_invokes.Add( new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat } );
		}

		internal static void CancelInvokes( MonoBehaviour owner, string method )
		{
			ms_invokes.RemoveAll( i => i.owner == (object)owner && ( method == null || i.method == method ) );
		}

		static void RunInvokes( )
		{
			foreach ( Invocation i in ms_invokes.ToArray( ) )
			{
				if ( i.owner.m_destroyed )
				{
					ms_invokes.Remove( i );
					continue;
				}
				if ( Time.time < i.at || !ms_invokes.Contains( i ) )
					continue;
				if ( i.repeat < 0f )
					ms_invokes.Remove( i );
				else
					i.at += Mathf.Max( i.repeat, 0.0001f );
				Invoke( i.owner, i.method, null );
			}
		}

		// ---- scenes ----

		internal static AsyncOperation QueueLoad( string name, bool additive )
		{
			PendingLoad l = new PendingLoad { name = name, additive = additive, op = new AsyncOperation( ) };
			ms_loads.Add( l );
			return l.op;
		}

		internal static bool Loading { get { return ms_loads.Count > 0; } }

		static void RunLoads( )
		{
			while ( ms_loads.Count > 0 )
			{
				PendingLoad l = ms_loads[0];
				ms_loads.RemoveAt( 0 );
				// Plain and asynchronous loads both finish here at once, at the end of the frame
				// that queued them; the engine loads an asynchronous one in the background while
				// later frames run.
				LoadNow( l.name, l.additive );
				l.op.m_done = true;
			}
		}

		/// <summary>Loads a registered scene at once, as the end of a frame does after Application.LoadLevel.</summary>
		public static void LoadNow( string name, bool additive = false )
		{
			Action build;
			if ( !ms_scenes.TryGetValue( name, out build ) )
			{
				Debug.LogError( "Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings." );
				return;
			}
			Debug.Log( "Loading level " + name + ( additive ? " (additive)" : "" ) );
			if ( !additive )
			{
				foreach ( GameObject go in ms_objects.ToArray( ) )
					if ( !go.m_destroyed && (object)go.transform.parent == null && !go.m_keepOnLoad )
						DestroyNow( go );
				Application.m_loadedLevelName = name;
				Time.LevelLoaded( );
			}
			Build( build );
			if ( !additive )
				foreach ( MonoBehaviour b in ms_behaviours.ToArray( ) )
					if ( !b.m_destroyed && b.m_gameObject.activeInHierarchy )
						Invoke( b, "OnLevelWasLoaded", LevelIndex( name ) );
		}

		/// <summary>Sends a message to every live behaviour, as the engine does for application events.</summary>
		public static void SendToAll( string method, object arg = null )
		{
			foreach ( MonoBehaviour b in ms_behaviours.ToArray( ) )
				if ( !b.m_destroyed && b.m_awoken )
					Call( b, method, arg );
		}

		// ---- Instantiate ----

		internal static Object Clone( Object original, Vector3? position, Quaternion? rotation )
		{
			if ( original == null )
				throw new ArgumentException( "The Object you want to instantiate is null." );
			GameObject src = original as GameObject ?? ( original is Component ? ( (Component)original ).m_gameObject : null );
			if ( src == null )
			{
				Object copy = (Object)CopyObject( original );
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>( );
			GameObject root;
			ms_deferDepth++;
			try
			{
				root = CloneTree( src, map );
				foreach ( KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>( map ) )
					if ( pair.Key is Component && !( pair.Key is Transform ) )
						CopyFields( pair.Key, pair.Value, map, pair.Key.GetType( ).Assembly == typeof( Engine ).Assembly );
				root.name = src.name + "(Clone)";
				if ( position.HasValue )
				{
					root.transform.position = position.Value;
					root.transform.rotation = rotation.Value;
				}
			}
			finally
			{
				EndDefer( );
			}
			return original is Component ? (Object)map[original] : root;
		}

		static GameObject CloneTree( GameObject src, Dictionary<object, object> map )
		{
			GameObject go = new GameObject( src.name );
			map[src] = go;
			map[src.transform] = go.transform;
			go.tag = src.tag;
			go.layer = src.layer;
			go.isStatic = src.isStatic;
			go.m_activeSelf = src.m_activeSelf;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach ( Component c in src.m_components )
			{
				if ( c is Transform || c.m_destroyed )
					continue;
				Component copy = (Component)Activator.CreateInstance( c.GetType( ) );
				copy.m_gameObject = go;
				go.m_components.Add( copy );
				map[c] = copy;
				Added( copy );
			}
			foreach ( Transform child in src.transform.m_children )
			{
				GameObject childCopy = CloneTree( child.gameObject, map );
				childCopy.transform.m_parent = go.transform;
				go.transform.m_children.Add( childCopy.transform );
			}
			return go;
		}

		static readonly HashSet<Type> ms_baseTypes = new HashSet<Type> { typeof( Object ), typeof( Component ), typeof( Behaviour ), typeof( MonoBehaviour ) };

		// Copies what the engine serializes: public and [SerializeField] fields of a script, every field of an engine component.
		static void CopyFields( object from, object to, Dictionary<object, object> map, bool allFields )
		{
			for ( Type t = from.GetType( ); t != null && !ms_baseTypes.Contains( t ) && t != typeof( object ); t = t.BaseType )
				foreach ( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
				{
					if ( f.IsInitOnly || f.IsNotSerialized )
						continue;
					if ( !allFields && !f.IsPublic && f.GetCustomAttributes( typeof( SerializeField ), true ).Length == 0 )
						continue;
					object value = f.GetValue( from );
					object copy;
					if ( CopyValue( value, f.FieldType, map, allFields, out copy ) )
						f.SetValue( to, copy );
				}
			if ( from is Behaviour )
				( (Behaviour)to ).m_enabled = ( (Behaviour)from ).m_enabled;
		}

		static bool CopyValue( object value, Type type, Dictionary<object, object> map, bool allFields, out object copy )
		{
			copy = value;
			if ( value == null || type.IsPrimitive || type.IsEnum || value is string )
				return true;
			object mapped;
			if ( value is Object )
			{
				if ( map.TryGetValue( value, out mapped ) )
					copy = mapped;
				return true;
			}
			if ( type.IsValueType )
				return true;
			Type vt = value.GetType( );
			if ( vt.IsArray )
			{
				Array src = (Array)value, dst = Array.CreateInstance( vt.GetElementType( ), src.Length );
				for ( int i = 0; i < src.Length; i++ )
				{
					object e;
					CopyValue( src.GetValue( i ), vt.GetElementType( ), map, allFields, out e );
					dst.SetValue( e, i );
				}
				copy = dst;
				return true;
			}
			if ( vt.IsGenericType && vt.GetGenericTypeDefinition( ) == typeof( List<> ) )
			{
				IList src = (IList)value, dst = (IList)Activator.CreateInstance( vt );
				foreach ( object item in src )
				{
					object e;
					CopyValue( item, vt.GetGenericArguments( )[0], map, allFields, out e );
					dst.Add( e );
				}
				copy = dst;
				return true;
			}
			if ( vt.IsSerializable && !typeof( Delegate ).IsAssignableFrom( vt ) && !( value is IDictionary ) )
			{
				copy = CopyObject( value );
				return true;
			}
			return false;
		}

		// A new instance of a [Serializable] class or engine asset with its fields copied.
		static object CopyObject( object value )
		{
			Type type = value.GetType( );
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject( type );
			// Every field is copied, private and non-serialized ones included; for a
			// [Serializable] script class the engine copies only its public and [SerializeField]
			// fields.
			for ( Type t = type; t != null && t != typeof( object ); t = t.BaseType )
				foreach ( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
				{
					object c;
					// Each field gets a fresh, empty map, so a reference inside a copied
					// [Serializable] object or asset still points at the original object; the
					// engine remaps such references to the clones made by the same Instantiate.
					if ( CopyValue( f.GetValue( value ), f.FieldType, new Dictionary<object, object>( ), true, out c ) )
						f.SetValue( copy, c );
				}
			if ( copy is Object )
				( (Object)copy ).m_id = Object.NextId( );
			return copy;
		}
	}
}
