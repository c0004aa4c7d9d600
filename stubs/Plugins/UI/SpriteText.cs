// Stand-in for the UI toolkit's SpriteText: a text label that keeps its text, colour, hidden state and clipping; nothing is drawn.
using UnityEngine;

[RequireComponent( typeof( MeshRenderer ) )]
public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	[SerializeField] bool m_hidden;
	[SerializeField] bool m_clipped;
	[SerializeField] Rect3D m_clippingRect;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor( value ); }
	}

	// The toolkit builds its mesh here; there is none, so calling it early (as the game does) changes nothing.
	public void Start( )
	{
	}

	public void SetColor( Color c )
	{
		color = c;
	}

	// Hiding turns the renderer off, as the toolkit does.
	public void Hide( bool tf )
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
}
