/*
 * Drives the main menu scene. On wake it sets up screen orientation and the banner camera. On
 * start it restores player flags, the version label, optional auto-login and the badge; each frame
 * it then gates input and recovers a missing panel. Button handlers either swap panels through
 * m_menuPanelMgr and m_storePanelMgr, or close ScreenDoorControl and register a one-shot
 * completion callback that removes itself and loads the next level. m_StopTimer, m_buttonDebounce
 * and m_bGameLaunching are the shared gates that handlers check before acting. Subscriptions made
 * in Awake and Start are removed in OnDestroy, and those made in OnEnable are removed in
 * OnDisable.
 */
using UnityEngine;

public class MainMenuControl : MonoSingleton<MainMenuControl>
{
	public MainMenuControl()
	{
	}

	protected override void Awake()
	{
		// Runs before base.Awake, so static game data is initialized ahead of the singleton base
		// setup.
		SushiChop_GameInfo.StaticInitialize();
		base.Awake();
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		// Only the two landscape orientations are allowed, so AutoRotation lets the screen turn
		// between left and right landscape but not into portrait.
		Screen.orientation = ScreenOrientation.AutoRotation;

		// The first camera named UICamera becomes the banner's render camera; if none exists, the
		// banner keeps its current camera.
		for (int i = 0; i < Camera.allCameras.Length; i++)
		{
			if (Camera.allCameras[i].name == "UICamera")
			{
				SingletonResource<JALVANEXBanner>.Instance.GetComponent<EZScreenPlacement>().renderCamera = Camera.allCameras[i];
				break;
			}
		}

		// This is a static event, so OnDestroy has to remove the handler or a destroyed menu would
		// still receive banner clicks.
		JALVANEXBanner.ms_OnHandleAction += OnJALVANEXBannerClicked;
	}

	private void OnJALVANEXBannerClicked( string tag )
	{
		// A non-empty tag is only logged; every click, tagged or not, opens the store.
		if ( tag != string.Empty )
			Debug.LogWarning( "Unhandled rrgbanner event: " + tag );

		OnVisitStore();
	}

	/// <summary>
	/// Marks the player as using this login and clears the gate check that Start set to 1, so the
	/// next Start auto-logs in again instead of taking the branch that turns auto-login off.
	/// </summary>
	private void OFUserLogInEventHandler( string userId )
	{
		Debug.Log( "OF Logged in, main menu", "OF" );
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "UsingOF" ].SetValue( 1 );
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "UsingOF_GateCheck" ].SetValue( 0 );
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
	}

	private void Start()
	{
		JALVANEXMiscTools.LockCursorIfFullscreen( Screen.fullScreen );
		// Public copy of the stored flag; OnVisitStore sets both this field and the stored value.
		m_hasVistedStore = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "hasVisitStore" ].AsBool();

		//  Analytics event for main menu
		JALVANEXAnalytics.LogEvent( "MainMenu", true );

		// The label is optional. In the editor it shows editor plus az on Amazon builds; otherwise
		// it shows v, the bundle version, store suffixes and the disttag value, so version 1.2 on
		// an Amazon build reads v1.2az followed by the disttag.
		if ( m_versionIDTLabel != null )
		{
			if ( Application.isEditor )
			{
				m_versionIDTLabel.Text = "editor" + ( GameConfig.IsAmazon ? "az" : string.Empty );
			}
			else
			{
				m_versionIDTLabel.Text = "v" + JALVANEXMiscTools.GetBundleVersion() + ( GameConfig.IsAmazon ? "az" : string.Empty ) + ( GameConfig.IsSamsung ? "sg" : string.Empty ) + JALVANEXCrossPlatformCfg.GetValue( "disttag" );
			}
		}

		// Subscribed before any auto-login begins, so a login that completes after DelayedStartOF
		// still reaches the handler.
		JALVANEXOpenFeint.OnUserLoggedIn += OFUserLogInEventHandler;
		if ( !AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.IsStarted() )
		{
			// Auto-login is tried for IsThe9 builds or for players whose UsingOF flag is set; the
			// gate check value then decides between starting it and turning it off.
			if ( GameConfig.IsThe9 || AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "UsingOF" ].AsBool() )
			{
				Debug.Log( "Auto logging into OF", "OF" );

				// check to see if we crashed on the gate OF load last time
				if ( AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "UsingOF_GateCheck" ].AsInt() > 0 )
				{
					// crashed, so prevent auto loading
					AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "UsingOF" ].SetValue( 0 );
					JALVANEXAnalytics.LogEvent( "OF_AutoLogin_Fail", false );
					AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "UsingOF_GateCheck" ].SetValue( 0 );
				}
				else
				{
					// set a flag that will be reset once OF has successfully been loaded
					AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "UsingOF_GateCheck" ].SetValue( 1 );
					// Started two frames later by DelayedStartOF rather than inside Start.
					StartCoroutine( DelayedStartOF() );
				}

				// Saves whichever flag change the branch above made.
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
			}
		}

		SushiChop_GameInfo.InitHeyZap();

		if ( GameConfig.IsEntaz )
		{
			AutoCreatedSingleton<MartazManager>.Instance.ShowBanner();
		}

		// The field is static, so a value set before this scene loaded is still present here.
		if ( ms_queuedPanel != null )
		{
			StartCoroutine( GotoQueuedPanel() );
		}

		if ( m_newItemsBadge != null )
		{
			// Draws the badge now, then redraws it whenever currency 0 changes; OnDestroy removes
			// the delegate.
			UpdateNewItemBadge( 0 );
			Singleton<JALVANEXCurrency>.Instance.AddChangeDelegate( 0, UpdateNewItemBadge );
		}

		AutoCreatedSingleton<AdManager>.Instance.NotifyMainMenu();

		// Stop the button from working
		m_StopTimer = 1.0f;
	}

	/// <summary>
	/// Removes the subscriptions made in Awake and Start; the ones made in OnEnable are undone in
	/// OnDisable.
	/// </summary>
	private void OnDestroy()
	{
		JALVANEXOpenFeint.OnUserLoggedIn -= OFUserLogInEventHandler;
		JALVANEXBanner.ms_OnHandleAction -= OnJALVANEXBannerClicked;
		Singleton<JALVANEXCurrency>.Instance.RemoveChangeDelegate( 0, UpdateNewItemBadge );
	}

	/// <summary>
	/// Counts the store items whose next-level cost is positive and no more than the amount of
	/// currency 0, then shows that count on the badge or hides it when the count is zero. The
	/// argument is ignored and the amount is read again. Example: 100 coins and items costing 50,
	/// 150 and 0 give a badge of 1, because the cost of 0 is skipped.
	/// </summary>
	private void UpdateNewItemBadge( int newCurrency )
	{
		if ( m_newItemsBadge != null )
		{
			int currency = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount( 0 );
			int count = 0;
			foreach ( JALVANEXStoreItem item in SingletonResource<JALVANEXStoreRegistry>.Instance.m_storeItems )
			{
				int cost = item.GetNextLevelCost();
				if ( cost > 0 && cost <= currency )
					++count;
			}
			if ( count > 0 )
			{
				m_newItemsBadge.renderer.enabled = true;
				m_newItemsText.Text = count.ToString();
			}
			else
			{
				m_newItemsBadge.renderer.enabled = false;
				m_newItemsText.Text = string.Empty;
			}
		}
	}


	/// <summary>
	/// Each yield return 1 waits one frame, so StartOF runs two frames after the coroutine starts.
	/// </summary>
	private System.Collections.IEnumerator DelayedStartOF()
	{
		yield return 1;
		yield return 1;
		StartOF();
	}


	/// <summary>
	/// Starts the login service only if it has not started and the IsThe9 flag is set; the current
	/// device orientation is passed as an int.
	/// </summary>
	public void StartOF()
	{
		if ( !AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.IsStarted() && GameConfig.IsThe9)
		{
			AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.StartUpOpenFeint( "切寿司", "YOUR_OPENFEINT_PRODUCT_KEY", "YOUR_OPENFEINT_PRODUCT_SECRET", "YOUR_OPENFEINT_APP_ID", (int)Input.deviceOrientation );
		}
	}

	/// <summary>
	/// Polls once per frame until the panel manager has a current panel, then brings in the queued
	/// one and clears the static so it is shown once.
	/// </summary>
	System.Collections.IEnumerator GotoQueuedPanel()
	{
		while ( m_menuPanelMgr.CurrentPanel == null )
		{
			yield return 1;
		}

		m_menuPanelMgr.BringIn( ms_queuedPanel );
		ms_queuedPanel = null;
	}

	/// <summary>
	/// Turning music on always calls Play, which restarts the clip if it is playing; turning it off
	/// stops the source only when it is playing.
	/// </summary>
	public void MusicSettingChanged()
	{
		if ( m_musicPlayer != null )
		{
			if ( OptionsHandler.m_bMusicOn )
			{
				m_musicPlayer.Play();
			}
			else if ( m_musicPlayer.isPlaying )
			{
				m_musicPlayer.Stop();
			}
		}
	}

	public void PlayhavenMM()
	{
		PlayHavenManager.instance.ContentRequest( "main_menu" );
	}

	void Update()
	{
		if ( m_buttonDebounce > 0.0f )
		{
			m_buttonDebounce -= Time.deltaTime;
		}

		// m_bOpened opens the door only once, on the first frame a ScreenDoorControl exists; the
		// content request follows 0.3 s later, just after the 0.25 s open delay.
		if ( !m_bOpened && MonoSingleton<ScreenDoorControl>.Instance != null )
		{
			m_bOpened = true;
			MonoSingleton<ScreenDoorControl>.Instance.OpenDelayed( 0.25f );

			if ( PlayHavenManager.instance != null )
				Invoke( "PlayhavenMM", 0.3f );
		}

		// Input stays blocked while there is no door, the door is closed, or the 1 s start timer
		// is still running. The timer can go below zero while the door stays closed; only a value
		// above zero is tested.
		if ( MonoSingleton<ScreenDoorControl>.Instance == null || MonoSingleton<ScreenDoorControl>.Instance.IsClosed || m_StopTimer > 0.0f )
		{
			// prevent game exit from causing issues
			UIManager.instance.blockInput = true;

			m_StopTimer -= Time.deltaTime;
		}
		else
		{
			UIManager.instance.blockInput = false;
			// Once input is open, any game still flagged as a Skillz game is aborted and the flag
			// is cleared, so this runs once.
			if ( SkillzDelegate.IsSkillzGame )
			{
				Skillz.AbortGame();
				SkillzDelegate.IsSkillzGame = false;
			}
		}

		//	catch-all for not having a main menu panel and returning to it
		if ( m_menuPanelMgr.CurrentPanel == null )
		{
			// After 1.5 s with no current panel, MainMenuPanel is brought in. The timer is not
			// reset here, so the bring-in and the log repeat every frame until a panel is current
			// and the else branch resets it.
			m_timeSinceNoMMHack += Time.deltaTime;
			if ( m_timeSinceNoMMHack > 1.5f )
			{
				Debug.Log( "HACK ACTIVATED!" );
				m_menuPanelMgr.BringIn( "MainMenuPanel", UIPanelManager.MENU_DIRECTION.Forwards );
				JALVANEXAnalytics.LogEvent( "MainMenuHack", false, true );
			}
		}
		else
		{
			m_timeSinceNoMMHack = 0.0f;
		}

		if ( m_GameCenterButton != null )
		{
		}

		// Runs every 30th frame, which at 60 fps is twice a second.
		if ( Time.frameCount % 30 == 0 )
		{
			AdManager.ReassertHideBanner();
		}

		// Escape offers to quit only from MainMenuPanel, and not while a level is loading.
		if ( Input.GetKeyUp( KeyCode.Escape ) && m_menuPanelMgr.CurrentPanel != null && m_menuPanelMgr.CurrentPanel.name == "MainMenuPanel" && !Application.isLoadingLevel )
		{
			OnQuit();
		}
	}

	/// <summary>
	/// A one-shot door callback: it removes itself from m_completeDelegate first so a later door
	/// close does not fire it again, hides the banner on IsEntaz builds, then loads the play level
	/// asynchronously.
	/// </summary>
	public void ScreenDoorDone()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= ScreenDoorDone;

		if ( GameConfig.IsEntaz )
		{
			AutoCreatedSingleton<MartazManager>.Instance.HideBanner();
		}
		Application.LoadLevelAsync( "PlayChop" );
	}

	/// <summary>
	/// Same pattern as ScreenDoorDone, loading PlayMaster.
	/// </summary>
	public void ScreenDoorDoneMaster()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= ScreenDoorDoneMaster;

		if ( GameConfig.IsEntaz )
		{
			AutoCreatedSingleton<MartazManager>.Instance.HideBanner();
		}
		Application.LoadLevelAsync( "PlayMaster" );
	}
	/// <summary>
	/// Same pattern, loading PlayZen.
	/// </summary>
	public void ScreenDoorDoneZen()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= ScreenDoorDoneZen;

		if ( GameConfig.IsEntaz )
		{
			AutoCreatedSingleton<MartazManager>.Instance.HideBanner();
		}
		Application.LoadLevelAsync( "PlayZen" );
	}

	/// <summary>
	/// Same pattern, loading PlayKids.
	/// </summary>
	public void ScreenDoorDoneKids()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= ScreenDoorDoneKids;

		if ( GameConfig.IsEntaz )
		{
			AutoCreatedSingleton<MartazManager>.Instance.HideBanner();
		}
		Application.LoadLevelAsync( "PlayKids" );
	}


	/// <summary>
	/// Any alert button press unblocks UI input; Update blocks it again on the next frame if the
	/// door is closed or the start timer is still running.
	/// </summary>
	void MMEceteraStringDelegate( string text )
	{
		// prevent game exit from causing issues
		UIManager.instance.blockInput = false;

		Debug.Log( "EtcDelegate: " + text );
	}

	/// <summary>
	/// Paired with OnDisable, so these static events reach this menu only while it is enabled.
	/// OnTutorial disables the component, which drops these handlers until OnTutorialReturn
	/// re-enables it.
	/// </summary>
	void OnEnable()
	{ 
		JALVANEXEtceteraManager.alertButtonClickedEvent += MMEceteraStringDelegate;
		OptionsHandler.sMusicSettingChanged += MusicSettingChanged;
	}

	void OnDisable()
	{
		JALVANEXEtceteraManager.alertButtonClickedEvent -= MMEceteraStringDelegate;
		OptionsHandler.sMusicSettingChanged -= MusicSettingChanged;
	}

	/// <summary>
	/// Ignored during the start delay or after a launch has begun. m_bGameLaunching is not reset
	/// anywhere in this class, so each menu instance launches once.
	/// </summary>
	void OnPlaySushiChop()
	{
		if ( m_bGameLaunching || m_StopTimer > 0.0f )
			return;

		m_bGameLaunching = true;
		// The leaderboards are combined under this mode's leaderboard id; the Zen and Kids
		// handlers skip this step.
		Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards( SushiChop_GameInfo.Leaderboard_SushiChop.ToString(), true );
		m_menuPanelMgr.Dismiss( UIPanelManager.MENU_DIRECTION.Forwards );
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += ScreenDoorDone;
		// ScreenDoorDone runs when the door finishes closing. The Close argument differs by mode:
		// false here and for Kids, true for Master and Zen.
		MonoSingleton<ScreenDoorControl>.Instance.Close( false );

		JALVANEXAnalytics.EndTimedEvent( "MainMenu" );
	}

	void OnPlaySushiMaster()
	{
		if ( m_bGameLaunching || m_StopTimer > 0.0f )
			return;

		m_bGameLaunching = true;
		Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards( SushiChop_GameInfo.Leaderboard_SushiMaster.ToString(), true );
		m_menuPanelMgr.Dismiss( UIPanelManager.MENU_DIRECTION.Forwards );
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += ScreenDoorDoneMaster;
		MonoSingleton<ScreenDoorControl>.Instance.Close( true );

		JALVANEXAnalytics.EndTimedEvent( "MainMenu" );
	}


	void OnPlaySushiZen()
	{
		if ( m_bGameLaunching || m_StopTimer > 0.0f )
			return;

		m_bGameLaunching = true;
		m_menuPanelMgr.Dismiss( UIPanelManager.MENU_DIRECTION.Forwards );
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += ScreenDoorDoneZen;
		MonoSingleton<ScreenDoorControl>.Instance.Close( true );

		JALVANEXAnalytics.EndTimedEvent( "MainMenu" );
	}

	void OnPlaySushiKids()
	{
		if ( m_bGameLaunching || m_StopTimer > 0.0f )
			return;

		m_bGameLaunching = true;
		m_menuPanelMgr.Dismiss( UIPanelManager.MENU_DIRECTION.Forwards );
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += ScreenDoorDoneKids;
		MonoSingleton<ScreenDoorControl>.Instance.Close( false );

		JALVANEXAnalytics.EndTimedEvent( "MainMenu" );
	}

	/// <summary>
	/// Checks only the start delay, not m_bGameLaunching.
	/// </summary>
	void OnLeaderboardsScreen()
	{
		if ( m_StopTimer > 0.0f )
			return;

		m_menuPanelMgr.Dismiss( UIPanelManager.MENU_DIRECTION.Forwards );
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += OnLoadLeaderboards;
		MonoSingleton<ScreenDoorControl>.Instance.CloseNoTutorial();

		JALVANEXAnalytics.LogEvent( "Leaderboard" );
	}

	/// <summary>
	/// Runs once the door closes and removes itself before showing the leaderboard panel.
	/// </summary>
	void OnLoadLeaderboards()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= OnLoadLeaderboards;

		m_menuPanelMgr.BringIn( "LeaderboardPanel" );

		m_leaderboardControl.LeaderboardStarted();
	}

	void OnSkillz()
	{
		// Records the first press in PlayerData and destroys the new marker if it is still
		// assigned, before opening the activity.
		if ( !AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData[ "SkillzPressed" ].AsBool() )
		{
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData[ "SkillzPressed" ].SetValue( 1 );
		}
		if ( m_skillzIsNew != null )
		{
			GameObject.Destroy( m_skillzIsNew );
		}
		JALVANEXAnalytics.LogEvent( "SkillzPressed" );
		Skillz.StartSkillzActivity();
	}

	/// <summary>
	/// Reverses OnLeaderboardsScreen: the door closes, then OnLeaderboardsReturn reopens it after
	/// 0.2 s and brings back MainMenuPanel. The MainMenu timed event is restarted.
	/// </summary>
	public void OnGoBackFromLeaderboards()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += OnLeaderboardsReturn;
		MonoSingleton<ScreenDoorControl>.Instance.CloseNoTutorial();

		JALVANEXAnalytics.LogEvent( "MainMenu", true );
	}

	void OnLeaderboardsReturn()
	{
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate -= OnLeaderboardsReturn;
		MonoSingleton<ScreenDoorControl>.Instance.OpenDelayed( 0.2f );
		m_menuPanelMgr.BringIn( "MainMenuPanel" );
	}

	/// <summary>
	/// Each accepted press sets m_buttonDebounce to 0.75 s and Update counts it down, so presses
	/// inside that window are ignored. If the service has not started, the press starts it instead
	/// of opening its page.
	/// </summary>
	void OnOpenFeintDash()
	{
		Debug.Log( "OF Dash " + m_buttonDebounce );

		if ( m_buttonDebounce > 0.0f )
			return;

		m_buttonDebounce = DEBOUNCE_AMOUNT;

		if ( !AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.IsStarted() )
		{
			StartOF();
		}
		else
		{
			AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.LaunchMainPage();
		}
	}

	void OnHeyZap()
	{
		HeyzapLib.checkin();
		JALVANEXAnalytics.LogEvent( "HeyZap_MMCheckin" );

	}

	void OnHeyZapLeaderboard()
	{
		HeyzapLib.showLeaderboards();
	}

	void OnGameCenter()
	{
		if ( m_buttonDebounce > 0.0f )
			return;

		m_buttonDebounce = DEBOUNCE_AMOUNT;
	}

	void OnGameCenterAchievement()
	{
		if ( m_buttonDebounce > 0.0f )
			return;

		m_buttonDebounce = DEBOUNCE_AMOUNT;
	}

	void OnGameCenterLeaderboards()
	{
		if ( m_buttonDebounce > 0.0f )
			return;

		m_buttonDebounce = DEBOUNCE_AMOUNT;
	}

	public void OnGameCircle()
	{
		if ( GameConfig.IsAmazon )
		{
			GameCircle.showLeaderboardsOverlay();
		}
	}

	void OnOtherGameReturn()
	{
	}

	void OnCredits()
	{
		if ( m_buttonDebounce > 0.0f )
			return;

		m_buttonDebounce = DEBOUNCE_AMOUNT;

		m_menuPanelMgr.BringIn( "Credits", UIPanelManager.MENU_DIRECTION.Forwards );

		JALVANEXAnalytics.LogEvent( "Credits" );
	}

	void OnTutorial()
	{
		if ( m_buttonDebounce > 0.0f )
			return;

		m_buttonDebounce = DEBOUNCE_AMOUNT;

		UIManager.instance.blockInput = true;

		m_menuPanelMgr.Dismiss( UIPanelManager.MENU_DIRECTION.Forwards );
		MonoSingleton<ScreenDoorControl>.Instance.CloseWithTutorialMenu( OnTutorialReturn );

		// Disabling the component stops Update and drops the OnEnable subscriptions while the
		// tutorial runs.
		enabled = false;

		JALVANEXAnalytics.LogEvent( "Tutorial" );
	}

	void OnTutorialReturn()
	{
		// Restarts the 0.75 s debounce when the tutorial ends, so menu buttons ignore presses for
		// that time.
		m_buttonDebounce = DEBOUNCE_AMOUNT;
		m_menuPanelMgr.BringIn( "MainMenuPanel" );
		enabled = true;
	}

	void OnHelp()
	{
		JALVANEXAnalytics.LogEvent( "Help" );
	}

	/// <summary>
	/// Sets both the field and the stored hasVisitStore flag, then brings in IAPPanel on the menu
	/// manager and StorePanel on the store manager.
	/// </summary>
	void OnVisitStore()
	{
		m_hasVistedStore = true;
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "hasVisitStore" ].SetValue( 1 );

		m_menuPanelMgr.BringIn( "IAPPanel", UIPanelManager.MENU_DIRECTION.Forwards );
		m_storePanelMgr.BringIn( "StorePanel", UIPanelManager.MENU_DIRECTION.Forwards );

		JALVANEXAnalytics.LogEvent( "Store" );

		if ( PlayHavenManager.instance != null )
		{
			PlayHavenManager.instance.ContentRequest( "store" );
		}
	}

	void OnBackToStore()
	{
		if ( AutoCreatedSingleton<MartazManager>.Exists() )
		{
			AutoCreatedSingleton<MartazManager>.Instance.HidePromoteShop();
		}

		m_storeButtonEnabler.m_isAlreadyInStore = true;

		m_storePanelMgr.BringIn( "StorePanel", UIPanelManager.MENU_DIRECTION.Forwards );
	}

	void OnAchievements()
	{
		m_menuPanelMgr.BringIn( "Achievements", UIPanelManager.MENU_DIRECTION.Forwards );

		JALVANEXAnalytics.LogEvent( "Achievements" );
	}

	void OnOptions()
	{
		m_menuPanelMgr.BringIn( "Options", UIPanelManager.MENU_DIRECTION.Forwards );

		JALVANEXAnalytics.LogEvent( "Options" );

		if ( m_optionsHandler != null )
		{
			m_optionsHandler.OnOptionsEnabled();
		}
	}

	void OnPlayIntro()
	{
		UIManager.instance.blockInput = true;

		// Input stays blocked here; the intro is loaded from the door's completion callback.
		MonoSingleton<ScreenDoorControl>.Instance.m_completeDelegate += SplashSpringboard.LoadIntro;
		MonoSingleton<ScreenDoorControl>.Instance.Close( false );
	}

	void OnStats()
	{
		JALVANEXAnalytics.LogEvent( "Stats" );
	}

	void OnGetMoreCoinsFromMM()
	{
		StartCoroutine( GoStraightToCoins() );
	}


	/// <summary>
	/// Blocks all input, opens the store, waits one second, runs the coins flow, then unblocks
	/// input.
	/// </summary>
	System.Collections.IEnumerator GoStraightToCoins()
	{
		UIManager.BlockAllBut( null, true );
		OnVisitStore();
		yield return new WaitForSeconds( 1.0f );
		OnGetMoreCoins();
		UIManager.BlockAllBut( null, false );
	}

	/// <summary>
	/// If the store kit is unavailable, it refreshes the config or, when no download was due,
	/// rechecks IAP, then shows NoIAPPanel. With no network it shows an alert. Otherwise it fills
	/// and shows the coin store.
	/// </summary>
	void OnGetMoreCoins()
	{
		if ( AutoCreatedSingleton<JALVANEXStoreKit>.Instance.GetStatus() != JALVANEXStoreKit.Status.Available )
		{
			if (!((JALVANEXConfig)SingletonResource<SushiChopCfg>.Instance.m_xmlCfg).DownloadCfgIfTime())
			{
				AutoCreatedSingleton<JALVANEXCurrencyIAPManager>.Instance.CheckValidIAP();
			}

			m_storePanelMgr.BringIn( "NoIAPPanel", UIPanelManager.MENU_DIRECTION.Forwards );
		}
		else if ( Application.internetReachability == NetworkReachability.NotReachable )
		{
			JALVANEXAnalytics.LogEvent( "GetCoins - no internet" );
			AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton( m_noInternetText, string.Empty, m_ok );
		}
		else
		{
			m_coinsManager.PopulateStore();
			m_storePanelMgr.BringIn( "MoreCoinsPanel", UIPanelManager.MENU_DIRECTION.Forwards );
			JALVANEXAnalytics.LogEvent( "GetCoins" );
			if ( PlayHavenManager.instance != null )
			{
				PlayHavenManager.instance.ContentRequest( "coins_store" );
			}
		}
	}

	/// <summary>
	/// Unlike OnGetMoreCoins, a missing network leads to NoIAPPanel rather than an alert, and
	/// nothing happens when m_storePanelMgr is unset.
	/// </summary>
	void OnMoreCoinsPromptYes()
	{
		if ( m_storePanelMgr != null )
		{
			if ( AutoCreatedSingleton<JALVANEXStoreKit>.Instance.GetStatus() != JALVANEXStoreKit.Status.Available || Application.internetReachability == NetworkReachability.NotReachable )
			{
				if (!((JALVANEXConfig)SingletonResource<SushiChopCfg>.Instance.m_xmlCfg).DownloadCfgIfTime())
				{
					AutoCreatedSingleton<JALVANEXCurrencyIAPManager>.Instance.CheckValidIAP();
				}
				m_storePanelMgr.BringIn( "NoIAPPanel", UIPanelManager.MENU_DIRECTION.Forwards );
			}
			else
			{
				m_coinsManager.PopulateStore();
				m_storePanelMgr.BringIn( "MoreCoinsPanel", UIPanelManager.MENU_DIRECTION.Forwards );
				JALVANEXAnalytics.LogEvent( "GetCoins" );
			}
		}
	}

	/// <summary>
	/// QuitResponse is subscribed before the dialog is shown and removes itself when No is pressed.
	/// </summary>
	void OnQuit()
	{
		JALVANEXEtceteraManager.alertButtonClickedEvent += QuitResponse;

		AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageAndTwoButtons( m_ReallyExit, string.Empty, m_yes, m_no );
	}

	void OnReallyQuit()
	{
		Application.Quit();
	}

	/// <summary>
	/// Compares the pressed button text with m_yes. On Yes, if the PlayHaven manager exists, ads
	/// are on and the network is reachable, it shows the game_exit content and quits two frames
	/// after that content is dismissed or fails; otherwise it quits at once.
	/// </summary>
	void QuitResponse( string button )
	{
		if( button == m_yes ) // yes
		{
			JALVANEXAnalytics.LogEvent( "MM_Exit" );

			if ( PlayHavenManager.instance != null && !AutoCreatedSingleton<AdManager>.Instance.AdsDisabled && Application.internetReachability != NetworkReachability.NotReachable )
			{
				PlayHavenManager.instance.OnErrorContentRequest += delegate( int requestId, PlayHaven.Error error )
				{
					StartCoroutine( DelayedQuit() );
				};

				PlayHavenManager.instance.OnDismissContent += delegate( int requestId, PlayHaven.DismissType error )
				{
					StartCoroutine( DelayedQuit() );
				};

				PlayHavenManager.instance.ContentRequest( "game_exit" );
			}
			else
			{
				Application.Quit();
			}
		}
		else
		{
			JALVANEXEtceteraManager.alertButtonClickedEvent -= QuitResponse;
		}
	}

	System.Collections.IEnumerator DelayedQuit()
	{
		// The two one-frame yields let the calling callback return before Application.Quit runs.
		yield return 1;
		yield return 1;
		Application.Quit();
	}


	/// <summary>
	/// Seconds for which a debounced button ignores presses after an accepted one.
	/// </summary>
	private const float DEBOUNCE_AMOUNT = 0.75f;

	private bool m_bOpened = false;


	public UIPanelManager m_menuPanelMgr;
	public UIPanelManager m_storePanelMgr;
	public SpriteText m_versionIDTLabel;

	public UIButton m_GameCenterButton;
	public LeaderboardControl m_leaderboardControl;
	public LocalizedString m_noInternetText = new LocalizedString( "You are not connected to the internet.  Check your connection settings and try again." );
	public LocalizedString m_GCDisabledTitle;
	public LocalizedString m_GCDisabledMsg;
	public LocalizedString m_GCDisableOKText;
	public LocalizedString m_ReallyExit = new LocalizedString( "Really Exit?" );
	public LocalizedString m_yes = new LocalizedString( "Yes" );
	public LocalizedString m_no = new LocalizedString( "No" );
	public LocalizedString m_ok = new LocalizedString( "OK" );

	public IAPManager m_IAPManager;

	public bool m_hasVistedStore;

	public static string ms_queuedPanel = null;

	bool m_bGameLaunching = false;

	private float m_buttonDebounce = 0.0f;

	public OptionsHandler m_optionsHandler;

	public AudioSource m_musicPlayer;

	public UIPanelEnableElements m_storeButtonEnabler;
	public UIPanelEnableElements m_optionsButtonEnabler;
	public UIPanelEnableElements m_getCoinsButtonEnabler;
	public UIPanelEnableElements m_helpButtonEnbaler;

	public PackedSprite m_newItemsBadge;
	public SpriteText m_newItemsText;

	public CoinsUIManager m_coinsManager;

	public RRGABTestComponent[] m_thingsToDisableIfNoSkillz;
	public GameObject m_skillzIsNew;

	/// <summary>
	/// Set to 1 s in Start and counted down in Update; the play, leaderboard and input gates act
	/// only when it is not above zero.
	/// </summary>
	private float m_StopTimer;

	/// <summary>
	/// Seconds spent with no current panel; reset to zero whenever a panel exists.
	/// </summary>
	private float m_timeSinceNoMMHack = 0.0f;

	private bool m_bPirateWarned1 = false;
	private bool m_bPirateWarned2 = false;
}
