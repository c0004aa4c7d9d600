/*
 * Keeps at most one powerup active, stored by its tag. ActivatePowerup replaces any current
 * powerup, stores its duration and value, and notifies the HUD. Update counts the time down only
 * while the game is playing, not while waiting for a new wave, and not during a special mode. Both
 * IsPowerupActive checks return false while a special mode runs.
 */
using UnityEngine;

public class PowerupsManager : MonoSingleton<PowerupsManager>
{
	public GameObject m_powerupsSprite;
	
	// Currently active powerup
	[HideInInspector]
	public string m_activePowerup;
	[HideInInspector]
	public float m_timeLeft;
	[HideInInspector]
	public float m_timeDuration;
	[HideInInspector]
	public float m_activePowerupValue;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	    GameManager gameMgr = GameManager.Instance;
		
		if( m_activePowerup != null && gameMgr.GameState == GameManager.eGameState.PLAYING && !gameMgr.IsWaitingNewWave && SpecialModeBase.m_activeMode == null )
		{
			m_timeLeft -= Time.deltaTime;
		
			// Reaching zero or below clears the tag, but m_timeLeft is not reset, so it can stay
			// negative until the next activation.
			if(m_timeLeft <= 0)
			{
				m_activePowerup = null;
			}
		}
	}
	
	public bool IsPowerupActive(string powerupname)
	{
		if( SpecialModeBase.m_activeMode == null )
			return powerupname == m_activePowerup;
		else
			return false;
	}
	
	public bool IsPowerupActive(Fish_Powerup powerup)
	{
		if( SpecialModeBase.m_activeMode != null || powerup == null || m_activePowerup == null )
			return false;
		else
			return powerup.m_powerupTag == m_activePowerup;
	}
	
	public void ActivatePowerup(Fish_Powerup powerup)
	{
		m_activePowerup = powerup.m_powerupTag;
		m_timeLeft = powerup.GetDuration();
		m_timeDuration = m_timeLeft;
		m_activePowerupValue = powerup.GetValue();
		
		MonoSingleton<HUDManager>.Instance.NotifyPowerup(m_activePowerup, powerup.transform.position);
	}
}
