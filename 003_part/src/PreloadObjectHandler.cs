/*
 * Keeps an object inert for a moment and then removes it. Awake disables every other script and
 * audio source on it and its children, and Update destroys it on its third call.
 */
using UnityEngine;

public class PreloadObjectHandler : MonoBehaviour
{
	void Awake()
	{
		MonoBehaviour[] mb = GetComponentsInChildren<MonoBehaviour>();
		
		foreach (MonoBehaviour component in mb)
		{
			if (component != this)
			{
				component.enabled = false;
			}
		}

		AudioSource[] asrc = GetComponentsInChildren<AudioSource>();
	
		foreach (AudioSource component in asrc)
		{
			component.enabled = false;
		}
	}
	
	int howmany = 0;
	void Update()
	{
		howmany++;
		
		if (howmany > 2)
		{
			GameObject.Destroy(gameObject);
		}
	}
}
