// Stand-in for the UI toolkit's sprites (SpriteRoot, SimpleSprite, AutoSpriteBase, PackedSprite): they keep their size, colour, hidden state, clipping and the animation last played; nothing is drawn.
using System;
using UnityEngine;

[RequireComponent( typeof( MeshRenderer ) )]
public class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Color color = Color.white;
	[SerializeField] bool m_hidden;
	[SerializeField] bool m_clipped;
	[SerializeField] Rect3D m_clippingRect;

	public virtual void SetColor( Color c )
	{
		color = c;
	}

	// Hiding turns the renderer off, as the toolkit does.
	public virtual void Hide( bool tf )
	{
		m_hidden = tf;
		Renderer r = GetComponent<Renderer>( );
		if ( r != null )
			r.enabled = !tf;
	}

	public bool IsHidden( )
	{
		return m_hidden;
	}

	public bool Clipped
	{
		get { return m_clipped; }
		set { m_clipped = value; }
	}

	public Rect3D ClippingRect
	{
		get { return m_clippingRect; }
		set
		{
			m_clippingRect = value;
			m_clipped = true;
		}
	}

	// One pixel is one unit here.
	public void SetPixelDimensions( int w, int h )
	{
		width = w;
		height = h;
	}

	// The four corners in local space, centred: top-left, bottom-left, bottom-right, top-right.
	public Vector3[] GetVertices( )
	{
		float x = width * 0.5f, y = height * 0.5f;
		return new Vector3[] { new Vector3( -x, y, 0f ), new Vector3( -x, -y, 0f ), new Vector3( x, -y, 0f ), new Vector3( x, y, 0f ) };
	}
}

public class SimpleSprite : SpriteRoot
{
}

// One animation of a sprite.
[Serializable]
public class UVAnimation
{
	public float framerate = 15f;
}

public class AutoSpriteBase : SpriteRoot
{
	public UVAnimation[] animations = new UVAnimation[0];
	[SerializeField] string m_curAnimName;
	[SerializeField] int m_curFrame;

	/// <summary>Name of the animation last played (null before any).</summary>
	public string CurAnimName { get { return m_curAnimName; } }

	/// <summary>Frame the last animation was started at.</summary>
	public int CurFrame { get { return m_curFrame; } }

	public void PlayAnim( string name )
	{
		PlayAnim( name, 0 );
	}

	public void PlayAnim( string name, int frame )
	{
		m_curAnimName = name;
		m_curFrame = frame;
	}

	// A sprite built without authored animations gets blank ones up to the index asked for.
	public UVAnimation GetAnim( int index )
	{
		if ( index >= animations.Length )
			Array.Resize( ref animations, index + 1 );
		if ( animations[index] == null )
			animations[index] = new UVAnimation( );
		return animations[index];
	}
}

public class PackedSprite : AutoSpriteBase
{
}
