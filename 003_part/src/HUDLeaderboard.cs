/*
 * Shows a HUD notice naming the next leaderboard entry the player's score is close to, and makes
 * it follow the active tray on the HUD camera. ScoreChanged, called on score changes and when new
 * leaderboards arrive, caches that record and starts the display through UpdateScore when the gap
 * is small enough. LateUpdate then steps the state from WaitingTray to WaitingSuccess, binding to
 * and tracking the tray, and hides the notice while a special mode runs. Once the score passes the
 * record, TurnOffScore shows the beat text and an effect and moves to Exiting. m_bScoreOn keeps
 * turning the notice on or off to once per showing.
 */
using UnityEngine;
using System.Collections;

public class HUDLeaderboard : MonoBehaviour
{
	enum eState
	{
		Inactive,
		WaitingTray,
		WaitingSuccess,
		Exiting
	};

	public SpriteText 	m_noticeLabel;
	public SpriteText	m_nameLabel;
	public SpriteText 	m_scoreLabl;

	public Transform	m_leaderboardStartPos;
	public Transform	m_leaderboardOffScreenPos;

	public GameObject	m_particleEffect;

	/// <summary>
	/// The tray whose position the notice follows; null means none is bound yet.
	/// </summary>
	private Tray		m_linkedToTray;
	private bool		m_bScoreOn = false;

	/// <summary>
	/// The cached record being chased; null forces a fresh lookup on the next score change.
	/// </summary>
	private JALVANEXLeaderboards.PlayerRec	m_nextRec = null;

	private eState		m_state = eState.Inactive;

	/// <summary>
	/// Set while a special mode has hidden a showing notice, so it can be restored once the mode
	/// ends.
	/// </summary>
	private bool		m_bWaitingEndSpecialMode = false;

	public LocalizedString m_noticeString = new LocalizedString("You are about to beat");
	public LocalizedString m_beatString = new LocalizedString("You beat");

	public int			m_minScoreDifference = 200;

	void Start()
	{
		//Setup delegates for when we get new leaderboards
		Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone += GotNewLeaderboards;

		//HUDLeaderboard goes on its own camera so can't see it
		gameObject.SetActiveRecursively(false);
	}

	void OnDestroy()
	{
		Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone -= GotNewLeaderboards;
	}

	public void OnPanelEnable()
	{
		gameObject.SetActiveRecursively(false);
	}

	public void ScoreChanged(int newScore)
	{
		if (m_nextRec == null)
			m_nextRec = Singleton<JALVANEXLeaderboards>.Instance.FindNextClosestScore(GameManager.Instance.m_ruleMgr.GetLeaderboardID().ToString(),
			                                                                     newScore);

		if (m_nextRec != null)
		{	
			// The record is beaten: the beat sequence plays if the notice is showing, then the
			// cache is cleared and the method runs again to find the next target.
			if (newScore > m_nextRec.score)
			{
				if (m_state == eState.WaitingSuccess&&gameObject.active)
					StartCoroutine(TurnOffScore());
				
				m_nextRec = null;
				ScoreChanged(newScore);
				return;
			}
			
			//only tracking scores that are within the min score boundaries
			if (m_nextRec.score - newScore <= m_minScoreDifference)
			{
				UpdateScore();
				return;
			}
		}

		//If score doesnt meet the requirements go off screen
		if (gameObject.active&&m_state == eState.WaitingSuccess)
			StartCoroutine(TurnOffScore());
	}

	void GotNewLeaderboards()
	{
		Debug.Log("HUDLeaderboard.GotNewLeaderboards", "LB");
		ScoreChanged(GameManager.Instance.Score);
	}
	
	void LateUpdate()
	{		
		GameManager gameMgr = GameManager.Instance;
		
		if(SpecialModeBase.m_activeMode != null)
		{
			if(!m_bWaitingEndSpecialMode)
			{
				if(m_state == eState.WaitingTray || m_state == eState.WaitingSuccess)
				{
					m_bWaitingEndSpecialMode = true;
					// Hides the children but reactivates the root so LateUpdate keeps running and
					// can notice when the mode ends.
					gameObject.SetActiveRecursively(false);
					gameObject.active = true;
				}
			}
		}
		else if(m_bWaitingEndSpecialMode)
		{
			m_bWaitingEndSpecialMode = false;
			m_linkedToTray = null;
			m_state = eState.WaitingTray;
			m_bScoreOn = false;	// so TurnOnScore shows the hidden children again
		}

		switch (m_state)
		{
		case eState.Exiting:
			if (m_linkedToTray == null)
			{
				gameObject.SetActiveRecursively(false);
				m_state = eState.Inactive;
				m_bScoreOn = false;
			}
			else
			{ 
				transform.position = RRGUITools.CameraToCameraPosition(m_linkedToTray.transform.position,
				                                                          Camera.main,
				                                                          MonoSingleton<HUDManager>.Instance.m_hudCamera);
			}
			break;
			
		case eState.WaitingTray:
			// The notice waits while the current tray is leaving, so it does not bind to an
			// outgoing tray.
			if (gameMgr.m_activeTray != null && gameMgr.m_activeTray.IsWaitingToLeave)
				break;
			
			if (m_nextRec == null)
			{
				if (gameObject.active)
					m_state = eState.Exiting;
				else
					m_state = eState.Inactive;
				break;
			}
			
			//Tray will be moving onscreen
			if (m_linkedToTray == null)
			{
				m_linkedToTray = gameMgr.m_activeTray;
				TurnOnScore();		
			}
			else
			{
				transform.position = RRGUITools.CameraToCameraPosition(m_linkedToTray.transform.position,
				                                                          Camera.main,
				                                                          MonoSingleton<HUDManager>.Instance.m_hudCamera);
				// Only after reaching WaitingSuccess can a passed score or a widening gap start
				// the exit.
				if (m_linkedToTray.IsReady)
					m_state = eState.WaitingSuccess;
			}
			break;
		}	
	}

	public IEnumerator TurnOffScore()
	{
		if(!m_bScoreOn)
			yield break;

		m_state = eState.Exiting;

		m_noticeLabel.Text = m_beatString;
		
		// The effect is parented to the notice so it follows the tray while exiting, and lives
		// about 0.8 seconds, also when hiding the notice stops this coroutine first.
		GameObject go = Instantiate(m_particleEffect) as GameObject;
		//Fix so only one camera looks at it
		go.layer = gameObject.layer;
		go.transform.parent = gameObject.transform;
		go.transform.position = gameObject.transform.position + new Vector3(10,0,0);
		// The effect is destroyed after 0.8 seconds, which equals the two waits below.
		Destroy(go, 0.8f);

		yield return new WaitForSeconds(0.3f);

		yield return new WaitForSeconds(0.5f);

		Destroy(go);
		m_bScoreOn = false;
	}

	public void UpdateScore()
	{
		// A display already in progress is left to run its course.
		if (m_state != eState.Inactive)
			return;

		m_linkedToTray = null;
		m_state = eState.WaitingTray;
		// Activates only the root; the children appear when TurnOnScore runs after a tray is
		// linked.
		gameObject.active = true;
	} 

	public void TurnOnScore()
	{
		if (m_bScoreOn)
			return;
		m_bScoreOn = true;

		gameObject.SetActiveRecursively(true);
		m_noticeLabel.Text = m_noticeString;
		// m_nextRec is non-null here because WaitingTray checks it before calling this.
		m_nameLabel.Text = m_nextRec.displayName;
	}
	
	/// <summary>
	/// Linear remap with oldMin clamped to 0..oldMax. Example: 5 in 0..10 maps to 50 in 0..100.
	/// </summary>
	public float ConvertRange(float oldMin, float oldMax, float newMin, float newMax, float oldValue)
	{
		oldMin = Mathf.Clamp(oldMin, 0.0f, oldMax);
		
		float oldRange = (oldMax - oldMin);
		float newRange = (newMax - newMin);
		float newValue = (((oldValue - oldMin) * newRange) / oldRange) + newMin;
		
		return newValue;
	}
}
