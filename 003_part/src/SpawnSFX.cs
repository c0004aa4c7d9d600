/*
 * At Start, if sound effects are on, plays m_sfx from a new object at this position; a non-looping
 * sound also gets FXKeepAliveWithSound, so its object is removed after playback ends.
 */
using UnityEngine;

public class SpawnSFX : MonoBehaviour {

	public AudioClip m_sfx;
	public bool m_bLooping = false;
	public bool m_bWaitForCurrentSfxComplete;
	
	// Use this for initialization
	void Start () {

        if (!OptionsHandler.m_bSfxOn)
            return;

		GameObject go = new GameObject();
		go.transform.position = transform.position;
		AudioSource src = go.AddComponent<AudioSource>();
		src.clip = m_sfx;
		if(m_bWaitForCurrentSfxComplete)
			src.Play((ulong)(44100*src.clip.length));
		else
			src.Play();
		
		src.loop = m_bLooping;
		if(!m_bLooping)
			go.AddComponent<FXKeepAliveWithSound>();
	}
}
