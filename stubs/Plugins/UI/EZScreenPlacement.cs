// Stand-in for the UI toolkit's EZScreenPlacement: keeps the camera an object is placed against; nothing is placed on screen.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	public Camera renderCamera;

	// The toolkit re-places the object against its camera (the main one when none is set).
	public void SetCamera( )
	{
		if ( renderCamera == null )
			renderCamera = Camera.main;
	}
}
