/*
 * Counts up from enable, turns the emitter on or spawns a copy when the timer crosses
 * m_timeToEnable, turns it off when it crosses m_timeToDisable, and disables itself once past
 * both.
 */
using UnityEngine;

public class FXTimedEmitEnable : MonoBehaviour {
	public ParticleEmitter m_emitter;
	public float m_timeToEnable;
	public float m_timeToDisable;
	public bool m_bInstantiate;
	
	float m_timer = 0;
	ParticleEmitter m_emitterInst;
	// Use this for initialization
	void Start () {
		if(m_emitter==null)
		{
			m_emitter = GetComponent<ParticleEmitter>();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		if(m_timer < Mathf.Max(m_timeToEnable, m_timeToDisable))
		{
			float p = m_timer;
			m_timer+=Time.deltaTime;
			// Disable is checked first, so if both times are crossed in one frame, the enable step
			// is skipped.
			if(m_timer>=m_timeToDisable && p<m_timeToDisable)
			{
				m_emitter.emit = false;
			}
			else if(m_timer>=m_timeToEnable && p<m_timeToEnable)
			{
				if(m_bInstantiate)
				{
					Instantiate(m_emitter, transform.position, transform.rotation);
				}
				else
				{
					m_emitter.emit = true;
				}
			}
		}
		else
		{
			enabled = false;
		}
	}
}
