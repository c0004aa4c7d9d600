/*
 * Drives one round of the fish-slicing game as a per-frame state machine: Update checks the score
 * and coin check values, runs the game-over tally, waits in the waiting states, and otherwise
 * calls UpdateFish to time trays and launch volleys of fish. A difficulty progression, an array of
 * Difficulty steps indexed by m_currProgression, sets the launch numbers, waves and special modes.
 * It advances when a step's duration runs out, can be swapped by the rules module through a
 * push/pop stack, and loops over its tail when it ends. Scoring, coins, trays, chains and the chop
 * sound pool are kept here for other components to call into through the static Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton that owns round state; Instance is set in Awake, so other components can only
/// reach it after this object has woken.
/// </summary>
public class GameManager : MonoBehaviour
{
	#region structures
	/// <summary>
	/// One launchable fish kind with its lottery weight and unlock rules; used by the regular and
	/// special pools and looked up by prefab name.
	/// </summary>
	[System.Serializable]
	public class FishDefinition
	{
		public GameObject					m_fishPrefab	;
		public float						m_unlockedAtTime;
		public JALVANEXStoreItem					m_storeItem		;
		public int							m_likelihood	= 10;

		[HideInInspector]
		public Fish							m_fishComponent	;

		/// <summary>
		/// True only when the linked store item (if any) has a purchased level above zero, the
		/// prefab's Fish reports Launchable, and the round has run longer than m_unlockedAtTime.
		/// The Fish component is fetched once from the prefab and cached.
		/// </summary>
		public bool IsUnlocked
		{ get
		  { 
		  	if ( m_storeItem != null )
			{ if ( m_storeItem.PurchasedLevel() <= 0 )
			  { return false; }
			}

		  	if ( m_fishComponent == null )
		  	{ m_fishComponent = m_fishPrefab.GetComponent<Fish>(); }

			if ( ! m_fishComponent.Launchable )
			{ return false; }

		  	return m_unlockedAtTime < GameManager.Instance.TimeSinceStart; }
		}
	}

	/// <summary>
	/// One step of the difficulty progression. A step with a positive m_duration advances after
	/// that many seconds; zero or negative holds it until something else moves the index. A
	/// non-empty m_changeMode starts a special mode on entry, and m_bNewWave makes entry count as a
	/// new wave.
	/// </summary>
	[System.Serializable]
	public class Difficulty
	{
		public bool							m_bNewWave;
		public string						m_changeMode;
		public int 							m_maxFish;
		public int							m_minFish;
		/// <summary>
		/// A negative value makes MakeTray use the previous step's tray time.
		/// </summary>
		public float						m_trayTime;
		public int							m_badFishMax;
		public float						m_badFishChance;
		public float						m_duration;			//negative for unlimited continuation
		/// <summary>
		/// Launch x positions are worked out on a 0..10 scale and then mapped onto the screen span
		/// between the left and right edge points.
		/// </summary>
		public float						m_fishRangeMinX;	//"unit scale" (0..10) for x launch range
		public float						m_fishRangeMaxX;
		public float						m_launchVelMin;
		public float						m_launchVelMax;
		public float						m_launchDelay;
		public float						m_launchCenterYRange;
		public float						m_launchCenterXRange;
		/// <summary>
		/// When m_launchAngle0 is zero the fish aim at the play area centre with jitter; otherwise
		/// they fly at an angle picked between these two.
		/// </summary>
		public float						m_launchAngle0;
		public float						m_launchAngle1;
		/// <summary>
		/// Prefab name forced into every slot of a volley; it is searched in the regular pool, then
		/// the specials, then matched against the bad fish prefab.
		/// </summary>
		public string						m_overrideFish;
		public bool							m_bOverrideOrientation;
		public Vector3						m_overrideOrientation;
		public bool							m_bOverrideAngular;
		public Vector3						m_overrideAngular;
	}
	#endregion

	#region public variables
	/// <summary>
	/// Chance per launch to try the special lottery, from 0 to 1, before falling back to the
	/// regular pool.
	/// </summary>
	public float						m_chanceOfSpecial	= 0.15f			;
	/// <summary>
	/// Margin on the 0..10 scale kept clear inside each launch slot; half of it is kept at each
	/// slot edge.
	/// </summary>
	public float						m_fishDeadZone		= 0.2f			;
	public float						m_launchAngVelMin	= 1f			;
	public float						m_launchAngVelMax	= 5f			;
	public float						m_timeBetweenOrders	= 1f			;
	/// <summary>
	/// Delay before the next tray after a spoiled tray, replacing m_timeBetweenOrders.
	/// </summary>
	public float						m_timeAfterFuckup	= 1.5f			;
	public float						m_timeAfterGameOver	= 10f			;
	public float						m_maxWaitNoMoreFish	= 5f			;
	public int							m_perfectFishScore	= 5				;	//score for combing all fish
	public float						m_timeLeftSafety	= 2f			;	//if tray is near expiration, don't launch bad fish
	public float						m_nextWaveDelay		= 3f			;	//time to wait between waves
	public float						m_extraTimePercentPerTrayUpgrade = 0.2f	;	// extra added time to tray for each upgrade. Eg if this is 0.2, then 20% of the base time per upgrade
	public float						m_trayDiscardSpinSpeed = 5f		;	//after ignoring a tray, it spins down at this rate (degrees per frame)
	/// <summary>
	/// Fraction cut from every tray's time limit for each loop of the progression's tail; see
	/// MakeTray.
	/// </summary>
	public float						m_harderPerRepeat	= 0.025f		;
	public int							m_wastedSliceValue	= 1				;	//lose a point for each slice that misses e.g. goes offscreen
	/// <summary>
	/// Fixed offset kept between Score or Coins and its check field; each setter writes both, so a
	/// mismatch in Update means the value changed without its setter.
	/// </summary>
	private const int					kChkValue			= 132			;

	public FishDefinition[]				m_fish				;
	public FishDefinition[]				m_specials			;
	public GameObject					m_badFishPrefab		;

	public Difficulty[]					m_progression		;	//the recipe for difficulty
	/// <summary>
	/// Holds an index into whichever array m_progression holds now, so it is saved and restored
	/// with the array on the stack.
	/// </summary>
	private int							m_currProgression	;	//index of current progression
	private float						m_timeSinceLastProgression; //timer checked against progression[index].duration
	[HideInInspector]
	public int							m_bIgnoreTrays			;
	public float						m_fishY				= 0f	;
	/// <summary>
	/// Number of final progression steps looped when the end is reached, e.g. 2 on a 20-step array
	/// restarts at index 18.
	/// </summary>
	public int							m_repeatLastProgression = 2	;
	/// <summary>
	/// Counts loops of the progression tail; each loop shortens trays by m_harderPerRepeat.
	/// </summary>
	private int							m_numRepeats = 0			;

	public GameObject[]					m_trayPrefabs		;
	public Transform					m_trayPlacement		;
	public Transform					m_trayStartPlacement;
	public Transform					m_trayEndPlacement	;
	public Transform					m_trayDiscardPlacement;
	public Transform					m_orderCardCenterPlacement;
	public Vector3						m_playAreaCenter	;
	public GameObject					m_sliceSFXPrefab	;
	public GameObject					m_eogKnifeAnimObj	;
	public Transform					m_leftMostPoint		;
	public Transform					m_rightMostPoint	;
	public Transform					m_leftMostPoint_iPad;
	public Transform					m_rightMostPoint_iPad;
	public Fish_Powerup					m_scoreMultiplierPowerup;
	/// <summary>
	/// Screen x of the launch span edges, taken in Start from the iPad or regular edge points.
	/// </summary>
	private float						m_leftX = 0			;
	private float						m_rightX = 0		;
	/// <summary>
	/// While true, the progression timer and launches wait for a ready tray unless m_bIgnoreTrays
	/// is nonzero.
	/// </summary>
	private bool						m_bWaitingTray		;

	[HideInInspector]
	public RulesBase					m_ruleMgr			;	//alternate gamerule module
	[HideInInspector]
	public int							m_perfectChain		;
	[HideInInspector]
	public int							m_maxPerfects		;
	private float						m_levelStartingTime	;
	private int							m_numBadFishThisRound;
	/// <summary>
	/// Last special launched in the current tray; the lottery skips it, and MakeTray clears it so a
	/// new tray can see it again.
	/// </summary>
	private FishDefinition				m_lastSpecial		;
	/// <summary>
	/// Volleys since the last bad fish; each one adds another roll to the next bad fish check.
	/// </summary>
	private int							m_launchesSinceBadFish;

	[HideInInspector]
	public HUDManager					m_Hud				;
	[HideInInspector]
	public Tray							m_activeTray		;

	/// <summary>
	/// Countdown in seconds for timed modes; reaching zero forces a failure once, since Update only
	/// counts down while it is above zero.
	/// </summary>
	public float						SkillzTimer			{ get; private set; }
	/// <summary>
	/// Measured from m_levelStartingTime, which is set only once the HUD and background are up;
	/// before that it counts from level load.
	/// </summary>
	public float						TimeSinceStart		{ get { return Time.timeSinceLevelLoad - m_levelStartingTime; } }

	private int							_score				= 0						;
	public int							Score
	{ get { return _score; } 
	  // Writing through the setter keeps m_scoreChk paired, e.g. a score of 40 stores a check of
	  // 172.
	  private set { _score = value; m_scoreChk	= _score	+ kChkValue; } }

	private int							m_scoreChk			= kChkValue;	//running chk to make sure the score hasn't changed outside of Add/SubtractScore (starts paired with the 0 score)
	[HideInInspector]
	public int							m_wastedFish		;
	private int							m_coins				= 0		;
	private int							m_coinsChk			= kChkValue;	//running chk to make sure the coins hasn't changed outside of Add/SubtractScore (starts paired with the 0 coins)
	[HideInInspector]
	public string						m_debugForceFish;
	#endregion

	#region enums
	public enum 			eGameState
	{
		PLAYING,
		WAITING_GAMERULE,
		WAITING_NOMOREFISH,
		WAITING_TRAYOVER,
		GAMEOVER,
		LASTCHANCE,
		DISPLAY_RESULTS,
		GOING_MM,
	}

	// Fish.m_fishCollection values
	public enum 			Collection
	{
		Standard,
		Tropical,
	}
	#endregion

	#region public reference variables
	[HideInInspector]
	public float						m_gameElapsed				;
	#endregion

	#region private variables
	/// <summary>
	/// Enum order matters: every state from GAMEOVER onward counts as game over in the GameOver
	/// getter.
	/// </summary>
	private eGameState					m_gameState					;
	/// <summary>
	/// Latch set while the between-wave pause runs, so IsWaitingNewWave keeps reporting a wait
	/// until the first fish of the new wave exists.
	/// </summary>
	private bool						m_bPostWaveWaitFish			;
	private float						m_timer						;	//varies on state: for playing mode, it's fish spawn, else it's game over
	private float						m_trayTimer					;	//wait to truly "end" the tray - if there wasn't a tray, float.maxvalue
	private float						m_waitTimer					;	//safety on being stuck waiting for tray to be gone
	/// <summary>
	/// Set after a volley that was all bad fish or launched no regular fish; the next volley then
	/// keeps at least one slot clear of bad fish and allows no special.
	/// </summary>
	private bool						m_bJustGotHellaBadFish		;
	/// <summary>
	/// Set by SkipToNextWave so the first mode-change step reached afterwards does not start its
	/// mode.
	/// </summary>
	private bool						m_bSuppressOneSpecialMode	;
	private bool						m_bSkippedWaves				;

	private Stack<CachedProgression>	m_progressionStack = new Stack<CachedProgression>();
	/// <summary>
	/// Saved progression array and index, pushed when the rules module swaps in a temporary
	/// progression.
	/// </summary>
	public struct CachedProgression
	{
		public Difficulty[]				m_progression;
		public int						m_currProgression;
	}

	/// <summary>
	/// Pool of chop sound objects; the 5 is only the starting capacity, and the queue grows when
	/// every pooled sound is still playing.
	/// </summary>
	private Queue<GameObject>			m_chopSFXCache = new Queue<GameObject>(5);
	#endregion

	#region public interface
	public eGameState		GameState	{ get { return  m_gameState; } }
	public bool			GameOver
	{
		// Also true in LASTCHANCE, DISPLAY_RESULTS and GOING_MM, because they follow GAMEOVER in
		// the enum.
		get { return (int)m_gameState >= (int)eGameState.GAMEOVER;}
		// Setting true resets m_timer so the game-over delay counts from zero. It enters GAMEOVER
		// only from the play states or LASTCHANCE, so a round already showing results or leaving
		// is not restarted. Setting false forces PLAYING.
		set 
		{ if ( value == true )
		  { m_timer = 0f;
		    if ( (int)m_gameState < (int)eGameState.GAMEOVER || m_gameState == eGameState.LASTCHANCE )
			{ m_gameState = eGameState.GAMEOVER;
			  JALVANEXAnalytics.PushEvents();
			}
		  }
		  else
		  { m_gameState = eGameState.PLAYING; }
		}
	}

	/// <summary>
	/// A negative m_timer marks the between-wave pause. Once the timer is non-negative, the latch
	/// keeps this true until a fish exists, then clears it.
	/// </summary>
	public bool			IsWaitingNewWave
	{
		get
		{ if ( m_timer < 0f )
		  { m_bPostWaveWaitFish = true;
		  	return true;
		  }

		  if ( m_bPostWaveWaitFish )
		  { if ( Fish.ExistsFish() )
		    { m_bPostWaveWaitFish = false;
			  return false;
			}
			return true;
		  }
		  return false;
		}
	}
	
	public bool			IsWaitingTrayOver
	{ get { return m_gameState == eGameState.WAITING_TRAYOVER; } }

	public void			DebugSetScore( int score ) { Score = score; }
	#endregion

	#region singleton 
	public static GameManager Instance { get; private set; }
	/// <summary>
	/// Clearing the recent achievements here means the rewards added at game over cover only
	/// achievements won this round.
	/// </summary>
	void Awake()
	{
		GameManager.Instance = this;

		SingletonResource<SushiChopCfg>.Instance.LoadHUD();

		Singleton<JALVANEXAchievementTracker>.Instance.ClearRecent();
	}
	#endregion

	#region monobehaviors
	// Use this for initialization
	void Start () 
	{
		// The launch span uses different edge markers on iPad screens.
		if ( GameConfig.IsIpad )
		{
			m_leftX = m_leftMostPoint_iPad.position.x;
			m_rightX = m_rightMostPoint_iPad.position.x;
		}
		else
		{
			m_leftX = m_leftMostPoint.position.x;
			m_rightX = m_rightMostPoint.position.x;
		}

		GameObject go = GameObject.FindGameObjectWithTag("RULES");
		if ( go != null )
		{ m_ruleMgr = go.GetComponent<RulesBase>() ; }
		// Read once the rules object is known, so a mode's own settings (the master start step) apply.
		SingletonResource<GameConfig>.Instance.GrabConfig( this );
		
		// Timed modes start at 120 seconds unless the game parameters hold a "time_limit" that
		// parses as a float.
		if ( m_ruleMgr.IsTimed )
		{ 
			SkillzTimer = 120f;	//default just in case
			if ( SkillzDelegate.ms_gameParams != null )
			{ string timeLimit = null;
			  SkillzDelegate.ms_gameParams.TryGetValue( "time_limit", out timeLimit );
			  float limit = 0f;
			  if ( timeLimit != null && float.TryParse( timeLimit, out limit ) )
			  { SkillzTimer = limit; }
			}
		}
		
		// The rest of setup needs the HUD and background scenes, so it continues in a coroutine.
		StartCoroutine( WaitForHudStart() );
	}
	
	/// <summary>
	/// Polls each frame until the HUD exists, loads the BG scene additively, polls until its
	/// manager exists, then sets up the progression, timers, start skips and start-of-round
	/// achievements.
	/// </summary>
	IEnumerator WaitForHudStart()
	{
		while ( ! HUDManager.Exists() )
		{ yield return 1; }
		
		Application.LoadLevelAdditiveAsync( "BG" );
		
		while ( ! BGManager.Exists() )
		{ yield return 1; }

		if ( m_ruleMgr != null )
		{
			// The modulo keeps a rules-provided starting step inside the array, e.g. 23 on a
			// 20-step array becomes 3.
			m_currProgression = m_ruleMgr.m_startingProgression % m_progression.Length;
			string mode = m_progression[ m_currProgression ].m_changeMode;
			if ( mode != string.Empty )
			{ StartCoroutine( DelayStartSpecialMode( mode ) ); }

		}
		// Starting with a negative timer puts the round into the between-wave pause, so the first
		// launch waits m_nextWaveDelay plus the step's launch delay.
		m_timer = - m_nextWaveDelay;
		// Sets the tray timer so the first tray appears m_timeBetweenOrders seconds into play.
		NextOrder();
		m_playAreaCenter = Camera.mainCamera.transform.position;
		m_playAreaCenter.z = 0f;
		m_levelStartingTime = Time.timeSinceLevelLoad;
		
		SushiChop_Flurry.NewGame();

		if ( m_ruleMgr != null )
		{ JALVANEXAnalytics.LogEvent( m_ruleMgr.GetModeName(), true, false ); }
		else
		{ JALVANEXAnalytics.LogEvent( "UnknownMode", true, false ); }

		if ( ScreenDoorControl.Instance != null )
		{ ScreenDoorControl.Instance.Open(); }

		// A start-at-wave-10 consumable is used before a start-at-wave-5 one, and only one of them
		// per round; each use takes one from the consumable count.
		if ( m_ruleMgr.IsPowerupsAllowed )
		{
			JALVANEXStoreItem skip = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem( "StartRound10" );
		
			if ( skip != null && skip.GetConsumableCount() > 0 )
			{
				skip.Give( -1 );
				SkipToNextWave( 10 );
			}
			else
			{
				skip = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem( "StartRound5" );
				if ( skip != null && skip.GetConsumableCount() > 0 )
				{ skip.Give( -1 );
				  SkipToNextWave( 5 );
				}
			}
		}
		else if ( SkillzDelegate.IsSkillzGame && SkillzDelegate.ms_gameParams != null )
		{	// Skillz has sent us a "starting wave"
			string skipTo = null;
			SkillzDelegate.ms_gameParams.TryGetValue( "starting_wave", out skipTo );
			int skip = 0;
			// Only a parsed starting wave above 1 skips, since wave 1 is where the round already
			// starts.
			if ( skipTo != null && int.TryParse(skipTo, out skip )
			     && skip > 1 )
			{ SkipToNextWave( skip ); }
		}
		
		//ne'er be said we didn't buy every upgradable item
		bool bUpgradedAll = true;
		// Any multi-level item left at level zero, except those named Knife, blocks the
		// upgrade-all achievement; an item with no next level grants the full-upgrade one.
		foreach ( JALVANEXStoreItem item in SingletonResource<JALVANEXStoreRegistry>.Instance.m_storeItems )
		{
			if ( item.m_upgradeLevels.Length > 1 )
			{ 
				if( item.PurchasedLevel() == 0 && ! item.name.StartsWith( "Knife" ) )
				{ bUpgradedAll = false; }
				else if ( item.GetNextLevelInfo() == null )
				{ SushiChop_GameInfo.Achievement_FullUpgradePowerup.SetValue( 1 ); }
			}	
		}
		if ( bUpgradedAll )
		{ SushiChop_GameInfo.Achievement_UpgradeAll.SetValue( 1 ); }
		
		if ( SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem( "FishPackA" ).PurchasedLevel() > 0 && m_ruleMgr.IsPowerupsAllowed )
		{
			SushiChop_GameInfo.Achievement_FishPack.SetValue( 1 );
		}
		
		HUDManager.Instance.m_bSuppressWaveCoins = true;

		// Holds the progression and launches until the first tray is ready.
		m_bWaitingTray = true;
	}

	/// <summary>
	/// Waits one frame, then until the special-mode HUD exists and is active, then one more second
	/// before starting the mode.
	/// </summary>
	IEnumerator DelayStartSpecialMode( string mode )
	{
		yield return 1;

		while ( ! HUDMasterBaiter.Exists() || ! HUDMasterBaiter.Instance.gameObject.active ) 
		{ yield return 1; }

		yield return new WaitForSeconds( 1f );
		SpecialModeBase.ActivateMode( mode );
	}

	/// <summary>
	/// Searches only the regular pool by prefab name and returns null when nothing matches.
	/// </summary>
	public FishDefinition FindFishByName( string fishName )
	{
		foreach( FishDefinition f in m_fish )
		{
			if ( f.m_fishPrefab.name == fishName )
			{ return f; }
		}
		return null;
	}

	/// <summary>
	/// Weighted draw among unlocked entries, leaving out the last special. It sums the weights,
	/// draws lotto from 0 to total-1, then subtracts each weight in turn until lotto is zero or
	/// less. With weights 10 and 10, a draw of 7 gives -3 on the first entry and returns it. It
	/// returns null when no unlocked entry is left.
	/// </summary>
	public FishDefinition FishLottery( FishDefinition[] selections )
	{
		int total = 0;
		foreach ( FishDefinition d in selections )
		{
			if ( d.IsUnlocked )
			{
				if ( d == m_lastSpecial )
				{ continue; }

				total += d.m_likelihood;
			}
		}

		int lotto = UnityEngine.Random.Range( 0, total );
		total = 0;
		
		foreach ( FishDefinition d in selections )
		{	
			if ( d.IsUnlocked )
			{ 
				if ( d == m_lastSpecial )
				{ continue; }
				
				lotto -= d.m_likelihood;
				if ( lotto <= 0 )
				{ return d; }
			}
		}

		return null;
	}

	/// <summary>
	/// Spawns one fish in the given slot of the volley and returns whether it was a special. A
	/// pending bad fish takes the slot even over a definite fish. After that comes the special
	/// lottery, unless bNoSpecial is set, and then the regular lottery. Shrimp fish also get a
	/// linked twin.
	/// </summary>
	bool LaunchFish( bool bNoSpecial, FishDefinition fish, int slot, int numSlots, out Fish lastFish )
	{
		float minX = m_progression[ m_currProgression ].m_fishRangeMinX;
		float maxX = m_progression[ m_currProgression ].m_fishRangeMaxX;
		float deltaX = maxX - minX;
		float slotSize = deltaX / numSlots;
		// Example: a range of 2..8 with 3 slots gives a slot size of 2, and slot 1 starts at 4. A
		// random offset of 1 gives 5, which maps to the middle of the screen span.
		float usedSlot = minX + slotSize * slot;
		
		//var! why you not Vector3
		Vector3 position = Vector3.zero;
		position.y = m_fishY;
		position.x = (RandomManager.Range( m_fishDeadZone / 2f, 
										   slotSize - m_fishDeadZone / 2f ) + usedSlot) / 10 * (m_rightX - m_leftX) + m_leftX;

		GameObject prefab = null;
		if ( fish != null )
		{ prefab = fish.m_fishPrefab; }

		bool bUsedSpecial = false;
		if ( m_numBadFishThisRound > 0 )
		{
			prefab = m_badFishPrefab;
			m_numBadFishThisRound--;
		}

		FishDefinition picked = null;
		if ( prefab == null && ! bNoSpecial && RandomManager.Range(0f, 1f) < m_chanceOfSpecial )
		{
			picked = FishLottery( m_specials );
			if ( picked != null )
			{ prefab = picked.m_fishPrefab;
			  bUsedSpecial = true;
			  // Remembering the special keeps the lottery from picking it again until the next
			  // tray.
			  m_lastSpecial = picked;
			}
		}

		if ( prefab == null )
		{
			picked = FishLottery( m_fish );
			if ( picked != null )
			{ prefab = picked.m_fishPrefab; }
		}

		Quaternion rot = Quaternion.identity;
		if ( m_progression[ m_currProgression ].m_bOverrideOrientation )
		{ rot = Quaternion.Euler( m_progression[ m_currProgression ].m_overrideOrientation ); }

		GameObject fishObj = Instantiate( prefab, position, rot ) as GameObject;
		fishObj.name = prefab.name;

		Vector3 launchVec = m_playAreaCenter - position;

		Fish afish = fishObj.GetComponent<Fish>();

		// The rules module can change each fish before its velocity is set.
		m_ruleMgr.ModifyFish( afish );

		lastFish = afish;

		SetStartingVelocityOfFish( launchVec, position, afish );

		// Shrimp launch in pairs from the same point with their own velocities, each told of the
		// other, unless the active special mode asks for single shrimp.
		if ( afish is Fish_Ebi )
		{ 
			if ( SpecialModeBase.m_activeMode == null || ! SpecialModeBase.m_activeMode.SingleShrimpOnly() )
			{ GameObject twin = Instantiate( prefab, position, Quaternion.identity ) as GameObject;
			  Fish_Ebi twinEbi = twin.GetComponent<Fish_Ebi>();
			  SetStartingVelocityOfFish( launchVec, position, twinEbi );
			  twinEbi.AddSibling( afish );
			  afish.AddSibling( twinEbi );
			}
		}

		return bUsedSpecial;
	}

	/// <summary>
	/// Sets launch direction and speed from the current step. In the aimed mode the vector toward
	/// the centre is pushed by half the fish's x plus jitter, then normalised. In the angled mode
	/// up is turned by a random angle, where a positive angle leans toward +x. It then scales by a
	/// random speed and adds spin, either the step's override or a random axis and magnitude.
	/// </summary>
	void SetStartingVelocityOfFish( Vector3 launchVec, Vector3 pos, Fish fish )
	{
		if ( m_progression[ m_currProgression ].m_launchAngle0 == 0f )
		{ launchVec.x += pos.x / 2f 
			+ RandomManager.Range( - m_progression[ m_currProgression ].m_launchCenterXRange, 
								     m_progression[ m_currProgression ].m_launchCenterXRange );
	
	  	  launchVec.y += RandomManager.Range( - m_progression[ m_currProgression ].m_launchCenterYRange, 
				   						        m_progression[ m_currProgression ].m_launchCenterYRange );
		  launchVec.Normalize();
		}
		else
		{ 
			Quaternion rot = Quaternion.Euler( 0f, 0f, - UnityEngine.Random.Range( m_progression[ m_currProgression ].m_launchAngle0,
																  				   m_progression[ m_currProgression ].m_launchAngle1 ) );
			launchVec = rot * Vector3.up;
		}

		float velmag = RandomManager.Range( m_progression[ m_currProgression ].m_launchVelMin, m_progression[ m_currProgression ].m_launchVelMax );
		launchVec *= velmag;

		Vector3 angularVec;

		if ( m_progression[ m_currProgression ].m_bOverrideAngular )
		{ angularVec = m_progression[ m_currProgression ].m_overrideAngular; }
		else
		{ angularVec = RandomManager.onUnitSphere * 
					   RandomManager.Range( m_launchAngVelMin, m_launchAngVelMax ) *
					   ( RandomManager.Range( 0, 1 ) == 0 ? -1 : 1 ); }

		fish.SetStartingVel( launchVec, angularVec );
	}

	/// <summary>
	/// Shows the end-of-game knife only once the state is GAMEOVER or later.
	/// </summary>
	public void DoKnifeThingPlease()
	{
		if ( (int)m_gameState < (int)eGameState.GAMEOVER )
		{ return; }

		if ( m_eogKnifeAnimObj != null )
		{ m_eogKnifeAnimObj.SetActiveRecursively( true ); }
	}
	
	/// <summary>
	/// LASTCHANCE freezes play, because Update returns early in that state, and the knife appears a
	/// second later.
	/// </summary>
	public void ForceKnifeThingLastChance()
	{
		if ( ! GameOver )
		{
			m_gameState = eGameState.LASTCHANCE;
		    StartCoroutine( DelayKnife() );
		}
	}
	
	IEnumerator DelayKnife()
	{
		yield return new WaitForSeconds( 1f );
		if ( m_eogKnifeAnimObj != null )
		{ m_eogKnifeAnimObj.SetActiveRecursively( true ); }
	}
	
	/// <summary>
	/// Resumes play from a last chance and rewinds and hides the knife so it can play again.
	/// </summary>
	public void ResetKnifeLastChance()
	{

		m_gameState = eGameState.PLAYING;

		if ( m_eogKnifeAnimObj != null )
		{
			m_eogKnifeAnimObj.animation.Rewind();
			m_eogKnifeAnimObj.SetActiveRecursively( false );
		}
	}

	/// <summary>
	/// Ends the round so the results arrive about 0.1 seconds later instead of waiting the full
	/// game-over delay.
	/// </summary>
	public void DenyLastChance()
	{
		GameOver = true;
		m_timer = m_timeAfterGameOver - 0.1f;
	}

	/// <summary>
	/// Unsubscribes itself, so each submit adds and removes one handler.
	/// </summary>
	void OnSubmitScoreDone()
	{
		Singleton<JALVANEXLeaderboards>.Instance.m_SubmitsDone -= OnSubmitScoreDone;
	}
	
	void SkillzSendStats( Dictionary<string, string> stats )
	{
		
	}

	// Update is called once per frame
	void Update () 
	{
		// Nothing runs without a weapon; the weapon is cleared when results show, which stops
		// Update from then on.
		if ( PlayerInput.Instance == null || PlayerInput.Instance.m_weapon == null )
		{ return; }

		m_gameElapsed += Time.deltaTime;
		
		if ( m_ruleMgr.IsTimed && SkillzTimer > 0f )
		{ 
			SkillzTimer = Mathf.Max( SkillzTimer - Time.deltaTime, 0f );
			if ( SkillzTimer == 0f )
			{ MonoSingleton<YoureFired>.Instance.ForceNextFail();
			  ReportFuckup();
			}
		}
		
		// A score or coin value that no longer matches its check field is logged and reset to
		// zero.
		if ( Score + kChkValue != m_scoreChk )
		{ JALVANEXAnalytics.LogEvent( "ScoreTampered", false, true );
		  Score = 0; 
		}

		if ( Coins + kChkValue != m_coinsChk )
		{ JALVANEXAnalytics.LogEvent( "CoinsTampered", false, true );
		  Coins = 0;
		}

		// Between waves, hold off on the next-wave notice while fish or slices from the last wave
		// are still in play.
		if ( ! GameOver && m_timer < 0f )
		{ 
			// Returning here freezes the state machine and progression until the last wave's fish
			// and slices are gone.
			if ( Fish.ExistsFish() || Slice.ExistsSlices() )
			{ return; }

			m_Hud.NotifyNextWave();
		}

		switch ( m_gameState )
		{
		   case eGameState.GAMEOVER:
			   // m_timer was reset when the game ended, so the results wait m_timeAfterGameOver
			   // seconds.
			   m_timer += Time.deltaTime;
			   if( m_timer >= m_timeAfterGameOver
					&& ! Application.isLoadingLevel )
			   { Dictionary<string, string> dict = new Dictionary<string, string>();

				 // Example: 300 coins over 180 seconds is 100 per minute; 37 coins in 60 seconds
				 // gives 37, grouped down to 35.
				 int coinsPerMin = (int)( Coins / ( m_gameElapsed / 60f ) );
				 Debug.Log( "Coins per min: " + coinsPerMin, "IAP" );
				 SushiChop_Flurry.IncrementStat( "CoinsPerMinute", coinsPerMin );
				 SushiChop_Flurry.IncrementStat( "CPMGrouped", ( coinsPerMin / 5 ) * 5 );
				 dict[ "CoinsPerMin"] = coinsPerMin.ToString();

				 dict[ "GameTimeSec" ] = m_gameElapsed.ToString();

				 // Lifetime play time and coins are kept in the player's extra data and added to
				 // each round.
				 float longTotalGameTimeSec = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "LTGameTime" ].AsFloat() + m_gameElapsed ;
				 AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "LTGameTime" ].SetValue( longTotalGameTimeSec );
				 SushiChop_Flurry.IncrementStat( "LTGameTime", (int)longTotalGameTimeSec );
				   
				   dict[ "LTGameTime" ] = longTotalGameTimeSec.ToString();
				   
				 int longTotalCoins = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "LTCoins" ].AsInt() + Coins;
				 AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[ "LTCoins" ].SetValue( longTotalCoins );
				 SushiChop_Flurry.IncrementStat( "LTCoins", longTotalCoins );
				 float longTotalCPM = (float)longTotalCoins / ( longTotalGameTimeSec / 60f );
				 SushiChop_Flurry.IncrementStat( "LTCPMGrouped", (int)( longTotalCPM / 5f ) * 5 );
				 
				 SkillzSendStats( dict );

				 // Round coins are banked into currency 0 only at game over.
				 Singleton<JALVANEXCurrency>.Instance.AddCurrency( 0, Coins );
				 JALVANEXAnalytics.LogGivenCurrency( 0, Coins, null );

				 bool bSkillzGame = SkillzDelegate.IsSkillzGame;

				 m_ruleMgr.ReportScore( Score );

				 // Tournament games stop after reporting the score, before achievements, the
				 // leaderboard and the results screen.
				 if ( bSkillzGame )
				 { return; }
			
				 if ( m_ruleMgr.GetLeaderboardID() > 0 && Score < 0 )
				 { SushiChop_GameInfo.Achievement_SushiFail.Add( 1 ); }
			
				   if ( Coins >= 100 )
				   { SushiChop_GameInfo.Achievement_100CoinInGame.SetValue( 1 ); }

				   if ( Coins >= 1000 )
				   { SushiChop_GameInfo.Achievement_1000CoinInGame.SetValue( 1 ); }

				   if ( Coins >= 3000 )
				   { SushiChop_GameInfo.Achievement_3000CoinInGame.SetValue( 1 ); }
				 
				   if ( Score > 2000 && PlayerInput.Instance.m_weapon.name.StartsWith( "Shuriken" ) )
				   { SushiChop_GameInfo.Achievement_2000PtShuriken.SetValue( 1 ); }
				 
				 JALVANEXAchievements.SaveOutAchievementData();
				 AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
				   
				 SushiChop_Flurry.SendEOGStats( m_ruleMgr.GetModeName(), "GameOVERStats2_" );
				     
				 JALVANEXAchievements.AchievementDef[] rarr = Singleton<JALVANEXAchievementTracker>.Instance.GetRecentlyAchieved();
				 int rewards = 0;
				 foreach ( JALVANEXAchievements.AchievementDef achieved in rarr )
				 {
					rewards += achieved.m_reward ;
				 }
			
				 // Rewards from achievements won this round are added after the score was reported
				 // to the rules module, so only the leaderboard score includes them.
				 Score += rewards;
	
				 m_Hud.LoadRecentScores();

			     bool bHighScore = false;
				 int lbid = m_ruleMgr.GetLeaderboardID();
				 if ( lbid > 0 )
				 { bHighScore = Score > Singleton<JALVANEXLeaderboards>.Instance.GetMyHighscore( lbid.ToString() );
				   
				   // A new high score clears the local leaderboard entry before submitting.
				   if ( bHighScore )
					{ Singleton<JALVANEXLeaderboards>.Instance.Clear( lbid.ToString() ); }
						
				    Singleton<JALVANEXLeaderboards>.Instance.m_SubmitsDone += OnSubmitScoreDone;
					Singleton<JALVANEXLeaderboards>.Instance.SubmitHighScore( lbid.ToString(), Score, string.Empty, false );
				 }
			
				 // DISPLAY_RESULTS plus the cleared weapon keeps this tally from running again.
				 m_gameState = eGameState.DISPLAY_RESULTS;
				 PlayerInput.Instance.m_weapon = null;
				 m_Hud.GotoGameOver( bHighScore );
				 W3iAndroid.actionTaken( 173 ); //play a game action
				 if ( Score >= 1000 )
				 { W3iAndroid.actionTaken( 2 ); } // get a 1000pt score
				} 
				return;

			case eGameState.LASTCHANCE:
			case eGameState.DISPLAY_RESULTS:
			case eGameState.GOING_MM:
				return;

			case eGameState.PLAYING:
				UpdateFish();
				break;

			case eGameState.WAITING_TRAYOVER:
				// The special mode waited for this tray. Once it is gone, this lowers the counter
				// raised with it and waits for the fish to clear.
				if ( m_activeTray == null )
				{ m_gameState = eGameState.WAITING_NOMOREFISH;
				  m_bIgnoreTrays--;
				}
				else if ( m_activeTray.IsReady )
				{ UpdateFish();
				}
				return;

			// Moves on when no fish or slices remain, or after m_maxWaitNoMoreFish seconds, then
			// drops through to the progression check. There the 99999 timer set at 798 re-enters
			// the step holding the mode change.
			case eGameState.WAITING_NOMOREFISH:
				m_waitTimer += Time.deltaTime;
				if ( ! Slice.ExistsSlices() && ! Fish.ExistsFish() || m_waitTimer > m_maxWaitNoMoreFish )
				{ m_gameState = eGameState.PLAYING; }
				else return;

				break;

			case eGameState.WAITING_GAMERULE:
				if( m_ruleMgr.ReadyToPopProgression() )
				{ m_gameState = eGameState.PLAYING; }
				else return;
				break;
		
		    default:
			    break;
		}
		
		// Only steps with a positive duration advance on time.
		if ( m_progression[ m_currProgression ].m_duration > 0f && 
		     m_timeSinceLastProgression >=  m_progression[ m_currProgression ].m_duration )
		{ 
		  bool bJustPopped = false;
		  m_currProgression++;

	 	  // Past the end, a pushed progression is restored when the rules module allows it.
	 	  // Otherwise the index steps back and the state waits for the rules module. With nothing
	 	  // pushed, the tail repeats and the repeat count grows.
	 	  if ( m_currProgression >= m_progression.Length )
		  {
			if( m_progressionStack.Count > 0 )
		    { 
				if ( m_ruleMgr.ReadyToPopProgression() )
				{ PopProgression();
			  	  bJustPopped = true;
				}
				else
				{ m_currProgression--;
				  m_gameState = eGameState.WAITING_GAMERULE;
				  return;
				}
		    }
		    else
		    { m_currProgression = Mathf.Max( 0, m_progression.Length - m_repeatLastProgression );  
              m_numRepeats++;
		    }
		  }
		  Debug.Log( "Progression is now " + m_currProgression + ", timer is now: " + m_timer, "game" );
		  m_timeSinceLastProgression = 0f;

		  string changeMode = m_progression[ m_currProgression ].m_changeMode;

		  // No mode starts on the step reached by a pop, or where the rules module or mode check
		  // refuses it.
		  bool bModeChange = changeMode != string.Empty 
			  				 && ! bJustPopped
		  				     && m_ruleMgr.IsSpecialModeAllowed
							 && SpecialModeBase.IsModeValid( changeMode );
		  
		  if ( bModeChange && ! m_bSuppressOneSpecialMode )
		  { 
			  // A mode can't start while a tray is live. The index steps back and the step timer
			  // is maxed so the same step is entered again once the tray and its fish are gone.
			  if ( m_activeTray != null )
			  { 	
			      if ( m_activeTray.IsReady || m_activeTray.IsWaitingToLeave )
				  {	//make special wait until current tray is gone
					  m_currProgression--;
					  m_bIgnoreTrays++;
					  m_gameState = eGameState.WAITING_TRAYOVER;
					  m_waitTimer = 0f;
					  m_timeSinceLastProgression = 99999f;
					  return;
				  }
			  }
			  
			  SpecialModeBase.ActivateMode( changeMode );
		  }
		  else if ( m_progression[ m_currProgression ].m_bNewWave )
		  {
			  // Full-health wave achievements need no failures so far, and the later ones also
			  // need no wave skips.
			  if ( m_ruleMgr.NextWave() )
			  {
				  if ( YoureFired.Instance != null && YoureFired.Instance.NumFuckups == 0 )
				  {
				    if ( m_ruleMgr.m_currWave == 2 )
					{ SushiChop_GameInfo.Achievement_Wave2FullHealth.SetValue( 1 ); }
				    else if ( m_ruleMgr.m_currWave == 5 )
				    { SushiChop_GameInfo.Achievement_Wave5FullHealth.SetValue( 1 ); }
					else if ( m_ruleMgr.m_currWave == 7 && ! m_bSkippedWaves )
					{ SushiChop_GameInfo.Achievement_Wave7NoSkip.SetValue( 1 ); }
				    else if ( m_ruleMgr.m_currWave == 10 && ! m_bSkippedWaves )
				    { SushiChop_GameInfo.Achievement_Wave10NoSkip.SetValue( 1 ); }
				    else if ( m_ruleMgr.m_currWave == 15 && ! m_bSkippedWaves )
				    { SushiChop_GameInfo.Achievement_Wave15NoSkip.SetValue( 1 ); }
				  }
			  
			      // Starts the between-wave pause before the next launch.
			      m_timer = - m_nextWaveDelay;
			  }
		  }
			 
		  // Clears the skip suppression on the first mode-change step reached, whether or not its
		  // mode was started.
		  if ( bModeChange )
		  { m_bSuppressOneSpecialMode = false; }
				 
		  // Makes the next step wait for a ready tray unless trays are being ignored.
		  if ( m_activeTray == null || ! m_activeTray.IsReady || m_bIgnoreTrays > 0 )
		  { m_bWaitingTray = true; }
		}

	}

	/// <summary>
	/// Per-frame play logic. It counts down to the next tray, holds while a tray is awaited,
	/// advances the step timer, and once the launch delay passes with a tray ready (or trays
	/// ignored) launches a volley. The volley's size, bad-fish count and order-driven fish are
	/// chosen before each slot is filled.
	/// </summary>
	void UpdateFish()
	{
	  // The tray countdown pauses while trays are ignored; MakeTray runs once when it crosses zero
	  // and again only after NextOrder or a failure resets it.
	  if ( m_trayTimer > 0f && m_bIgnoreTrays <= 0 )
		{ m_trayTimer -= Time.deltaTime;
		  
		  if ( m_trayTimer <= 0f )
		  { MakeTray(); }
		}

		if ( m_bWaitingTray )
		{
			if ( m_activeTray == null || ! m_activeTray.IsReady )
			{ if ( m_bIgnoreTrays == 0 )
			  { return; }
			}
			
			m_bWaitingTray = false;
		}

		m_timeSinceLastProgression += Time.deltaTime;

		m_timer += Time.deltaTime;
		// If no tray is ready, m_timer keeps growing, so the volley fires as soon as one is.
		if ( m_timer >= m_progression[ m_currProgression ].m_launchDelay )
		{
			if ( m_bIgnoreTrays > 0 || ( m_activeTray != null && m_activeTray.IsReady ) )
			{ 
				m_timer = 0f;	
				int numFish = RandomManager.Range( m_progression[ m_currProgression ].m_minFish,
										  		   m_progression[ m_currProgression ].m_maxFish );
				Queue<FishDefinition> specificFish = null;
				// Orders still unfilled on the tray are used first, so launches favour what the
				// player needs.
				if ( m_ruleMgr != null && m_activeTray != null )
				{ specificFish = m_activeTray.GetUnfulfilledOrders(); }

				bool bUsedSpecial = false;

				List<int> slotNumbers = new List<int>( numFish );
				for ( int i = 0; i < numFish; i++ )
				{ slotNumbers.Add( i ); }

				//choose num bad fish
				m_numBadFishThisRound = 0;
				int maxbadfish = m_progression[ m_currProgression ].m_badFishMax;
				// With no tray, a tray near its limit, or a last volley that was all bad, bad fish
				// are capped at one fewer than the volley size and specials are off for the
				// volley.
				if ( m_bJustGotHellaBadFish || m_activeTray == null || m_activeTray.TimeLeft <= m_timeLeftSafety ) 
				{ maxbadfish = Mathf.Min( numFish - 1, maxbadfish );
				  bUsedSpecial = true;
				}

				float chance = m_progression[ m_currProgression ].m_badFishChance;
				bool bLuckyBroken = false;

				if( ! m_ruleMgr.m_bRottenFishAllowed )
				{   chance = 0;
					maxbadfish = 0;
				}
				
				if ( chance > 0f && maxbadfish > 0 )
				{
					// Rolls once more for every volley since the last bad fish. Example: at chance
					// 0.1 with 2 volleys since, 3 rolls give about 27%.
					for ( int i = 0; i <= m_launchesSinceBadFish && ! bLuckyBroken; i++ )
				   	{ bLuckyBroken = RandomManager.Range( 0f, 1f ) < chance; }
				}
				
				if ( bLuckyBroken )
				{ 
				  m_launchesSinceBadFish = 0;
				  m_numBadFishThisRound = RandomManager.Range( 1, maxbadfish );
				  // Specials are kept off when more than one clean slot remains.
				  if ( ( numFish - m_numBadFishThisRound ) > 1 )
				  { bUsedSpecial = true; }
				   
				  if ( numFish <= m_numBadFishThisRound )
				  { m_bJustGotHellaBadFish = true; }	//detect turns where all slots are bad fish
				  else
				  { m_bJustGotHellaBadFish = false; }

				}
				else
				{ m_launchesSinceBadFish++;
				  m_bJustGotHellaBadFish = false;
				}

				bool bLaunchedRegularFish = false;
				while ( slotNumbers.Count > 0 )
				{ 
				    // Slots are filled in random order without repeats.
				    int slot = slotNumbers[ RandomManager.Range( 0, slotNumbers.Count - 1 ) ];
					slotNumbers.Remove( slot );

					FishDefinition definiteFish = null;

					string toOverride = m_progression[ m_currProgression ].m_overrideFish;

					// A debug-forced fish is used for one slot only and then cleared.
					if ( m_debugForceFish != null )
					{ toOverride = m_debugForceFish; 
					  m_debugForceFish = null;
					}

					if ( toOverride != null && toOverride.Length > 0 )
					{ //find overriden fish
						foreach( FishDefinition def in m_fish )
						{ if ( def.m_fishPrefab.name == toOverride )
						  { definiteFish = def;
							break;
						  }
						}

						if ( definiteFish == null )
						{ foreach( FishDefinition def in m_specials )
						  { if ( def.m_fishPrefab.name == toOverride )
							{ definiteFish = def;
							  break;
							}
							
						  }
						}

						// Naming the bad fish prefab queues one bad fish for this slot.
						if ( definiteFish == null )
						{ if ( m_badFishPrefab.name == toOverride )
						  { m_numBadFishThisRound = 1; }
						  else if ( definiteFish == null )
						  { Debug.LogError( "CFG ERROR: could not find fish: " + toOverride ); }
						}
					}
					else if ( m_numBadFishThisRound <= 0 && specificFish != null && specificFish.Count > 0 )
					{ definiteFish = specificFish.Dequeue(); 
					  if ( Fish.ExistsFishOfType( definiteFish.m_fishPrefab.GetComponent<Fish>() ) )
					  { definiteFish = null; }
					}

					Fish lastFish;
					bool bWasSpecial = LaunchFish( bUsedSpecial, definiteFish, slot, numFish, out lastFish ); 
					Debug.Log( "LaunchedFish: " + lastFish.name, "game" );
					// Passed back in as the no-special flag, this allows at most one special per
					// volley.
					bUsedSpecial = bWasSpecial || bUsedSpecial;
					if ( ! bWasSpecial && ! ( lastFish is FishRotten ) )
					{ bLaunchedRegularFish = true; }
				}

				// A volley of only specials and bad fish makes the next volley clean up.
				if ( !bLaunchedRegularFish )
				{ m_bJustGotHellaBadFish = true; }
			}
		}
	}
	#endregion


	#region utility

	/// <summary>
	/// Saves the current array and index and starts the new array from step 0 with a fresh step
	/// timer.
	/// </summary>
	public void PushProgression( GameManager.Difficulty[] newProg )
	{ CachedProgression cached ;
	  cached.m_currProgression = m_currProgression;
	  cached.m_progression	   = m_progression;

	  m_progressionStack.Push( cached );

	  m_progression = newProg;
	  m_currProgression = 0;
	  m_timeSinceLastProgression = 0f;
	}

 	/// <summary>
 	/// Stack.Pop throws on an empty stack, so a matching push must exist. The step timer is not
 	/// reset here; the caller at 764 resets it.
 	/// </summary>
 	public void PopProgression()
	{ CachedProgression cached = m_progressionStack.Pop();
		
	  m_progression 	 = cached.m_progression;
	  m_currProgression  = cached.m_currProgression;

	  if ( m_ruleMgr != null )
	  { m_ruleMgr.ReportPoppedProgression(); }
	}

	/// <summary>
	/// Jumps to the last step with its timer full, so a positive duration makes the next Update
	/// pass the end, popping or looping.
	/// </summary>
	public void QueueEndProgression()
	{ 
		m_currProgression = m_progression.Length - 1;
		m_timeSinceLastProgression = m_progression[ m_currProgression ].m_duration;
	}

	/// <summary>
	/// Walks forward from the next step, wrapping to the repeated tail. Each wave step passed
	/// before the target adds bonus coins and a rules wave. At the target it parks on the step
	/// before it with the timer past due, so the next Update enters the wave normally. Example:
	/// waves at steps 2 and 4 from step 0, skipping 2, pays for step 2 and parks on 3.
	/// </summary>
	public void SkipToNextWave( int howmany )
	{ int prevIndex = m_currProgression;
	  int searchIndex = m_currProgression + 1;	
	  int lastWaveCount = 0;

	  int originalNum = howmany;

	  if ( howmany > 0 )
	  {  m_bSkippedWaves = true;
	     while( true )
	  	 {
	 		if ( searchIndex >= m_progression.Length )
		   	{ searchIndex = Mathf.Max( 0, m_progression.Length - m_repeatLastProgression ); }

	 		if ( m_progression[ searchIndex ].m_bNewWave )
	 		{  howmany--;
		  	 if ( howmany <= 0 )
		  	 { m_currProgression = prevIndex;
			   // When exactly 10 waves were asked for, the index moves one step past the parked
			   // step if one exists.
			   if ( originalNum == 10 && m_currProgression < m_progression.Length - 1 )
				{ m_currProgression++; }

			   //to force the wave to trigger
			   m_timeSinceLastProgression = m_progression[ prevIndex ].m_duration + 1f;
			   m_bSuppressOneSpecialMode = true;
			   return;
		  	 }

			 HUDManager.Instance.m_queuedBonusCoins += SushiChop_GameInfo.Coins_Round;
			 m_ruleMgr.NextWave();
			 lastWaveCount = 0;	//hit a wave, all's good
	 		}
		 	else if ( searchIndex == m_currProgression
		   			  && lastWaveCount > 1 )
		   	{ lastWaveCount++;

		 	  Debug.LogError( "ERROR DETECTED: and endless loop with no new wave!" );
		
			  Dictionary<string, string> dict = new Dictionary<string, string>();
			  dict[ "args" ] = "howmany_" + howmany + "_currProg_" + m_currProgression + "_time_" + m_timer;
			  
			  JALVANEXAnalytics.LogEventWithParameters( "SkipWave_fail", dict, false, false );
			  return;
		   	}
		    prevIndex = searchIndex;
	     	searchIndex++;
		  }
	   }
	}

	public void ReturnToMain()
	{
		// Runs once: GOING_MM blocks repeated calls.
		if ( m_gameState != eGameState.GOING_MM )
		{ Debug.Log( "*** LOADING MAIN MENU" ); 

	      SushiChopCfg.Instance.LoadMainMenu( true );
	      m_Hud.CloseEOG();

	      m_gameState = eGameState.GOING_MM;
		}
	}
	#endregion

	#region weapon juice
	/// <summary>
	/// Builds a new tray from the prefab chosen by the expand-tray powerup level, capped at the
	/// last prefab. It places the tray at the start point and sets its time limit from the current
	/// step.
	/// </summary>
	void MakeTray()
	{ 
		AdManager.ReassertHideBanner();

		int upgradeLevel = 0;
	    if ( PowerupsManager.Instance.IsPowerupActive( "expandTray" ) )
	    { upgradeLevel = (int)PowerupsManager.Instance.m_activePowerupValue;
		  if ( upgradeLevel >= m_trayPrefabs.Length )
		  { Debug.LogError ( "Trays upgraded beyond available trays!" );
			upgradeLevel = m_trayPrefabs.Length - 1;
		  }
		}

		GameObject trayprefab = m_trayPrefabs[ upgradeLevel ];

		GameObject newTray = Instantiate( trayprefab, 
				                          m_trayStartPlacement.position,
										  trayprefab.transform.rotation ) as GameObject;

		m_activeTray = newTray.GetComponent<Tray>();

		float trayTime = m_progression[ m_currProgression ].m_trayTime;
		if ( trayTime < 0f && m_currProgression > 0 )
		{ trayTime = m_progression[ m_currProgression - 1 ].m_trayTime; }

		// Example: a base of 20 seconds at upgrade 2 after 2 repeats gives 20 × (1 + 0.4 − 0.05) =
		// 27.
		m_activeTray.TimeLimit = trayTime * ( 1f + upgradeLevel * m_extraTimePercentPerTrayUpgrade - m_harderPerRepeat * m_numRepeats );
		m_lastSpecial = null;

		if ( m_ruleMgr != null )
		{ m_ruleMgr.ConfigureTray( m_activeTray ); }
	}

	/// <summary>
	/// Keeps the longest perfect chain seen and resets the current one.
	/// </summary>
	public void EndChain()
	{
		if ( m_perfectChain > m_maxPerfects )
		{ m_maxPerfects = m_perfectChain; }

		m_perfectChain = 0;
		m_Hud.DismissPerfectPopup();
	}
	
	/// <summary>
	/// Delays the next tray by m_timeAfterFuckup, ends the chain and tells the rules module the
	/// tray was spoiled.
	/// </summary>
	public void ReportFuckup()
	{
		m_trayTimer = m_timeAfterFuckup;
		EndChain();
		if ( m_ruleMgr != null )
		{ m_ruleMgr.SpoiledTray(); }
	}

	/// <summary>
	/// Schedules the next tray m_timeBetweenOrders seconds ahead; UpdateFish makes it when the
	/// countdown ends.
	/// </summary>
	public void NextOrder()
	{
		m_trayTimer = m_timeBetweenOrders;
	}
	#endregion

	#region utility
	public void AddScore( int score )
	{ 
		if ( m_scoreMultiplierPowerup != null
			 && PowerupsManager.Instance.IsPowerupActive( m_scoreMultiplierPowerup ) )
		{
			// The cast truncates, e.g. 7 × 1.5 adds 10.
			score = (int)( score * m_scoreMultiplierPowerup.GetValue() );
		}

		Score = Score + score;

		if ( m_Hud )
		{ m_Hud.NotifyChanged(); }
	}
	
	public void AddWasted()
	{
		m_wastedFish++;
		// Each wasted slice can push the score below zero.
		Score -= m_wastedSliceValue;

		if ( m_Hud )
		{ m_Hud.NotifyChanged(); }
	}

	public void AddCoins( int coins )
	{ 
		Coins = Coins + coins;
		if ( m_Hud )
		{ m_Hud.NotifyChanged(); }
	}

	public int Coins
	{
		get { return m_coins; }
		// Paired with its check value like Score.
		set { m_coins = value; m_coinsChk = value + kChkValue; }
	}

	public void QuitGame()
	{
		ReturnToMain();
	}
	
	/// <summary>
	/// Reuses the oldest pooled sound if it has gone inactive, otherwise creates a new one, and
	/// puts the sound at the back of the queue either way.
	/// </summary>
	public void PlayChopSFX()
	{ 
		if ( ! OptionsHandler.m_bSfxOn )
		{ return; }

		GameObject clip = null;

		if ( m_chopSFXCache.Count > 0 && ! m_chopSFXCache.Peek().active )
		{ 
	 		clip = m_chopSFXCache.Dequeue();
			clip.SetActiveRecursively( true );
		}
		else
		{ clip = Instantiate( m_sliceSFXPrefab ) as GameObject; }

		m_chopSFXCache.Enqueue( clip );

	}
	#endregion
}
