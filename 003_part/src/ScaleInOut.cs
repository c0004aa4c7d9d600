/*
 * Scales a renderer's object in or out with a bounce, after an optional random delay, and disables
 * itself when done. Show starts a transition by resetting m_timer, which counts down through a
 * scale phase from m_scaleTime to 0 and a bounce phase. Reset sets the starting state from the
 * visibility flags.
 */
using System;
using UnityEngine;

// used on gameobjects with renderers

public class ScaleInOut : MonoBehaviour {
	
	public bool m_bStartVisible = false;
	float m_delayTimer = 0;
	public float m_randomDelay = 0.1f;
	float m_timer = 0;
	public float m_scaleTime = 0.25f;
	public float m_bounceTime = 0.05f;
	public float m_bounceAmount = 0.1f;
	
	bool m_bScalingIn = false;
    public bool m_bControlActive = false;

    public bool m_bStartupAnim = false;
	
	// Use this for initialization
	void  Awake () 
	{
		Reset();
	}
	
	// Update is called once per frame
	void Update()
	{
		if(m_delayTimer>0)
		{
			m_delayTimer-=Time.deltaTime;
			if(m_delayTimer<=0)
			{
				DelayedStart();
			}
			else
				return;
		}
		

		// When showing, the lerp runs from m_scaleTime down to 0 and then the bounce runs until
		// -m_bounceTime; when hiding, the timer starts m_bounceTime above m_scaleTime, so the
		// bounce comes first and the lerp follows, down to 0.
		if(m_timer>-m_bounceTime)
		{
			m_timer-=Time.deltaTime;
			float s;
			if((m_bScalingIn && m_timer<=-m_bounceTime)
                || (!m_bScalingIn && m_timer<=0))
			{
                if (m_bControlActive)
                    gameObject.active = m_bScalingIn;
				renderer.enabled = m_bScalingIn;
				s = 1.0f;
				enabled = false;
			}
			else if(m_timer>=0 && m_timer<=m_scaleTime)
			{
				if(m_bScalingIn)
					s = Mathf.Lerp(1.0f, 0.01f, m_timer/m_scaleTime);
				else
					s = Mathf.Lerp(0.01f, 1.0f, m_timer/m_scaleTime);
			}
			else
			{
				// Sine of 0..pi gives a single overshoot bump, peaking at 1 + m_bounceAmount; a
				// hide's bounce runs above m_scaleTime, so it is shifted down by it.
				s = Mathf.Sin(Mathf.Abs((m_timer > m_scaleTime ? m_timer - m_scaleTime : m_timer)/m_bounceTime)*Mathf.PI)*m_bounceAmount + 1;
			}
			
			transform.localScale = new Vector3(s, s, s);
		}
	}
	
	void DelayedStart()
	{
		renderer.enabled = true;
	}
	
	public void OverrideDelay(float amount)
	{
		m_delayTimer = amount;
	}
	
	public void Reset()
	{
		if (m_bStartupAnim)
		{
			m_bScalingIn = m_bStartVisible;
			// Show is passed the opposite of the flag just set, so the startup animation always
			// begins a transition.
			Show(!m_bStartVisible);
		}
		else if (!m_bStartVisible)
		{
            if (m_bControlActive)
                gameObject.active = false;
			renderer.enabled = false;
			m_bScalingIn = false;
		}
		else
		{
			m_bScalingIn = true;
		}
	}
	
	public void Show(bool bShow)
	{
		if(m_bScalingIn!=bShow)
		{
			enabled = true;

            if (m_bControlActive)
                gameObject.active = true;
			
			m_timer = m_scaleTime;
			m_bScalingIn = bShow;
			if(m_randomDelay>0)
				m_delayTimer = UnityEngine.Random.Range(0.01f, m_randomDelay);
            if (!bShow)
            {
                m_timer += m_bounceTime;
            }

            // Calling Update at once either starts the delay countdown or applies the first scale
            // in this same frame.
            Update();
		}
	}
}
