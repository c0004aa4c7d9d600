/*
 * Lets one camera render with its own fog: OnPreRender copies these values into the global
 * RenderSettings, and OnPostRender restores only the saved on/off state, so the other fog values
 * stay as this camera set them.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraControlFog : MonoBehaviour 
{
	public bool enableFog = true;
	
	public Color fogColor = Color.white;
	public float fogDensity;
	public float fogStartDistance;
	public float fogEndDistance;
	public FogMode fogMode;
	
	bool previousFogState;
	
	void OnPreRender()
	{
		previousFogState = RenderSettings.fog;
		
		RenderSettings.fog = enableFog;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogEndDistance = fogEndDistance;
		RenderSettings.fogStartDistance = fogStartDistance;
		RenderSettings.fogMode = fogMode;
	}
	
	void OnPostRender()
	{
		RenderSettings.fog = previousFogState;
	}
	
}
