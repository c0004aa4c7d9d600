// Stand-in for the engine's UnityEngine.Object: names, destruction at the end of the frame, and the
// engine's rule that a destroyed object compares equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { DontSave = 4, HideAndDontSave = 13 }

	public class Object
	{
		static int ms_nextId = 1;
		internal int m_id = NextId( );
		string m_name = "";
		internal bool m_destroyed;

		public string name
		{
			get { return this is Component ? ( (Component)this ).m_gameObject.m_name : m_name; }
			set { if ( this is Component ) ( (Component)this ).m_gameObject.m_name = value; else m_name = value; }
		}
		public HideFlags hideFlags { get; set; }
		internal static int NextId( ) { return ms_nextId++; }
		public int GetInstanceID( ) { return m_id; }

		static bool IsNull( Object o ) { return ( (object)o ) == null || o.m_destroyed; }

		public static bool operator ==( Object a, Object b )
		{
			if ( IsNull( a ) || IsNull( b ) )
				return IsNull( a ) && IsNull( b );
			return ReferenceEquals( a, b );
		}

		public static bool operator !=( Object a, Object b ) { return !( a == b ); }
		public static implicit operator bool( Object o ) { return !IsNull( o ); }
		public override bool Equals( object other ) { return other is Object ? this == (Object)other : other == null && m_destroyed; }
		public override int GetHashCode( ) { return m_id; }
		public override string ToString( ) { return name + " (" + GetType( ).FullName + ")"; }

		public static void Destroy( Object obj ) { Destroy( obj, 0f ); }
		public static void Destroy( Object obj, float t ) { if ( !IsNull( obj ) ) Engine.QueueDestroy( obj, t ); }
		public static void DestroyImmediate( Object obj ) { if ( !IsNull( obj ) ) Engine.DestroyNow( obj ); }

		public static void DontDestroyOnLoad( Object target )
		{
			GameObject go = target as GameObject ?? ( target is Component ? ( (Component)target ).gameObject : null );
			if ( go != null )
				go.transform.root.gameObject.m_keepOnLoad = true;
		}

		public static Object Instantiate( Object original ) { return Engine.Clone( original, null, null ); }
		public static Object Instantiate( Object original, Vector3 position, Quaternion rotation ) { return Engine.Clone( original, position, rotation ); }
		public static T Instantiate<T>( T original ) where T : Object { return (T)Engine.Clone( original, null, null ); }

		public static Object FindObjectOfType( Type type )
		{
			Object[] all = FindObjectsOfType( type );
			return all.Length > 0 ? all[0] : null;
		}

		// An array of the type asked for, as the engine's is, so that callers may cast it.
		public static Object[] FindObjectsOfType( Type type )
		{
			List<Object> found = Engine.FindLive( type, false );
			Object[] all = (Object[])Array.CreateInstance( type, found.Count );
			found.CopyTo( all );
			return all;
		}
		public static T FindObjectOfType<T>( ) where T : Object { return (T)FindObjectOfType( typeof( T ) ); }
		public static T[] FindObjectsOfType<T>( ) where T : Object { return Engine.FindLive( typeof( T ), false ).ConvertAll( o => (T)o ).ToArray( ); }
	}

	// Inspector attributes: no inspector here, they only have to exist.
	[AttributeUsage( AttributeTargets.Field )] public sealed class SerializeField : Attribute { }
	[AttributeUsage( AttributeTargets.Field )] public sealed class HideInInspector : Attribute { }

	/// <summary>
	/// This attribute takes only one required type. Unity's also has constructors for two and three
	/// types, which fill m_Type1 and m_Type2, so AddComponent here adds just the one.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent( Type requiredComponent ) { m_Type0 = requiredComponent; }
	}
}
