/*
 * Fades the renderer's material colour toward m_endColor (DimOn) or m_startColor (DimOff) over
 * m_dimSpeed seconds of real time. Fading out deactivates the object at the end. Starting either
 * fade stops the other by name; the string form lets StopCoroutine find a coroutine started by
 * name. numOn is a counter kept by UIScreenDimEnabler.
 */
using UnityEngine;
using System.Collections;

public class UIScreenDim : MonoBehaviour
{
	public Material m_greyDimMat;
	
	public float m_dimSpeed;

	public Color m_endColor;
	public Color m_startColor;
	
	public int numOn = 0;
	
	public bool m_gameStarted = false;
    
	
	void Start () 
	{
	}

	void Update () 
	{
	}

	public void DimOn()
	{
		if (!m_gameStarted)
			m_gameStarted = true;
		StopCoroutine ("LerpMatAlphaOff");
		StartCoroutine("LerpMatAlphaOn");
	}
	
	public void DimOff()
	{
		// Coroutines cannot start on an inactive object, so an already hidden dimmer is left
		// alone.
		if (transform.gameObject.active)
		{
			StopCoroutine ("LerpMatAlphaOn");
			StartCoroutine("LerpMatAlphaOff");
		}
	}
	
	public IEnumerator LerpMatAlphaOn()
	{
		float realtime = JALVANEXTime.realtimeSinceStartup;
		Debug.Log("turning dimmer on");
		float t = 0;
		float rate = 1 / m_dimSpeed;
		// t grows with real time, so the fade ignores the time scale. With m_dimSpeed 0.5, rate is
		// 2 and t reaches 1 after 0.5 s. Lerping from the current colour with a rising t means the
		// last frame lands on the target.
		while( t < 1.0f )
		{
			t = (JALVANEXTime.realtimeSinceStartup-realtime)*rate;
			transform.renderer.material.color = Color.Lerp(transform.renderer.material.color, m_endColor, t);
			yield return null;
		}
	}
    
	public IEnumerator LerpMatAlphaOff()
	{
		float realtime = JALVANEXTime.realtimeSinceStartup;
		Debug.Log("turning dimmer off");
		float t = 0;
		float rate = 1 / m_dimSpeed;
		while( t < 1.0f )
		{
			t = (JALVANEXTime.realtimeSinceStartup-realtime)*rate;
			transform.renderer.material.color = Color.Lerp(transform.renderer.material.color, m_startColor, t);
			yield return null;
		}
		if (t >= 1.0f)
		{
			gameObject.active = false;
		}
	}
	
}
