/*
 * Builds the play-side scenes in code and registers them with Engine. Each of the six mode scenes
 * holds a single Rules object tagged "RULES" with its mode's component, plus order cards or tuning
 * for some modes; the shared scenes are "Play", "HUD" and "BG". BuildPlay creates the camera,
 * PlayerInput and the GameManager with its placement points, the fish, rotten-fish, condiment and
 * powerup prefabs, and the trays, and it hands the freeze powerup to every part of the rotten
 * fish. BuildHUD creates the HUD's panel managers, the weapon menu, the pause and end-of-game
 * panels, the baiter HUD, the last-chance offer and the promo, in an order where later steps read
 * what earlier ones built. Weapons, powerups and other items are looked up in the store registry
 * by name while building, so those names must match the registry's items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The play scenes: each mode's scene holds its rules object, which loads "Play" (the game
/// manager, input, the fish, trays and weapons), and the game loads "HUD" and "BG" beside it.
/// </summary>
public static class PlayScenes
{
	/// <summary>
	/// Layer 8 goes on every fish, half, quarter and powerup object that FishPart builds.
	/// </summary>
	const int kFishLayer = 8;
	/// <summary>
	/// The fish line sets GameManager's m_fishY and the y of the left-most and right-most points.
	/// The camera sits at y 0 with orthographic size 6, so y -6 is the bottom edge of the view.
	/// </summary>
	const float kFishY = -6f;

	/// <summary>
	/// The weapon names, in menu order. A weapon's index here is both its prefab's index in
	/// m_weaponPrefabs and its button's m_buttonId. Every name except "Standard" must be a store
	/// item.
	/// </summary>
	public static readonly string[] ms_weapons = { "Standard", "KnifeJade", "KnifeShurikens", "KnifeThrowing", "KnifeTwin", "BambooBlade" };

	public static void Register()
	{
		// Only the two master modes get order cards and only the kids mode gets tuning; the other
		// scenes hold just the rules component.
		Engine.RegisterScene( "PlayChop", ( ) => Rules<Mode_SushiChop>( ) );
		Engine.RegisterScene( "PlayMaster", ( ) => OrderCards( Rules<Mode_SushiMaster>( ) ) );
		Engine.RegisterScene( "PlayZen", ( ) => Rules<Mode_SushiZen>( ) );
		Engine.RegisterScene( "PlayKids", ( ) => Kids( Rules<Mode_SushiKids>( ) ) );
		Engine.RegisterScene( "PlaySkillz", ( ) => Rules<Mode_SushiSkillz>( ) );
		Engine.RegisterScene( "PlaySkillzMaster", ( ) => OrderCards( Rules<Mode_MasterSkillz>( ) ) );
		Engine.RegisterScene( "Play", BuildPlay );
		Engine.RegisterScene( "HUD", BuildHUD );
		Engine.RegisterScene( "BG", BuildBG );
	}

	static T Rules<T>( ) where T : RulesBase
	{
		GameObject go = Build.Obj( "Rules" );
		// Unity throws when a tag that is missing from the project's tag list is assigned.
		go.tag = "RULES";
		return go.AddComponent<T>( );
	}

	// Kids play slower, with bigger fish.
	static void Kids( Mode_SushiKids rules )
	{
		rules.m_timeScale = 0.8f;
		rules.m_fishScale = 1.3f;
	}

	static void OrderCards( RulesBase rules )
	{
		// Six cards, OrderCard0 to OrderCard5, go under the rules object. Each is filled first and
		// then given a MeshRenderer with a shader-less material named OrderCard.
		for ( int i = 0; i < 6; i++ )
			Build.Fill( Build.Add<OrderCard>( "OrderCard" + i, rules.transform ) ).gameObject.AddComponent<MeshRenderer>( ).sharedMaterial = new Material( (Shader)null ) { name = "OrderCard" };
	}

	// ---- Play ----

	static void BuildPlay()
	{
		// At z -10 and looking down +z, with orthographicSize 6, the game camera shows y from -6
		// to 6.
		Camera cam = Build.Add<Camera>( "Main Camera" );
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3( 0f, 0f, -10f );
		cam.orthographic = true;
		cam.orthographicSize = 6f;
		cam.gameObject.AddComponent<AudioListener>( );

		PlayerInput input = Build.Add<PlayerInput>( "PlayerInput" );
		// PlayerInput gets the game camera here; its m_weapon is set later, by WeaponBase.Start.
		input.m_gameCamera = cam;

		GameObject root = Build.Obj( "GameManager" );
		root.AddComponent<AudioSource>( );
		GameManager gm = root.AddComponent<GameManager>( );
		gm.m_fishY = kFishY;
		// The plain and the alternate edge fields get the same transform, at x -7 and 7 on the
		// fish line.
		gm.m_leftMostPoint = gm.m_leftMostPoint_iPad = Build.Place( "LeftMost", root.transform, -7f, kFishY );
		gm.m_rightMostPoint = gm.m_rightMostPoint_iPad = Build.Place( "RightMost", root.transform, 7f, kFishY );
		// The tray placements lie on y -3.5: start at x -14, centre at 0, end at 14. The discard
		// point at y -12 lies below the view's bottom edge at -6.
		gm.m_trayStartPlacement = Build.Place( "TrayStart", root.transform, -14f, -3.5f );
		gm.m_trayPlacement = Build.Place( "Tray", root.transform, 0f, -3.5f );
		gm.m_trayEndPlacement = Build.Place( "TrayEnd", root.transform, 14f, -3.5f );
		gm.m_trayDiscardPlacement = Build.Place( "TrayDiscard", root.transform, 0f, -12f );
		gm.m_orderCardCenterPlacement = Build.Place( "OrderCards", root.transform, 0f, 4f );

		// Every ordinary fish shares this one slice prefab.
		GameObject slice = SlicePrefab<Slice>( "Slice" );
		List<GameManager.FishDefinition> fish = new List<GameManager.FishDefinition>( );
		// One definition is built per name in BootScenes.ms_fish, each with m_likelihood 10.
		// Condiments get the same 10, and powerups get 5.
		foreach ( string name in BootScenes.ms_fish )
			fish.Add( new GameManager.FishDefinition { m_fishPrefab = FishPrefab<Fish>( name, slice ), m_likelihood = 10 } );
		gm.m_fish = fish.ToArray( );
		gm.m_badFishPrefab = FishPrefab<FishRotten>( "Rotten_Fish", SlicePrefab<RottenSlice>( "RottenSlice" ) );
		gm.m_specials = Specials( gm );
		// Array.Find picks the special whose prefab has a Fish_PowerupFreeze, and that prefab's
		// Fish_Powerup component is kept. Specials always adds the Freeze definition.
		Fish_Powerup freeze = Array.Find( gm.m_specials, d => d.m_fishPrefab.GetComponent<Fish_PowerupFreeze>( ) != null ).m_fishPrefab.GetComponent<Fish_Powerup>( );
		// The true argument includes inactive objects, and the search covers the root as well. So
		// the whole fish, both halves and all four quarters get the freeze powerup.
		foreach ( FishRotten part in gm.m_badFishPrefab.GetComponentsInChildren<FishRotten>( true ) )
			part.m_freezeRottenFishPowerup = freeze;
		// Three tray prefabs, with 4, 5 and 6 slots, in that order.
		gm.m_trayPrefabs = new GameObject[] { TrayPrefab( 4 ), TrayPrefab( 5 ), TrayPrefab( 6 ) };
		gm.m_eogKnifeAnimObj = Build.Obj( "EOGKnife", root.transform );
		gm.m_eogKnifeAnimObj.AddComponent<Animation>( );
		// The end-of-game knife object starts inactive, with an empty Animation component.
		gm.m_eogKnifeAnimObj.SetActive( false );

		// The chop-sound prefab plays a 0.3-second clip and has m_bOnlyDisable set on its
		// keep-alive component.
		gm.m_sliceSFXPrefab = Engine.Asset( ( ) =>
		{
			GameObject sfx = Build.Obj( "ChopSFX" );
			sfx.AddComponent<AudioSource>( ).clip = new AudioClip( "chop", 0.3f );
			sfx.AddComponent<FXKeepAliveWithSound>( ).m_bOnlyDisable = true;
			return sfx;
		} );
		// Fill comes after every explicit assignment on the game manager, so it only fills the
		// fields still left null.
		Build.Fill( gm );

		PowerupsManager powerups = Build.Add<PowerupsManager>( "Powerups" );
		powerups.m_powerupsSprite = Engine.Asset( ( ) => Build.Add<PackedSprite>( "PowerupSprite" ).gameObject );
		YoureFired fired = Build.Add<YoureFired>( "YoureFired" );
		// The lives item is looked up by name, "ExtraLife", while the scene is built.
		fired.m_extraLivesItem = JALVANEXStoreRegistry.Instance.GetItem( "ExtraLife" );
		Build.Fill( Build.Add<SpecialMode_MasterBaiter>( "MasterBaiter" ) );

		// The music: its tracks in random order with a silence between them, the end music after game over.
		GameObject music = Build.Obj( "Music" );
		music.AddComponent<AudioSource>( );
		MusicControl control = music.AddComponent<MusicControl>( );
		// Three 3-second tracks, with 1 second of silence between them and 1 second before the end
		// music.
		control.m_music = new AudioClip[] { new AudioClip( "Track1", 3f ), new AudioClip( "Track2", 3f ), new AudioClip( "Track3", 3f ) };
		control.m_endMusic = new AudioClip( "EndMusic", 5f );
		control.m_silentTime = 1f;
		control.m_timeToEndMusic = 1f;
	}

	static GameObject SlicePrefab<T>( string name ) where T : Slice
	{
		return Engine.Asset( ( ) =>
		{
			T slice = Build.Add<T>( name );
			// Each slice gets a child named "Piece" as its m_slice.
			slice.m_slice = Build.Obj( "Piece", slice.transform );
			return slice.gameObject;
		} );
	}

	// A fish that splits into two halves, each into two quarters: chopping it to the end is the
	// perfect chop.
	static GameObject FishPrefab<T>( string name, GameObject slice ) where T : Fish
	{
		return Engine.Asset( ( ) =>
		{
			T fish = FishPart<T>( name, null );
			// The display name drops "_Fish" from the prefab name, so "Rotten_Fish" gives
			// "Rotten"; a name without "_Fish" is kept whole.
			fish.m_locSushiName = new LocalizedString( name.Replace( "_Fish", "" ) );
			fish.m_slicePrefab = slice;
			fish.m_orderCardTex = new Texture2D( 64, 64 ) { name = name };
			// Only the root is tagged "Rotten" and carries the display name, slice prefab and
			// order-card texture.
			if ( fish is FishRotten )
				fish.tag = "Rotten";
			Transform[] halves = new Transform[2];
			for ( int h = 0; h < 2; h++ )
			{
				// Each half sits at x -0.3 or 0.3 and holds two quarters named by the half's index
				// and then the quarter's; for example, the second half's first quarter ends in
				// "_quarter10". Quarters keep the empty m_halves that FishPart gave them.
				T half = FishPart<T>( name + "_half" + h, fish.transform );
				half.transform.localPosition = new Vector3( h == 0 ? -0.3f : 0.3f, 0f, 0f );
				half.m_halves = new Transform[] {
					FishPart<T>( name + "_quarter" + h + "0", half.transform ).transform,
					FishPart<T>( name + "_quarter" + h + "1", half.transform ).transform };
				halves[h] = half.transform;
			}
			// The root's m_halves holds the two halves, so the tree is one root, two halves and
			// four quarters.
			fish.m_halves = halves;
			return fish.gameObject;
		} );
	}

	static T FishPart<T>( string name, Transform parent ) where T : Fish
	{
		GameObject go = Build.Obj( name, parent );
		go.layer = kFishLayer;
		go.AddComponent<Rigidbody>( );
		// The collider radius is 0.6 for a root part and 0.35 for every half and quarter.
		go.AddComponent<SphereCollider>( ).radius = parent == null ? 0.6f : 0.35f;
		go.AddComponent<MeshRenderer>( );
		T fish = go.AddComponent<T>( );
		// m_halves starts as an empty array, so a part with no children never holds null there.
		fish.m_halves = new Transform[0];
		// Every rotten part, root, half and quarter alike, gets its own smoke and ice setup from
		// Rotten.
		if ( fish is FishRotten )
			Rotten( fish as FishRotten );
		return fish;
	}

	// A rotten fish smokes, and turns to ice under the freeze powerup.
	static void Rotten( FishRotten fish )
	{
		// A child "rotten_fish" gets a MeshRenderer with a shader-less material named rotten.
		Build.Obj( "rotten_fish", fish.transform ).AddComponent<MeshRenderer>( ).sharedMaterial = new Material( (Shader)null ) { name = "rotten" };
		// Three particle prefabs, for the smoke, the frozen look and the frozen smash.
		fish.m_rottenFX = Engine.Asset( ( ) => Build.Add<ParticleEmitter>( "RottenFX" ).gameObject );
		fish.m_frozenFX = Engine.Asset( ( ) => Build.Add<ParticleEmitter>( "FrozenFX" ).gameObject );
		fish.m_frozenSmashFX = Engine.Asset( ( ) => Build.Add<ParticleEmitter>( "FrozenSmashFX" ).gameObject );
		fish.m_frozenTex = new Texture2D( 64, 64 ) { name = "frozen" };
	}

	// The condiments and the powerups, each powerup valued by its store item's level. The score
	// multiplier's value is the factor and the larger tray's the tray's index, so both last a fixed time.
	static GameManager.FishDefinition[] Specials( GameManager gm )
	{
		List<GameManager.FishDefinition> specials = new List<GameManager.FishDefinition>( );
		// One condiment is built per value of SpecialSlice.eTypes. Each has its own slice prefab
		// carrying that type and a fish named after the type, at m_likelihood 10.
		foreach ( SpecialSlice.eTypes type in Enum.GetValues( typeof( SpecialSlice.eTypes ) ) )
		{
			GameObject slice = Engine.Asset( ( ) =>
			{
				GameObject go = SlicePrefab<SpecialSlice>( type + "Slice" );
				go.GetComponent<SpecialSlice>( ).m_specialType = type;
				return go;
			} );
			specials.Add( new GameManager.FishDefinition { m_fishPrefab = FishPrefab<Fish>( type.ToString( ), slice ), m_likelihood = 10 } );
		}
		// The values are stored as m_upgradeValues; for example, the freeze powerup gets 5, 7 and
		// 9, and the score multiplier 2, 3 and 4.
		specials.Add( Powerup<Fish_PowerupFreeze>( "Freeze", "freeze", 5f, 7f, 9f ) );
		specials.Add( Powerup<Fish_PowerupTray>( "TrayClear", "trayClear", 1f, 1f ) );
		specials.Add( Powerup<Fish_PowerupRoundAdv>( "RoundAdv", "roundAdv", 1f, 2f ) );
		GameManager.FishDefinition mult = Powerup<Fish_PowerupFixedTime>( "ScoreMultiplier", "scoreMult", 2f, 3f, 4f );
		// The game manager keeps the score multiplier's Fish_Powerup component, and the definition
		// is still added to the specials like the rest.
		gm.m_scoreMultiplierPowerup = mult.m_fishPrefab.GetComponent<Fish_Powerup>( );
		specials.Add( mult );
		specials.Add( Powerup<Fish_PowerupFixedTime>( "CoinTrail", "coinTrail", 1f, 1f ) );
		specials.Add( Powerup<Fish_PowerupFixedTime>( "ExpandTray", "expandTray", 1f, 2f ) );
		return specials.ToArray( );
	}

	/// <summary>
	/// item names both the store item and the prefab, as item plus "_Powerup"; tag becomes
	/// m_powerupTag.
	/// </summary>
	static GameManager.FishDefinition Powerup<T>( string item, string tag, params float[] values ) where T : Fish_Powerup
	{
		GameObject prefab = Engine.Asset( ( ) =>
		{
			T p = FishPart<T>( item + "_Powerup", null );
			p.m_locSushiName = new LocalizedString( item );
			p.m_powerupTag = tag;
			p.m_upgradeValues = values;
			p.m_storeItem = JALVANEXStoreRegistry.Instance.GetItem( item );
			// A powerup's m_halves is a single "Pieces" child, in place of the empty array
			// FishPart set, not a fish's half and quarter tree.
			p.m_halves = new Transform[] { Build.Obj( "Pieces", p.transform ).transform };
			// Only the fixed-time powerups, the score multiplier, the coin trail and the larger
			// tray, get m_duration 10.
			if ( p is Fish_PowerupFixedTime )
				( p as Fish_PowerupFixedTime ).m_duration = 10f;
			return p.gameObject;
		} );
		// Powerups get m_likelihood 5, half the 10 that fish and condiments get.
		return new GameManager.FishDefinition { m_fishPrefab = prefab, m_likelihood = 5 };
	}

	static GameObject TrayPrefab( int slots )
	{
		return Engine.Asset( ( ) =>
		{
			Tray tray = Build.Add<Tray>( "Tray" + slots );
			tray.m_targets = new SliceTarget[slots];
			// The slots are spaced 0.8 apart and centred on the tray: x = (i - (slots - 1) * 0.5)
			// * 0.8. With 4 slots they lie at -1.2, -0.4, 0.4 and 1.2; with 5 they run from -1.6
			// to 1.6.
			for ( int i = 0; i < slots; i++ )
				tray.m_targets[i] = Build.Place( "Slot" + i, tray.transform, ( i - ( slots - 1 ) * 0.5f ) * 0.8f, 0f ).gameObject.AddComponent<SliceTarget>( );
			// Two special targets, Ginger at x -2.5 and Wasabi at 2.5, both 0.5 above the slots.
			tray.m_specialTargets = new SliceTarget[] {
				Build.Place( "Ginger", tray.transform, -2.5f, 0.5f ).gameObject.AddComponent<SliceTarget>( ),
				Build.Place( "Wasabi", tray.transform, 2.5f, 0.5f ).gameObject.AddComponent<SliceTarget>( ) };
			return tray.gameObject;
		} );
	}

	// ---- weapons ----

	static GameObject WeaponPrefab( string name )
	{
		return Engine.Asset( ( ) =>
		{
			GameObject go = Build.Obj( name );
			go.AddComponent<AudioSource>( );
			WeaponBase weapon;
			// Only KnifeShurikens becomes a Weapon_Shuriken; every other name gets a blade.
			if ( name == "KnifeShurikens" )
			{
				Weapon_Shuriken shuriken = go.AddComponent<Weapon_Shuriken>( );
				shuriken.m_shurikenPrefab = Engine.Asset( ( ) =>
				{
					GameObject s = Build.Obj( "Shuriken" );
					// The thrown shuriken has no gravity and a trigger collider.
					s.AddComponent<Rigidbody>( ).useGravity = false;
					SphereCollider hit = s.AddComponent<SphereCollider>( );
					hit.isTrigger = true;
					hit.enabled = false;	// idle until thrown, as its Start leaves it
					s.AddComponent<AudioSource>( );
					Build.Fill( s.AddComponent<Weapon_ShurikenObject>( ) );
					return s;
				} );
				// The shuriken starts offset (0, -3, 2) from the camera.
				shuriken.m_startingOffsetFromCamera = new Vector3( 0f, -3f, 2f );
				shuriken.m_SliceSfxSelection = new AudioClip[] { new AudioClip( "throw", 0.3f ) };
				weapon = shuriken;
			}
			else
			{
				// BambooBlade gets Weapon_StinkSwatter, a subclass of Weapon_Standard, so it
				// shares the blade setup below; the other names get Weapon_Standard.
				Weapon_Standard blade = name == "BambooBlade" ? go.AddComponent<Weapon_StinkSwatter>( ) : go.AddComponent<Weapon_Standard>( );
				blade.m_sliceFXPrefab = Engine.Asset( ( ) => Build.Add<TrailRenderer>( "SliceTrail" ).gameObject );
				blade.m_SliceSfxSelection = new AudioClip[] { new AudioClip( "slice", 0.3f ) };
				if ( blade is Weapon_StinkSwatter )
					( blade as Weapon_StinkSwatter ).m_successChances = new float[] { 0.5f, 0.75f, 1f };
				weapon = blade;
			}
			// Standard keeps m_lockedByItem null, so WeaponBase.IsUnlocked is true for it. Each
			// other weapon is locked by the store item with its own name.
			if ( name != "Standard" )
				weapon.m_lockedByItem = JALVANEXStoreRegistry.Instance.GetItem( name );
			return go;
		} );
	}

	// ---- HUD ----

	static void BuildHUD()
	{
		GameObject root = Build.Obj( "HUD" );
		root.AddComponent<UIManager>( );
		root.AddComponent<AudioSource>( );
		// The HUD camera is a child of the HUD root at local z -10, orthographic with size 100.
		Camera hudCam = Build.Add<Camera>( "HUDCamera", root.transform );
		hudCam.orthographic = true;
		hudCam.orthographicSize = 100f;
		hudCam.transform.localPosition = new Vector3( 0f, 0f, -10f );

		HUDManager hud = root.AddComponent<HUDManager>( );
		hud.m_hudCamera = hudCam;
		// Each manager numbers its panels in order; for example, KnifeSelectPanel is 0 and
		// PlayingHUD is 1. The store and rank-up popups each hold one panel named PopupPanel.
		hud.m_panelMgr = BootScenes.Panels( "Panels", root.transform, "KnifeSelectPanel", "PlayingHUD" );
		hud.m_pausePanelMgr = BootScenes.Panels( "PausePanels", root.transform, "PausePanel" );
		hud.m_noticePanelMgr = BootScenes.Panels( "NoticePanels", root.transform, "PerfectFishPanel", "PerfectStreakPanel" );
		hud.m_endOfGameMgr = BootScenes.Panels( "EOGPanels", root.transform, "Score", "Achievements", "Leaderboard" );
		hud.m_storePopupMgr = BootScenes.Panels( "StorePopup", root.transform, "PopupPanel" );
		hud.m_RankUpPopupMgr = BootScenes.Panels( "RankUpPopup", root.transform, "PopupPanel" );
		hud.m_playingHUD = BootScenes.Panel( hud.m_panelMgr, "PlayingHUD" ).gameObject;
		hud.m_playingHUD.GetComponent<UIPanel>( ).deactivateAllOnDismiss = false;	// the HUD shows and hides its parts itself
		// The score label sits inside a ScoreSection object under the playing HUD.
		hud.m_scoreLabel = Build.Add<SpriteText>( "Score", Build.Obj( "ScoreSection", hud.m_playingHUD.transform ).transform );
		hud.m_coinsMgr = Build.Add<HUDCoins>( "Coins", hud.m_playingHUD.transform );
		hud.m_coinsMgr.m_prefab = Engine.Asset( ( ) => Build.Add<PackedSprite>( "Coin" ).gameObject );
		hud.m_trayTimer = Build.Add<UIProgressBar>( "TrayTimer", hud.m_playingHUD.transform );
		hud.m_waveNumberLabel = Build.Add<SpriteText>( "WaveLabel", hud.m_playingHUD.transform );
		hud.m_waveLabelTransitionTime = 1f;
		hud.m_storePopupEveryNum = 3;	// the end board's store popup: the 1st round's end, then every 4th
		hud.m_newHighScoreLabel = Build.Add<SpriteText>( "NewHighScore", hud.m_playingHUD.transform ).gameObject;
		Build.Add<SpriteText>( "moveLabel", hud.m_waveNumberLabel.transform );
		// Four life icons, Life0 to Life3, sit under the playing HUD.
		hud.m_BadFishIcons = new GameObject[] { Build.Obj( "Life0", hud.m_playingHUD.transform ), Build.Obj( "Life1", hud.m_playingHUD.transform ),
			Build.Obj( "Life2", hud.m_playingHUD.transform ), Build.Obj( "Life3", hud.m_playingHUD.transform ) };
		hud.m_pauseButton = MenuScenes.Button( "Pause", hud.m_playingHUD.transform, hud, "OnApplicationLostFocus" ).gameObject;	// the HUD's pause, as a lost focus
		hud.m_timerScrollBarAnimator = Scroll( "TimerScroll", hud.m_trayTimer.transform, true );	// on and off with the tray timer
		hud.m_powerupScrollAnimator = Scroll( "PowerupScroll", hud.m_playingHUD.transform, true );
		CoinsUIManager coins = Build.Fill( Build.Add<CoinsUIManager>( "CoinsUIManager", root.transform ) );	// the round's one, for the weapon menu and the last chance
		// WeaponSelect must run before WeaponPopups, which finds the MenuWeaponSelect with
		// GetComponentInChildren. PauseAndResults sets the HUD's titles and board before Fill, so
		// Fill leaves them as they are.
		WeaponSelect( BootScenes.Panel( hud.m_panelMgr, "KnifeSelectPanel" ).transform, coins );
		PauseAndResults( hud );
		WeaponPopups( hud.GetComponentInChildren<MenuWeaponSelect>( ) );
		Build.Fill( hud );
		// Fill( hud ) has just filled m_rankUpLeaderboardTitles, and this line sets the titles
		// table on its parsed data, so it must come after that Fill.
		hud.m_rankUpLeaderboardTitles.m_titlesParsed.m_data = Build.Text( "PlayerTitles" );

		HUDMasterBaiter baiter = Build.Add<HUDMasterBaiter>( "HUDMasterBaiter", root.transform );
		// The baiter's panels are numbered Start 0, Success 1 and Fail 2, and it shares the HUD's
		// notice manager.
		baiter.m_panelMgr = BootScenes.Panels( "BaiterPanels", baiter.transform, "Start", "Success", "Fail" );
		baiter.m_noticePanelMgr = hud.m_noticePanelMgr;
		// Only the baiter's timer scroll is flagged as a timer scroll.
		baiter.m_scrollBarAnimator = Scroll( "BaiterScroll", baiter.transform, false );
		baiter.m_timerScrollAnimator = Scroll( "BaiterTimerScroll", baiter.transform, true );
		baiter.m_introStars = Stars( "IntroStars", baiter.transform );
		baiter.m_successStars = Stars( "SuccessStars", baiter.transform );
		baiter.m_resultDisplayTime = 2f;
		Build.Fill( baiter );

		// The last chance lives on its offer, so its price rises only while the offer is up; added
		// before the offer's manager, it reads its item at the start, before the manager hides the offer.
		Transform chance = Build.Obj( "LastChance", root.transform ).transform;
		Transform offers = Build.Obj( "LastChancePanels", chance ).transform;
		MenuLastChance lastChance = Build.Add<UIPanel>( "Offer", offers ).gameObject.AddComponent<MenuLastChance>( );
		lastChance.m_panelMgr = offers.gameObject.AddComponent<UIPanelManager>( );
		// The coin panels are numbered from Store 0 to Offer 5; LastChanceButtons finds the Offer
		// panel by name.
		lastChance.m_buyCoinPanelMgr = BootScenes.Panels( "BuyCoinPanels", chance, "Store", "NoIAP", "Buying", "Failed", "Done", "Offer" );
		lastChance.m_lastChanceItem = JALVANEXStoreRegistry.Instance.GetItem( "LastChance" );
		lastChance.m_coinsManager = coins;
		Build.Fill( lastChance );
		LastChanceButtons( lastChance );

		// The remove-ads promo that may stand in for an ad on leaving a round.
		MenuNoAdsAd promo = Build.Add<MenuNoAdsAd>( "NoAdsAd", root.transform );
		// The promo has one panel, NoAds. Its Store button calls GoToStore on the HUD, and No
		// calls OnNoThanks on the promo.
		promo.m_panelMgr = BootScenes.Panels( "NoAdsPanels", promo.transform, "NoAds" );
		Transform noAds = BootScenes.Panel( promo.m_panelMgr, "NoAds" ).transform;
		promo.m_storeButton = MenuScenes.Button( "Store", noAds, hud, "GoToStore" );
		promo.m_noButton = MenuScenes.Button( "No", noAds, promo, "OnNoThanks" );
		Build.Fill( promo ).m_camera.enabled = false;	// on while the promo is up
	}

	// The three stars of a fish's level.
	static GameObject[] Stars( string name, Transform parent )
	{
		Transform root = Build.Obj( name, parent ).transform;
		GameObject[] stars = new GameObject[3];
		// Three stars under one parent, each a PackedSprite that pulsates in scale.
		for ( int i = 0; i < 3; i++ )
		{
			stars[i] = Build.Add<PackedSprite>( "Star" + i, root ).gameObject;
			stars[i].AddComponent<PulsateScale>( );
		}
		return stars;
	}

	// A scroll that opens to show a timer: its two end caps, and the clipped area two levels below.
	static AnimatingClippedArea Scroll( string name, Transform parent, bool timer )
	{
		Transform root = Build.Obj( name, parent ).transform;
		// The end caps sit at x -0.4 and 0.4 from the scroll's root.
		Build.Place( "scroll_left", root, -0.4f, 0f );
		Build.Place( "scroll_right", root, 0.4f, 0f );
		AnimatingClippedArea area = Build.Add<AnimatingClippedArea>( "Clip", Build.Obj( "Area", root ).transform );
		// The caller's flag is set before Fill, which leaves it as given.
		area.m_isTimerScroll = timer;
		return Build.Fill( area );
	}

	// The weapon list: one button a weapon, in a list item with its dimmed image and name.
	static void WeaponSelect( Transform panel, CoinsUIManager coins )
	{
		MenuWeaponSelect select = Build.Add<MenuWeaponSelect>( "WeaponSelect", panel );
		// The weapon menu shares the HUD's single CoinsUIManager with the last-chance offer.
		select.m_coinsManager = coins;
		select.m_scrollList = Build.Add<UIScrollList>( "WeaponList", select.transform );
		select.m_scrollList.slider = Build.Add<UISlider>( "Slider", select.m_scrollList.transform );
		// The list's slider gets a knob child.
		Build.Add<UIScrollKnob>( "Knob", select.m_scrollList.slider.transform );
		// The prefabs come from WeaponPrefab, in ms_weapons order.
		select.m_weaponPrefabs = Array.ConvertAll( ms_weapons, WeaponPrefab );
		select.m_weaponButtons = new UIButton[ms_weapons.Length];
		for ( int i = 0; i < ms_weapons.Length; i++ )
		{
			GameObject item = Build.Obj( ms_weapons[i] + "Item", select.m_scrollList.transform );
			item.AddComponent<UIListItemContainer>( );
			Build.Add<PackedSprite>( "ImageDim", item.transform );
			UIButton button = Build.Add<UIButton>( ms_weapons[i] + "Button", item.transform );
			Build.Add<SpriteText>( "IAPName", button.transform );
			// Each button gets the menu as click responder and m_buttonId i, so button i and
			// m_weaponPrefabs[i] stand for the same weapon.
			button.m_clickResponder = select;
			button.m_buttonId = i;
			select.m_weaponButtons[i] = button;
			select.m_scrollList.AddItem( item );
		}
		// Confirm and Buy are direct children of the menu, outside the scroll list.
		select.m_confirmButton = MenuScenes.Button( "Confirm", select.transform, select, "OnConfirm" );
		select.m_buyButton = MenuScenes.Button( "Buy", select.transform, select, "OnBuy" );
		Build.Fill( select );
	}

	// The pause panel with its options, and the end of game: the score lines, the recent
	// achievements, the rank-up and store popups and the board.
	static void PauseAndResults( HUDManager hud )
	{
		Transform pause = BootScenes.Panel( hud.m_pausePanelMgr, "PausePanel" ).transform;
		// Resume, Restart and Quit call HUDManager methods directly. The Options helper the main
		// menu uses adds the music and sound toggles to this panel.
		MenuScenes.Button( "Resume", pause, hud, "ResumeFromPanel" );
		MenuScenes.Button( "Restart", pause, hud, "RestartLiveGame" );
		MenuScenes.Button( "Quit", pause, hud, "QuitMidGame" );
		hud.m_optionsHandler = Build.Fill( MenuScenes.Options( hud.transform, pause ) );

		Transform score = BootScenes.Panel( hud.m_endOfGameMgr, "Score" ).transform;
		// The Score panel gets six score-line objects and five recent-score labels.
		hud.m_EOGScoreObjects = new GameObject[6];
		for ( int i = 0; i < hud.m_EOGScoreObjects.Length; i++ )
			hud.m_EOGScoreObjects[i] = Build.Obj( "ScoreLine" + i, score );
		// Board( hud ) runs while the arguments are evaluated, so the board is built before the
		// button. Next brings in the Leaderboard panel and calls LeaderboardStarted on the new
		// board control.
		hud.m_scoreNextButton = ChangePanel( "Next", score, hud.m_endOfGameMgr, "Leaderboard", Board( hud ), "LeaderboardStarted" ).gameObject;
		hud.m_EOGRecentScoreLabels = new SpriteText[5];
		for ( int i = 0; i < hud.m_EOGRecentScoreLabels.Length; i++ )
			hud.m_EOGRecentScoreLabels[i] = Build.Add<SpriteText>( "Recent" + i, score );
		Transform achievements = BootScenes.Panel( hud.m_endOfGameMgr, "Achievements" ).transform;
		hud.m_achievementCompletedScrollList = Build.Add<UIScrollList>( "Recent", achievements );
		hud.m_achievementCompletedScrollList.slider = Build.Add<UISlider>( "Slider", hud.m_achievementCompletedScrollList.transform );
		// The completed-row prefab is a root object built in Engine.Asset, while NextAchievement
		// is a row placed directly on the panel.
		hud.m_AchievementItemPrefab = Engine.Asset( ( ) => MenuScenes.AchievementRow( "AchievementItem", null ) );
		hud.m_nextAchievementItem = MenuScenes.AchievementRow( "NextAchievement", achievements );
		hud.m_achievementNextButton = MenuScenes.Button( "Next", achievements, hud, "AchievementNextPressed" ).gameObject;
		Transform popup = BootScenes.Panel( hud.m_RankUpPopupMgr, "PopupPanel" ).transform;
		foreach ( string text in new string[] { "rankText", "nextTitleAtScore", "rankDescText" } )
			Build.Add<SpriteText>( text, popup );
		// Next dismisses the rank-up popup and then calls RankNextPressed on the HUD.
		hud.m_rankNextButton = ChangePanel( "Next", popup, hud.m_RankUpPopupMgr, null, hud, "RankNextPressed" ).gameObject;
		Transform storePopup = BootScenes.Panel( hud.m_storePopupMgr, "PopupPanel" ).transform;
		// Store dismisses the popup and calls GoToStore; No only dismisses it.
		ChangePanel( "Store", storePopup, hud.m_storePopupMgr, null, hud, "GoToStore" );
		ChangePanel( "No", storePopup, hud.m_storePopupMgr, null, null, null );
	}

	// A button that brings in the panel of that name (none: takes the current one out), then calls target's method.
	public static UIBtnChangePanel ChangePanel( string name, Transform parent, UIPanelManager mgr, string panel, MonoBehaviour target, string method )
	{
		UIBtnChangePanel b = MenuScenes.Button<UIBtnChangePanel>( name, parent, target, method );
		b.panelManager = mgr;
		// With no panel name the button dismisses its manager's current panel; otherwise it brings
		// in the named panel. panel is stored either way, null included.
		b.changeType = panel == null ? UIBtnChangePanel.ChangeType.DismissCurrent : UIBtnChangePanel.ChangeType.BringIn;
		b.panel = panel;
		return b;
	}

	// The end of game's board, with the rank title, its friends/world and mode switches, and the buttons to play again, leave, shop, share or see the partners' boards.
	static LeaderboardControl Board( HUDManager hud )
	{
		Transform panel = BootScenes.Panel( hud.m_endOfGameMgr, "Leaderboard" ).transform;
		LeaderboardControl lb = Build.Add<LeaderboardControl>( "LeaderboardControl", panel );
		lb.m_HUDManager = hud;
		// The board control and the HUD share one titles object, created under the HUD.
		lb.m_playerTitles = hud.m_playerTitles = MenuScenes.Titles( "PlayerTitles", hud.transform );
		lb.m_leaderboardPlayerItem = Engine.Asset( MenuScenes.BoardRow );
		// The action buttons are children of one "Buttons" object held in m_EOGMoveButtonsAd. Some
		// are also kept in HUD fields; the rest exist only on the panel.
		lb.m_EOGMoveButtonsAd = Build.Obj( "Buttons", panel );
		lb.m_SwitchLeaderboardButton = MenuScenes.Button( "SwitchFilter", lb.transform, lb, "SwitchLeaderboardFilter" );
		lb.m_switchLeaderboardTypeButton = MenuScenes.Button( "SwitchMode", lb.transform, lb, "SwitchLeaderboardType" );
		hud.m_restartButton = MenuScenes.Button( "Restart", lb.m_EOGMoveButtonsAd.transform, hud, "RestartGame" );
		MenuScenes.Button( "Quit", lb.m_EOGMoveButtonsAd.transform, hud, "QuitGame" );
		MenuScenes.Button( "Store", lb.m_EOGMoveButtonsAd.transform, hud, "GoToStore" );
		hud.m_FBButton = MenuScenes.Button( "Facebook", lb.m_EOGMoveButtonsAd.transform, hud, "FBTwitterPost" );
		MenuScenes.Button( "HeyZap", lb.m_EOGMoveButtonsAd.transform, hud, "OnHeyZapCheckin" );
		MenuScenes.Button( "HeyZapBoard", lb.m_EOGMoveButtonsAd.transform, lb, "OnHeyzapLeaderboard" );
		hud.m_gameCircleButton = MenuScenes.Button( "GameCircle", lb.m_EOGMoveButtonsAd.transform, hud, "LeaderboardGameCircle" );
		hud.m_OFButton = MenuScenes.Button( "OpenFeint", lb.m_EOGMoveButtonsAd.transform, hud, "LoginOF" );
		MenuScenes.Button( "OpenFeintBoard", lb.m_EOGMoveButtonsAd.transform, hud, "LeaderboardOF" );
		// The board is filled last, after all the explicit wiring.
		return Build.Fill( lb );
	}

	static void LastChanceButtons( MenuLastChance lastChance )
	{
		Transform offer = BootScenes.Panel( lastChance.m_panelMgr, "Offer" ).transform;
		// On the last-chance Offer panel, OK calls OnOK, and No dismisses the offer and calls
		// OnNo.
		MenuScenes.Button( "OK", offer, lastChance, "OnOK" );
		ChangePanel( "No", offer, lastChance.m_panelMgr, null, lastChance, "OnNo" );
		// This is the buy-coin manager's Offer panel, index 5. Yes calls OnMoreCoinsPromptYes; No
		// only dismisses.
		Transform coinOffer = BootScenes.Panel( lastChance.m_buyCoinPanelMgr, "Offer" ).transform;
		MenuScenes.Button( "Yes", coinOffer, lastChance, "OnMoreCoinsPromptYes" );
		ChangePanel( "No", coinOffer, lastChance.m_buyCoinPanelMgr, null, null, null );
	}

	// The weapon menu's popups: the coin pack offered (0), no store (1), and the buy confirmed.
	static void WeaponPopups( MenuWeaponSelect select )
	{
		// Panels numbers CoinOffer 0 and NoIAP 1; the confirm panel is added under the same
		// manager by hand.
		select.m_popupPanelMgr = BootScenes.Panels( "Popups", select.transform, "CoinOffer", "NoIAP" );
		Transform offer = BootScenes.Panel( select.m_popupPanelMgr, "CoinOffer" ).transform;
		select.m_popupPanelMainText = Build.Add<SpriteText>( "mainText", offer );
		MenuScenes.Button( "Yes", offer, select, "OnMoreCoinsPromptYes" );
		ChangePanel( "No", offer, select.m_popupPanelMgr, null, null, null );
		select.m_confirmPanel = Build.Add<UIPanel>( "ConfirmBuy", select.m_popupPanelMgr.transform );
		// The index is set by hand so that ConfirmBuy follows the two numbered panels.
		select.m_confirmPanel.index = 2;
		Build.Add<SpriteText>( "itemText", select.m_confirmPanel.transform );
		// Yes dismisses the confirm panel and calls OnConfirmBuy on the weapon menu; No only
		// dismisses it.
		ChangePanel( "Yes", select.m_confirmPanel.transform, select.m_popupPanelMgr, null, select, "OnConfirmBuy" );
		ChangePanel( "No", select.m_confirmPanel.transform, select.m_popupPanelMgr, null, null, null );
	}

	// ---- BG ----

	static void BuildBG()
	{
		BGManager bg = Build.Add<BGManager>( "BG" );
		bg.transform.position = new Vector3( 0f, 0f, 10f );	// behind the fish, where thrown shurikens stop
		// Two backgrounds, each a left and a right half, all SimpleSprites.
		bg.m_BG1Left = BGHalf( "BG1Left", bg.transform );
		bg.m_BG1Right = BGHalf( "BG1Right", bg.transform );
		bg.m_BG2Left = BGHalf( "BG2Left", bg.transform );
		bg.m_BG2Right = BGHalf( "BG2Right", bg.transform );
		bg.m_moveByX = 10f;
		bg.m_moveByTime = 1f;
		// Three background textures, Day, Dusk and Night, at m_time 0, 6 and 12, in rising order.
		bg.m_bgTextures = new BGManager.BGDef[] {
			new BGManager.BGDef { m_time = 0f, m_texture = new Texture2D( 1024, 768 ) { name = "Day" } },
			new BGManager.BGDef { m_time = 6f, m_texture = new Texture2D( 1024, 768 ) { name = "Dusk" } },
			new BGManager.BGDef { m_time = 12f, m_texture = new Texture2D( 1024, 768 ) { name = "Night" } } };
	}

	static GameObject BGHalf( string name, Transform parent )
	{
		SimpleSprite half = Build.Add<SimpleSprite>( name, parent );
		// Each half gets a new shader-less material named after it.
		half.renderer.sharedMaterial = new Material( (Shader)null ) { name = name };
		return half.gameObject;
	}
}
