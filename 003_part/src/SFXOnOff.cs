/*
 * Plays the audio source at Start only if the option for its type, effects or music, is on.
 */
using UnityEngine;

public class SFXOnOff : MonoBehaviour {
	
	public enum eType {
		SFX,
		MUSIC
	}
	
	public eType m_type;

	// Use this for initialization
	void Start () {
		
        if (    (m_type == eType.SFX && OptionsHandler.m_bSfxOn)
            ||  (m_type == eType.MUSIC && OptionsHandler.m_bMusicOn)
            )
		{
			audio.Play();	
		}
	}
}
