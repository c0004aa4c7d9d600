/*
 * Each frame checks whether the legacy particle emitter, any child particle system or the audio
 * source is still active, and when none is, it deactivates the object tree or destroys the object.
 */
using UnityEngine;

public class FXKeepAliveWithSound : MonoBehaviour
{
    public bool m_bOnlyDisable;

    ParticleSystem[] m_systems;

	void Awake()
	{
		m_systems = GetComponentsInChildren<ParticleSystem>();
	}

	// Update is called once per frame
	void Update () 
	{
		if(particleEmitter!=null)
		{
			// With sound on, an emitting emitter loses its auto-destruct and stops emitting, so
			// this script decides when the object ends; with sound off, the script disables
			// itself.
			if(particleEmitter.emit==true)
			{
                if (OptionsHandler.m_bSfxOn)
                {
                    ParticleAnimator pa = GetComponent<ParticleAnimator>();
                    if (pa != null && pa.autodestruct)
                    {
                        pa.autodestruct = false;
                        particleEmitter.emit = false;
                    }
                }
                else
                    enabled = false;

				return;
			}
			else if(particleEmitter.particleCount>0)
				return;
		}
		
		if (m_systems != null)
		{
			foreach (ParticleSystem p in m_systems)
			{
				if (p.IsAlive())
					return;
			}
		}

		if(audio!=null && audio.isPlaying && OptionsHandler.m_bSfxOn)
			return;
		
		if(m_bOnlyDisable)
            gameObject.SetActiveRecursively(false);
		else
			Destroy(gameObject);
		
		return;
	}
}
