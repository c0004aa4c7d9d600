using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the leaderboard screen both after a game and from the main menu, as chosen by m_isMainMenu.
/// The rows are rebuilt whenever JALVANEXLeaderboards raises m_UpdatesDone.
/// </summary>
public class LeaderboardControl : MonoBehaviour
{
	public LocalizedString m_friendLBText = new LocalizedString("Show Friends");
	public LocalizedString m_worldLBText = new LocalizedString("Show World");
	public LocalizedString m_sushiMasterModeText = new LocalizedString("SushiMaster");
	public LocalizedString m_sushiChopModeText = new LocalizedString("SushiChop");
	
	LocalizedString m_noInetString = new LocalizedString("Connect to the Internet to view Leaderboards");
	LocalizedString m_noOFGCString = new LocalizedString("Log into Game Center to view Leaderboards");
	LocalizedString m_noOFString = new LocalizedString(string.Empty);

	LocalizedString m_noAZString = new LocalizedString("Log into Game Circle to view Leaderboards");	
	public int m_numToShowInLeaderboard = 10;
	
    public PackedSprite m_newItemsBadge;
	public SpriteText m_newItemsText;
	
	public GameObject m_EOGMoveButtonsAd;
	
	public SpriteText m_EOGNoLeaderboardsAvailableLabel;
	public Transform m_EOGNoLeaderboardsAvailableWidgets;
	public SpriteText m_EOGGameOverLabel;
	public UIButton m_SwitchLeaderboardButton;
	public UIButton m_switchLeaderboardTypeButton;
	public UIScrollList m_leaderBoardList;
	public GameObject m_leaderboardPlayerItem;
	
	public GameObject[] m_EOGFish;
	public GameObject[] m_EOGPlants;
	
	public HUDManager m_HUDManager;
	public GameObject m_toStoreButton;
	
	public LeaderBoardPlayerTitles m_playerTitles;
	
	/// <summary>
	/// Set back to zero on each fill and raised by m_waveDelayIncrement for each row, so rows wave
	/// in one after another. With an increment of 0.1 the third row starts at 0.2.
	/// </summary>
	float m_waveDelay = 0f;
	public float m_waveDelayIncrement;
	
	public bool m_isMainMenu = false;
	
	public AudioSource m_bubblesSoundFX;

	int m_sushiChopLeaderboardID;
	int m_sushiMasterLeaderboardID;
	/// <summary>
	/// Stored as a string because the leaderboard and Heyzap calls take string ids.
	/// SwitchLeaderboardType compares it against the int ids through ToString.
	/// </summary>
	string m_currentLeaderboardID;
	
	/// <summary>
	/// Captured once in Start. FillLeaderboard hides the widgets by parking them at y -10000 and
	/// moves them back here to show an error message.
	/// </summary>
	Vector3 m_EOGNoLeaderboardsOGPosition;
	
	public Color m_leaderboardSelfColor;	// Give the self entry in the leaderboard scores/names a highlight color	
	
	bool m_bNoFriends; // For stores where there is no facebook/go-circle integration
	
	void Start()
	{
		if( m_EOGNoLeaderboardsAvailableWidgets != null )
			m_EOGNoLeaderboardsOGPosition = m_EOGNoLeaderboardsAvailableWidgets.transform.localPosition;
		
		// Subscribed in Start and removed only in OnDestroy, so this fires even while the screen
		// is hidden. The handler checks gameObject.active for that reason.
		JALVANEXOpenFeint.OnUserLoggedIn += OFUserLogInEventHandler;

		// NOTE:  This is a getter and could be called in an update loop. 
		// However the manufacturer will not change so it is safe to call it once
		m_bNoFriends = JALVANEXMiscTools.GetManufacturer() == "Amazon";
	}
	
	void Update()
	{
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			if( m_isMainMenu )
				MonoSingleton<MainMenuControl>.Instance.OnGoBackFromLeaderboards();
			else
				MonoSingleton<HUDManager>.Instance.QuitGame();
		}
	}
	
	void OnPanelEnable()
	{
		if( m_bNoFriends == true )
		{
			m_SwitchLeaderboardButton.gameObject.SetActiveRecursively( false );			
		}
	}

	void OnEnable()
	{
		// Added on every enable and removed in OnDisable, so Game Circle readiness only triggers a
		// refetch while the screen is shown.
		GameCircleManager.serviceReadyEvent += GameCircleLoggedInEvent;
		if( m_bNoFriends == true )
		{
			m_SwitchLeaderboardButton.gameObject.SetActiveRecursively( false );			
		}

		foreach( GameObject plant in m_EOGPlants )
		{
			float plantSpeed = Random.Range(0.2f, 0.8f);
			plant.animation["Take 001"].speed = plantSpeed;
			plant.animation.Play();
		}
	}
	
	public void LeaderboardStarted()
	{
		FillFishStars();
		
		if( OptionsHandler.m_bSfxOn )
			m_bubblesSoundFX.Play();
		
		if( !m_isMainMenu )
		{
			MoveButtonsForAd();
			m_HUDManager.TurnOnAds();
		}		
		else
		{
			// If this is the main menu, also open the screen door
			MonoSingleton<ScreenDoorControl>.Instance.Open();
		}
		
		m_sushiChopLeaderboardID = SushiChop_GameInfo.Leaderboard_SushiChop;
		m_sushiMasterLeaderboardID = SushiChop_GameInfo.Leaderboard_SushiMaster;
		
		

		// Each start resets the view to the SushiChop board from the main menu, or to the ruleset's
		// board after a game; the mode switch changes it from there.
		m_currentLeaderboardID = m_isMainMenu ? m_sushiChopLeaderboardID.ToString() : GameManager.Instance.m_ruleMgr.GetLeaderboardID().ToString();		
		
		// Register for the public delegate
		Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone += LeaderboardRecieved;
		// Get the leaderboards
		Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards(m_currentLeaderboardID, !m_bNoFriends);
		Debug.Log("combineleaderboard started " + m_bNoFriends, "LB");

		if( Singleton<HeyZapManager>.Exists() && m_isMainMenu == false )
		{
			// Scores go to Heyzap only after a game, never from the main menu.
			int gameScore = GameManager.Instance.Score;
			Singleton<HeyZapManager>.Instance.SubmitScore( m_currentLeaderboardID, gameScore.ToString(), gameScore.ToString() + " points" );
		}
	}
	
	public void LeaderboardRecieved() 
	{
		// Remove the registration again.
		Debug.Log("LeaderboardControl.LeaderboardRecieved", "LB");
		Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone -= LeaderboardRecieved;
		
		// can really be called from anywhere, it is the safe function
		OnLeaderBoardScreen();
	}
	
	void GameCircleLoggedInEvent()
	{
		// Registered again because LeaderboardRecieved removes itself after each callback. Game
		// Circle readiness always asks for the non-friends view.
		Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone += LeaderboardRecieved ;
		Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards(m_currentLeaderboardID, false);
	}
	
	void OFUserLogInEventHandler( string userId )
	{
		// we can handle the login event, but only if we are visible
		if (gameObject.active)
		{
			Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone += LeaderboardRecieved ;
			Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards(m_currentLeaderboardID, true);
		}
	}
	
	/// <summary>
	/// Does the first fill, then leaves FillLeaderboard subscribed so later friends/world or mode
	/// switches refill the list directly.
	/// </summary>
	public void OnLeaderBoardScreen() 
	{
		// called when combine is done
		FillLeaderboard();
		
		// Set up the event handler for pressing friends/world
		Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone -= FillLeaderboard;
		Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone += FillLeaderboard;
		
		// Turn off/on new unlockable indicator
		int coins = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(0);
	        int numAvailable = 0;
		
		
		// If there are more items to buy than... BUY STUFF
		for( int i = 0; i < SingletonResource<JALVANEXStoreRegistry>.Instance.m_storeItems.Length; i++ )
		{
			JALVANEXStoreItem item = SingletonResource<JALVANEXStoreRegistry>.Instance.m_storeItems[i];
		
			int itemCost = item.GetNextLevelCost();
			
			if(itemCost > 0 && itemCost <= coins)
			{
				numAvailable++;
			}
		}
		
		if( numAvailable > 0 )
		{
			m_newItemsBadge.gameObject.SetActiveRecursively(true);
			m_newItemsText.Text = numAvailable.ToString();
			
			if(!m_isMainMenu)
				m_HUDManager.CheckStorePopup();
		}
		else
		{
			m_newItemsBadge.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Hides the no-leaderboard widgets, then either stops early when the ruleset has no board or
	/// rebuilds the rows. When the list is null or empty, the message depends on the cause: no
	/// internet is checked before login.
	/// </summary>
	void FillLeaderboard() 
	{
		Debug.Log("FILL LEADERBOARDS", "LB");
		
		m_EOGNoLeaderboardsAvailableLabel.Text = string.Empty;
		
		m_playerTitles.UpdateScore();
		// Not sure if this is the right place for this, but on the main screen it's how we know the leaderboards are available
		if( m_SwitchLeaderboardButton != null )
		{
			if( Singleton<JALVANEXLeaderboards>.Instance.IsFriendsOnly )
				m_SwitchLeaderboardButton.Text = m_worldLBText;
			else
				m_SwitchLeaderboardButton.Text = m_friendLBText;
	
			
			// However if the view is based on a friendless manufacturer, turn these off
			m_SwitchLeaderboardButton.gameObject.SetActiveRecursively( !m_bNoFriends );
			
			if( m_switchLeaderboardTypeButton != null )
			{
				m_switchLeaderboardTypeButton.gameObject.SetActiveRecursively( true );
			}
		}
		
		m_EOGNoLeaderboardsAvailableLabel.Text = string.Empty;
		if( m_EOGNoLeaderboardsAvailableWidgets != null )
			m_EOGNoLeaderboardsAvailableWidgets.transform.localPosition = new Vector3(0f, -10000f, 0f);
		
		m_waveDelay = 0f;
		
		if( m_isMainMenu == false ) // if it is the main menu, we always want to get the 'default' leaderboard
		{
			// After a game, an id of zero or below means the mode has no board, so the switch
			// buttons and messages stay hidden and no rows are built.
			int leaderboardId = GameManager.Instance.m_ruleMgr.GetLeaderboardID();
			
			if(leaderboardId <= 0)
			{
				if( m_SwitchLeaderboardButton != null )
				{
					m_SwitchLeaderboardButton.gameObject.SetActiveRecursively(false);
					
					if( m_switchLeaderboardTypeButton != null )
					{
						m_switchLeaderboardTypeButton.gameObject.SetActiveRecursively(false);
					}
				}
				
				
				if(m_EOGGameOverLabel != null)
					m_EOGGameOverLabel.gameObject.SetActiveRecursively(false);
					
				m_EOGNoLeaderboardsAvailableLabel.Text = string.Empty;
				
				if(m_EOGNoLeaderboardsAvailableWidgets != null)
					m_EOGNoLeaderboardsAvailableWidgets.transform.localPosition = new Vector3(0f, -10000f, 0f);
				
				return;
			}
		}
		
		
		// Returns up to m_numToShowInLeaderboard entries around the player.
		List<JALVANEXLeaderboards.PlayerRec> list = Singleton<JALVANEXLeaderboards>.Instance.GetNAroundMe(m_currentLeaderboardID, m_numToShowInLeaderboard);
		if(list != null)
		{
			if( m_SwitchLeaderboardButton != null && list.Count > 0 && Singleton<JALVANEXLeaderboards>.Instance.FriendsAvailable )
			{
				m_SwitchLeaderboardButton.gameObject.SetActiveRecursively( !m_bNoFriends );
			}
			
			// Now create brand new entries for the list we have
			m_leaderBoardList.ClearList( true );
			// Deferred so that adding rows does not lay out the list each time; PositionItems
			// after the loop lays them all out once.
			m_leaderBoardList.positionItemsImmediately = false;
			
			foreach ( JALVANEXLeaderboards.PlayerRec myRecord in list )
			{
				GameObject itm = Instantiate( m_leaderboardPlayerItem ) as GameObject;
				
				SpriteText nameSprite = itm.transform.FindChild("Text/Name").GetComponent<SpriteText>();
				SpriteText scoreSprite = itm.transform.FindChild("Text/Score").GetComponent<SpriteText>();
				SpriteText rankSprite = itm.transform.FindChild("Text/Rank").GetComponent<SpriteText>();
				
				nameSprite.Text = myRecord.displayName;
				scoreSprite.Text = ""+myRecord.score;
				rankSprite.Text = myRecord.rank+".";
				
				if( myRecord.IsMe == true )
				{
					nameSprite.Color = m_leaderboardSelfColor;
					scoreSprite.Color = m_leaderboardSelfColor;
					rankSprite.Color = m_leaderboardSelfColor;
				}
				
				m_leaderBoardList.AddItem(itm);

				itm.transform.FindChild("Text").GetComponent<UIWaveyText>().StartWave(m_waveDelay);
				m_waveDelay += m_waveDelayIncrement;				
			}
			
			
			m_leaderBoardList.PositionItems();
		}
		
		
		if(list == null || list.Count <= 0)
		{
			// Reachability is tested before login so that offline players get the internet message
			// rather than a login prompt.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				// Heyzap experiment only -- if already in heyzap at this point, must have failed, don't do any text
				// The leaderboards will just appear blank which is an acceptable result for this experiment.
				if( Singleton<HeyZapManager>.Exists() == false )
				{
					m_EOGNoLeaderboardsAvailableLabel.Text = m_noInetString;
				}
			}
			else if( !AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.IsLoggedIn() )
			{
				// Hide the "see Friends?" button just to be safe
				if( m_SwitchLeaderboardButton != null )
				{
					m_SwitchLeaderboardButton.gameObject.SetActiveRecursively(false);
					
					if( m_switchLeaderboardTypeButton != null )
					{
						m_switchLeaderboardTypeButton.gameObject.SetActiveRecursively(false);
					}
				}
				
				// If no OF and it is amazon...
				if( GameConfig.IsAmazon )
				{
					m_EOGNoLeaderboardsAvailableLabel.Text = m_noAZString;
				}
				else
				{
					// Heyzap experiment -- if heyzap is installed, show it here
					if( Singleton<HeyZapManager>.Exists() )
					{
						// From the main menu the Heyzap board always opens. After a game it opens
						// only when the heyzap_lb test value is "1". Either way the return keeps
						// the message widgets parked off screen.
						if( m_isMainMenu == true || AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("heyzap_lb") == "1" )
							Singleton<HeyZapManager>.Instance.ShowLeaderboard( m_currentLeaderboardID );
						return;
					}
					
					m_EOGNoLeaderboardsAvailableLabel.Text = m_noOFString;
				}
				
				// Move the err message up
				if( m_EOGNoLeaderboardsAvailableWidgets != null )
					m_EOGNoLeaderboardsAvailableWidgets.transform.localPosition = m_EOGNoLeaderboardsOGPosition;				
			}
		}
	}
	
	void OnHeyzapLeaderboard()
	{
		if( Singleton<HeyZapManager>.Exists() )
			Singleton<HeyZapManager>.Instance.ShowLeaderboard( m_currentLeaderboardID );
	}
	
	void FillFishStars()
	{
		// Icons named starIcon1 to starIcon3 that are within the fish level play frame 0 of
		// Star_Anim, and the rest play frame 1. A fish at level 2 gives icons 1 and 2 frame 0 and
		// icon 3 frame 1. The fish's own sprite is skipped because GetComponentsInChildren
		// includes the parent.
		foreach (GameObject fish in m_EOGFish)
		{
			int fishProgress = SpecialMode_MasterBaiter.GetFishLevel(fish.name);
			PackedSprite[] stars = fish.GetComponentsInChildren<PackedSprite>();
			
			foreach(PackedSprite star in stars)
			{
				if(star.gameObject.name == "starIcon1" && fishProgress >= 1)
				{
					star.PlayAnim("Star_Anim", 0);
				}
				else if(star.gameObject.name == "starIcon2" && fishProgress >= 2)
				{
					star.PlayAnim("Star_Anim", 0);
				}
				else if(star.gameObject.name == "starIcon3" && fishProgress >= 3)
				{
					star.PlayAnim("Star_Anim", 0);
				}
				else if( star.gameObject != fish )
				{
					star.PlayAnim("Star_Anim", 1);
				}
			}
		}
	}
	
	// If ads are showing (eg you play once and fail) then before you exit, move these buttons up incase you play again
	public void MoveButtonsForAd()
	{
		// Same thing if ads disabled
		if(AutoCreatedSingleton<AdManager>.Instance.AdsDisabled)
			m_EOGMoveButtonsAd.transform.localPosition = new Vector3(m_EOGMoveButtonsAd.transform.localPosition.x, -76, m_EOGMoveButtonsAd.transform.localPosition.z);
		else
			m_EOGMoveButtonsAd.transform.localPosition = new Vector3(m_EOGMoveButtonsAd.transform.localPosition.x, -43.74658f, m_EOGMoveButtonsAd.transform.localPosition.z);
	}
	
	
	void OnDisable()
	{
		// Stops a hidden screen from rebuilding its rows when a combine finishes elsewhere.
		Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone -= FillLeaderboard;
		GameCircleManager.serviceReadyEvent -= GameCircleLoggedInEvent;
	}
	
	void OnDestroy()
	{
		Singleton<JALVANEXLeaderboards>.Instance.m_UpdatesDone -= FillLeaderboard;
		JALVANEXOpenFeint.OnUserLoggedIn -= OFUserLogInEventHandler;
	}
	
	// Done by creating new entries in list -- available if internet connection is proper (does not require open feint or game center login)
	public void SwitchLeaderboardFilter()
	{
		// Hidden until the refetched list arrives, when FillLeaderboard shows it again. Passing
		// the negation of IsFriendsOnly flips the view.
		m_SwitchLeaderboardButton.gameObject.SetActiveRecursively(false);
		Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards(m_currentLeaderboardID, !Singleton<JALVANEXLeaderboards>.Instance.IsFriendsOnly);
	}
	
	public void SwitchLeaderboardType()
	{
		// Toggles between the two modes; any id other than SushiChop's goes back to SushiChop. The
		// button text is set to the mode just selected, and the button stays hidden until the
		// refill turns it on again.
		if (m_currentLeaderboardID == m_sushiChopLeaderboardID.ToString())
		{
			
			m_switchLeaderboardTypeButton.Text = m_sushiMasterModeText;
			m_currentLeaderboardID = m_sushiMasterLeaderboardID.ToString();
			
		}
		else 
		{
			m_switchLeaderboardTypeButton.Text = m_sushiChopModeText;
			m_currentLeaderboardID = m_sushiChopLeaderboardID.ToString();		
		}
		
		m_switchLeaderboardTypeButton.gameObject.SetActiveRecursively(false);
		Singleton<JALVANEXLeaderboards>.Instance.CombineLeaderboards(m_currentLeaderboardID, Singleton<JALVANEXLeaderboards>.Instance.IsFriendsOnly);
		
		
	}
}
