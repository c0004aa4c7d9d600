/*
 * Runs the in-game HUD and the end-of-game screens as a singleton that registers itself with
 * GameManager in Awake. During play, LateUpdate polls GameManager, the active tray and
 * PowerupsManager every frame; it redraws score and coins only after NotifyChanged sets the dirty
 * flag. Each exit path (quit, restart, store) subscribes a handler to the screen door's
 * m_completeDelegate and then closes the doors. That handler unsubscribes itself before it loads
 * or quits, and m_bLoading stops a second exit from starting. Game over runs as a chain:
 * GotoGameOver, GameOverScreenDoorsClosed, ScoreSequence, an optional rank-up popup,
 * AchievementPanelStart, then ScorePanelStart, with the "next" button handlers resuming the chain
 * between stages.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Contains all display code for the HUD elements.
/// </summary>
public class HUDManager : MonoSingleton<HUDManager>
{
	public int m_numToShowInLeaderboard = 10;
	
	public LocalizedString m_friendLBText = new LocalizedString("Show Friends");
	public LocalizedString m_worldLBText = new LocalizedString("Show World");
	/// <summary>
	/// Format string whose {0} receives an achievement's reward, for each completed item and for
	/// the next locked achievement.
	/// </summary>
	public LocalizedString m_scoreString = new LocalizedString("(Bonus Score +{0})");
	public LocalizedString m_totalAchivementScoreString = new LocalizedString("Total Bonus +{0}");
	/// <summary>
	/// Receives the current and needed values of the next achievement, for example "3/10".
	/// </summary>
	public LocalizedString m_achievementValueString = new LocalizedString("{0}/{1}");
	public LocalizedString m_newHighScoreString = new LocalizedString( "New High Score!" );
	
	private string m_imageURL = "http://www.fishgame.example/images/icon_100.png";
	private string m_linkURL = "http://www.fishgame.example";
	
	private string m_amazonURL = "http://www.amazon.com/gp/mas/dl/android?p=com.quameren.sushichop";
	private string m_androidPackageName = "com.quameren.sushichop";

	/// <summary>
	/// Counters for the internal review prompt. While no prompt has been declined, NumRevChecks
	/// must exceed 2 before the prompt shows, so it appears on the fourth call. After a refusal the
	/// limit is 6. Once RevRetries exceeds 10, the prompt is never shown again.
	/// </summary>
	private int m_reviewInternal1stCheckCount = 2;
	private int m_reviewInternalCheckCount = 6;
	private int m_reviewInternalMaxTries = 10;
	
	/// <summary>
	/// ReviewClicked compares the clicked button's text with this label, so it decides which branch
	/// runs.
	/// </summary>
	private LocalizedString m_reviewYes = new LocalizedString("Review now!");
	private LocalizedString m_reviewNo = new LocalizedString("Not right now");
	
	/// <summary>
	/// Passed to EtceteraAndroid.askForReview; m_reviewMinHours fills two of its arguments.
	/// </summary>
	private int m_reviewMinLaunches = 1;
	private int m_reviewMinHours = 24;
	
	public AudioClip m_achievementCompletedSFX;
	public AudioClip m_rankUpSFX;
	
	/// <summary>
	/// Life icons. Lives are removed from index 0 upward, so the last icon is the final life, and
	/// OnApplicationPause reads its active state as "game still running".
	/// </summary>
	public GameObject[] m_BadFishIcons;
	
	public SpriteText m_scoreLabel;
	public SpriteText m_scoreMultiplierLabel;
	public SpriteText m_coinsLabel;
	public SpriteText m_timer;
	public AttentionScale m_scoreAttention;
	public UIProgressBar m_trayTimer;
	public GameObject m_scoreSection;
	public GameObject m_newHighScoreLabel;
	public GameObject m_highScoreFXPrefab;
	public GameObject m_playingHUD;
	
	public GameObject m_gameoverScreen;
	public GameObject m_EOGBackground;
	public SpriteText m_gameOverScore;
	public SpriteText m_gameOverCoinsEarned;
	
	public SpriteText m_newHighScore;
	
	public SpriteText m_beatAllFriends;
		
	public SpriteText m_waveNumberLabel;
	public float m_waveLabelTransitionTime;
	
	public float m_activePowerupZoomTime = 0.5f;
	
	public UIButton m_gameCenterButton;
	public UIButton m_OFButton;
	public UIButton m_FBButton;
	public UIButton m_gameCircleButton;
		
	public GameObject m_pauseButton;
	public GameObject m_pauseStartPos;
	public GameObject m_pauseOffscreenPos;
	
	public UIButton m_SwitchLeaderboardButton;
	
	public GameObject m_achievementCompletedFXObject;
	
	public PackedSprite m_newItemsBadge;
	
	public UIScrollList m_leaderBoardList;
	public GameObject m_leaderboardPlayerItem;
			
	public Color m_achGreyColor;
	public Color m_achHeadlineColor;
	public Color m_achTextColor;
	
	public UIPanelManager m_noticePanelMgr;

	public SpriteText m_perfectMultLabel;
	
	public UIPanelManager m_endOfGameMgr;
	public SpriteText m_EOGScoreLabel;
	public SpriteText m_EOGperfectAmount;
	public SpriteText m_EOGWaveReachedLabel;
	public SpriteText m_EOGScoreAchievementBonus;
	
	public GameObject m_EOGMoveButtonsAd;
	
	/// <summary>
	/// One label per entry of the high-score history; LoadRecentScores reads the history array up
	/// to this array's length.
	/// </summary>
	public SpriteText[] m_EOGRecentScoreLabels;
	
	/// <summary>
	/// Static, so the countdown belongs to the type rather than to one HUD instance and carries
	/// across scene reloads.
	/// </summary>
	public static int m_numForStorePopup = 0;
	public int m_storePopupEveryNum;
	
	public SpriteText m_EOGNoLeaderboardsAvailableLabel;
	
	public LeaderBoardPlayerTitles m_playerTitles;
	
	public GameObject m_AchievementItemPrefab;
	
	public GameObject m_nextAchievementTitleText;
	
	public UIPanelManager m_pausePanelMgr;
	
	public HUDLeaderboard m_HUDLeaderboard;
	
	public OptionsHandler m_optionsHandler;
	
	public LeaderBoardPlayerTitles m_rankUpLeaderboardTitles;
	
	public GameObject m_scoreNextButton;
	public GameObject m_rankNextButton;
	public GameObject m_achievementNextButton;
	
	/// <summary>
	/// ScorePanelStart reveals indices 0 through 5, so at least six objects must be assigned.
	/// </summary>
	public GameObject[] m_EOGScoreObjects;
	public float m_scoreSequenceSpeed;
	
	/// <summary>
	/// Sum of the rewards of the achievements just listed, computed in AchievementPanelStart and
	/// shown by ScorePanelStart; it keeps its default of 0 when no achievements were earned.
	/// </summary>
	private int totalPointValue;
	
	public GameObject[] m_EOGFish;
	public GameObject[] m_EOGPlants;
	
	public LocalizedString m_reviewPromptTitle;
	public LocalizedString m_reviewPromptMsg;
	
	/// <summary>
	/// Social message templates; {0} is filled with the current score, and the Master variants are
	/// chosen when the rule manager is Mode_SushiMaster.
	/// </summary>
	public static LocalizedString SocialScoreText = new LocalizedString("scored {0} playing Sushi Chop! Available on Apple App Store, Google Play, and Amazon App Store!");
	public static LocalizedString SocialScoreMasterText = new LocalizedString("scored {0} playing Sushi Master mode! Available on Apple App Store, Google Play, and Amazon App Store!");
	public static LocalizedString SocialNewHighText = new LocalizedString("got a new high score of {0} playing Sushi Chop! Available on Apple App Store, Google Play, and Amazon App Store!");
	public static LocalizedString SocialNewHighMasterText = new LocalizedString("got a new high score of {0} playing Sushi Master mode in Sushi Chop! Available on Apple App Store, Google Play, and Amazon App Store!");
	public static LocalizedString SocialBeatFriendsText = new LocalizedString("beat all friends playing Sushi Chop with {0}! Available on Apple App Store, Google Play, and Amazon App Store!");
	public static LocalizedString SocialBeatFriendsMasterText = new LocalizedString("beat all friends playing Sushi Master mode in Sushi Chop with {0}! Available on Apple App Store, Google Play, and Amazon App Store!");
	public static LocalizedString SocialDescriptionText = new LocalizedString("Available on Apple App Store, Google Play, and Amazon App Store!");
	
	public UIButton m_restartButton;
	
	public UIPanelManager m_panelMgr;
	
	public UIPanelManager m_storePopupMgr;
	
	public UIPanelManager m_RankUpPopupMgr;
	
	public UIScrollList m_achievementCompletedScrollList;
	
	public SpriteText m_totalBonusValueText;
	
	public GameObject m_nextAchievementItem;
	
	public AnimatingClippedArea m_timerScrollBarAnimator;

	public Camera m_hudCamera;
	public Camera m_EOGCamera;

	public HUDCoins m_coinsMgr;

	/// <summary>
	/// Extra coins added to the next wave's coin spew; WaveLabelTransition clears it after use.
	/// </summary>
	[HideInInspector]
	public int m_queuedBonusCoins = 0;
	/// <summary>
	/// When set, the next wave's coin spew is skipped; it is reset to false after that wave.
	/// </summary>
	[HideInInspector]
	public bool m_bSuppressWaveCoins = false;

	public PackedSprite m_activePowerupSprite;
	public UIProgressBar m_activePowerupProgress;
	public AnimatingClippedArea m_powerupScrollAnimator;

	/// <summary>
	/// Set by each quit, restart and game-over exit method and never cleared here, so only the
	/// first exit request in this scene instance takes effect.
	/// </summary>
	private bool m_bLoading = false;
	
	/// <summary>
	/// Keeps the new-high-score effect to once per game even though the score keeps rising past the
	/// record.
	/// </summary>
	private bool m_alreadyDisplayedHighScore = false;
	
	private int m_maxLives;
	private int m_lastScore;
	
	/// <summary>
	/// m_bShowingNextWave stays true from the start of WaveLabelTransition until
	/// TransitionComplete. m_currWaveNumber is the last wave drawn on the label.
	/// </summary>
	private bool m_bShowingNextWave = false;
	private int m_currWaveNumber = 0;
	
	/// <summary>
	/// Counts the completion effects spawned by ShowAchIcon, which stops adding them after three.
	/// </summary>
	private int m_achievementInList = 0;
	
	/// <summary>
	/// Guards Pause and Resume so that repeated pause requests from Escape, focus loss and OS pause
	/// act only once.
	/// </summary>
	private bool m_bPlayerPaused = false;
	
	/// <summary>
	/// Starts true so that the first LateUpdate draws the initial score and coin values.
	/// </summary>
	private bool m_bDirty = true;
	
	private LocalizedString m_noInet = new LocalizedString("No internet connection!");
	
	private LocalizedString m_connectText = new LocalizedString("Please connect to the internet and try again.");
	
	private LocalizedString m_OKText = new LocalizedString("OK");

	/// <summary>
	/// Wake this time by Unity
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Registers this HUD with GameManager so gameplay code can reach it there.
		GameManager.Instance.m_Hud = this;
		// The wave label stays hidden until NotifyNextWave starts a transition.
		m_waveNumberLabel.gameObject.SetActiveRecursively( false );
		
		// Adds the pulsing effect at runtime, so the sprite prefab does not need it.
		m_activePowerupSprite.gameObject.AddComponent<PulsateScale>();

		m_SwitchLeaderboardButton.gameObject.SetActiveRecursively(false);
		m_SwitchLeaderboardButton.Text = (string)m_worldLBText;
	}

	/// <summary>
	/// Used for initialization
	/// </summary>
	void Start()
	{
		// Clears the countdown text; LateUpdate fills it only for timed modes with time remaining.
		m_timer.Text = String.Empty;
		
		m_playingHUD.SetActiveRecursively(true);
		
		// The end-of-game camera stays off until GameOverScreenDoorsClosed switches it on.
		m_EOGCamera.gameObject.active = false;
		
		JALVANEXLeaderboards.Instance.StartOverClosestScores();
		
		m_scoreMultiplierLabel.Text = String.Empty;
		m_newHighScore.renderer.enabled = false;
		
		if (m_beatAllFriends != null)
		{
			m_beatAllFriends.renderer.enabled = false;
		}
		
		AdManager.NotifyStartGame();
		
		// The knife-select panel comes first; BringInPlayingHUD swaps in the playing HUD later.
		m_panelMgr.BringIn("KnifeSelectPanel");
		
		if (GameManager.Instance.m_ruleMgr.m_bTrayTimer)
		{
			m_trayTimer.gameObject.SetActiveRecursively(true);
		}
		else
		{
			m_trayTimer.gameObject.SetActiveRecursively(false);
		}
		
		// Sets up the life icons from the rule object when one exists. With 0 lives, SetMaxLives
		// hides every icon.
		if ( MonoSingleton<YoureFired>.Instance != null )
		    SetMaxLives( MonoSingleton<YoureFired>.Instance.m_numFuckupsGiven );
        else
            SetMaxLives( 0 );
		
		if (m_scoreAttention == null)
		{
			// Creates the attention effect on the score label's parent when none was assigned in
			// the inspector, because LateUpdate calls it on every score change.
			m_scoreAttention = m_scoreLabel.transform.parent.gameObject.AddComponent<AttentionScale>();
		}
		
		m_scoreLabel.Text = "0";
		
		m_alreadyDisplayedHighScore = false;
		
		// Both subscriptions are removed in OnDestroy.
		JALVANEXMetroBridge.m_OnWindowDeactivated += OnApplicationLostFocus;

		JALVANEXBanner.Instance.GetComponent<EZScreenPlacement>().renderCamera = m_hudCamera;
        JALVANEXBanner.ms_OnHandleAction += OnJALVANEXBannerClicked;

		if (SkillzDelegate.IsSkillzGame)
		{
			// On Skillz games the restart button is hidden by scaling it to zero.
			m_restartButton.transform.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// Wind up.
	/// </summary>
	void OnDestroy()
	{
		// Removes the handler that LoginOF may have added; removing a handler that was never added
		// has no effect on a C# event.
		JALVANEXOpenFeint.OnUserLoggedIn -= OFUserLogInEventHandler;
		JALVANEXMetroBridge.m_OnWindowDeactivated -= OnApplicationLostFocus;

        JALVANEXBanner.ms_OnHandleAction -= OnJALVANEXBannerClicked;
	}

    /// <summary>
    /// Every banner action leads to the store. A non-empty tag is only logged as unhandled.
    /// </summary>
    private void OnJALVANEXBannerClicked( string tag )
    {
        if ( tag != String.Empty )
            Debug.LogWarning( "Unhandled rrgbanner event: " + tag );
        
        GoToStore();
    }
	/// <summary>
	/// Treats window deactivation the same as an OS pause.
	/// </summary>
	private void OnApplicationLostFocus()
	{
		OnApplicationPause( true );
	}
	
	public void BringInPlayingHUD() //enable HUD and takes care of the disabling of some HUD elements.
	{
		m_panelMgr.BringIn("PlayingHUD");
		
		m_EOGBackground.SetActiveRecursively(false);
		
		// Restores normal time flow in case a pause or an earlier screen left the time scale
		// changed.
		Time.timeScale = 1.0f;
		
		if (GameManager.Instance.m_ruleMgr.GivesCoins == false)
		{
			m_coinsLabel.gameObject.SetActiveRecursively(false);
		}
	}
	
	void LateUpdate()
	{
		// Escape is read only once per frame here. When the pause panel is open it resumes play;
		// otherwise it pauses, but only from the PlayingHUD panel and only before game over.
		if ( m_pausePanelMgr.CurrentPanel != null ) //pause panel is open
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				ResumeFromPanel();
    		}
		}
		else if (Input.GetKeyUp(KeyCode.Escape) && m_panelMgr.CurrentPanel != null && m_panelMgr.CurrentPanel.name == "PlayingHUD" && GameManager.Instance.GameOver == false )
		{
			// The pause panel opens only when its manager is active, but Pause runs either way.
			if( m_pausePanelMgr.gameObject.active )
				m_pausePanelMgr.BringIn( "PausePanel", UIPanelManager.MENU_DIRECTION.Auto );
			
			Pause();
		}
		
		GameManager man = GameManager.Instance;
		
		if (man.m_ruleMgr.m_bTrayTimer)
		{
			Tray tray = man.m_activeTray;
			
			// Hides the tray timer while no tray exists or while the tray is not ready.
			if (tray == null || tray.IsReady == false)
			{
				m_trayTimer.gameObject.SetActiveRecursively(false);
			}
			else
			{
				// Passes the tray's remaining time to the scroll animator only while that animator
				// is idle, so the animator is not reset mid-animation.
				if( !m_timerScrollBarAnimator.m_isActive )
				{
					m_timerScrollBarAnimator.m_currentTrayTimer = tray.TimeLeft;
				}
				
				m_trayTimer.gameObject.SetActiveRecursively(true);
				m_trayTimer.Value = tray.TimeLeftRatio;
			}
		}
		
		if (man.m_ruleMgr.IsTimed && man.SkillzTimer > 0f)
		{
            // The remaining time is floored to whole seconds before formatting, for example 125.7
            // becomes 125, shown as "02:05".
            TimeSpan ts1 = TimeSpan.FromSeconds( Mathf.Floor( man.SkillzTimer) );
            
            m_timer.Text = JALVANEXMiscTools.StringFormat( "{0:00}:{1:00}", ts1.Minutes, ts1.Seconds);
		}
		
		// Score and coin labels are rebuilt only after NotifyChanged, not every frame.
		if( m_bDirty ) {
			int score = man.Score;
			
			if( score != m_lastScore ) {
				// When the score reaches five or more digits and gains a digit, the score section
				// and coin label slide right by 4 units per new digit. For example, going from
				// 9999 to 10000 is one new digit, so they move 4 units.
				if( score.ToString().Length >= 5 && score.ToString().Length > m_scoreLabel.Text.Length ) {
					iTween.MoveBy( m_scoreSection, iTween.Hash("time", .2f, "x", 4*(score.ToString().Length-m_scoreLabel.Text.Length), "ignoretimescale", true ) );
					iTween.MoveBy( m_coinsLabel.gameObject, iTween.Hash("time", .2f, "x", 4*(score.ToString().Length-m_scoreLabel.Text.Length), "ignoretimescale", true ) );
				}
				
				m_scoreLabel.Text = score.ToString();
				
				// Compares against the stored best for the current mode's leaderboard; the flag
				// keeps the effect to a single showing.
				if(score > JALVANEXLeaderboards.Instance.GetMyHighscore(GameManager.Instance.m_ruleMgr.GetLeaderboardID()) && !m_alreadyDisplayedHighScore)
				{
					StartCoroutine(ShowNewHighScoreEffect());
					
					m_alreadyDisplayedHighScore = true;
				}
				
				if (m_HUDLeaderboard != null)
				{
					m_HUDLeaderboard.ScoreChanged(score);
				}
							
				m_scoreAttention.Attention();
				
				m_lastScore = score;
			}
			
			m_coinsLabel.Text = man.Coins.ToString();
			
			m_bDirty = false;
		}
		
		PowerupsManager mgr = PowerupsManager.Instance;
		
		// The powerup icon and progress bar are shown only while a powerup is active and no
		// special mode is running, and they are hidden as soon as either condition changes.
		if( mgr.m_activePowerup != null && SpecialModeBase.m_activeMode == null ) //has a powerup and not a special mode
		{
			if( !m_activePowerupSprite.gameObject.active )
			{
				m_activePowerupSprite.gameObject.SetActiveRecursively( true );
				m_activePowerupProgress.gameObject.SetActiveRecursively( true );
			}
			// Progress is the fraction of the powerup time left, from 1 at the start down to 0.
			m_activePowerupProgress.Value = mgr.m_timeLeft/mgr.m_timeDuration;
		}
		else
		{
			if( m_activePowerupSprite.gameObject.active )
			{
				m_activePowerupSprite.gameObject.SetActiveRecursively( false );
				m_activePowerupProgress.gameObject.SetActiveRecursively( false );
			}
		}
	}
	
	public void NotifyPowerup(string powerup, Vector3 worldPos)
	{
		m_activePowerupSprite.gameObject.SetActiveRecursively(true);
		m_activePowerupSprite.PlayAnim(powerup);
		// Converts the pickup position from the main camera's view into the HUD camera's space, so
		// the icon starts where the powerup appeared on screen.
		m_activePowerupSprite.transform.position = RRGUITools.CameraToCameraPosition(worldPos,Camera.main,m_hudCamera);
		
		
		// Flies the icon to its slot with an unscaled-time tween. iTween calls
		// StartScrollAnimation by name on this object when the tween finishes, so that method must
		// stay public and keep its name.
		iTween.MoveTo( m_activePowerupSprite.gameObject, iTween.Hash(
						 "position", m_activePowerupSprite.transform.parent.position, 
						 "time", m_activePowerupZoomTime,
						 "easetype", iTween.EaseType.easeInCubic,
						 "ignoretimescale", true,
						 "oncomplete","StartScrollAnimation",
						 "oncompletetarget",gameObject));
	}
	
	public void StartScrollAnimation()
	{
		m_activePowerupProgress.gameObject.SetActiveRecursively(true);
		//start scrolling down the animation
		m_powerupScrollAnimator.OpenTimerScroll( );
	}
	
	public void NotifyNextWave()
	{
		// Calls during a running transition, or for the wave already shown, are ignored. The
		// coroutine reads the target wave once at its start, so later waves appear on the next call.
		if( !m_bShowingNextWave && GameManager.Instance.m_ruleMgr.m_currWave != m_currWaveNumber ) {
			m_bShowingNextWave = true;
			StartCoroutine(WaveLabelTransition());
		}
	}
	
	public IEnumerator ShowNewHighScoreEffect()
	{
		// Slides the label in to local x 30 and spawns the effect 0.25 seconds later. After 2 more
		// seconds the label slides back out to x -75.
		m_newHighScoreLabel.GetComponent<SpriteText>().Text = (string)m_newHighScoreString;

		iTween.MoveTo(m_newHighScoreLabel,iTween.Hash("x", 30, "time", 0.5f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart,"islocal",true) );
		
		yield return new WaitForSeconds(0.25f );
		
		// A new effect is instantiated and parented to the label on each call.
		GameObject go = Instantiate(m_highScoreFXPrefab) as GameObject;
		
		go.transform.parent = m_newHighScoreLabel.transform;
		
		go.transform.localPosition = new Vector3(0,0,5);
		
		yield return new WaitForSeconds(2.0f );
		
		iTween.MoveTo(m_newHighScoreLabel,iTween.Hash("x", -75, "time", 0.5f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart, "islocal",true) );
	}
	
	/// <summary>
	/// Steps the label through every wave between the last one shown and the current one.
	/// Intermediate waves just slide across; the final wave stops, spews coins, hands its number to
	/// the multiplier label and slides out.
	/// </summary>
	public IEnumerator WaveLabelTransition(  )
	{
		int waveNum = GameManager.Instance.m_ruleMgr.m_currWave;
		
		// Speeds up the slides when waves were jumped. From wave 3 to 6, waves 4, 5 and 6 are
		// shown with a divisor of 2, so each slide takes half of m_waveLabelTransitionTime; a
		// single step gives max(1, 0) = 1.
		int numSkipped = Mathf.Max(1, waveNum-m_currWaveNumber-1);
		
		while( m_currWaveNumber != waveNum ){
			m_currWaveNumber++;
			
			m_waveNumberLabel.Text = m_currWaveNumber.ToString();
			
			// The label must have a child named "moveLabel"; it carries the "x" multiplier text to
			// the multiplier label.
			SpriteText movingLabel = m_waveNumberLabel.gameObject.transform.FindChild("moveLabel").GetComponent<SpriteText>();
			movingLabel.Text = String.Empty;
			movingLabel.transform.localPosition = Vector3.zero;
			movingLabel.transform.localScale = new Vector3(1f,1f,1f);
			// Places the moving copy to the right of the wave number, 6.2 units per digit plus
			// 0.4.
			movingLabel.transform.localPosition = new Vector3(0.4f+(m_currWaveNumber.ToString().Length)*6.2f,0f,0f);
			
			m_scoreMultiplierLabel.Text = String.Empty;
			
			m_waveNumberLabel.gameObject.SetActiveRecursively( true );
			
			// Starts each pass off to the right at x 300; the tween then moves it to x 17.
			m_waveNumberLabel.transform.localPosition = new Vector3( 300, m_waveNumberLabel.transform.localPosition.y, m_waveNumberLabel.transform.localPosition.z );
			
			// One parameter table is reused; later steps overwrite "x" and add oncomplete entries
			// rather than building a new table.
			SafeDictionary<string, object> ht = new SafeDictionary<string, object>();
			ht.Add( "time", m_waveLabelTransitionTime/numSkipped );
			ht.Add( "x", 17 );
			ht.Add( "easetype", iTween.EaseType.easeInOutSine );
            
            if( m_currWaveNumber == waveNum )
			{
				iTween.MoveTo( m_waveNumberLabel.gameObject , ht );
				
				yield return new WaitForSeconds(0.2f);
				
				if( !m_bSuppressWaveCoins )
				{
					// The wave reward is the standard round coins plus any queued bonus. The bonus
					// and the suppress flag are reset whether or not coins were spewed.
					m_coinsMgr.SpewCoins( SushiChop_GameInfo.Coins_Round+m_queuedBonusCoins, transform.position, 10f, true, 1f );
				}
				m_queuedBonusCoins = 0;
				m_bSuppressWaveCoins = false;
				yield return new WaitForSeconds(0.6f);

				movingLabel.Text = "x"+m_waveNumberLabel.Text;
				
				iTween.MoveTo( movingLabel.gameObject, iTween.Hash("position", m_scoreMultiplierLabel.gameObject.transform.position, "time", 0.5f, "easetype", iTween.EaseType.easeInOutCubic, "ignoretimescale", true));
                
				
				iTween.ScaleTo(movingLabel.gameObject,iTween.Hash("scale",new Vector3(0.8f,0.8f,0.8f),"time",0.5f,"ignoretimescale",true));
				
				yield return new WaitForSeconds(0.5f);
				
				movingLabel.Text = String.Empty;
				
				m_scoreMultiplierLabel.Text = "x"+m_currWaveNumber;
				
				//a little extra time for the numbers to disappear
				yield return new WaitForSeconds(0.9f);
				
				// Slides the label out to x -400. Only this final pass sets oncomplete, so
				// m_bShowingNextWave stays true through every intermediate wave.
				ht["x"] = -400;
				
				ht["oncomplete"] = "TransitionComplete";
				ht["oncompletetarget"] = gameObject;
				
				iTween.MoveTo( m_waveNumberLabel.gameObject , ht );
			}
			else
			{
				// Intermediate waves slide straight out and wait the shortened slide time before
				// the next wave number is drawn.
				ht["x"] = -400;
				
				iTween.MoveTo( m_waveNumberLabel.gameObject , ht );
				
				yield return new WaitForSeconds(m_waveLabelTransitionTime/numSkipped);
				
				// Yields once more, which waits another frame before the loop continues.
				yield return 1;
			}
		}		
	}
	
	/// <summary>
	/// Called by name by iTween when the final slide-out ends; it reopens NotifyNextWave for later
	/// waves.
	/// </summary>
	public void TransitionComplete( ) {
		m_waveNumberLabel.gameObject.SetActiveRecursively( false );
		m_bShowingNextWave = false;
	}
	
	public void NotifyChanged()
	{
		// The only way to refresh the score and coin labels; LateUpdate clears the flag after
		// redrawing.
		m_bDirty = true;
	}
	
	public void GiveALifeBack()
	{
		// Reactivates only the last icon, the final life.
		m_BadFishIcons[m_BadFishIcons.Length-1].active = true;
	}
	
	public void NotifyFuckedup(int howmany)
	{
		// Hides icons from index 0 upward. The bound is howmany plus the icons already hidden by
		// SetMaxLives, capped at the array length. With 5 icons, 3 max lives and howmany 1,
		// indices 0 to 2 end up inactive. The notice panel is dismissed on each pass.
		for(int i = 0; i < howmany+m_BadFishIcons.Length-m_maxLives && i < m_BadFishIcons.Length; i++)
		{
			m_noticePanelMgr.Dismiss();
			
			m_BadFishIcons[i].active = false;
		}
	}
	
	public void SetMaxLives(int howmany)
	{
		m_maxLives = howmany;
		// Hides the first (length minus lives) icons. With 5 icons and 3 lives, indices 0 and 1
		// are hidden; if lives are not fewer than the icon count, none are.
		for(int i = 0; i < m_BadFishIcons.Length-m_maxLives; i++)
			m_BadFishIcons[i].active = false;
	}

	void OnApplicationFocus( bool bFocus )
	{
		// Losing focus counts as a pause; regaining focus goes through the resume branch, which
		// only logs.
		OnApplicationPause( !bFocus );
	}
	
	void OnApplicationPause( bool bPause ) //This is the pause handler for OS wide pause commands, like taking a phone call or fb messenger coming in.
	{
		// Returns early when there is no weapon, or when the final life icon is missing or
		// inactive.
		if( PlayerInput.Instance.m_weapon == null || m_BadFishIcons[m_BadFishIcons.Length-1] == null || !m_BadFishIcons[m_BadFishIcons.Length-1].active )
		{
			//game already over no pause doe
			return;
		}
		
		if( bPause )
		{
			Debug.Log( "Externally paused game" );
				
			if( m_panelMgr.CurrentPanel != null && m_panelMgr.CurrentPanel.name == "PlayingHUD" && GameManager.Instance.GameOver == false )
			{
				if( m_pausePanelMgr.gameObject.active )
					m_pausePanelMgr.BringInImmediate( "PausePanel", UIPanelManager.MENU_DIRECTION.Auto );
				
				Pause();
			}
		}
		else
		{
			Debug.Log( "returned from external pause" );
		}
	}
	
	private void Pause( ) //also makes sure to check if we already paused
	{
		// A second pause request while paused is ignored, so the pause button tween and the
		// analytics event run once.
		if( m_bPlayerPaused )
			return;
		
		if( m_optionsHandler != null )
		{
			m_optionsHandler.OnOptionsEnabled();
		}
		
		m_bPlayerPaused = true;
		
		// Slides the pause button off-screen on unscaled time, so the tween still runs while game
		// time is paused.
		iTween.MoveTo( m_pauseButton, iTween.Hash( "x", m_pauseOffscreenPos.transform.position.x, "time", 0.5f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart ) );

		JALVANEXTime.Pause();
		
		JALVANEXAnalytics.LogEvent("LivePause",false,false);

		AdManager.NotifyPause();
	}
	
	/// <summary>
	/// Runs only after the pause panel's out transition ends, so game time resumes once the panel
	/// is gone.
	/// </summary>
	private void PausePanelOutTransitionCompleteDelegate( UIPanelBase panel, EZTransition transition )
	{
		Resume();

		AdManager.NotifyUnpause();
	}
	
	private void ResumeFromPanel()
	{
		if( m_pausePanelMgr.CurrentPanel != null )
		{
			iTween.MoveTo( m_pauseButton, iTween.Hash( "x", m_pauseStartPos.transform.position.x, "time", 0.5f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart ) );
			
			// Adds the resume delegate before dismissing, so it is in place when the transition
			// ends.
			m_pausePanelMgr.CurrentPanel.AddTempTransitionDelegate( PausePanelOutTransitionCompleteDelegate );
			
			m_pausePanelMgr.Dismiss( UIPanelManager.MENU_DIRECTION.Auto );
		}
	}

	private void Resume( )
	{
		// Unpauses only if Pause actually paused, keeping pause and resume analytics paired.
		if( m_bPlayerPaused )
		{
			m_bPlayerPaused = false;
			
			JALVANEXTime.UnPause();
			
			JALVANEXAnalytics.LogEvent("LiveResume",false,false);
		}
	}
	
	private void RecordQuitStats( string tag )
	{
		// Coins per minute is coins divided by elapsed minutes. For example, 300 coins over 120
		// seconds gives 300 / 2 = 150.
		int coinsPerMins = (int)(GameManager.Instance.Coins/(GameManager.Instance.m_gameElapsed/60f));

		Debug.Log( "Coins per min: " + coinsPerMins , "IAP");
		SushiChop_Flurry.IncrementStat("CoinsPerMinute",coinsPerMins);
		// Lifetime play time is kept in the player's extra data and grows by this game's elapsed
		// time at each quit or restart.
		float LTGameTime = JALVANEXPlayer.Instance.PlayerExtra[ "LTGameTime" ].AsFloat() + GameManager.Instance.m_gameElapsed;
		JALVANEXPlayer.Instance.PlayerExtra[ "LTGameTime" ].SetValue( LTGameTime );
        SushiChop_Flurry.IncrementStat( "LTGameTime", (int)LTGameTime );
		SushiChop_Flurry.SendEOGStats(GameManager.Instance.m_ruleMgr.GetModeName(),tag);
	}
	
	private void ReviewClicked( string which)
	{
		// Both branches unsubscribe, so each prompt is answered once. Yes stores the maximum tries
		// plus one, 11, which InternalAskForReview treats as "never ask again".
		if(which == (string)m_reviewYes)
		{
			JALVANEXEtceteraManager.alertButtonClickedEvent -= ReviewClicked;
			Application.OpenURL(m_amazonURL);
			
			JALVANEXPlayer.Instance.PlayerExtra["RevRetries"].SetValue(m_reviewInternalMaxTries+1);
		}
		else
		{
			JALVANEXEtceteraManager.alertButtonClickedEvent -= ReviewClicked;
			// No counts a refusal and zeroes the check counter, so the next prompt needs more than
			// 6 further checks.
			int retries = JALVANEXPlayer.Instance.PlayerExtra["RevRetries"].AsInt();
			retries++;
			JALVANEXPlayer.Instance.PlayerExtra["RevRetries"].SetValue(retries);
			
			JALVANEXPlayer.Instance.PlayerExtra["NumRevChecks"].SetValue(0);
		}
	}

	/// <summary>
	/// Exit from the game-over screen. The doors close first, then an ad may run, then GameManager
	/// quits.
	/// </summary>
	public void QuitGame() // go back to the main menu from the GameOver screen
	{
		if( m_bLoading )
			return;
		
		m_bLoading = true;
		
		UIManager.instance.blockInput = true;
		
		JALVANEXAnalytics.LogEvent("EndQuit",false,false);
		
		JALVANEXTime.ResetTimeScale();
		
		// Subscribes before calling Close so the door's completion reaches this handler.
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += QuitGameDoorCloseDone;
		
		MonoSingleton<ScreenDoorControl>.Instance.Close(GameManager.Instance.m_ruleMgr is Mode_SushiMaster);
	}
	
	private void QuitGameDoorCloseDone()
	{
		// The handler removes itself first, so later door closes on this object do not call it
		// again.
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= QuitGameDoorCloseDone;
		
		//start ad here...
		
		AdManager.NotifyQuitRestart( delegate{
			GameManager.Instance.QuitGame();
		});
	}
	
	private void QuitMidGameDelegate()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= QuitMidGameDelegate;
		
		JALVANEXTime.ResetTimeScale();
		
		GameManager.Instance.QuitGame();	
	}

	/// <summary>
	/// Mid-game exit. Unlike QuitGame, the ad notification comes before the doors close, and the
	/// door callback performs the quit.
	/// </summary>
	private void QuitMidGame() // go back to the main menu directly from a currently Playing game
	{
		if( m_bLoading )
			return;

		// Marks the player data dirty before leaving, along with the quit statistics recorded
		// below.
		JALVANEXPlayer.Instance.SetDirty();
		
		m_bLoading = true;
		
		UIManager.instance.blockInput = true;
		
		RecordQuitStats("GameQUITStats2_");

		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += QuitMidGameDelegate;

		AdManager.NotifyQuitRestart( delegate 
		{
			MonoSingleton<ScreenDoorControl>.Instance.Close( GameManager.Instance.m_ruleMgr is Mode_SushiMaster );
		});

	}
	
	/// <summary>
	/// Shared by the mid-game restart; reloads the level the rule manager names after resetting the
	/// time scale.
	/// </summary>
	private void RestartGameDoorCloseDone()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= RestartGameDoorCloseDone;
		
		JALVANEXTime.ResetTimeScale();
		
		Application.LoadLevelAsync( GameManager.Instance.m_ruleMgr.GetLevelToLoad() );
	}
	
	private void RestartLiveGame()
	{
		if( m_bLoading )
			return;

		JALVANEXPlayer.Instance.SetDirty();
		
		m_bLoading = true;
		
		UIManager.instance.blockInput = true;
		
		RecordQuitStats("GameRESTARTStats2_");

		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += RestartGameDoorCloseDone;

		AdManager.NotifyQuitRestart( delegate 
		{
			MonoSingleton<ScreenDoorControl>.Instance.Close( GameManager.Instance.m_ruleMgr is Mode_SushiMaster );
		});
	}
	
	/// <summary>
	/// Restart from the game-over screen: the doors close first, then the ad notification, then the
	/// level loads.
	/// </summary>
	private void RestartGame( )
	{
		if( m_bLoading )
			return;
		
		m_bLoading = true;
		
		UIManager.instance.blockInput = true;
		
		JALVANEXAnalytics.LogEvent("EndRestart",false,false);
		
		Debug.Log( "Restart game" );

		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += RestartGameFromGameOverDoorCloseDone;
		
		MonoSingleton<ScreenDoorControl>.Instance.Close(GameManager.Instance.m_ruleMgr is Mode_SushiMaster);
	}
	
	private void RestartGameFromGameOverDoorCloseDone()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= RestartGameFromGameOverDoorCloseDone;

		AdManager.NotifyQuitRestart( delegate { Application.LoadLevelAsync(GameManager.Instance.m_ruleMgr.GetLevelToLoad()); } );
	}
	
	private void LeaderboardOF( )
	{
		Debug.Log( "Leaderboard OF" );
		
		JALVANEXAnalytics.LogEvent("LeaderboardOF",false,false);
		
		// Opens the leaderboard page for the current mode's leaderboard ID.
		JALVANEXOpenFeint.Instance.LaunchLeaderboardsPageWithLeaderboardID( GameManager.Instance.m_ruleMgr.GetLeaderboardID().ToString() );
	}
	
	private void LeaderboardGC( )
	{        
	}
	
	private void LeaderboardGameCircle( )
	{
		// Opens the leaderboard overlay only on Amazon builds.
		if(GameConfig.IsAmazon)
		{
			GameCircle.showLeaderboardsOverlay();
		}
	}

	void OnHeyZapCheckin()
	{
		// Uses the Master-mode or normal score message with the current score and logs which one
		// was used.
		string strMessage = string.Empty;

		GameManager gm = GameManager.Instance;

		if( gm.m_ruleMgr is Mode_SushiMaster )
		{
			strMessage = JALVANEXMiscTools.StringFormat( SocialScoreMasterText.ToString(), gm.Score );
			JALVANEXAnalytics.LogEvent("HeyZap_EOGMaster",false, false );
		}
		else
		{
			strMessage = JALVANEXMiscTools.StringFormat( SocialScoreText.ToString(), gm.Score );
			JALVANEXAnalytics.LogEvent("HeyZap_EOGChop",false, false );
		}

		HeyzapLib.checkin( strMessage );
	}
	
	private void FBTwitterPost( )
	{
		// Without network access, shows an alert and stops before any login attempt.
		if( Application.internetReachability == NetworkReachability.NotReachable )
		{
			JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton( (string)m_noInet, (string)m_connectText, (string)m_OKText);
			return;
		}

		// Logs in with publish permission first when needed; FBLoginResult is the callback either
		// way, called directly with true when already logged in.
		if( !JALVANEXFacebook.Instance.IsLoggedIn() )
		{
			JALVANEXFacebook.Instance.LoginWithRequestedPermissions(FBLoginResult, new string[] { "publish_stream" });
		}
		else
		{
			FBLoginResult(true);	
		}
	}
	
	public void FBLoginResult(bool result)
	{
		if (result)
		{
			string postMsg;
			GameManager gm = GameManager.Instance;
			
			if( gm.m_ruleMgr is Mode_SushiMaster )
			{
				postMsg = JALVANEXMiscTools.StringFormat( SocialScoreMasterText.ToString(), gm.Score );
				JALVANEXAnalytics.LogEvent("FBTwitterMaster",false,false);
			}
			else
			{
				postMsg = JALVANEXMiscTools.StringFormat( SocialScoreText.ToString(), gm.Score );
				JALVANEXAnalytics.LogEvent("FBTwitterChop",false,false);
			}

			// Posts the message with link, title, image and description, and reports the outcome
			// to FBPostResult.
			JALVANEXFacebook.Instance.PostMessageWithLinkAndLinkToImage(FBPostResult,postMsg, m_linkURL, "SushiChop", m_imageURL, (string)SocialDescriptionText);
		}
		else
		{
			Debug.LogError("Failed to login to fb");
		}
	}
	
	public void FBPostResult(bool result)
	{
		if(result)
		{
			// A successful post counts toward the share achievement and hides the button, so the
			// post cannot be repeated from this screen.
			SushiChop_GameInfo.Achievement_SushiShare.Add( 1 );
			
			JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton("Facebook post completed!",string.Empty,"OK");
			
			if (m_FBButton != null)
			{
				m_FBButton.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			Debug.LogError("Failed to post to fb");
		}
	}
	
	private void LoginOF( )
	{
		Debug.Log( "Starting OF" , "OF");

		// Runs only on The9 builds. Removing the handler before adding it keeps exactly one
		// subscription however often this is called.
		if( GameConfig.IsThe9 )
		{
			// Set up the event handlers
			JALVANEXOpenFeint.OnUserLoggedIn -= OFUserLogInEventHandler;
			JALVANEXOpenFeint.OnUserLoggedIn += OFUserLogInEventHandler;
			
            // Starts the service on first use; after that, opens its login page instead.
            if( !JALVANEXOpenFeint.Instance.IsStarted() )
                JALVANEXOpenFeint.Instance.StartUpOpenFeint( "切寿司", 
                                                        "YOUR_OPENFEINT_PRODUCT_KEY", 
                                                        "YOUR_OPENFEINT_PRODUCT_SECRET", 
                                                        "YOUR_OPENFEINT_APP_ID",
                                                        (int)UnityEngine.Input.deviceOrientation );
            else
                JALVANEXOpenFeint.Instance.LaunchLoginPage();
		}
	}
	
	private void OFUserLogInEventHandler( string userId )
	{
		Debug.Log( "OF Logged in, hud managaer", "OF" );
		// Records that the player uses this service and clears the gate-check flag, then marks the
		// player data for saving.
		JALVANEXPlayer.Instance.PlayerExtra["UsingOF"].SetValue(1);
		
		JALVANEXPlayer.Instance.PlayerExtra["UsingOF_GateCheck"].SetValue(0);
		
		JALVANEXPlayer.Instance.SetDirty();
	}
	
    private void GameOverScreenDoorsClosed()
	{
		// Runs when the game-over door close finishes; the doors reopen after 0.5 seconds onto the
		// end-of-game screen.
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= GameOverScreenDoorsClosed;
		
		MonoSingleton<ScreenDoorControl>.Instance.OpenDelayed(0.5f);
		
		m_EOGBackground.SetActiveRecursively(true);
		
		m_EOGCamera.gameObject.active = true;
		
		// Hides every score row first; ScoreSequence and ScorePanelStart reveal them in stages.
		foreach(GameObject obj in m_EOGScoreObjects)
		{
			obj.SetActiveRecursively(false);
		}
		
		m_EOGScoreLabel.Text = GameManager.Instance.Score.ToString();
		m_EOGWaveReachedLabel.Text = GameManager.Instance.m_ruleMgr.m_currWave.ToString();
        m_gameOverCoinsEarned.Text = GameManager.Instance.Coins.ToString();
		m_EOGperfectAmount.Text = GameManager.Instance.m_maxPerfects.ToString();
		
		JALVANEXTime.ResetTimeScale();
		
		m_playerTitles.UpdateScore();
		
		StartCoroutine(ScoreSequence());
		
		// Parks the score "next" button off to the right at x 250 until ScorePanelStart slides it
		// in.
		m_scoreNextButton.transform.localPosition = new Vector3(250, -85, m_scoreNextButton.transform.localPosition.z);
		
		foreach(GameObject plant in m_EOGPlants)
		{
			// Gives each plant a random sway speed between 0.2 and 0.8 so they do not move in
			// step; each plant needs an animation clip named "Take 001".
			float speedRandom = UnityEngine.Random.Range(0.2f,0.8f);
			plant.animation["Take 001"].speed = speedRandom;
			plant.animation.Play();
		}
	}

	public void LoadRecentScores()
	{
		int [] recentHighScores = JALVANEXLeaderboards.Instance.GetHighScoresHistory(GameManager.Instance.m_ruleMgr.GetLeaderboardID().ToString());
		
		// A zero first entry is read as "no history", and every label is blanked.
		if(recentHighScores[0] == 0){
			foreach(SpriteText scoreLabel in m_EOGRecentScoreLabels)
			{
				scoreLabel.Text = string.Empty;
			}
		}
		else
		{
			for(int i =0; i < m_EOGRecentScoreLabels.Length; i++)
			{
				// Numbers each entry from 1, for example "1.        1520".
				m_EOGRecentScoreLabels[i].Text = (i+1).ToString()+".        "+recentHighScores[i].ToString();
			}
		}
	}
	
	private void InternalAskForReview()
	{
		int checks = JALVANEXPlayer.Instance.PlayerExtra["NumRevChecks"].AsInt();
		
		int retries = JALVANEXPlayer.Instance.PlayerExtra["RevRetries"].AsInt();

		// Retries above the maximum, including the value stored after a Yes answer, stop all
		// prompting.
		if(retries  > m_reviewInternalMaxTries)
		{
			return;
		}
		
		int maxChecks = retries > 0 ? m_reviewInternalCheckCount : m_reviewInternal1stCheckCount;
		
		// Shows the prompt once the counter passes the limit. The counter is not reset here; only
		// a No answer resets it.
		if(checks > maxChecks)
		{
			
			JALVANEXEtceteraManager.alertButtonClickedEvent += ReviewClicked;
			
			JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageAndTwoButtons((string)m_reviewPromptTitle,(string)m_reviewPromptMsg,(string)m_reviewYes,(string)m_reviewNo);
			
		}
		else
		{
			JALVANEXPlayer.Instance.PlayerExtra["NumRevChecks"].SetValue(checks+1);
		}
	}
	
	public void TurnOnAds()
	{
		// Runs the piracy check before any review prompt or ad notification.
		PirateCheck.CheckIsPirate();
		
		if(!GameConfig.IsEntaz)
		{
			if(GameConfig.IsAmazon)
			{
				InternalAskForReview();
			}
			else
			{
				// The Android review request is skipped when the cross-platform config value
				// "premium" reads "5".
				bool premiumUser = JALVANEXCrossPlatformCfg.GetValue( "premium")  == "5";
				
				if(!premiumUser)
				{
					EtceteraAndroid.askForReview(m_reviewMinLaunches,m_reviewMinHours,m_reviewMinHours,m_reviewPromptTitle.ToString(),m_reviewPromptMsg.ToString(),m_androidPackageName);			
				}
			}
		}
		
		// The end-screen ad notification is sent on every build, whatever the review branch did.
		AdManager.NotifyEndScreen();
	}
	
	public void GotoGameOver(bool bNewHighScore)
	{
		m_newHighScore.renderer.enabled = bNewHighScore;
		
		// Hides the playing HUD at once; the rest of the game-over setup waits for the doors to
		// close.
		m_playingHUD.SetActiveRecursively(false);
		
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += GameOverScreenDoorsClosed;
		
		MonoSingleton<ScreenDoorControl>.Instance.CloseNoTutorial();
	}
	
	public IEnumerator ScoreSequence()
	{
		yield return new WaitForSeconds(1.0f);
		
		m_EOGScoreObjects[0].SetActiveRecursively(true);

		// With a rank-up, the popup texts appear one by one at 0.5, 1.5, 0.36 and 0.35 second
		// steps, and the rank "next" button slides in. RankNextPressed then continues to
		// achievements; otherwise the achievements stage starts at once.
		if( m_rankUpLeaderboardTitles.CheckHigherRank() )
		{
			m_rankUpLeaderboardTitles.UpdateScore();
			m_RankUpPopupMgr.BringIn(0);
			
			// The popup must contain these three children under "PopupPanel".
			GameObject rankText = m_RankUpPopupMgr.transform.Find("PopupPanel/rankText").gameObject;
			GameObject nextTitleText = m_RankUpPopupMgr.transform.Find("PopupPanel/nextTitleAtScore").gameObject;
			GameObject rankDescText = m_RankUpPopupMgr.transform.Find("PopupPanel/rankDescText").gameObject;
			
			rankDescText.SetActiveRecursively(false);
			rankText.SetActiveRecursively(false);
			nextTitleText.SetActiveRecursively(false);
			
			yield return new WaitForSeconds(0.5f);
			rankText.SetActiveRecursively(true);	
			
			if(OptionsHandler.m_bSfxOn)
			{
				audio.PlayOneShot(m_rankUpSFX);
			}
						
			yield return new WaitForSeconds(1.5f);
			nextTitleText.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(0.36f);
			rankDescText.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(0.35f);
			
			m_rankNextButton.transform.localPosition = new Vector3(250, m_rankNextButton.transform.localPosition.y, m_rankNextButton.transform.localPosition.z);
			iTween.MoveTo(m_rankNextButton, iTween.Hash("time", 0.4f, "easetype", iTween.EaseType.easeInOutCubic, "x", 0f, "delay", 0.05f));
		}
		else
		{
			StartCoroutine(AchievementPanelStart());
		}
	}
	
	public void RankNextPressed()
	{
		StartCoroutine(AchievementPanelStart());
	}
	
	public IEnumerator AchievementPanelStart()
	{
		bool realAchievements = false;

		// Entries whose Name is null are skipped. If every entry is nameless, the achievements
		// panel is skipped and the score panel opens instead.
		JALVANEXAchievements.AchievementDef [] newAch =  JALVANEXAchievementTracker.Instance.GetRecentlyAchieved();

		foreach(JALVANEXAchievements.AchievementDef achieve in newAch)
		{
			if(achieve.Name != null)
			{
				realAchievements = true;
				break;
			}
		}
		
		if(realAchievements)
		{
			m_totalBonusValueText.Text = String.Empty;
			
			m_endOfGameMgr.BringIn("Achievements");
			
			m_nextAchievementItem.SetActiveRecursively(false);
			m_nextAchievementTitleText.SetActiveRecursively(false);
			
			m_achievementCompletedScrollList.slider.transform.gameObject.SetActiveRecursively(false);
			
			yield return new WaitForSeconds(0.5f);
			
			// Resets the bonus total and the effect counter before this run's items are added.
			totalPointValue = 0;
			
			m_achievementInList = 0;
			
			int achievementNum = 0;
			
			foreach(JALVANEXAchievements.AchievementDef achieve in newAch)
			{
				if(achieve.Name != null)
				{
					GameObject go = Instantiate(m_AchievementItemPrefab) as GameObject;
					
					// Puts the item and each of its texts on the scroll list's layer so they
					// render with the list.
					go.layer = m_achievementCompletedScrollList.gameObject.layer;
					
					SpriteText nameText = go.transform.FindChild("nameText").GetComponent<SpriteText>();
					
					SpriteText descText = go.transform.FindChild("descText").GetComponent<SpriteText>();
					
					SpriteText valueText = go.transform.FindChild("valueText").GetComponent<SpriteText>();
					valueText.Text = String.Empty;
					
					SpriteText pointText = go.transform.FindChild("pointText").GetComponent<SpriteText>();
					
					PackedSprite iconImage = go.transform.FindChild("iconImage").GetComponent<PackedSprite>();
					// Starts on frame 0; ShowAchIcon switches it to the real icon 0.5 seconds
					// later.
					iconImage.PlayAnim("AchivementAnimation", 0);
					
					pointText.Text = JALVANEXMiscTools.StringFormat((string)m_scoreString, achieve.GetReward().ToString() );
					
					totalPointValue = totalPointValue + achieve.GetReward();
					
					nameText.Text = achieve.Name;
					
					descText.Text = achieve.Desc;
					
					nameText.SetColor(m_achHeadlineColor);
					pointText.SetColor(m_achHeadlineColor);
					
					descText.SetColor(m_achTextColor);
					valueText.SetColor(m_achTextColor);
		
					nameText.gameObject.layer = m_achievementCompletedScrollList.gameObject.layer;
					descText.gameObject.layer = m_achievementCompletedScrollList.gameObject.layer;
					valueText.gameObject.layer = m_achievementCompletedScrollList.gameObject.layer;
					pointText.gameObject.layer = m_achievementCompletedScrollList.gameObject.layer;
					iconImage.gameObject.layer = m_achievementCompletedScrollList.gameObject.layer;
					
					m_achievementCompletedScrollList.AddItem(go);
					
					StartCoroutine(ShowAchIcon(iconImage,achieve.m_iconID));	
					
					achievementNum++;
				}
			}
			
			// Waits one frame after adding the items before repositioning them.
			yield return null;
			
			m_achievementCompletedScrollList.RepositionItems();
			
			// The scroll slider appears only when more than three achievements were listed.
			if(achievementNum > 3)
			{
				m_achievementCompletedScrollList.slider.transform.gameObject.SetActiveRecursively(true);
			}
			else
			{
				m_achievementCompletedScrollList.slider.transform.gameObject.SetActiveRecursively(false);
			}
			
			yield return new WaitForSeconds(1f);
			
			
			m_totalBonusValueText.Text = JALVANEXMiscTools.StringFormat((string)m_totalAchivementScoreString, totalPointValue.ToString());
			
			yield return new WaitForSeconds(0.3f);
			
			m_nextAchievementTitleText.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(0.3f);
			
			SpriteText nextDesc = m_nextAchievementItem.transform.FindChild("descText").GetComponent<SpriteText>();
			
			SpriteText nextName = m_nextAchievementItem.transform.FindChild("nameText").GetComponent<SpriteText>();
			
			SpriteText nextValue = m_nextAchievementItem.transform.FindChild("valueText").GetComponent<SpriteText>();
			SpriteText nextPoint = m_nextAchievementItem.transform.FindChild("pointText").GetComponent<SpriteText>();
			
			UIProgressBar nextBar = m_nextAchievementItem.transform.FindChild("progBar").GetComponent<UIProgressBar>();
			
			List<JALVANEXAchievements.AchievementDef> achivements = JALVANEXAchievements.GetAchievements();
			
			// Shows the first locked, named achievement in GetAchievements order as the next goal.
			// If none is locked, the next item stays hidden.
			foreach(JALVANEXAchievements.AchievementDef achieve in achivements)
			{
				if(achieve.Name != null && achieve.IsUnlocked() == false)
				{
					m_nextAchievementItem.SetActiveRecursively(true);
					
				    nextDesc.Text = achieve.Desc.ToString();
					nextName.Text = achieve.Name.ToString();
					nextPoint.Text = JALVANEXMiscTools.StringFormat((string)m_scoreString, achieve.GetReward().ToString());
					
					// Current/needed values and the bar are shown only for achievements that need
					// more than one step; single-step ones hide both.
					if(achieve.GetNeededVal() > 1)
					{
						nextValue.Text = JALVANEXMiscTools.StringFormat((string)m_achievementValueString, achieve.GetCurrentVal(), achieve.GetNeededVal() );
						
						nextBar.Value = achieve.GetPercentComplete();
					}
					else
					{
						nextValue.gameObject.SetActiveRecursively(false);
						nextBar.gameObject.SetActiveRecursively(false);
					}
	
					break;
				}
			}
			
			yield return new WaitForSeconds(0.3f);
			
			m_achievementNextButton.transform.localPosition = new Vector3(250, -85, m_scoreNextButton.transform.localPosition.z);
			iTween.MoveTo(m_achievementNextButton, iTween.Hash("time", 0.4f, "easetype", iTween.EaseType.easeInOutCubic, "x", 0f, "delay", 0.05f));
		}
		else
		{
			StartCoroutine(ScorePanelStart());
		}
	}
	
	public void AchievementNextPressed()
	{
		StartCoroutine(ScorePanelStart());
	}
	
	public IEnumerator ShowAchIcon(PackedSprite icon, int iconID)
	{
		yield return new WaitForSeconds(0.5f);

		// The sound is skipped while the audio source is still playing, so icons revealed together
		// play a single sound.
		if(OptionsHandler.m_bSfxOn && !audio.isPlaying)
		{
			audio.PlayOneShot(m_achievementCompletedSFX);
		}
				
		icon.PlayAnim("AchivementAnimation",iconID);
			
		// Only the first three revealed icons get the completion effect; m_achievementInList
		// counts them.
		if(m_achievementInList <= 2)
		{
			GameObject go = Instantiate(m_achievementCompletedFXObject) as GameObject;
			go.transform.parent = icon.gameObject.transform;
			
			go.transform.localPosition = new Vector3(0,0,-5);
		    
			m_achievementInList++;
		}
		
	}
	
	public IEnumerator ScorePanelStart()
	{
		
		m_endOfGameMgr.BringIn("Score");
		
		// Shows the bonus total from the achievements stage, or 0 when that stage was skipped.
		m_EOGScoreAchievementBonus.Text = totalPointValue.ToString();
		
		foreach(GameObject obj in m_EOGScoreObjects)
		{
			obj.SetActiveRecursively(false);
		}
		yield return new WaitForSeconds(0.6f);

		// Reveals score rows 0 to 5 one by one, m_scoreSequenceSpeed seconds apart, after a 0.6
		// second delay.
		m_EOGScoreObjects[0].SetActiveRecursively(true);
		
		yield return new WaitForSeconds(m_scoreSequenceSpeed);
		
		m_EOGScoreObjects[1].SetActiveRecursively(true);
		
		yield return new WaitForSeconds(m_scoreSequenceSpeed);
		
		m_EOGScoreObjects[2].SetActiveRecursively(true);
		
		yield return new WaitForSeconds(m_scoreSequenceSpeed);
		
		m_EOGScoreObjects[3].SetActiveRecursively(true);
		
		yield return new WaitForSeconds(m_scoreSequenceSpeed);
		
		m_EOGScoreObjects[4].SetActiveRecursively(true);
		
		yield return new WaitForSeconds(m_scoreSequenceSpeed);
		
		m_EOGScoreObjects[5].SetActiveRecursively(true);
		
		yield return new WaitForSeconds(0.25f);
		
		m_scoreNextButton.transform.localPosition = new Vector3(250, -85, m_scoreNextButton.transform.localPosition.z);
		iTween.MoveTo(m_scoreNextButton, iTween.Hash("time", 0.4f, "easetype", iTween.EaseType.easeInOutCubic, "x", 0f, "delay", 0.05f));
	}
	
	public void CheckStorePopup()
	{
		// Counts down across game overs. With m_storePopupEveryNum 3, the popup shows when the
		// counter is 0 and resets it to 3; the next three calls bring it to 0, and the fifth call
		// shows it again. Once the store has been visited, this only decrements.
		if(m_numForStorePopup <= 0 && JALVANEXPlayer.Instance.PlayerExtra["hasVisitStore"].AsBool() == false)
		{
			JALVANEXAnalytics.LogEvent("StorePopup",false,false);
			m_storePopupMgr.BringIn("PopupPanel");
						
			m_numForStorePopup = m_storePopupEveryNum;
		}
		else
		{
			m_numForStorePopup--;
		}
	}
	
	public void GoToStore()
	{
		JALVANEXAnalytics.LogEvent("EOGGoToStore",false,false);
		
		// Queues the in-app purchase panel for the main menu to open after the return.
		MainMenuControl.ms_queuedPanel = "IAPPanel";
		
		JALVANEXPlayer.Instance.PlayerExtra["hasVisitStore"].SetValue(1);

		// Removes the other exit handlers so that only the store handler runs when the doors
		// close.
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= QuitGameDoorCloseDone;
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= QuitMidGameDelegate;
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= RestartGameDoorCloseDone;
		
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += GoToStoreDoorClosed;
		MonoSingleton<ScreenDoorControl>.Instance.CloseNoTutorial();
		
		JALVANEXTime.ResetTimeScale();
	}
	
	private void GoToStoreDoorClosed()
	{
		GameManager.Instance.ReturnToMain();
	}
	
	public void CloseEOG()
	{
		m_endOfGameMgr.Dismiss(UIPanelManager.MENU_DIRECTION.Auto);
	}

	public void NotifyPerfect()
    {
		GameManager gm = GameManager.Instance;
		
		// A chain above 1 shows the streak panel with the multiplier, for example "x3"; otherwise
		// the single-perfect panel is shown. Both panels receive FadeUp.
		if(gm.m_perfectChain > 1)
		{
			m_perfectMultLabel.Text = "x"+gm.m_perfectChain;
			m_noticePanelMgr.BringIn( "PerfectStreakPanel" );
			m_noticePanelMgr.BroadcastMessage("FadeUp");
		}
		else
		{
			m_noticePanelMgr.BringIn( "PerfectFishPanel" );
			m_noticePanelMgr.BroadcastMessage("FadeUp");
		}
	}
	
	public void DismissPerfectPopup()
	{
		m_noticePanelMgr.Dismiss();
	}
}
