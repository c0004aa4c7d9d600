// The game's own interface (not part of the UI toolkit): its copy of the toolkit's UIButton calls it on a press; it lives here because UIButton refers to it.
public interface IUIButtonResponder
{
	void OnUIButtonPressed( int buttonID );
}
