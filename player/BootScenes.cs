using UnityEngine;

/// <summary>
/// The prefabs that the game's start-up loads from Resources, and the loading doors scene.
/// </summary>
public static class BootScenes
{
	public static readonly string[] ms_fish = SpecialMode_MasterBaiter.fishtypes;

	public static void Register()
	{
		Build.Prefab( "GameConfig", GameConfigPrefab );
		Build.Prefab( "SushiChopCfg", ( ) =>
		{
			GameObject go = Build.Obj( "SushiChopCfg" );
			go.AddComponent<SushiChopCfg>( ).m_xmlCfg = go.AddComponent<JALVANEXConfigXML>( );
			return go;
		} );
		Build.Prefab( "JALVANEXStoreRegistry", StoreRegistryPrefab );
		Build.Prefab( "JALVANEXBanner", ( ) =>
		{
			GameObject go = Build.Obj( "JALVANEXBanner" );
			go.AddComponent<EZScreenPlacement>( );
			MenuScenes.Button( "BannerButton", go.transform, Build.Fill( go.AddComponent<JALVANEXBanner>( ) ), "OnBannerClicked" );
			return go;
		} );
		Build.Prefab( "PlayHavenManager", ( ) => Build.Add<PlayHavenManager>( "PlayHavenManager" ).gameObject );
		Engine.RegisterScene( "sliding_screen", SlidingScreen );
	}

	static GameObject GameConfigPrefab()
	{
		GameConfig cfg = Build.Add<GameConfig>( "GameConfig" );
		cfg.m_baseSettings = Build.Text( "GameConfig/sccfg" );
		System.Collections.Generic.List<TextAsset> baiters = new System.Collections.Generic.List<TextAsset>( );
		foreach ( string fish in ms_fish )
			for ( int level = 1; level <= 3; level++ )
				baiters.Add( Build.Text( "GameConfig/Baiters/" + fish + level ) );
		cfg.m_baiterSettings = baiters.ToArray( );
		return cfg.gameObject;
	}

	static JALVANEXStoreItem Item( Transform registry, string name, bool consumable, params int[] costs )
	{
		JALVANEXStoreItem item = Build.Add<JALVANEXStoreItem>( name, registry );
		item.m_displayName = new LocalizedString( name );
		item.m_fullyUpgradedText = new LocalizedString( "Fully upgraded" );
		item.m_isConsumable = consumable;
		item.m_upgradeLevels = System.Array.ConvertAll( costs, c => new JALVANEXStoreItem.UpgradeInfo { cost = c, desc = new LocalizedString( name + " for " + c ) } );
		return item;
	}

	// The last chance offer keeps its tuning in an item: the price rises by the display name's
	// number every level 0 description's seconds; level 1 holds the games to skip and the range to
	// the high score, level 2's cost the lowest score that is offered it.
	static JALVANEXStoreItem LastChance( Transform registry )
	{
		JALVANEXStoreItem item = Item( registry, "LastChance", true, 100, 3, 1000 );
		item.m_displayName = new LocalizedString( "10" );
		item.m_upgradeLevels[0].desc = new LocalizedString( "1.5" );
		item.m_upgradeLevels[1].desc = new LocalizedString( "1000" );
		return item;
	}

	// The items the game's code asks the registry for by name, the powerups', the weapons' and
	// the fish pack's.
	static GameObject StoreRegistryPrefab()
	{
		GameObject go = Build.Obj( "JALVANEXStoreRegistry" );
		Transform t = go.transform;
		JALVANEXStoreItem[] items = {
			Item( t, "ExtraLife", true, 500 ), Item( t, "StartRound5", true, 300 ), Item( t, "StartRound10", true, 600 ),
			Item( t, "Kids", false, 2000 ), Item( t, "FishPackA", false, 1500 ),
			Item( t, "KnifeJade", false, 800, 1600 ), Item( t, "KnifeShurikens", false, 1000 ), Item( t, "KnifeThrowing", false, 1200 ),
			Item( t, "KnifeTwin", false, 1400 ), Item( t, "BambooBlade", false, 900, 1800, 2700 ),
			Item( t, "Freeze", false, 0, 400, 800 ), Item( t, "TrayClear", false, 0, 400 ), Item( t, "RoundAdv", false, 0, 500 ),
			Item( t, "ScoreMultiplier", false, 0, 400, 800 ), Item( t, "CoinTrail", false, 0, 400 ), Item( t, "ExpandTray", false, 0, 600, 1200 ),
			LastChance( t ),
		};
		go.AddComponent<JALVANEXStoreRegistry>( ).m_storeItems = items;
		return go;
	}

	// The doors that close over level loads, with the tutorial page behind them.
	static void SlidingScreen()
	{
		GameObject root = Build.Obj( "ScreenDoors" );
		root.AddComponent<AudioSource>( );
		ScreenDoorControl doors = root.AddComponent<ScreenDoorControl>( );
		doors.m_doorLeft = Build.Place( "DoorLeft", root.transform, -2.5f, 0f ).gameObject;
		doors.m_doorRight = Build.Place( "DoorRight", root.transform, 2.5f, 0f ).gameObject;
		doors.m_tutorialPanelMgr = Panels( "TutorialPanels", root.transform, "tutorial" );
		Tutorials tutorials = Build.Add<Tutorials>( "Tutorials", root.transform );
		tutorials.m_panel = doors.m_tutorialPanelMgr;	// the page the doors show is the tutorial's
		tutorials.m_tutorials = Pages( "Slice the fish", "Fill the tray", "Mind the rotten fish" );
		tutorials.m_masterTutorials = Pages( "Follow the order cards" );
		Transform page = Panel( doors.m_tutorialPanelMgr, "tutorial" ).transform;
		tutorials.m_nextButton = MenuScenes.Button( "Next", page, tutorials, "OnTutorialNext" );
		tutorials.m_prevButton = MenuScenes.Button( "Prev", page, tutorials, "OnTutorialPrev" );
		tutorials.m_backButton = MenuScenes.Button( "Back", page, tutorials, "OnTutorialBack" );
		tutorials.m_tutText = Build.Add<SpriteText>( "tutText", page );
		tutorials.m_imageSprite = Build.Add<SimpleSprite>( "tutImage", page );
		tutorials.m_imageSprite.renderer.sharedMaterial = new Material( (Shader)null ) { name = "tutImage" };
		doors.m_tutorial = Build.Fill( tutorials );
		Build.Fill( doors );
	}

	static Tutorials.TutorialDef[] Pages( params string[] texts )
	{
		return System.Array.ConvertAll( texts, t => new Tutorials.TutorialDef { text = new LocalizedString( t ), image = new Texture2D( 8, 8 ) { name = t } } );
	}

	/// <summary>A panel manager with its panels, numbered in order.</summary>
	public static UIPanelManager Panels( string name, Transform parent, params string[] panels )
	{
		UIPanelManager mgr = Build.Add<UIPanelManager>( name, parent );
		for ( int i = 0; i < panels.Length; i++ )
			Build.Add<UIPanel>( panels[i], mgr.transform ).index = i;
		return mgr;
	}

	public static UIPanel Panel( UIPanelManager mgr, string name )
	{
		return mgr.transform.Find( name ).GetComponent<UIPanel>( );
	}
}
