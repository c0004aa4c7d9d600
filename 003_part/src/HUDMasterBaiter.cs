/*
 * Runs the on-screen overlay for a timed challenge to chop a set number of one fish type.
 * Activated shows the overlay, pauses game time and starts StartupSequence, which shows the start
 * panel, prompt and star level and then resumes time. While a mode is set, LateUpdate reveals one
 * icon per remaining fish and updates the counter text and timer bar each frame. Deactivated shows
 * the success or fail panel and clears the mode, then WaitForResultDisplay plays slow motion,
 * hides the overlay and restores any notice panel dismissed on activation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDMasterBaiter : MonoSingleton<HUDMasterBaiter> {
	private enum ePanels {
		Start,
		Success,
		Fail
	}
	
	public GameObject m_icon;
	public Vector3 m_iconSpacing;
	public PackedSprite m_fishCounterImage;
	public SpriteText m_fishCounterText;
	public UIProgressBar m_timerBar;
	public GameObject[] m_successStars;
	public GameObject[] m_introStars;
	public GameObject m_newStarLabel;
	public UIPanelManager m_noticePanelMgr;
	/// <summary>
	/// Remembers whether a notice panel was dismissed on activation, and which one, so
	/// WaitForResultDisplay can bring it back.
	/// </summary>
	bool savePefectChopPanel;
	string savedPanel;
	public PackedSprite m_fishImage;
	public float m_endTimeScale = .1f;
	public float m_timeScaleDelta = .07f;
	public float m_introTime = 1.5f;
	public float m_tutIntroTime = 3f;
	public float m_introTimePerStar = 0.3f;
	public GameObject m_fxStarGained;
	
	public AnimatingClippedArea m_scrollBarAnimator;
	public AnimatingClippedArea m_timerScrollAnimator;
	public float m_resultDisplayTime;
	/// <summary>
	/// Per-result copy of m_resultDisplayTime; the three-star case overrides it with 8 seconds.
	/// </summary>
	float m_actualResultDisplayTime;
	
	public UIPanelManager m_panelMgr;
	
	public SpriteText m_allstarFishPriceLabel;
	public PackedSprite m_allstarFishImage;
	public GameObject[] m_allStarObjectsToEnable;
	public GameObject m_allStarObjectGroup;
	
	public SpriteText m_challengeLabel;
	public SpriteText m_promptLabel;
	
	/// <summary>
	/// Icons per row before wrapping; with 5, icon index 7 lands in column 2 of row 1.
	/// </summary>
	public int m_iconWrapColumns = 5;
	private SpecialMode_MasterBaiter m_mode;
	
	/// <summary>
	/// Icons currently active; LateUpdate only activates or hides the difference between this and
	/// its target.
	/// </summary>
	private int m_numShowing;
	
	/// <summary>
	/// Negative until StartupSequence starts the reveal clock; while negative, LateUpdate forces
	/// the target to zero icons.
	/// </summary>
	float m_timeSinceFirstStarShown;
	/// <summary>
	/// Index of the mode's fish in SpecialMode_MasterBaiter.fishtypes, used as the fish animation
	/// frame; -1 when no entry matches.
	/// </summary>
	int fishSelected = -1;
	
	public LocalizedString m_challengeString = new LocalizedString("{0} Challenge");
	public LocalizedString m_promptString = new LocalizedString("Chop {0} {1}!");
	public LocalizedString m_allStarString = new LocalizedString("Your {0} prices have risen");
	public LocalizedString m_tutorialString = new LocalizedString("Chop {0} {1} before the timer runs out to earn a StarFish!");
	
	/// <summary>
	/// Pool of icon objects: the template m_icon first, then clones made in LateUpdate and kept for
	/// reuse.
	/// </summary>
	private List<GameObject> m_icons = new List<GameObject>();
	
  protected override void Awake()
	{
		base.Awake();
		if(m_icon != null)
		{
			m_icons.Add(m_icon);
		}
		m_fishCounterText.Text = "x0";
		gameObject.SetActiveRecursively(false);
	}
	
	public void OnPanelEnable()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	public void Activated(SpecialMode_MasterBaiter mode)
	{
		m_timeSinceFirstStarShown = -1f;
		
		m_numShowing = 0;
		m_mode = mode;
		// Counting every pooled icon as showing makes the first LateUpdate, whose target is zero,
		// hide all of them and set the counter to "x0".
		m_numShowing = m_icons.Count;
		gameObject.SetActiveRecursively(true);
		m_timerScrollAnimator.ResetScrolls();
		m_scrollBarAnimator.UpdateClipping();
		StartCoroutine(StartupSequence());
		
		if(m_noticePanelMgr.CurrentPanel != null)
		{
			savedPanel = (m_noticePanelMgr.CurrentPanel).name.ToString();
			m_noticePanelMgr.Dismiss();
			savePefectChopPanel = true;
		}
		else
		{
			savePefectChopPanel = false;
		}
		
	}
	
	IEnumerator StartupSequence()
	{
		// Game time stays paused for the whole intro, so its waits use real time; UnPause at the
		// end resumes play.
		JALVANEXTime.Pause();
		fishSelected = -1;
		// If several entries match, the last one wins; if none does, fishSelected stays -1.
		for(int i = 0; i <= SpecialMode_MasterBaiter.fishtypes.Length - 1; i++)
		{
			if(m_mode.m_fishTypeString == SpecialMode_MasterBaiter.fishtypes[i])
			{
				fishSelected = i;
			}
		}
		if(m_fishCounterImage != null)
		{
			m_fishCounterImage.PlayAnim("Fish_Anim", fishSelected);	
		}
		yield return StartCoroutine(JALVANEXTime.WaitForRealtimeSeconds(BGManager.Instance.m_moveByTime));
		float startTime = JALVANEXTime.realtimeSinceStartup;
		m_panelMgr.BringIn((int)ePanels.Start);
		// SetupStars does nothing while the panel manager has no current panel, so it runs after
		// BringIn.
		SetupStars(m_introStars,false);
		m_timerScrollAnimator.OpenTimerScroll();
		m_scrollBarAnimator.ScrollAnimationDown();
		
		float targetTime = m_introTime;
		
		// On the player's first run this flag is unset, so the intro lasts m_tutIntroTime and
		// shows the tutorial prompt; setting it means later runs get the short prompt.
		if(!AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["baited"].AsBool())
		{
			targetTime = m_tutIntroTime;
			m_promptLabel.Text = JALVANEXMiscTools.StringFormat(m_tutorialString,m_mode.m_numFishNeeded,m_mode.m_fishType.m_locSushiName);
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["baited"].SetValue(1);
		}
		else
		{
			m_promptLabel.Text = JALVANEXMiscTools.StringFormat(m_promptString,m_mode.m_numFishNeeded,m_mode.m_fishType.m_locSushiName);
		}
		m_fishImage.PlayAnim("Fish_Anim", fishSelected);
		m_allstarFishPriceLabel.Text = JALVANEXMiscTools.StringFormat(m_allStarString,m_mode.m_fishType.m_locSushiName);
		m_challengeLabel.Text = JALVANEXMiscTools.StringFormat(m_challengeString,m_mode.m_fishType.m_locSushiName);
		
		// Starts the icon reveal; LateUpdate then shows one icon per m_introTimePerStar counted
		// from here.
		m_timeSinceFirstStarShown = JALVANEXTime.realtimeSinceStartup;
		
		while(JALVANEXTime.realtimeSinceStartup - startTime < targetTime)
		{
			yield return 1;	
		}
		
		m_scrollBarAnimator.ScrollAnimationUp();
		// The panel stays until the scroll-up animation ends, for example 1.5 + 0.5 = 2 seconds
		// after startTime.
		while(JALVANEXTime.realtimeSinceStartup - startTime < targetTime + m_scrollBarAnimator.m_animationSpeed)
		{
			yield return 1;	
		}
		
		m_panelMgr.DismissImmediate();
		
		JALVANEXTime.UnPause();
	}
	
	/// <summary>
	/// Lights the first N stars (frame 0) and shows the rest unlit (frame 1), where N is the fish
	/// level; stars needs at least three entries. In the intro, only the first unlit star pulsates
	/// as the next to earn. On success, pulsing stops, and an effect that is destroyed after one
	/// second spawns on the newest lit star.
	/// </summary>
	private void SetupStars(GameObject[] stars, bool wasSuccess)
	{
		if(m_panelMgr.CurrentPanel != null)
		{
			int numLit = SpecialMode_MasterBaiter.GetFishLevel(m_mode.m_fishTypeString);
			for(int i = 0; i < 3; i++)
			{
				GameObject star = stars[i];
				PulsateScale p = star.GetComponent<PulsateScale>();
				if(i < numLit)
				{
					if(p != null)
					{
						p.enabled = false;
						// Resets the size, since pulsing may have left the star scaled.
						star.transform.localScale = Vector3.one;
					}
					star.GetComponent<PackedSprite>().PlayAnim("Star_Anim",0);
					
					if(wasSuccess && i == numLit - 1)
					{
						GameObject g = Instantiate(m_fxStarGained, star.transform.position + new Vector3(0,0,96f),Quaternion.identity) as GameObject;
						g.transform.parent = star.transform;
						g.transform.localPosition = new Vector3(0,0,16f);
						Destroy(g,1.0f);
					}
				}
				else
				{
					if(p != null)
					{
						if(!wasSuccess)
						{
							if(i == numLit)
							{
								p.enabled = true;	
							}
							else
							{
								p.enabled = false;	
							}
						}
						else
						{
							p.enabled = false;
							star.transform.localScale = Vector3.one;
						}
					}
					star.GetComponent<PackedSprite>().PlayAnim("Star_Anim",1);
				}
			}	
		}
	}
	
	public void Deactivated()
	{
		// Reset on every result so the 8-second three-star override does not carry over.
		m_actualResultDisplayTime = m_resultDisplayTime;
		if(m_mode.IsSuccessful)
		{
			if(m_fishCounterText != null)
			{
				m_fishCounterText.Text = "x0";
			}
			m_panelMgr.BringIn((int)ePanels.Success);
			int numLit = SpecialMode_MasterBaiter.GetFishLevel(m_mode.m_fishTypeString);
			
			
			
			// Level 3 means all three stars are lit, so the longer sequence that reveals the
			// price-rise objects runs instead of the new-star label.
			if(numLit == 3)
			{
				m_allstarFishImage.PlayAnim("Fish_Anim",fishSelected);
				m_allStarObjectGroup.SetActiveRecursively(false);
				m_actualResultDisplayTime = 8.0f;
				
				m_newStarLabel.SetActiveRecursively(false);
				
				StartCoroutine(AllStarSequence());
			}
			else
			{
				m_newStarLabel.SetActiveRecursively(true);
				m_allStarObjectGroup.SetActiveRecursively(false);
			}
			SetupStars(m_successStars, true);
		}
		else
		{
			m_panelMgr.BringIn((int)ePanels.Fail);
			foreach(GameObject g in m_icons)
			{
				g.SetActiveRecursively(false);
			}
			if(m_fishCounterImage != null)
			{
				m_fishCounterImage.gameObject.active = false;
				m_fishCounterText.gameObject.active = false;
			}
		}
		
		// Clearing the mode stops LateUpdate from changing icons or the timer bar.
		m_numShowing = 0;
		m_mode = null;
		StartCoroutine(WaitForResultDisplay());
	}
	
	IEnumerator WaitForResultDisplay()
	{
		// The result panel stays up while JALVANEXTime.SlowMo runs with these settings; only then
		// are the overlay hidden and the saved notice panel restored.
		yield return StartCoroutine(JALVANEXTime.SlowMo(m_endTimeScale, m_timeScaleDelta, m_actualResultDisplayTime, false));
		m_panelMgr.Dismiss();
		gameObject.SetActiveRecursively(false);
		if(savePefectChopPanel)
		{
			m_noticePanelMgr.BringIn(savedPanel);
		}
	}
	
	/// <summary>
	/// Reveals each object in m_allStarObjectsToEnable in order, half a second after starting and
	/// then one second apart, in real time.
	/// </summary>
	public IEnumerator AllStarSequence()
	{
		yield return StartCoroutine(JALVANEXTime.WaitForRealtimeSeconds(.5f));
		
		for(int i = 0; i < m_allStarObjectsToEnable.Length; i++)
		{
			m_allStarObjectsToEnable[i].SetActiveRecursively(true);
			yield return StartCoroutine(JALVANEXTime.WaitForRealtimeSeconds(1f));
		}
		yield return null;
	}
	
	void LateUpdate()
	{
		if(m_mode != null)
		{
			// Target icon count is the number of fish still to chop.
			int numShowing = m_mode.m_numFishNeeded - m_mode.m_numFishChopped;
			if(m_timeSinceFirstStarShown < 0)
			{
				numShowing = 0;	
			}
			else if(m_numShowing < numShowing)
			{
				// Only a growing count is throttled, and reductions apply at once. With a panel
				// up, one icon appears per interval: with 0.3 seconds and 1.0 elapsed, at most 3
				// show. With no panel, none show until one interval passes, and then all of them
				// show.
				float elapsedTime = JALVANEXTime.realtimeSinceStartup - m_timeSinceFirstStarShown;
				if(m_panelMgr.CurrentPanel != null)
				{
					numShowing = Mathf.Min(numShowing,(int)(elapsedTime / m_introTimePerStar));
				}
				else
				{
					if(elapsedTime <= m_introTimePerStar)
					{
						numShowing = 0;
					}
				}
			}
			
			if(numShowing != m_numShowing)
			{
				if(m_icon != null)
				{
					for(int i = m_numShowing; i < numShowing; i++)
					{
						if(i >= m_icons.Count)
						{
							// Clones sit in a grid from the template; with spacing (40,-30,0) and
							// 5 columns, icon 7 is offset by (80,-30,0).
							Vector3 toTranslate = m_iconSpacing;
							toTranslate.x *= i%m_iconWrapColumns;
							toTranslate.y *= i/m_iconWrapColumns;
							GameObject g = Instantiate(m_icon,m_icon.transform.position + toTranslate,Quaternion.identity) as GameObject;
							g.transform.parent = m_icon.transform.parent;
							g.name = "FishIcon" + i;
							m_icons.Add(g);
						}
						else
						{
							m_icons[i].gameObject.SetActiveRecursively(true);
						}
					}
					// Hides pooled icons beyond the target without destroying them.
					for(int i = numShowing; i < m_icons.Count; i++)
					{
						m_icons[i].gameObject.SetActiveRecursively(false);
					}
				}
				
				if(m_fishCounterText != null)
				{
					m_fishCounterText.gameObject.active = true;
					m_fishCounterText.Text = "x" + numShowing;
				}
				
				m_numShowing = numShowing;
			}
			
			// Timer bar shows the fraction of time left, from 1 down to 0.
			m_timerBar.Value = m_mode.m_timeLeft/m_mode.m_totalTime;
		}
	}
}
