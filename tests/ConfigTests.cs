/*
 * Drives the remote config and partner services through the test engine. Each test seeds m_files
 * with the XML a host path serves and starts the singletons in the game's start order. It then
 * steps the engine and checks what reached listeners, PlayerPrefs, labels and the server's request
 * log. The config arrives through SushiChopCfg's m_xmlCfg, whose sections reach the analytics,
 * store, currency and A/B managers; A/B resources raised through SwrveComponent take the same
 * route into RRGABTestManager. Singletons persist between steps, so the tests destroy them and
 * step once before creating them again to mimic a new start.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The remote config of each build and its listeners, A/B data from the config and from Swrve, and the menus'
// partner services: more games and its badge, the news ticker and the other games list.
public class ConfigTests : PartnerTest
{
	/// <summary>
	/// Builds one A/B resource entry in the dictionary shape RaiseUserResources is fed, with uid as
	/// the test's key and description as its value, both strings.
	/// </summary>
	static Dictionary<string, object> Res( string uid, string description )
	{
		return new Dictionary<string, object> { { "uid", uid }, { "description", description } };
	}

	// The listeners that a delegate field of owner still calls.
	static List<object> Listeners( Type type, string field, object owner )
	{
		// GetField returns null for a missing or misnamed field, so a wrong name throws a
		// NullReferenceException here rather than giving an empty list.
		Delegate d = (Delegate)type.GetField( field, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( owner );
		// A null delegate means no listener and yields an empty list; otherwise each invocation
		// target is returned, which is null for a static method.
		return d == null ? new List<object>( ) : new List<Delegate>( d.GetInvocationList( ) ).ConvertAll( l => l.Target );
	}

	[Fact]
	public void EachBuildAsksItsOwnHostForItsConfigAndAFailedOneIsAskedAgain( )
	{
		// Each pair is the build settings text and the bundle id, in the same order as the
		// expected request paths.
		string[][] builds = { new[] { "", "com.quameren.game" }, new[] { "azas=1", "com.quameren.game" },
			new[] { "premium=5", "com.quameren.game" }, new[] { "", "com.quameren.entaz" } };
		foreach ( string[] build in builds )
		{
			BuildSettings( build[0] );
			Bundle( build[1] );
			// Destroying the config singleton and stepping once lets CreateInstance start a new
			// one, which requests the config for the current settings and bundle.
			SushiChopCfg.StaticDestroy( );
			Engine.Step( );
			SushiChopCfg.CreateInstance( );
			// Each start's request lands in m_server.Requests, in build order.
			Engine.Run( 0.1f );
		}
		Assert.Equal( new[] { "/cfg.3.0a.xml", "/cfg.3.0az.xml", "/cfg.3.0p.xml", "/cfg.3.0entaz.xml" }, m_server.Requests );

		// The last answer was no config: the next check asks again; a good one is kept for ten minutes.
		JALVANEXConfigXML cfg = SushiChopCfg.Instance.m_xmlCfg;
		// The file is served before the retry, so the second request for this path, the fifth
		// request in all, gets a config with a data node.
		m_files["/cfg.3.0entaz.xml"] = "<data><data/></data>";
		Assert.True( cfg.DownloadCfgIfTime( ) );
		Engine.Step( );
		Assert.NotNull( cfg.GetData<XMLNode>( ) );
		// A second later the good config is still kept, so DownloadCfgIfTime declines and the
		// count stays at five: four first loads plus one retry.
		Engine.Run( 1f );
		Assert.False( cfg.DownloadCfgIfTime( ) );
		Assert.Equal( 5, m_server.Requests.Count );
	}

	[Fact]
	public void TheConfigsSectionsReachTheirListenersAndItsAdSettingsAreReadAtTheNextStart( )
	{
		// The data node carries the ad settings that land in PlayerPrefs; bHideMoreGames holds a
		// URL that becomes the more games URL, and an attribute left out, such as the Mobclix
		// share, reads back as 0.
		m_files["/cfg.3.0a.xml"] = "<data><data bUseBanner=\"0\" bUseBannerLoading=\"1\" fullscreenPercW3i=\"0.5\" fullscreenPercAppLovin=\"0.25\" "
			+ "playsBeforeFullscreen=\"3\" bHideMoreGames=\"http://127.0.0.1/more\" W3iLaunchesToFeature=\"2\" TJVideo=\"1\"/>"
			+ "<store><item name=\"ExtraLife\" upgcost0=\"450\"/></store><currency><item id=\"sushichop_0_1000\" price=\"$0.99\" desc=\"1,000\"/></currency>"
			+ "<ABTests><test location=\"HUD\" testID=\"t1\"><segment value=\"A\"/></test></ABTests></data>";
		JALVANEXConfigXML cfg = SushiChopCfg.Instance.m_xmlCfg;
		JALVANEXAnalytics.Instance.RegisterWithCfg( cfg );			// as the game's start does
		JALVANEXStoreRegistry.Instance.RegisterWithCfg( cfg );
		JALVANEXCurrencyIAPManager.Instance.InitIAPList( );
		AdManager.CreateInstance( );
		new GameObject( "CoinsUI" ).AddComponent<CoinsUIManager>( );
		// With Swrve never set up, config data alone makes IsTestDataReady true, unlike the Swrve
		// test where it stays false until Swrve's resources arrive.
		Assert.True( Engine.RunUntil( ( ) => RRGABTestManager.Instance.IsTestDataReady, 1f ) );
		Engine.Step( );

		Assert.Equal( "A", RRGABTestManager.Instance.GetTestValue( "HUD" ) );
		Assert.Equal( 450, JALVANEXStoreRegistry.Instance.GetItem( "ExtraLife" ).GetNextLevelCost( ) );
		Assert.Equal( "$0.99", JALVANEXCurrencyIAPManager.Instance.m_idToInfo["sushichop_0_1000"].internalUSDPrice );
		// Attribute to saved value: playsBeforeFullscreen 3, the W3i share 0.5, AppLovin 0.25,
		// Mobclix 0 as absent, bUseBanner 0, TJV 1 from TJVideo, and the URL from bHideMoreGames.
		Assert.Equal( new object[] { 3, 0.5f, 0.25f, 0f, 0, 1, "http://127.0.0.1/more" }, new object[] { PlayerPrefs.GetInt( "playsBeforeFullscreen" ),
			PlayerPrefs.GetFloat( "fullscerenPercW3i" ), PlayerPrefs.GetFloat( "fullscreenPercAppLovin" ), PlayerPrefs.GetFloat( "fullscreenPercMobclix" ),
			PlayerPrefs.GetInt( "bUseBanner" ), PlayerPrefs.GetInt( "TJV" ), PlayerPrefs.GetString( "moreGamesURL" ) } );

		// The featured offer comes on the main menu visit after the configured two.
		List<bool> offers = new List<bool>( );
		// With W3iLaunchesToFeature at 2, visits one and two show nothing, visit three shows the
		// offer and the count restarts, so visit six shows it again.
		for ( int i = 0; i < 6; i++ )
			offers.Add( Logs.Of( AdManager.Instance.NotifyMainMenu ).Contains( "W3i: showFeaturedOffer" ) );
		Assert.Equal( new[] { false, false, true, false, false, true }, offers );

		// A new start with the shipped defaults and no config yet takes the saved settings.
		m_files.Clear( );
		// No files are served, so the restarted config finds no data and any ad setting seen
		// afterwards can only come from what PlayerPrefs saved.
		AdManager.StaticDestroy( );
		SushiChopCfg.StaticDestroy( );
		Engine.Step( );
		// Each static is set to a value that differs from the saved one, so the check proves
		// AdManager overwrote all of them from PlayerPrefs at start.
		AdManager.bUseBanner = true;
		AdManager.playsBeforeFullscreen = 2;
		AdManager.fullscreenPercW3i = 0.3f;
		AdManager.fullscreenPercAppLovin = 0f;
		PlayHavenMoreGamesHandler.ms_urlRedirect = null;
		AdManager.CreateInstance( );
		Engine.Run( 0.2f );
		Assert.Null( SushiChopCfg.Instance.m_xmlCfg.GetData<XMLNode>( ) );
		Assert.Equal( new object[] { false, 3, 0.5f, 0.25f, "http://127.0.0.1/more" }, new object[] { AdManager.bUseBanner, AdManager.playsBeforeFullscreen,
			AdManager.fullscreenPercW3i, AdManager.fullscreenPercAppLovin, PlayHavenMoreGamesHandler.ms_urlRedirect } );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void SwrvesABResourcesReachTheManagerAndItsUsersActOnThem( )
	{
		// The config gives FromCfg for Label while PlayerPrefs holds Cached under ab_Label; the
		// label keeps showing the cached value until Swrve's resources arrive.
		m_files["/cfg.3.0a.xml"] = "<data><ABTests><test location=\"Label\" testID=\"t2\"><segment value=\"FromCfg\"/></test></ABTests></data>";
		JALVANEXAnalytics analytics = JALVANEXAnalytics.Instance;
		Assert.False( analytics.IsSwrveOn );
		Assert.Contains( "Swrve: Init 200 key", Logs.Of( ( ) => analytics.SetSwrveInfo( 200, "key" ) ) );		// as the game's start does
		Assert.True( analytics.IsSwrveOn );
		analytics.RegisterWithCfg( SushiChopCfg.Instance.m_xmlCfg );
		// ab_ plus the test location is the key the label reads and the manager overwrites, as the
		// later check on ab_Label shows.
		PlayerPrefs.SetString( "ab_Label", "Cached" );
		RRGABTestSpriteText label = Build.Add<RRGABTestSpriteText>( "ABLabel" );
		label.m_ABValueID = "Label";
		label.m_target = Build.Add<SpriteText>( "Text", label.transform );
		JALVANEXCurrencyIAPManager.Instance.InitIAPList( );
		new GameObject( "CoinsUI" ).AddComponent<CoinsUIManager>( );
		Engine.Run( 0.2f );
		Assert.Equal( "FromCfg", RRGABTestManager.Instance.GetTestValue( "Label" ) );
		Assert.False( RRGABTestManager.Instance.IsTestDataReady );		// Swrve's data is still to come
		Assert.Equal( "Cached", label.m_target.Text );

		// The first entry's numeric uid 7 and description 3 come out as key "7" with value "3".
		// FreeCoins grants 250 coins. MainMenu and HUD hold a bundle name and version split at the
		// bar, so mm2|3 is requested as /dlc/mm2.3.unity3d.
		List<object> resources = new List<object> { new Dictionary<string, object> { { "uid", 7 }, { "description", 3 } },		// a uid and value as numbers
			Res( "FreeCoins", "250" ), Res( "Label", "New!" ), Res( "MainMenu", "mm2|3" ), Res( "HUD", "hud2|1" ) };
		SwrveComponent.RaiseUserResources( resources );
		Assert.True( RRGABTestManager.Instance.IsTestDataReady );
		Assert.Equal( "3", RRGABTestManager.Instance.GetTestValue( "7" ) );
		Assert.Equal( 250, Coins );
		Assert.Equal( "New!", label.m_target.Text );
		Assert.Equal( "New!", PlayerPrefs.GetString( "ab_Label" ) );
		// The coins are spent to zero before the same resources are raised again, so a second
		// grant would show as 250 rather than 0.
		JALVANEXCurrency.Instance.AddCurrency( 0, -250 );
		SwrveComponent.RaiseUserResources( resources );
		Assert.Equal( 0, Coins );		// the starter coins come once

		// The main menu and HUD variants are bundles to download; none can be read here, so the plain scenes load.
		foreach ( string scene in new[] { "MainMenu_Base", "MainMenu", "HUD" } )
			Engine.RegisterScene( scene, ( ) => new GameObject( scene + "Scene" ) );
		// No bundle is served, so each download fails, each failure logs its own analytics event,
		// and the plain scene registered above loads instead.
		string log = Logs.Of( ( ) =>
		{
			SushiChopCfg.Instance.LoadMainMenu( false );
			SushiChopCfg.Instance.LoadHUD( );
			Engine.Run( 0.3f );
		} );
		Assert.Contains( "/dlc/mm2.3.unity3d", m_server.Requests );
		Assert.Contains( "/dlc/hud2.1.unity3d", m_server.Requests );
		Assert.Contains( "Analytics: event MainMenuDLCFail", log );
		Assert.Contains( "Analytics: event HUDDLCFail", log );
		// The main menu fallback is checked by the loaded level's name, the HUD one by the object
		// its scene builds.
		Assert.Equal( "MainMenu", Application.loadedLevelName );
		Assert.NotNull( GameObject.Find( "HUDScene" ) );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void TheNewsTickerScrollsTheConfigsLinesThenTheABOnesAndGoneMenusStopListening( )
	{
		// The inactive Old item is dropped, so the config's lines are Hello then Bye.
		m_files["/cfg.3.0a.xml"] = "<data><news><item msg=\"Hello\" active=\"true\"/><item msg=\"Old\" active=\"false\"/><item msg=\"Bye\" active=\"true\"/></news></data>";
		JALVANEXAnalytics.Instance.SetSwrveInfo( 200, "key" );
		// The ticker sits on a SpriteText under a NewsBar parent; its renderer being enabled marks
		// a line on screen.
		MenuNewsTicker ticker = Build.Add<SpriteText>( "News", Build.Obj( "NewsBar" ).transform ).gameObject.AddComponent<MenuNewsTicker>( );
		UIAddItemsToScrollList list = null;
		// The scroll list is kept only so its listeners can be checked after it is destroyed.
		Engine.Build( ( ) =>
		{
			list = Build.Add<UIAddItemsToScrollList>( "Items" );
			list.m_cfgItem = "menuItems";
			list.sceneItems = new GameObject[0];
		} );
		SpriteText text = ticker.GetComponent<SpriteText>( );
		List<string> shown = new List<string>( );
		// Fifty 0.1 s steps make five seconds; only a change of visible text is recorded, so a
		// line shown over several steps counts once.
		for ( int i = 0; i < 50; i++ )
		{
			Engine.Step( 0.1f );
			if ( text.renderer.enabled && ( shown.Count == 0 || shown[shown.Count - 1] != text.Text ) )
				shown.Add( text.Text );
			// Halfway through, NEWS_1 arrives with two lines split at the bar, Sale and Now, which
			// follow the config's Hello, Bye, Hello in the trace.
			if ( i == 25 )
				SwrveComponent.RaiseUserResources( new List<object> { Res( "NEWS_1", "Sale|Now" ) } );
		}
		// The A/B lines replace the list at once; the next turn counts on from the line shown.
		Assert.Equal( new[] { "Hello", "Bye", "Hello", "Now", "Sale" }, shown );

		// Unity defers Destroy to the end of the frame, so a step runs before the delegate lists
		// are read.
		UnityEngine.Object.Destroy( ticker.gameObject );
		UnityEngine.Object.Destroy( list.gameObject );
		Engine.Step( );
		List<object> listeners = Listeners( typeof( JALVANEXConfig ), "m_updateDelegate", SushiChopCfg.Instance.m_xmlCfg );
		listeners.AddRange( Listeners( typeof( RRGABTestManager ), "m_categoryDataDelegate", RRGABTestManager.Instance ) );
		// A destroyed UnityEngine.Object equals null through Unity's overloaded ==, so such a
		// target means a destroyed menu still listens; a null target from a static listener is not
		// a UnityEngine.Object and passes.
		Assert.DoesNotContain( listeners, l => l is UnityEngine.Object && (UnityEngine.Object)l == null );
	}

	[Fact]
	public void MoreGamesItsBadgeAndTheOtherGamesListFromTheGamesHost( )
	{
		// Only the active Fish Fry item is expected to reach the other games list.
		m_files["/service/games.xml"] = "<data><item active=\"true\" descText=\"Fish Fry\" clickURL=\"http://games.example/fry\" imgURL=\"http://games.example/fry.png\"/>"
			+ "<item active=\"false\" descText=\"Old\" clickURL=\"http://games.example/old\"/></data>";
		PlayHavenMoreGamesHandler.ms_urlRedirect = null;		// a fresh start's
		MenuJALVANEXGames.ms_bHasJALVANEXGames = false;
		// With the Chartboost flag off, OnOtherGames takes the cross-promotion widget path checked
		// first.
		AdManager.bUseChartboostMoreGames = false;
		// The PlayHavenManager prefab is instantiated from Resources, so the badge and widget
		// calls have a receiver.
		UnityEngine.Object.Instantiate( Resources.Load( "PlayHavenManager" ) );
		PlayHavenMoreGamesHandler more = Build.Add<PlayHavenMoreGamesHandler>( "MoreGames" );
		PlayHavenNotifierView badge = Build.Add<PlayHavenNotifierView>( "Badge" );
		SpriteText count = Build.Add<SpriteText>( "Count", badge.transform );
		MenuJALVANEXGames games = null;
		Engine.Build( ( ) =>
		{
			games = Build.Add<MenuJALVANEXGames>( "OtherGames" );
			games.m_list = Build.Add<UIScrollList>( "GamesList", games.transform );
			games.m_list.scriptWithMethodToInvoke = games;
			games.m_list.methodToInvoke = "SelectedItem";
			games.m_listItemPrefab = Engine.Asset( ( ) => Build.Add<WWWTexture>( "Icon", Build.Add<UIListItem>( "GameItem" ).transform ).transform.parent.gameObject );
		} );
		Engine.Step( );
		// With no badge raised the count reads 1; RaiseBadge then replaces it with the given text.
		Assert.Equal( "1", count.Text );
		PlayHavenManager.RaiseBadge( "3" );
		Engine.Step( );
		Assert.Equal( "3", count.Text );

		string log = Logs.Of( ( ) => more.SendMessage( "OnOtherGames" ) );
		Assert.Contains( "Analytics: event ViewOtherGames_", log );
		Assert.Contains( "PlayHaven: ShowCrossPromotionWidget", log );
		AdManager.bUseChartboostMoreGames = true;				// as the config sets it; nothing is cached
		more.SendMessage( "OnOtherGames" );
		// Answer closes the open alert and reports whether one was open, so true shows this path
		// raised one.
		Assert.True( EtceteraAndroidManager.Answer( "OK" ) );
		// Without reachability nothing is logged for Chartboost, yet an alert still waits to be
		// answered.
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.DoesNotContain( "ChartBoost", Logs.Of( ( ) => more.SendMessage( "OnOtherGames" ) ) );
		Assert.True( EtceteraAndroidManager.Answer( "OK" ) );
		// A set redirect URL is opened directly; it is cleared afterwards so the badge check below
		// runs with none.
		PlayHavenMoreGamesHandler.ms_urlRedirect = "http://games.example/all";
		Assert.Contains( "Application.OpenURL: http://games.example/all", Logs.Of( ( ) => more.SendMessage( "OnOtherGames" ) ) );
		PlayHavenMoreGamesHandler.ms_urlRedirect = null;

		// Once the studio's own list has a game, the badge gives way.
		Assert.True( Engine.RunUntil( ( ) => games.m_list.Count > 0, 1f ) );
		Engine.Step( );
		Assert.False( badge.gameObject.activeSelf );
		// The static flag outlives the test, so it is put back for later tests.
		MenuJALVANEXGames.ms_bHasJALVANEXGames = false;
		Assert.Empty( Engine.Exceptions );
	}
}
