using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Helpers for the scene and prefab builders: what the engine's editor would have put in a scene,
/// as blank placeholders for the art.
/// </summary>
public static class Build
{
	static readonly Assembly ms_game = typeof( GameManager ).Assembly;

	public static GameObject Obj( string name, Transform parent = null )
	{
		GameObject go = new GameObject( name );
		if ( parent != null )
		{
			go.transform.parent = parent;
			go.layer = parent.gameObject.layer;
		}
		return go;
	}

	public static T Add<T>( string name, Transform parent = null ) where T : Component
	{
		return Obj( name, parent ).AddComponent<T>( );
	}

	public static Transform Place( string name, Transform parent, float x, float y, float z = 0f )
	{
		Transform t = Obj( name, parent ).transform;
		t.localPosition = new Vector3( x, y, z );
		return t;
	}

	/// <summary>
	/// Gives every inspector field of c that is still empty a blank placeholder named after the
	/// field: a child object with the field's component, an empty array, a blank texture or clip,
	/// an asset object for a prefab. The placeholders' own fields are filled the same way.
	/// </summary>
	public static T Fill<T>( T c, int depth = 2 ) where T : Component
	{
		for ( Type t = c.GetType( ); t != null && t.Assembly == ms_game; t = t.BaseType )
			foreach ( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly ) )
			{
				if ( f.IsInitOnly || f.IsNotSerialized || f.IsDefined( typeof( HideInInspector ), true ) )
					continue;
				object value = f.GetValue( c );
				if ( f.FieldType == typeof( LocalizedString ) && value == null )
					f.SetValue( c, new LocalizedString( f.Name ) );
				else if ( f.FieldType.IsArray && value == null )
					f.SetValue( c, Array.CreateInstance( f.FieldType.GetElementType( ), 0 ) );
				else if ( typeof( UnityEngine.Object ).IsAssignableFrom( f.FieldType ) && (UnityEngine.Object)value == null )
					f.SetValue( c, Placeholder( f.FieldType, f.Name, c.transform, depth ) );
			}
		return c;
	}

	static UnityEngine.Object Placeholder( Type type, string name, Transform parent, int depth )
	{
		if ( type == typeof( GameObject ) )
			return name.ToLowerInvariant( ).Contains( "prefab" ) ? Engine.Asset( ( ) => new GameObject( name ) ) : Obj( name, parent );
		if ( type == typeof( Transform ) )
			return Obj( name, parent ).transform;
		if ( typeof( Component ).IsAssignableFrom( type ) )
		{
			if ( type.IsAbstract )
				return null;
			Component c = Obj( name, parent ).AddComponent( type );
			if ( depth > 0 && type.Assembly == ms_game )
				Fill( c, depth - 1 );
			return c;
		}
		if ( type == typeof( Texture2D ) || type == typeof( Texture ) )
			return new Texture2D( 8, 8 ) { name = name };
		if ( type == typeof( AudioClip ) )
			return new AudioClip( name, 1f );
		if ( type == typeof( Material ) )
			return new Material( (Shader)null ) { name = name };
		return null;
	}

	/// <summary>A resource loaded by path: a prefab built once as an asset.</summary>
	public static void Prefab( string path, Func<GameObject> build )
	{
		Engine.RegisterResource( path, build );
	}

	/// <summary>The text file under the program's Resources folder.</summary>
	public static TextAsset Text( string path )
	{
		return (TextAsset)Resources.Load( path, typeof( TextAsset ) );
	}
}
