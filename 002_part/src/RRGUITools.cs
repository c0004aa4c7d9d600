/*
 * Converts between world, screen and a HUD space whose origin is the screen centre, with y running
 * from 100 at the top to -100 at the bottom and x scaled by the aspect ratio. Screen positions
 * passed to and returned from the HUD methods have y measured downward from the top.
 */
using UnityEngine;

public class RRGUITools 
{
	public static Vector3 WorldToHUDPosition (Vector3 pos)
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint (pos);
		// Flips the camera's bottom-up y to the top-down y that ScreenToHUDPosition expects.
		screenPos.y = Camera.main.pixelHeight - screenPos.y;
		return ScreenToHUDPosition(screenPos);
	}
	
	public static Vector3 ScreenToHUDPosition (Vector3 screenPos)
	{
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		// For example, on 1920x1080 the screen centre maps to (0,0) and the right edge to x ≈
		// 177.8.
		return new Vector3((screenPos.x / Screen.width - 0.5f) * 200 * aspectRatio, 
		                  (-screenPos.y / Screen.height + 0.5f) * 200, 1);
	}
	
	public static Vector3 HUDToScreenPosition (Vector3 hudPos)
	{
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		return new Vector3((hudPos.x / (200 * aspectRatio) + 0.5f) * Screen.width,
		                   (hudPos.y / 200 - 0.5f) * -(float)Screen.height, 
		                   1);
	}
    
    public static Vector3 CameraToCameraPosition(Vector3 pos, Camera fromCamera, Camera toCamera)
    {
        pos = fromCamera.WorldToScreenPoint(pos);
        return toCamera.ScreenToWorldPoint(pos);
    }
}
