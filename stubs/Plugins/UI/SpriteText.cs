// Stand-in for the UI toolkit's SpriteText: a text label that keeps its text, colour, hidden state and clipping; nothing is drawn.
using UnityEngine;

public class SpriteText : SpriteRoot
{
	public string text = "";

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
}
