using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays some music
/// </summary>
public class MusicControl : MonoBehaviour {
	public AudioClip[] m_music;
	Queue<AudioClip> m_trackList = new Queue<AudioClip>();
	public AudioClip m_endMusic;
	
	public float m_silentTime;
	
	public float m_timeToEndMusic;
	
	float m_timer = 0;
	float m_endTimer = 0;
	
	// Use this for initialization
	void Start() 
	{
		//randomize the list
		for (int i = 0; i < m_music.Length; i++)
		{
			int k = Random.Range(0, m_music.Length);
			while (m_music[k] == null)
				k = (k+1) % m_music.Length;
			//add to queue
			m_trackList.Enqueue(m_music[k]);
			//make sure no dupes
			m_music[k] = null;
		}
		
		PlayNextTrack();

		// Applies the music option straight away, pausing the track just started if music is off.
		MusicSettingChanged();
	}
	
	void PlayNextTrack()
	{
		//store our current tracking
		AudioClip currentTrack = m_trackList.Dequeue();
		
		//play track
		audio.clip = currentTrack;
		
		//enque the track
		m_trackList.Enqueue(currentTrack);
		
		audio.Play();
		// Loop is off so the clip finishes and the silence timer below can start the next one.
		audio.loop = false;
		
		m_timer = 0.0f;
	}
	
	public void MusicSettingChanged()
	{
		if(OptionsHandler.m_bMusicOn)
		{
			if(!audio.isPlaying)
				audio.Play();
		}
		else
		{
			audio.Pause();
		}
	}
	
	void OnEnable()
	{
		OptionsHandler.sMusicSettingChanged += MusicSettingChanged;
	}
	
	void OnDisable()
	{
		OptionsHandler.sMusicSettingChanged -= MusicSettingChanged;
	}

	
	// Update is called once per frame
	void Update () 
	{
		if(!OptionsHandler.m_bMusicOn)
		{
			return;
		}
		
		if(GameManager.Instance != null && GameManager.Instance.GameOver)
		{
			// Fades by one volume unit per second, so from full volume the fade takes about a
			// second. An m_endTimer of zero means the fade has not finished yet.
			if(audio.isPlaying && m_endTimer == 0)
			{
				//make the music 'fade' out
				audio.volume -= Time.deltaTime * 1.0f;
				if(audio.volume <= 0.0f)
				{
					m_endTimer = JALVANEXTime.realtimeSinceStartup;
					if(audio.isPlaying)
					{
						audio.Stop();
					}
				}
			}
			else if(JALVANEXTime.realtimeSinceStartup - m_endTimer > m_timeToEndMusic)
			{
				Debug.Log("END MUSIC");
				//ok we should play the end music
				audio.volume = 1.0f;
				audio.clip = m_endMusic;
				audio.Play();
				
				//we're done
				this.enabled = false;
			}
		}
		
		// Leaves a gap of m_silentTime seconds between tracks.
		if(!audio.isPlaying)
		{
			//keep track of time
			//play silence for X seconds
			m_timer += Time.deltaTime;
			
			
						//if we're at the time, queue a new song
						if(m_timer >= m_silentTime)
			{
				PlayNextTrack();
			}
		}
	}
}
