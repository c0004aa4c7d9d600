/*
 * After each enable, lowers the audio volume linearly from full to zero over m_fadeTime, then
 * stops playback and disables itself; with 2 seconds, the volume is 0.5 after 1.
 */
using UnityEngine;

public class SFXFadeOut : MonoBehaviour
{
    public float m_fadeTime;

    float m_timer;

    // Use this for initialization
    void Start()
    {
        
    }

    void OnEnable()
    {
        m_timer = 0.0f;
    }
	
    // Update is called once per frame
    void Update()
    {
        m_timer += Time.deltaTime;

        if (audio == null)
            return;

        audio.volume = 1.0f - m_timer/m_fadeTime;

        if (audio.volume <= 0.0f)
        {
            if(audio.isPlaying)
                audio.Stop();
            enabled = false;
        }
    }
}
