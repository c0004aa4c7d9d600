/*
 * Reference-counts the panels that use a screen dimmer. Each panel enable activates the dimmer,
 * increments numOn and dims. Disabling fades it out only for the last holder, and numOn is changed
 * only once the dimmer has started.
 */
using UnityEngine;

public class UIScreenDimEnabler : MonoBehaviour
{
	public UIScreenDim screenDimmer;

	void Start () 
	{
	}

	void Update () 
	{
	}
	
	public void OnPanelEnable()
	{
		if (screenDimmer!=null)
		{
			if (screenDimmer.gameObject.active==false)
			{
				screenDimmer.gameObject.active = true;
			}
			screenDimmer.numOn++;
			screenDimmer.DimOn();
		}
	}
	
	public void OnDisable()
	{
		if (screenDimmer!=null)
		{
		  // The count is checked before the decrement, so the holder at 1 triggers the fade.
		  if (screenDimmer.numOn<=1 && screenDimmer.m_gameStarted==true)
		  {
              screenDimmer.DimOff();
		  }
		  if (screenDimmer.m_gameStarted==true)
		  {
			  screenDimmer.numOn--;
		  }
		}
	}
}
