/*
 * On each enable, plays a random clip from m_SoundSelection if sound effects are on; otherwise it
 * stops any playing audio.
 */
using UnityEngine;

public class RandomizeSound : MonoBehaviour {
	
	public AudioClip[] m_SoundSelection;

    void OnEnable() {
        if (audio == null)
            return;

        if (!OptionsHandler.m_bSfxOn)
        {
            if (audio.isPlaying)
                audio.Stop();
            return;
        }

		audio.clip = m_SoundSelection[Random.Range(0, m_SoundSelection.Length)];
        audio.Play();
    }
}
