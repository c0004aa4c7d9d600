using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Info = SushiChop_GameInfo;
using Obj = UnityEngine.Object;

// Rounds of play in the scenes the player builds: the mode's scene loads "Play", the HUD and the BG;
// the round starts when a weapon is chosen in the HUD's menu; fish are slashed with touches.
public class PlayTests : GameTest
{
	const float kDt = 1f / 30f;
	readonly StringWriter m_log = new StringWriter( );
	readonly TextWriter m_stdout = Console.Out;
	bool m_down;
	Vector2 m_last;

	public PlayTests( )
	{
		Console.SetOut( m_log );
		UnityEngine.Random.seed = 5;
		// The config download fails at once, here as without a network.
		WWW.Hosts["svc.game-config.example"] = "127.0.0.1:1";
		JALVANEXPlayer.Instance.SetLocalPlayer( null );
		JALVANEXCurrency.SetupCurrencies( new string[] { "Coins" } );
		JALVANEXCurrency.CreateInstance( );
		Scenes.Register( );
		// The start-up's own set-up (once a run), then the store registry and the doors before any play scene.
		Info.StaticInitialize( );
		JALVANEXCurrencyIAPManager.Instance.InitIAPList( );
		SingletonResource<JALVANEXStoreRegistry>.CreateInstance( );
		// The doors' scene, which the start-up asks for, is loaded, and the doors keep themselves.
		Engine.Step( );
		Engine.Step( );
	}

	public override void Dispose( )
	{
		Console.SetOut( m_stdout );
		WWW.Hosts.Remove( "svc.game-config.example" );
		SkillzDelegate.ms_gameParams = null;
		base.Dispose( );
	}

	static GameManager Game { get { return GameManager.Instance; } }
	static JALVANEXStoreItem Item( string name ) { return JALVANEXStoreRegistry.Instance.GetItem( name ); }
	static int[] Board( int id ) { return JALVANEXLeaderboards.Instance.GetHighScoresHistory( id.ToString( ) ); }
	static int AnyBoard { get { return Board( Info.Leaderboard_SushiChop )[0] + Board( Info.Leaderboard_SushiMaster )[0] + Board( -1 )[0]; } }
	static bool IsFish( Fish f ) { return Array.IndexOf( BootScenes.ms_fish, f.name ) >= 0; }
	static Vector2 Screen( Vector3 world ) { return Camera.main.WorldToScreenPoint( world ); }

	static MenuWeaponSelect WeaponMenu( string scene )
	{
		Engine.LoadNow( scene );
		MenuWeaponSelect menu = null;
		Assert.True( Engine.RunUntil( ( ) => ( menu = Obj.FindObjectOfType<MenuWeaponSelect>( ) ) != null, 5f ) );
		Engine.Step( );
		Assert.Equal( 0f, Time.timeScale );
		return menu;
	}

	// Loads the mode's scene and starts the round with the weapon of that index in the menu.
	static void StartRound( string scene, int weapon = 0 )
	{
		MenuWeaponSelect menu = WeaponMenu( scene );
		Tap( menu.m_weaponButtons[weapon] );
		Tap( menu.m_confirmButton );
		Engine.Step( );
		Assert.True( Time.timeScale > 0f );
	}

	// Where a fish will be after n frames.
	static Vector3 Ahead( Fish f, int n )
	{
		float t = n * kDt * Time.timeScale;
		return f.transform.position + f.rigidbody.velocity * t + Physics.gravity * ( 0.5f * t * t );
	}

	// A slash: three frames of a finger's touches across where the fish will be; a cut takes the
	// first fish it meets, so near other pieces the slash is short and square to the nearest.
	void Slash( Fish f, int rollSeed = -1 )
	{
		Vector3 at = Ahead( f, 2 ), across = Vector3.right * 1.5f;
		float nearest = 1.5f;
		foreach ( Fish o in Fish.ms_liveFish )
		{
			Vector3 d = o != null && o != f && o.gameObject.activeInHierarchy ? Ahead( o, 2 ) - at : Vector3.one * 9f;
			if ( d.magnitude < nearest )
			{
				nearest = d.magnitude;
				across = new Vector3( -d.y, d.x, 0f ).normalized * 0.6f;
			}
		}
		Input.AddTouch( new Touch( 7, Screen( at - across ), TouchPhase.Began ) );
		Engine.Step( );
		if ( rollSeed >= 0 )
			UnityEngine.Random.seed = rollSeed;	// the cut's rolls
		Input.AddTouch( new Touch( 7, Screen( at + across ), TouchPhase.Moved ) );
		Engine.Step( );
		Input.AddTouch( new Touch( 7, Screen( at + across ), TouchPhase.Ended ) );
		Engine.Step( );
	}

	// A fish chopped to the end, its halves too: the perfect chop.
	void PerfectChop( Fish f )
	{
		List<Fish> halves = new List<Fish>( Array.ConvertAll( f.m_halves, h => h.GetComponent<Fish>( ) ) );
		Slash( f );
		for ( Fish half; ( half = halves.Find( h => h != null ) ) != null; )
			Slash( half );
	}

	// The next fish of that kind launched, once in view; a name given is put in the game's debug
	// hook m_debugForceFish, the next volley's fish (again if a rotten one took its place).
	static T Launched<T>( string force = null, Predicate<T> which = null ) where T : Fish
	{
		T found = null;
		Assert.True( Engine.RunUntil( ( ) =>
		{
			if ( force != null && Game.m_debugForceFish == null )
				Game.m_debugForceFish = force;
			foreach ( Fish f in Fish.ms_liveFish )
				if ( f is T && f != null && f.transform.parent == null && f.Sliceable && f.transform.position.y > -4.5f
					&& ( force == null || f.name == force ) && ( which == null || which( (T)f ) ) )
					return ( found = (T)f ) != null;
			return false;
		}, 15f ), ( force ?? typeof( T ).Name ) + " not launched" );
		if ( Game.m_debugForceFish == force )
			Game.m_debugForceFish = null;
		return found;
	}

	// One frame of the bot: a held finger moves through the highest good fish.
	void BotFrame( )
	{
		Fish f = null;
		foreach ( Fish o in Fish.ms_liveFish )
			if ( o != null && o.gameObject.activeInHierarchy && o.Sliceable && !( o is FishRotten ) && ( f == null || o.transform.position.y > f.transform.position.y ) )
				f = o;
		if ( f != null )
		{
			Vector2 s = Screen( Ahead( f, 1 ) );
			if ( !m_down )
				m_last = s - new Vector2( 60f, 0f );
			Vector2 to = m_down ? s + ( s - m_last ).normalized * 60f : m_last;
			Input.AddTouch( new Touch( 1, to, m_down ? TouchPhase.Moved : TouchPhase.Began ) );
			m_last = to;
			m_down = true;
		}
		else if ( m_down )
		{
			Input.AddTouch( new Touch( 1, m_last, TouchPhase.Ended ) );
			m_down = false;
		}
		Engine.Step( );
	}

	// What a round showed while it was played.
	class Round
	{
		public HashSet<Tray> trays = new HashSet<Tray>( );
		public List<string> landed = new List<string>( );
		public HashSet<string> waveLabels = new HashSet<string>( );
		public int maxChain, scored;
		public bool perfectPanel;
		public float wave2At;
	}

	// The first fish is slashed, the bot plays until three trays have come; then the trays time
	// out and the fail rule ends the round, up to the results.
	Round PlayRound( string scene, Action eachFrame = null )
	{
		StartRound( scene );
		GameManager gm = Game;
		Round r = new Round( );
		Fish first = Launched<Fish>( null, IsFish );
		Transform[] halves = first.m_halves;
		Slash( first );
		Assert.True( first == null && Array.TrueForAll( halves, h => h.parent == null && h.gameObject.activeSelf ) );
		Func<bool> wave = ( ) =>
		{
			if ( r.wave2At == 0f && gm.m_ruleMgr.m_currWave == 2 )
				r.wave2At = Time.timeSinceLevelLoad;
			r.waveLabels.Add( gm.m_Hud.m_waveNumberLabel.Text );
			return gm.GameOver;
		};
		while ( r.trays.Count < 3 && Time.time < 30f )
		{
			BotFrame( );
			wave( );
			if ( gm.m_activeTray != null )
				r.trays.Add( gm.m_activeTray );
			r.maxChain = Math.Max( r.maxChain, gm.m_perfectChain );
			r.perfectPanel |= gm.m_Hud.m_noticePanelMgr.CurrentPanel != null;
			if ( eachFrame != null )
				eachFrame( );
			if ( Time.frameCount % 10 == 0 )
				r.landed = r.landed.Union( Obj.FindObjectsOfType<Slice>( ).Where( s => s.transform.parent != null && s.transform.parent.GetComponent<SliceTarget>( ) != null ).Select( s => s.m_sushiName ) ).ToList( );
		}
		Assert.Equal( 3, r.trays.Count );
		r.scored = gm.Score;
		Assert.True( r.scored > 0 && r.landed.Count > 0 );
		Assert.True( Engine.RunUntil( wave, 60f ) );
		Assert.Equal( 3, YoureFired.Instance.NumFuckups );
		Assert.True( gm.m_ruleMgr.m_currWave >= 2 );
		Assert.True( Engine.RunUntil( ( ) => gm.GameState == GameManager.eGameState.DISPLAY_RESULTS, 15f ) );
		Assert.Null( PlayerInput.Instance.m_weapon );
		Assert.Empty( Engine.Exceptions );
		return r;
	}

	// Sushi Chop; its perfect chops raise the chain, bring up the perfect notice and the perfect achievements.
	[Fact]
	public void ChopRound_OrdersScoreAndWavesAdvance_ThreeSpoiledTraysEndIt_CoinsToWalletScoreToBoard( )
	{
		Round r = PlayRound( "PlayChop" );
		GameManager gm = Game;
		Assert.True( r.wave2At >= 12f );	// steps 0 and 1, 6 s each
		Assert.Contains( "2", r.waveLabels );
		Assert.True( r.maxChain >= 1 && r.perfectPanel && gm.m_maxPerfects == r.maxChain );
		Assert.True( Info.Achievement_PerfectCut.IsUnlocked( ) && Info.Achievement_1Perfect.IsUnlocked( ) );
		Assert.True( gm.Coins > 0 );
		Assert.Equal( gm.Coins, Coins );
		Assert.Equal( gm.Score, Board( Info.Leaderboard_SushiChop )[0] );
		Assert.Equal( 0, Board( Info.Leaderboard_SushiMaster )[0] );
		Assert.Empty( Obj.FindObjectsOfType<Fish>( ) );	// no fish left in play, and none counted as live
		Assert.False( Fish.ExistsFish( ) );
	}

	// Sushi Master: each tray's order is shown on cards and only its sushi take its slots; the mode
	// starts at the configured step (sccfg's masterStartProgression, 1), so its second wave comes sooner.
	[Fact]
	public void MasterRound_OrderCardsAndOrderedSlots_StartsAtConfiguredStep_ScoresToMasterBoard( )
	{
		Dictionary<string, string> cards = new Dictionary<string, string>( );
		HashSet<Tray> seen = new HashSet<Tray>( );
		Round r = PlayRound( "PlayMaster", ( ) =>
		{
			Tray tray = Game.m_activeTray;
			if ( tray == null || !tray.IsReady || !seen.Add( tray ) )
				return;
			OrderCard[] shown = Obj.FindObjectsOfType<OrderCard>( );
			foreach ( OrderCard card in shown )
				cards[card.m_fishName.Text] = card.m_numSlices.Text;
			Assert.Equal( shown.Select( c => c.m_fishName.Text ).OrderBy( n => n ),
				tray.GetUnfulfilledOrders( ).Select( o => (string)o.m_fishPrefab.GetComponent<Fish>( ).m_locSushiName ).OrderBy( n => n ) );
		} );
		GameManager gm = Game;
		Assert.Equal( 1, gm.m_ruleMgr.m_startingProgression );
		Assert.InRange( r.wave2At, 6f, 12f );
		Assert.True( seen.Count >= 2 );
		Assert.All( cards.Values, n => Assert.Equal( "x2", n ) );
		Assert.All( r.landed, s => Assert.Contains( s, cards.Keys ) );
		Assert.Equal( gm.Coins, Coins );
		Assert.Equal( gm.Score, Board( Info.Leaderboard_SushiMaster )[0] );
		Assert.Equal( 0, Board( Info.Leaderboard_SushiChop )[0] );
	}

	// Zen: the same round without a leaderboard; the coins still go to the wallet.
	[Fact]
	public void ZenRound_PlaysToTheFailRule_CoinsToWalletNoBoard( )
	{
		PlayRound( "PlayZen" );
		Assert.True( Game.Coins > 0 );
		Assert.Equal( Game.Coins, Coins );
		Assert.Equal( 0, AnyBoard );
	}

	// Kids: slower time and bigger fish, no powerups, no coins, no leaderboard.
	[Fact]
	public void KidsRound_SlowerBiggerFish_NoPowerupsNoCoinsNoBoard( )
	{
		float scale = 0f;
		PlayRound( "PlayKids", ( ) =>
		{
			foreach ( Fish f in Fish.ms_liveFish.Where( f => f != null && f.transform.parent == null && IsFish( f ) ) )
				scale = f.transform.localScale.x;
			Assert.Equal( 0.8f, Time.timeScale );
		} );
		GameManager gm = Game;
		Assert.Equal( 1.3f, scale, 3 );
		Assert.True( Array.TrueForAll( gm.m_specials, d => !( d.m_fishPrefab.GetComponent<Fish>( ) is Fish_Powerup ) || !d.IsUnlocked ) );
		Assert.False( gm.m_Hud.m_coinsLabel.gameObject.activeSelf );
		Assert.Equal( 0, gm.Coins + Coins );
		Assert.True( Info.Achievement_SushiKids.IsUnlocked( ) );
		Assert.Equal( 0, AnyBoard );
	}

	// A rotten fish that is cut spoils the tray (a mistake; the tray is thrown away) and slows time;
	// under the freeze powerup a rotten fish comes frozen, and a slash only smashes it.
	[Fact]
	public void RottenFish_SpoilsTrayAndSlowsTime_FrozenItOnlySmashes( )
	{
		StartRound( "PlayChop" );
		GameManager gm = Game;
		FishRotten rotten = Launched<FishRotten>( "Rotten_Fish" );
		Assert.True( gm.m_activeTray.IsReady && !rotten.IsFrozen );
		Slash( rotten );
		Assert.Null( gm.m_activeTray );
		Assert.Equal( 1, YoureFired.Instance.NumFuckups );
		Assert.True( Info.Achievement_1Rotten.IsUnlocked( ) );
		Engine.Run( 0.5f );
		Assert.Equal( 0.05f, Time.timeScale, 3 );
		Assert.True( Engine.RunUntil( ( ) => Time.timeScale == 1f, 5f ) );

		Slash( Launched<Fish_PowerupFreeze>( "Freeze_Powerup" ) );
		Assert.True( PowerupsManager.Instance.IsPowerupActive( "freeze" ) );
		Assert.True( Engine.RunUntil( ( ) => Time.timeScale == 1f && gm.m_activeTray != null && gm.m_activeTray.IsReady, 5f ) );
		Tray tray = gm.m_activeTray;
		rotten = Launched<FishRotten>( "Rotten_Fish" );
		Assert.True( rotten.IsFrozen );
		Assert.Equal( "frozen", rotten.transform.Find( "rotten_fish" ).renderer.material.mainTexture.name );
		Slash( rotten );
		Assert.True( rotten == null && Info.Achievement_1Frozen.IsUnlocked( ) );
		Assert.Same( tray, gm.m_activeTray );
		Assert.Equal( 1, YoureFired.Instance.NumFuckups );
		Assert.Equal( 1f, Time.timeScale );
		Assert.Empty( Engine.Exceptions );
	}

	// Each powerup, valued by its item's level: round advance (1: two waves), freeze (1: 7 s), score
	// multiplier (2: x4), larger tray (1: 6 slots), tray clear, coin trail.
	[Fact]
	public void Powerups_EachDoesItsWork_ValueByUpgradeLevel( )
	{
		Item( "RoundAdv" ).Give( 1 );
		Item( "Freeze" ).Give( 1 );
		Item( "ScoreMultiplier" ).Give( 2 );
		Item( "ExpandTray" ).Give( 1 );
		StartRound( "PlayChop" );
		GameManager gm = Game;
		PowerupsManager powerups = PowerupsManager.Instance;

		Slash( Launched<Fish_PowerupRoundAdv>( "RoundAdv_Powerup" ) );
		Assert.Equal( 15, gm.m_Hud.m_queuedBonusCoins );	// the wave skipped over
		Assert.True( Engine.RunUntil( ( ) => gm.m_ruleMgr.m_currWave == 3, 1f ) );

		Slash( Launched<Fish_PowerupFreeze>( "Freeze_Powerup" ) );
		Assert.Equal( "freeze", powerups.m_activePowerup );
		Assert.Equal( 7f, powerups.m_timeDuration );

		Slash( Launched<Fish_PowerupFixedTime>( "ScoreMultiplier_Powerup" ) );
		Assert.Equal( "scoreMult", powerups.m_activePowerup );
		int score = gm.Score;
		gm.AddScore( 10 );
		Assert.Equal( score + 40, gm.Score );

		Slash( Launched<Fish_PowerupFixedTime>( "ExpandTray_Powerup" ) );
		Assert.Equal( 2f, powerups.m_activePowerupValue );
		Tray tray = gm.m_activeTray;
		while ( gm.m_activeTray == null || gm.m_activeTray == tray )
			BotFrame( );
		Assert.Equal( 6, gm.m_activeTray.m_targets.Length );

		Assert.True( Engine.RunUntil( ( ) => gm.m_activeTray != null && gm.m_activeTray.IsReady, 3f ) );
		tray = gm.m_activeTray;
		score = gm.Score;
		int mistakes = YoureFired.Instance.NumFuckups;
		Slash( Launched<Fish_PowerupTray>( "TrayClear_Powerup" ) );
		Assert.True( tray.m_bNoScore && gm.m_activeTray == null );
		Assert.True( Engine.RunUntil( ( ) => gm.m_activeTray != null, 5f ) );
		Assert.Equal( score, gm.Score );
		Assert.Equal( mistakes, YoureFired.Instance.NumFuckups );

		Slash( Launched<Fish_PowerupFixedTime>( "CoinTrail_Powerup" ) );
		Assert.Equal( "coinTrail", powerups.m_activePowerup );
		Assert.True( Engine.RunUntil( ( ) => Time.timeScale == 1f, 5f ) );
		// The first fish to start now drops the trail; its coins are paid when it is cut.
		List<Fish> before = new List<Fish>( Fish.ms_liveFish );
		Fish fish = Launched<Fish>( null, f => f == Fish.ms_liveFish.Find( g => g != null && g.transform.parent == null && !before.Contains( g ) && !( g is FishRotten || g is Fish_Powerup ) ) );
		int coins = gm.Coins, trail = 0;
		Assert.True( Engine.RunUntil( ( ) => ( trail = Obj.FindObjectsOfType<PackedSprite>( ).Count( c => c.name == "Coin(Clone)" ) ) > 1, 1f ) );
		Slash( fish );
		Engine.Run( 1f );
		Assert.True( gm.Coins >= coins + trail );
		Assert.Empty( Engine.Exceptions );
	}

	// A start-round item is used up at the round's start, which begins that many waves on (wave
	// 1 + 10, or + 5); with both owned the ten goes first.
	[Fact]
	public void StartRoundItems_SkipTenOrFiveWaves_UsedUpOneAtATime( )
	{
		Item( "StartRound5" ).Give( 1 );
		Item( "StartRound10" ).Give( 1 );
		foreach ( int wave in new[] { 11, 6, 1 } )
		{
			StartRound( "PlayChop" );
			Engine.Run( 0.2f );
			Assert.Equal( wave, Game.m_ruleMgr.m_currWave );
			Assert.Equal( wave > 6 ? 1 : 0, Item( "StartRound5" ).GetConsumableCount( ) );
			Assert.Equal( 0, Item( "StartRound10" ).GetConsumableCount( ) );
			Assert.True( Engine.RunUntil( ( ) => Game.m_Hud.m_waveNumberLabel.Text == wave.ToString( ), 6f ) );	// counted up to the wave before, then to it
		}
		Assert.Empty( Engine.Exceptions );
	}

	// Starts the fish challenge as its progression step does, and waits through its intro.
	static SpecialMode_MasterBaiter Challenge( )
	{
		Assert.True( SpecialModeBase.ActivateMode( "MasterBaiter" ) );
		Assert.True( HUDMasterBaiter.Instance.gameObject.activeSelf );
		Assert.True( Engine.RunUntil( ( ) => !JALVANEXTime.IsPaused( ), 10f ) );
		return (SpecialMode_MasterBaiter)SpecialModeBase.m_activeMode;
	}

	// The challenge's end: its result panel, shown until the HUD hides itself.
	string ChallengeResult( bool bot, float seconds )
	{
		for ( float end = Time.realtimeSinceStartup + seconds; SpecialModeBase.m_activeMode != null && Time.realtimeSinceStartup < end; )
			if ( bot )
				BotFrame( );
			else
				Engine.Step( );
		Assert.Null( SpecialModeBase.m_activeMode );
		string result = HUDMasterBaiter.Instance.m_panelMgr.CurrentPanel.name;
		Assert.True( Engine.RunUntil( ( ) => !HUDMasterBaiter.Instance.gameObject.activeSelf, 5f ) );
		return result;
	}

	// The fish challenge: the fish's level goes up on success; each start is counted for the fish
	// and level tried; a rotten fish or the time running out ends it.
	[Fact]
	public void FishChallenge_LevelUpOnSuccess_AttemptsCounted_RottenFishAndTimeOutEndIt( )
	{
		foreach ( string fish in SpecialMode_MasterBaiter.fishtypes )
			if ( fish != "Salmon_Fish" )
				Extra( "lvl_" + fish ).SetValue( 3 );
		StartRound( "PlayChop" );
		Launched<Fish>( );

		SpecialMode_MasterBaiter mode = Challenge( );
		Assert.Equal( "Salmon_Fish", mode.m_fishTypeString );
		Assert.Equal( 3, mode.m_numFishNeeded );
		string tries = "mb_" + mode.m_fishType + "_";
		Assert.Equal( 1, Extra( tries + "1" ).AsInt( ) );
		Assert.Equal( "Success", ChallengeResult( true, 15f ) );
		Assert.Equal( 1, SpecialMode_MasterBaiter.GetFishLevel( "Salmon_Fish" ) );
		Assert.True( Info.Achievement_1Star.IsUnlocked( ) );
		Assert.Contains( "event MBMode_End_Salmon_Fish_1 {numTries=1, result=success}", m_log.ToString( ) );

		Challenge( );
		Assert.Equal( 1, Extra( tries + "2" ).AsInt( ) );
		Slash( Launched<FishRotten>( "Rotten_Fish" ) );
		Assert.Equal( "Fail", ChallengeResult( false, 5f ) );
		Assert.Contains( "event MBMode_End_Salmon_Fish_2 {numTries=1, result=fail_rottenFish, timeLeft=", m_log.ToString( ) );
		Assert.DoesNotContain( "result=fail_rottenFish, timeLeft=0}", m_log.ToString( ) );

		Challenge( );
		Assert.Equal( 2, Extra( tries + "2" ).AsInt( ) );
		Assert.Equal( "Fail", ChallengeResult( false, 15f ) );
		Assert.Contains( "event MBMode_End_Salmon_Fish_2 {numTries=2, result=fail_timesUp, timeLeft=0}", m_log.ToString( ) );
		Assert.Equal( 1, SpecialMode_MasterBaiter.GetFishLevel( "Salmon_Fish" ) );

		// Every fish at three stars: the challenge is no longer valid and starts no more.
		Extra( "lvl_Salmon_Fish" ).SetValue( 3 );
		Assert.False( SpecialModeBase.IsModeValid( "MasterBaiter" ) );
		Assert.True( SpecialModeBase.ActivateMode( "MasterBaiter" ) );
		Assert.Null( SpecialModeBase.m_activeMode );
		Assert.True( Info.Achievement_3StarComplete.IsUnlocked( ) );
		Assert.Empty( Engine.Exceptions );
	}

	// The standard blade cuts on a slash, not a tap; bought shurikens fly to a tapped fish; the bamboo
	// blade (stink swatter) knocks a rotten fish away by its level's chance: 1/2 at 1, always at 3.
	[Fact]
	public void Weapons_BladeShurikensAndStinkSwatter_SwatChanceByLevel( )
	{
		StartRound( "PlayChop", 0 );
		Assert.IsType<Weapon_Standard>( PlayerInput.Instance.m_weapon );
		Fish fish = Launched<Fish>( );
		Vector2 at = Screen( Ahead( fish, 1 ) );
		Input.AddTouch( new Touch( 3, at, TouchPhase.Began ) );
		Engine.Step( );
		Input.AddTouch( new Touch( 3, at, TouchPhase.Ended ) );
		Engine.Step( );
		Assert.True( fish != null );
		Slash( fish );
		Assert.True( fish == null );

		MenuWeaponSelect menu = WeaponMenu( "PlayChop" );
		Tap( menu.m_weaponButtons[2] );
		Assert.True( menu.m_buyButton.gameObject.activeSelf && !menu.m_confirmButton.gameObject.activeSelf );
		Item( "KnifeShurikens" ).Give( 1 );
		StartRound( "PlayChop", 2 );
		Assert.IsType<Weapon_Shuriken>( PlayerInput.Instance.m_weapon );
		fish = Launched<Fish>( );
		Input.AddTouch( new Touch( 3, Screen( Ahead( fish, 7 ) ), TouchPhase.Began ) );
		Engine.Step( );
		Input.AddTouch( new Touch( 3, Screen( Ahead( fish, 6 ) ), TouchPhase.Ended ) );
		Assert.True( Engine.RunUntil( ( ) => fish == null, 0.5f ) );

		// The same rolls at both levels (seed 0: 0.73, 0.82, 0.77).
		foreach ( int level in new[] { 1, 3 } )
		{
			Item( "BambooBlade" ).Give( level - Item( "BambooBlade" ).PurchasedLevel( ) );
			StartRound( "PlayChop", 5 );
			Assert.IsType<Weapon_StinkSwatter>( PlayerInput.Instance.m_weapon );
			FishRotten rotten = Launched<FishRotten>( "Rotten_Fish" );
			Tray tray = Game.m_activeTray;
			int swatted = Info.Achievement_30Swatted.GetCurrentVal( );
			Slash( rotten, 0 );
			bool swat = level == 3;
			Assert.Equal( swat, rotten != null && Game.m_activeTray == tray && !rotten.Sliceable );
			Assert.Equal( swat ? 0 : 1, YoureFired.Instance.NumFuckups );
			Assert.Equal( swat ? swatted + 1 : swatted, Info.Achievement_30Swatted.GetCurrentVal( ) );
		}
		Assert.Empty( Engine.Exceptions );
	}

	// The scenery changes at its times (day, dusk, night); the challenge's doors close over it and
	// open on the current one. The music plays its tracks shuffled, then in that order again; after
	// game over it fades out and the end music plays.
	[Fact]
	public void SceneryAndMusic_ChangeWithTimeAndTheChallengeDoors_MusicPlaysItsList( )
	{
		StartRound( "PlayChop" );
		BGManager bg = BGManager.Instance;
		AudioSource music = Obj.FindObjectOfType<MusicControl>( ).audio;
		List<string> played = new List<string>( );
		Func<GameObject, string> shows = half => half.renderer.material.mainTexture == null ? null : half.renderer.material.mainTexture.name;
		Func<string, float, bool> until = ( scene, seconds ) => Engine.RunUntil( ( ) =>
		{
			if ( music.isPlaying && ( played.Count == 0 || played[played.Count - 1] != music.clip.name ) )
				played.Add( music.clip.name );
			return shows( bg.m_BG1Left ) == scene;
		}, seconds );
		Assert.True( until( "Day", 2f ) );
		Assert.True( until( "Dusk", 8f ) );
		Assert.False( bg.m_BG2Left.activeSelf );
		Launched<Fish>( );
		Assert.True( SpecialModeBase.ActivateMode( "MasterBaiter" ) );
		Assert.Equal( "m_overrideBG", shows( bg.m_BG1Left ) );
		Assert.True( bg.m_BG2Left.activeSelf && shows( bg.m_BG2Left ) == "Dusk" );
		Assert.False( until( "Night", 8f ) );
		Assert.True( until( "Dusk", 10f ) );
		Assert.Null( SpecialModeBase.m_activeMode );
		Assert.True( until( "Night", 10f ) );

		YoureFired.Instance.ForceNextFail( );
		Game.ReportFuckup( );
		Assert.True( Game.GameOver );
		Assert.True( Engine.RunUntil( ( ) => music.clip.name == "EndMusic" && music.isPlaying, 5f ) );
		Assert.False( music.GetComponent<MusicControl>( ).enabled );
		Assert.True( played.Count > 3 );
		Assert.Equal( 3, played.Take( 3 ).Distinct( ).Count( ) );
		for ( int i = 3; i < played.Count; i++ )
			Assert.Equal( played[i - 3], played[i] );
		Assert.Empty( Engine.Exceptions );
	}

	// The tray: a perfect chop raises the chain and scores it; with both condiments the full tray is
	// a perfect tray (most coins, perfect-tray achievements), without them it pays the perfect coins.
	// A full tray scores each slice by its fish's level (the fish challenge raises it), times the wave.
	[Fact]
	public void Tray_PerfectChopAndBothCondiments_MakeAPerfectTray( )
	{
		Extra( "lvl_Salmon_Fish" ).SetValue( 2 );
		StartRound( "PlayChop" );
		GameManager gm = Game;
		Slash( Launched<Fish>( "Ginger" ) );
		Slash( Launched<Fish>( "Wasabi" ) );
		Tray tray = gm.m_activeTray;
		PerfectChop( Launched<Fish>( null, f => IsFish( f ) && f.name != "Salmon_Fish" ) );
		Assert.True( tray.IsWaitingToLeave );
		Assert.Equal( 1, gm.m_perfectChain );
		Assert.Equal( 4 * tray.m_scorePerSlice + gm.m_perfectFishScore, gm.Score );	// level 1 (never challenged), first wave
		Assert.Equal( "PerfectFishPanel", gm.m_Hud.m_noticePanelMgr.CurrentPanel.name );
		Assert.True( Engine.RunUntil( ( ) => gm.Coins == Info.Coins_TrayUltimate, 1f ) );
		Assert.True( Info.Achievement_1PerfectTray.IsUnlocked( ) );
		Assert.Equal( 1, Info.Achievement_PerfectTray10.GetCurrentVal( ) );

		Assert.True( Engine.RunUntil( ( ) => gm.m_activeTray != null && gm.m_activeTray != tray && gm.m_activeTray.IsReady, 5f ) );
		int score = gm.Score, coins = gm.Coins;
		Assert.Equal( 2, gm.m_ruleMgr.m_currWave );
		PerfectChop( Launched<Fish>( "Salmon_Fish" ) );
		Assert.Equal( 2, gm.m_perfectChain );
		Assert.Equal( score + 4 * 10 * 2 * 2 + 2 * gm.m_perfectFishScore, gm.Score );	// level 2 slices in the second wave
		Assert.Equal( "PerfectStreakPanel", gm.m_Hud.m_noticePanelMgr.CurrentPanel.name );
		Assert.Equal( "x2", gm.m_Hud.m_perfectMultLabel.Text );
		Assert.True( Engine.RunUntil( ( ) => gm.Coins == coins + Info.Coins_TrayPerfect, 1f ) );
		Assert.Empty( Engine.Exceptions );
	}

	// The score and coin check: nothing to report at the start; a score or coin count changed in
	// memory is reported and reset the next frame.
	[Fact]
	public void ScoreAndCoinsCheck_NoAlarmAtStart_ChangedInMemoryReportedAndReset( )
	{
		StartRound( "PlayChop" );
		GameManager gm = Game;
		Engine.Run( 0.5f );
		Assert.DoesNotContain( "Tampered", m_log.ToString( ) );
		gm.AddScore( 30 );
		gm.AddCoins( 4 );
		Engine.Step( );
		Assert.Equal( new[] { 30, 4 }, new[] { gm.Score, gm.Coins } );
		foreach ( string field in new[] { "_score", "m_coins" } )
			typeof( GameManager ).GetField( field, BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( gm, 900 );
		Engine.Step( );
		Assert.Equal( new[] { 0, 0 }, new[] { gm.Score, gm.Coins } );
		Assert.Contains( "event ScoreTampered", m_log.ToString( ) );
		Assert.Contains( "event CoinsTampered", m_log.ToString( ) );
	}
}
