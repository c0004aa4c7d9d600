/*
 * Drives the game's menus end to end through the test engine. Each test boots from the splash
 * scene or reloads MainMenu, waits for the menu to take input, presses sprite controls found by
 * the end of their transform path, then checks panels, prefs, coins, store levels and logged
 * lines. MenuTest starts a LocalServer and maps two host names to it. Its games.xml path answers
 * with m_games, and every other path answers with a fixed currency config of two coin packs.
 * Dispose undoes the host mapping, the build settings and the storefront flag before the base
 * teardown. Most tests end by asserting that Engine.Exceptions is empty, so an error raised during
 * any frame fails them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

// The game as the player starts it, from the splash, in the scenes the player's builders make; the
// config and the other games list come from a server on this machine.
public abstract class MenuTest : GameTest
{
	/// <summary>
	/// The reply for any path ending in games.xml. The server lambda reads it at request time, so a
	/// test changes the OtherGames list by setting it before Boot. The default has no items.
	/// </summary>
	protected string m_games = "<data/>";
	/// <summary>
	/// Owned by this test instance and closed in Dispose. Its port is chosen when it is
	/// constructed.
	/// </summary>
	readonly LocalServer m_server;

	protected MenuTest( )
	{
		// Every path other than games.xml gets the same config with two packs. The second pack's
		// coinBonus and iconValue 1 show up later as a bonus label and as the coin graphic's
		// frame.
		m_server = new LocalServer( ( req, body ) => req.Url.AbsolutePath.EndsWith( "games.xml" ) ? m_games : "<data><data/><currency>"
			+ "<item id=\"sushichop_0_1000\" price=\"$0.99\" desc=\"1,000\"/>"
			+ "<item id=\"sushichop_0_5000\" price=\"$3.99\" desc=\"5,000\" coinBonus=\"+25%\" iconValue=\"1\"/></currency></data>" );
		WWW.Hosts["svc.game-config.example"] = WWW.Hosts["www.games-service.example"] = new Uri( m_server.Url ).Authority;
		Scenes.Register( );
	}

	public override void Dispose( )
	{
		// Reverts the global state that the constructor and the tests change, and closes the
		// server only after the host mappings are removed.
		BuildSettings( null );
		JALVANEXStoreKit.m_bUseAmazon = false;
		WWW.Hosts.Remove( "svc.game-config.example" );
		WWW.Hosts.Remove( "www.games-service.example" );
		m_server.Dispose( );
		base.Dispose( );
	}

	// Started with the intro seen: the main menu up, its doors open, its buttons taking taps.
	protected static MainMenuControl Boot( )
	{
		// With SeenIntro set to 1, the splash goes on to MainMenu instead of intro_scene. The
		// first test shows that the intro plays while SeenIntro is 0.
		PlayerPrefs.SetInt( "SeenIntro", 1 );
		Engine.LoadNow( "Splash" );
		return WaitMenu( );
	}

	// The menu holds its buttons for a second after it starts.
	protected static MainMenuControl WaitMenu( )
	{
		// First waits up to 5 s for MainMenu with its input held, then up to 3 s more for the hold
		// to lift with the doors open.
		Assert.True( Engine.RunUntil( ( ) => Loaded( "MainMenu" ) && UIManager.instance.blockInput, 5f ) );
		Assert.True( Engine.RunUntil( MenuUsable, 3f ) );
		return MainMenuControl.Instance;
	}

	/// <summary>
	/// Tests poll this after any door transition before pressing another menu button.
	/// </summary>
	protected static bool MenuUsable( ) => Loaded( "MainMenu" ) && !UIManager.instance.blockInput && DoorsOpen( );
	/// <summary>
	/// The doors count as open only once the left door has no iTween left. A door that is still
	/// sliding fails this check even when IsClosed is already false.
	/// </summary>
	protected static bool DoorsOpen( ) => !ScreenDoorControl.Instance.IsClosed && ScreenDoorControl.Instance.m_doorLeft.GetComponent<iTween>( ) == null;
	protected static bool Loaded( string level ) => Application.loadedLevelName == level;
	/// <summary>
	/// The 5000 pack comes from the server's currency config after boot, so store tests wait on
	/// this before reading pack labels.
	/// </summary>
	protected static bool Store( ) => JALVANEXStoreKit.Instance.CanMakePayments( ) && JALVANEXCurrencyIAPManager.Instance.m_idToInfo.ContainsKey( "sushichop_0_5000" );
	/// <summary>
	/// Returns null rather than throwing when no panel is current, which lets asserts check that a
	/// popup stack has closed.
	/// </summary>
	protected static string Current( UIPanelManager mgr ) => mgr.CurrentPanel == null ? null : mgr.CurrentPanel.name;
	/// <summary>
	/// 0 means not bought; each unlock or upgrade raises it by one.
	/// </summary>
	protected static int Level( string item ) => JALVANEXStoreRegistry.Instance.GetItem( item ).PurchasedLevel( );

	// The live object whose path ends with path.
	protected static T Find<T>( string path ) where T : Component
	{
		// Builds each candidate's full path from the root down, so Store under MainMenuPanel under
		// a root R becomes /R/MainMenuPanel/Store. The match requires a slash before path, so
		// Store cannot match MyStore. The first match in FindObjectsOfType order is returned, and
		// null when nothing matches.
		foreach ( T c in UnityEngine.Object.FindObjectsOfType<T>( ) )
		{
			string p = "";
			for ( Transform t = c.transform; t != null; t = t.parent )
				p = "/" + t.name + p;
			if ( p.EndsWith( "/" + path ) )
				return c;
		}
		return null;
	}

	protected static void Press( string path )
	{
		// Any control derived from AutoSpriteControlBase can be pressed this way by the end of its
		// path.
		Tap( Find<AutoSpriteControlBase>( path ) );
	}
}

public class MenuTests : MenuTest
{
	[Fact]
	public void TheSplashStartsTheGameShowsTheLogosThenTheIntroOnAFirstRunAndTheMenuAfter( )
	{
		// disttag=lorvoza gives the build whose splash shows the LORVOZA logo before the JALVANEX
		// one.
		BuildSettings( "disttag=lorvoza\n" );
		Engine.LoadNow( "Splash" );
		// After one second the first logo is up and the singletons, store costs, player version
		// and config have all loaded. Two seconds later the second logo has replaced the first.
		Engine.Run( 1f );
		Assert.NotNull( GameObject.Find( "LORVOZALogo(Clone)" ) );
		Assert.Null( GameObject.Find( "JALVANEXLogo(Clone)" ) );
		Assert.True( JALVANEXCurrency.Exists( ) && JALVANEXAchievementTracker.Exists( ) && JALVANEXLeaderboards.Exists( ) );
		Assert.Equal( 2000, JALVANEXStoreRegistry.Instance.GetItem( "Kids" ).GetNextLevelCost( ) );
		Assert.Equal( "2.0.1", JALVANEXPlayer.Instance.PlayerData["ver"].AsString( ) );
		Assert.NotNull( SushiChopCfg.Instance.m_xmlCfg.GetData<XMLNode>( ) );
		Engine.Run( 2f );
		Assert.Null( GameObject.Find( "LORVOZALogo(Clone)" ) );
		Assert.NotNull( GameObject.Find( "JALVANEXLogo(Clone)" ) );
		// This is a first run, so the intro follows, and SeenIntro stays 0 until the intro is
		// over.
		Assert.True( Engine.RunUntil( ( ) => Loaded( "intro_scene" ), 2.5f ) );
		Assert.Equal( 0, PlayerPrefs.GetInt( "SeenIntro" ) );
		Assert.True( Engine.RunUntil( ( ) => Loaded( "MainMenu" ), 8f ) );	// the intro played to its end
		Assert.Equal( 1, PlayerPrefs.GetInt( "SeenIntro" ) );
		WaitMenu( );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void TheIntroIsSkippedWithSliceOrEscapeOnlyAfterItsDelay( )
	{
		Engine.LoadNow( "Splash" );
		Assert.True( Engine.RunUntil( ( ) => Loaded( "intro_scene" ), 0.5f ) );	// no logos on this build
		// Slice is held for one frame before the skip delay has passed. Half a second later the
		// doors are still open, which shows the press was ignored.
		Input.SetButton( "Slice", true );
		Engine.Step( );
		Input.SetButton( "Slice", false );
		Engine.Run( 0.5f );
		Assert.False( ScreenDoorControl.Instance.IsClosed );
		// One second after the intro loaded, the delay has passed. Escape closes the doors at
		// once, marks the intro seen and leaves the global done delegate null.
		Engine.Run( 0.5f );
		Key( KeyCode.Escape );
		Assert.True( ScreenDoorControl.Instance.IsClosed );
		Assert.Equal( 1, PlayerPrefs.GetInt( "SeenIntro" ) );
		Assert.Null( JALVANEXAnimDoneDelegate.m_globalOnDoneDelegate );
		WaitMenu( );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void EachModeButtonLoadsItsPlaySceneThroughTheDoors( )
	{
		Boot( );
		// Kids is locked until bought, so it is given level 1 first. Otherwise its button would
		// open the unlock popup.
		JALVANEXStoreRegistry.Instance.GetItem( "Kids" ).Give( 1 );
		foreach ( string mode in new string[] { "Chop", "Master", "Zen", "Kids" } )
		{
			// MainMenu is reloaded on each pass because the previous mode left it for its play
			// scene.
			Engine.LoadNow( "MainMenu" );
			WaitMenu( );
			Press( "MainMenuPanel/PlaySushi" + mode );
			// A mode button closes the doors and clears the current panel at once. The scene named
			// Play plus the mode then loads within 3 s.
			Assert.True( ScreenDoorControl.Instance.IsClosed );
			Assert.Null( MainMenuControl.Instance.m_menuPanelMgr.CurrentPanel );
			Assert.True( Engine.RunUntil( ( ) => !Loaded( "MainMenu" ), 3f ) );
			Assert.Equal( "Play" + mode, Application.loadedLevelName );
		}
	}

	[Fact]
	public void TheStoreOptionsAchievementsCreditsAndLeaderboardPanelsOpenAndClose( )
	{
		// One active game and one inactive game. Only the active one should reach the list, and
		// its clickURL is checked when its item is pressed.
		m_games = "<data><item active=\"true\" descText=\"Other Game\" clickURL=\"http://other.example\" imgURL=\"http://www.games-service.example/other.png\"/>"
			+ "<item active=\"false\" descText=\"Old Game\"/></data>";
		UIPanelManager menus = Boot( ).m_menuPanelMgr;
		// Store opens IAPPanel on the menu manager with StorePanel inside it, and sets
		// hasVisitStore in the player extras.
		Press( "MainMenuPanel/Store" );
		Assert.Equal( "IAPPanel", Current( menus ) );
		Assert.Equal( "StorePanel", Current( MainMenuControl.Instance.m_storePanelMgr ) );
		Assert.True( Extra( "hasVisitStore" ).AsBool( ) );
		// IAPPanel is already open from the Store press, and each other panel is opened by its
		// button. The half-second runs let each transition finish before Escape and before the
		// check that MainMenuPanel is back and the panel is inactive.
		foreach ( string panel in new string[] { "IAPPanel", "Options", "Achievements", "Credits" } )
		{
			if ( panel != "IAPPanel" )
				Press( "MainMenuPanel/" + panel );
			Assert.Equal( panel, Current( menus ) );
			Engine.Run( 0.5f );
			Key( KeyCode.Escape );		// the back key presses the panel's Back
			Engine.Run( 0.5f );
			Assert.Equal( "MainMenuPanel", Current( menus ) );
			Assert.False( BootScenes.Panel( menus, panel ).gameObject.activeSelf );
		}
		UIScrollList games = Find<MenuJALVANEXGames>( "OtherGames" ).m_list;	// only the active game
		Assert.Equal( 1, games.Count );
		Assert.Equal( "Other Game", ( (UIListItem)games.GetItem( 0 ) ).Text );
		Assert.True( MenuJALVANEXGames.ms_bHasJALVANEXGames );
		// Credits shows the games list. Pressing its item logs the OpenURL call, and the test
		// reads the click URL from that log.
		Press( "MainMenuPanel/Credits" );
		Engine.Run( 0.2f );
		Assert.Contains( "Application.OpenURL: http://other.example", Logs.Of( ( ) => Press( "GamesList/GameItem(Clone)" ) ) );
		Key( KeyCode.Escape );
		Engine.Run( 0.5f );

		// Leaderboards goes through the doors in both directions, so each press is followed by a
		// wait for the target panel and a usable menu.
		Press( "MainMenuPanel/Leaderboards" );
		Assert.True( ScreenDoorControl.Instance.IsClosed );
		Assert.True( Engine.RunUntil( ( ) => Current( menus ) == "LeaderboardPanel" && MenuUsable( ), 3f ) );
		Press( "LeaderboardPanel/Back" );
		Assert.True( ScreenDoorControl.Instance.IsClosed );
		Assert.True( Engine.RunUntil( ( ) => Current( menus ) == "MainMenuPanel" && MenuUsable( ), 3f ) );
		Key( KeyCode.Escape );		// on the menu: the exit question, whose Yes quits once the exit content request ends
		// The quit follows the Yes answer within a second.
		Assert.True( EtceteraAndroidManager.Answer( "Yes" ) );
		Assert.True( Engine.RunUntil( ( ) => Application.HasQuit, 1f ) );
		Assert.Empty( Engine.Exceptions );
	}
}

public class StoreMenuTests : MenuTest
{
	[Fact]
	public void TheCoinStoreFillsFromThePacksAnUnpaidPackFailsAndALockedItemFollowsItsStoreItem( )
	{
		MainMenuControl menu = Boot( );
		// Waits for the currency config to reach the IAP manager; the pack labels are filled from
		// it.
		Assert.True( Engine.RunUntil( Store, 1f ) );
		Press( "MainMenuPanel/Store" );
		Press( "StorePanel/GetMoreCoins" );
		Assert.Equal( "MoreCoinsPanel", Current( menu.m_storePanelMgr ) );
		// The amount and bonus labels are the desc and coinBonus values from the server's currency
		// config.
		Assert.Equal( new string[] { "1,000", "5,000", "+25%", "Unavailable" }, Array.ConvertAll( new string[] { "Pack0/AmountLabel", "Pack1/AmountLabel",
			"Pack1/BonusCoinLabel", "Pack1/PriceLabel" }, l => Find<SpriteText>( l ).Text ) );
		Engine.Run( 0.5f );
		// After half a second the 5000 pack's graphic shows frame 1, its iconValue.
		Assert.Equal( 1, Find<PackedSprite>( "Pack1/coinGraphic" ).CurFrame );
		// The 1000 pack's purchase is logged as unpaid and fails. The failure alert is dismissed
		// with OK, and no coins are added.
		string log = Logs.Of( ( ) => { Press( "Pack0" ); Engine.Run( 0.2f ); } );
		Assert.Contains( "GoogleIAB.purchaseProduct sushichop_0_1000: unpaid, fails", log );
		Assert.Contains( "Alert: Purchase failed / Billing Unavailable.  Please try again [OK]", log );
		Assert.True( EtceteraAndroidManager.Answer( "OK" ) );
		Assert.Equal( 0, Coins );
		Press( "MoreCoinsPanel/Back" );
		Press( "IAPPanel/Back" );
		Engine.Run( 0.5f );

		// Sushi Kids, locked: too few coins offer the pack closest to the shortfall, enough buy it.
		UIButton kids = Find<UIButton>( "PlaySushiKids" );
		// While Kids is locked, its button has no method to invoke and shows the lock sprite, so a
		// tap opens the popup instead of a mode.
		Assert.Equal( "", kids.methodToInvoke );
		Assert.True( Find<PackedSprite>( "PlaySushiKids/Lock" ).renderer.enabled );
		// 500 coins are below the 2000 cost, so the tap brings the pack offer instead of the
		// unlock question.
		JALVANEXCurrency.Instance.AddCurrency( 0, 500 );
		Press( "PlaySushiKids" );
		Assert.Equal( "Get the 5000 coin pack for Unavailable?", Find<SpriteText>( "KidsPopup/mainText" ).Text );
		Press( "KidsPopup/No" );
		Assert.Null( Current( Find<UIPanelManager>( "KidsPopups" ) ) );
		// 2500 coins cover the 2000 cost. Yes leaves 500 coins and Kids at level 1, sets the
		// button's method and hides the lock.
		JALVANEXCurrency.Instance.AddCurrency( 0, 2000 );
		Press( "PlaySushiKids" );
		Assert.Equal( "Unlock Sushi Kids mode for 2000 coins? You have 2500 coins", Find<SpriteText>( "KidsPopup/mainText" ).Text );
		Press( "KidsPopup/Yes" );
		Assert.Equal( new int[] { 500, 1 }, new int[] { Coins, Level( "Kids" ) } );
		Assert.Equal( "OnPlaySushiKids", kids.methodToInvoke );
		Assert.False( Find<PackedSprite>( "PlaySushiKids/Lock" ).renderer.enabled );
		// FishPackText sits at the origin until FishPackA is owned. After the item is given and
		// MainMenu is reloaded, the text is at y 1000.
		Assert.Equal( Vector3.zero, Find<SpriteText>( "FishPackText" ).transform.localPosition );
		JALVANEXStoreRegistry.Instance.GetItem( "FishPackA" ).Give( 1 );
		Engine.LoadNow( "MainMenu" );
		Assert.Equal( new Vector3( 0, 1000, 0 ), Find<SpriteText>( "FishPackText" ).transform.localPosition );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void TheResultsScreensStoreListsTheItemsARowUpgradesItsItemAndShortCoinsBringThePopup( )
	{
		Boot( );
		MainMenuControl.ms_queuedPanel = "IAPPanel";	// as the results screen's Store button leaves it
		Engine.LoadNow( "MainMenu" );
		MainMenuControl menu = WaitMenu( );
		Assert.Equal( "IAPPanel", Current( menu.m_menuPanelMgr ) );
		Assert.Equal( "StorePanel", Current( menu.m_storePanelMgr ) );
		Assert.Equal( 14, Find<UIScrollList>( "StorePanel/StoreList" ).Count );
		UIPanelManager popups = Find<UIPanelManager>( "StorePopups" );
		// With no coins, Buy on KnifeJade brings up PopupPanel and leaves the level at 0. OK
		// closes the popup.
		Press( "KnifeJade/Buy" );
		Assert.Equal( "PopupPanel", Current( popups ) );
		Assert.Equal( 0, Level( "KnifeJade" ) );
		Press( "PopupPanel/OK" );
		Assert.Null( Current( popups ) );

		// 2400 coins pay for both levels: 800 to unlock leaves 1600, and 1600 to upgrade leaves 0.
		JALVANEXCurrency.Instance.AddCurrency( 0, 2400 );
		Func<string> row = ( ) => Find<SpriteText>( "KnifeJade/status" ).Text + " " + Find<SpriteText>( "KnifeJade/cost" ).Text;
		Assert.Equal( "UNLOCK 800", row( ) );
		Press( "KnifeJade/Buy" );
		Assert.Equal( "ConfirmPanel", Current( popups ) );
		Assert.Equal( "KnifeJade?", Find<SpriteText>( "ConfirmPanel/itemText" ).Text );
		Press( "ConfirmPanel/Yes" );
		Assert.Null( Current( popups ) );	// a second Yes cannot buy again
		Assert.Equal( new int[] { 1600, 1 }, new int[] { Coins, Level( "KnifeJade" ) } );
		Assert.Equal( "UPGRADE 1600", row( ) );
		Press( "KnifeJade/Buy" );
		// No closes the confirm panel without charging anything.
		Press( "ConfirmPanel/No" );
		Assert.Null( Current( popups ) );
		Assert.Equal( 1600, Coins );
		Press( "KnifeJade/Buy" );
		Press( "ConfirmPanel/Yes" );
		Assert.Equal( new int[] { 0, 2 }, new int[] { Coins, Level( "KnifeJade" ) } );
		Assert.Equal( "FULLY UPGRADED", Find<SpriteText>( "KnifeJade/status" ).Text );
		// At the top level, Buy takes no coins and opens no panel.
		Press( "KnifeJade/Buy" );
		Assert.Equal( new object[] { 0, null }, new object[] { Coins, Current( popups ) } );	// no coins taken, no panel brought in
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void RestoringPurchasesFailsOnGooglePlayFindsNothingOnAmazonAndThePanelCloses( )
	{
		// Runs twice, each time after Engine.Reset and FreshProcess: once with empty build
		// settings and once with azas=1.
		foreach ( bool amazon in new bool[] { false, true } )
		{
			Engine.Reset( );
			FreshProcess( );
			BuildSettings( amazon ? "azas=1\n" : "" );
			MainMenuControl menu = Boot( );
			Assert.True( Engine.RunUntil( ( ) => JALVANEXStoreKit.Instance.CanMakePayments( ), 1f ) );
			Press( "MainMenuPanel/Store" );
			// Restore shows IAPInProgress at once. Within 0.2 s the restore has ended on either
			// storefront, IsRestoring is false and StorePanel is current again.
			string log = Logs.Of( ( ) =>
			{
				Press( "StorePanel/Restore" );
				Assert.Equal( "IAPInProgress", Current( menu.m_storePanelMgr ) );
				Engine.Run( 0.2f );
			} );
			// The default storefront refuses with a logged line and a failure alert. The azas=1
			// one requests purchase updates and reports completion with nothing restored.
			Assert.Contains( amazon ? "AmazonIAP.initiatePurchaseUpdatesRequest" : "RESTORE DOES NOT WORK THIS WAY ANY MORE ON GOOGLE PLAY", log );
			Assert.False( JALVANEXStoreKit.Instance.IsRestoring );
			Assert.Equal( "StorePanel", Current( menu.m_storePanelMgr ) );
			Assert.Contains( amazon ? "Alert: Restoring your old purchases complete [OK]" : "Alert: Restoring your previous purchases failed", log );
			Assert.True( EtceteraAndroidManager.Answer( "OK" ) );
			Assert.Equal( 0, Level( "KnifeJade" ) );
			Assert.Equal( 0, Coins );
		}
		Assert.Empty( Engine.Exceptions );
	}

	// On the native storefront's build the catalogue, a purchase and a restore go to it, not to Google Play.
	[Fact]
	public void OnTheNativeStorefrontTheCatalogueAPurchaseAndARestoreAskIt( )
	{
		// disttag=pellara selects the native storefront. Its boot log shows the goods request
		// succeeding, but payments stay unavailable until a product list arrives.
		BuildSettings( "disttag=pellara\n" );
		MainMenuControl menu = null;
		string log = Logs.Of( ( ) => menu = Boot( ) );
		Assert.Contains( "[BFG] BFG recv goods: Success", log );
		Assert.Equal( JALVANEXStoreKit.Status.NotAvailable, JALVANEXStoreKit.Instance.GetStatus( ) );	// its catalogue is empty
		// Passing one product through the manager's delegate is what lets payments be made.
		PellaRaManager.productListReceivedDelegate( new List<StoreKitProduct> { new StoreKitProduct { productIdentifier = "sushichop_0_1000" } } );	// the test's own
		Assert.True( JALVANEXStoreKit.Instance.CanMakePayments( ) );
		// Appends to the boot log, so the checks below search both logs.
		log += Logs.Of( ( ) =>
		{
			JALVANEXStoreKit.Instance.PurchaseProduct( "sushichop_0_1000" );
			Engine.Run( 0.2f );
			Assert.True( EtceteraAndroidManager.Answer( "OK" ) );
			Press( "MainMenuPanel/Store" );
			Press( "StorePanel/Restore" );
			Assert.Equal( "IAPInProgress", Current( menu.m_storePanelMgr ) );
			Engine.Run( 0.2f );
		} );
		Assert.Equal( "StorePanel", Current( menu.m_storePanelMgr ) );	// the restore ends; its receipts would come as purchases
		Assert.Contains( "Alert: Restoring your old purchases complete [OK]", log );
		Assert.Contains( "Alert: Purchase failed / Failure.  Please try again [OK]", log );	// the native answer's status
		Assert.Contains( "[BFG] BFG recv goods: Failure", log );	// its restore answer
		// Neither the purchase nor the restore reached the default storefront.
		Assert.DoesNotContain( "GoogleIAB", log );
		Assert.DoesNotContain( "RESTORE DOES NOT WORK", log );
		Assert.Equal( 0, Coins );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void OldSavesMigrateTheirPurchaseFlagsToStoreItemsAndTheirBoardKeys( )
	{
		// A 1.x save: its purchases and achievements in the prefs.
		PlayerPrefs.SetInt( "SushiChopKnifePack1", 1 );
		PlayerPrefs.SetInt( "SushiChopKids", 1 );
		// 40 toward the 100-fish achievement, stored under its data key as a 1.x save would hold
		// it.
		PlayerPrefs.SetInt( SushiChop_GameInfo.Achievement_100Fish.DataString, 40 );
		Boot( );
		Assert.Equal( new int[] { 40, 40 }, new int[] { SushiChop_GameInfo.Achievement_100Fish.GetCurrentVal( ), Extra( SushiChop_GameInfo.Achievement_100Fish.DataString ).AsInt( ) } );
		string[] items = { "KnifeJade", "KnifeShurikens", "KnifeThrowing", "KnifeTwin", "Kids", "FishPackA" };
		// SushiChopKnifePack1 unlocks all four knives and SushiChopKids unlocks Kids. FishPackA
		// had no flag and stays at 0. Both flags are deleted, ads are disabled and the version is
		// raised to 2.0.1.
		Assert.Equal( new int[] { 1, 1, 1, 1, 1, 0 }, Array.ConvertAll( items, Level ) );
		Assert.False( PlayerPrefs.HasKey( "SushiChopKnifePack1" ) || PlayerPrefs.HasKey( "SushiChopKids" ) );
		Assert.True( AdManager.Instance.AdsDisabled );
		Assert.Equal( "2.0.1", JALVANEXPlayer.Instance.PlayerData["ver"].AsString( ) );

		// A 2.0.0 save: the flags in the profile, the board under its old key.
		JALVANEXPlayer.Instance.PlayerData["ver"].SetValue( "2.0.0" );
		// With ver set back to 2.0.0, CheckMigrate runs the 2.0.0 step. FishPackA becomes level 1,
		// MoreLives becomes 10 extra lives, and the lb_1109577 score becomes the leaderboard
		// highscore, with each old key cleared.
		Extra( "SushiChopFishPackA" ).SetValue( 1 );
		Extra( "SushiChopMoreLives" ).SetValue( 1 );
		Extra( "lb_1109577" ).SetValue( 4321 );
		BackwardsCompat.CheckMigrate( );
		Assert.Equal( 1, Level( "FishPackA" ) );
		Assert.Equal( 10, JALVANEXStoreRegistry.Instance.GetItem( "ExtraLife" ).GetConsumableCount( ) );
		Assert.False( Extra( "SushiChopFishPackA" ).AsBool( ) || Extra( "SushiChopMoreLives" ).AsBool( ) );
		Assert.Equal( 4321, JALVANEXLeaderboards.Instance.GetMyHighscore( SushiChop_GameInfo.Leaderboard_SushiChop ) );
		Assert.False( JALVANEXPlayer.Instance.PlayerExtra.ContainsKey( "lb_1109577" ) );

		// Up to date: nothing is converted again.
		Extra( "SushiChopKids" ).SetValue( 1 );
		// The version is now current, so the Kids flag just set is ignored and Kids keeps its
		// level 1 from the first migration.
		BackwardsCompat.CheckMigrate( );
		Assert.Equal( 1, Level( "Kids" ) );
	}
}

public class SettingsMenuTests : MenuTest
{
	[Fact]
	public void TheAchievementListShowsProgressAndTheUnlockedOnes( )
	{
		Boot( );
		// 40 of 100 fish, and the single-fish achievement completed.
		SushiChop_GameInfo.Achievement_100Fish.SetValue( 40 );
		SushiChop_GameInfo.Achievement_1Fish.SetValue( 1 );
		Press( "MainMenuPanel/Achievements" );
		Engine.Run( 0.2f );
		UIScrollList list = Find<UIAchievementList>( "AchievementList" ).m_scrollList;
		// Only achievements with a Name appear in the list.
		Assert.Equal( JALVANEXAchievements.GetAchievements( ).FindAll( a => a.Name != null ).Count, list.Count );
		Transform chopper = Row( list, "The Chopper" ), noob = Row( list, "N00b" );
		// The Chopper shows 40/100, a 0.4 bar, a grey name and icon frame 0. N00b is unlocked and
		// shows no value, its bonus points, no bar, a yellow name and frame 1.
		Assert.Equal( new string[] { "40/100", "", "(Bonus Score +100)" }, new string[] { Text( chopper, "valueText" ), Text( noob, "valueText" ), Text( noob, "pointText" ) } );
		Assert.Equal( 0.4f, chopper.Find( "progBar" ).GetComponent<UIProgressBar>( ).Value, 3 );
		Assert.False( noob.Find( "progBar" ).gameObject.activeSelf );
		Assert.Equal( new Color[] { Color.grey, Color.yellow }, new Color[] { Label( chopper, "nameText" ).Color, Label( noob, "nameText" ).Color } );
		Assert.Equal( new int[] { 0, 1 }, new int[] { chopper.Find( "iconImage" ).GetComponent<PackedSprite>( ).CurFrame, noob.Find( "iconImage" ).GetComponent<PackedSprite>( ).CurFrame } );
		Assert.Empty( Engine.Exceptions );
	}

	static SpriteText Label( Transform row, string name ) => row.Find( name ).GetComponent<SpriteText>( );
	static string Text( Transform row, string name ) => Label( row, name ).Text;

	/// <summary>
	/// Finds a row by its nameText, or returns null when no row has that name.
	/// </summary>
	static Transform Row( UIScrollList list, string name )
	{
		for ( int i = 0; i < list.Count; i++ )
			if ( Text( list.GetItem( i ).transform, "nameText" ) == name )
				return list.GetItem( i ).transform;
		return null;
	}

	[Fact]
	public void MusicAndSoundTogglesAreKeptAndObeyedAndTheScreenSettingsAppliedAgainAtStart( )
	{
		// Starting windowed at 1280x720 fixes what the Resolution button shows first. The finally
		// block restores 960x640 and quality 3 for the tests that follow.
		Screen.SetResolution( 1280, 720, false );
		try
		{
			Boot( );
			Assert.True( Find<MusicControl>( "Music" ).audio.isPlaying && Find<SFXOnOff>( "MenuAmbience" ).audio.isPlaying );
			Press( "MainMenuPanel/Options" );
			// With both toggles off, the flags clear, the label reads Music Off and the music
			// stops at once.
			Press( "Options/MusicToggle" );
			Press( "Options/SfxToggle" );
			Assert.False( OptionsHandler.m_bMusicOn || OptionsHandler.m_bSfxOn );
			Assert.Equal( "Music Off", Find<SpriteText>( "MusicToggle/control_text" ).Text );
			Assert.False( Find<MusicControl>( "Music" ).audio.isPlaying );
			// One frame is stepped after Fullscreen, and Resolution still reads 1280x720. One
			// press moves Resolution to 1366x768 and Quality to Beautiful.
			Press( "Options/Fullscreen" );
			Engine.Step( );
			Assert.Equal( "1280x720", Find<UIButton>( "Options/Resolution" ).Text );
			Press( "Options/Resolution" );
			Assert.Equal( "1366x768", Find<UIButton>( "Options/Resolution" ).Text );
			Press( "Options/Quality" );
			Assert.Equal( "Beautiful", Find<UIButton>( "Options/Quality" ).Text );
			Press( "Options/ApplyRes" );
			// ApplyRes saves music 0, sfx 0, FS 1 and 1366x768 to prefs, and sets quality level 4.
			Assert.Equal( new int[] { 0, 0, 1, 1366, 768 }, Array.ConvertAll( new string[] { "music", "sfx", "FS", "ResX", "ResY" }, k => PlayerPrefs.GetInt( k ) ) );
			Assert.Equal( 4, QualitySettings.GetQualityLevel( ) );

			// The next start: the options as saved, the screen as it was.
			Screen.SetResolution( 960, 640, false );
			// The resolution is changed before the restart, so the check below shows the saved
			// settings being applied at boot.
			Engine.Reset( );
			FreshProcess( );
			Boot( );
			Assert.Equal( new object[] { 1366, 768, true }, new object[] { Screen.width, Screen.height, Screen.fullScreen } );
			Assert.False( OptionsHandler.m_bMusicOn || OptionsHandler.m_bSfxOn );
			Assert.False( Find<MusicControl>( "Music" ).audio.isPlaying || Find<SFXOnOff>( "MenuAmbience" ).audio.isPlaying );
			Press( "MainMenuPanel/Options" );
			// The music toggle starts in state 1, which is off, and one press starts the music
			// again.
			Assert.Equal( 1, Find<UIStateToggleBtn>( "Options/MusicToggle" ).StateNum );
			Press( "Options/MusicToggle" );
			Assert.True( Find<MusicControl>( "Music" ).audio.isPlaying );
			Assert.Empty( Engine.Exceptions );
		}
		finally
		{
			Screen.SetResolution( 960, 640, false );
			QualitySettings.SetQualityLevel( 3 );
		}
	}

	[Fact]
	public void TheFirstPlayShowsTheFirstTutorialAndHowToPlayReturnsToTheMenu( )
	{
		// HowToPlay disables the menu and closes the doors onto the tutorial's first page. Its
		// Back button becomes visible within 2 s.
		MainMenuControl menu = Boot( );
		Press( "MainMenuPanel/HowToPlay" );
		Assert.False( menu.enabled );
		Assert.True( Engine.RunUntil( ( ) => Find<UIButton>( "tutorial/Back" ) != null && !Find<UIButton>( "tutorial/Back" ).IsHidden( ), 2f ) );
		SpriteText text = Find<SpriteText>( "tutorial/tutText" );
		Assert.Equal( "Slice the fish", text.Text );
		Assert.True( ScreenDoorControl.Instance.IsClosed );
		// The moment the tutorial is visible, used later to check that the doors stayed shut at
		// least m_tutorialMinTime.
		float shown = Time.realtimeSinceStartup;
		Press( "tutorial/Next" );	// the doors let taps through once the tutorial is up
		Assert.True( Engine.RunUntil( ( ) => text.Text == "Fill the tray", 2f ) );
		Engine.Run( 1f );
		Press( "tutorial/Prev" );
		Assert.True( Engine.RunUntil( ( ) => text.Text == "Slice the fish", 2f ) );
		Engine.Run( 1f );
		Press( "tutorial/Back" );
		Assert.True( Engine.RunUntil( ( ) => ScreenDoorControl.Instance.m_tutorialPanelMgr.CurrentPanel == null, 2f ) );	// opening
		// Back ends the tutorial no sooner than its minimum time after it was shown.
		Assert.True( Time.realtimeSinceStartup - shown >= ScreenDoorControl.Instance.m_tutorialMinTime );
		Assert.True( Engine.RunUntil( ( ) => Current( menu.m_menuPanelMgr ) == "MainMenuPanel" && DoorsOpen( ), 3f ) );
		Assert.True( menu.enabled );

		// The first game's doors show the first page, and open no sooner than its minimum time.
		Assert.True( Engine.RunUntil( MenuUsable, 2f ) );
		// The first Chop play shows page one on the closed doors and stores 1 in SC_LastTutorial.
		// The doors open between the minimum time and 1.5 s later, and PlayChop is loaded.
		Press( "MainMenuPanel/PlaySushiChop" );
		Assert.True( Engine.RunUntil( ( ) => ScreenDoorControl.Instance.m_tutorialPanelMgr.CurrentPanel != null, 2f ) );
		shown = Time.realtimeSinceStartup;
		Assert.Equal( "Slice the fish", text.Text );
		Assert.Equal( 1, PlayerPrefs.GetInt( "SC_LastTutorial" ) );
		Assert.True( Engine.RunUntil( ( ) => ScreenDoorControl.Instance.m_tutorialPanelMgr.CurrentPanel == null, 4f ) );	// opening
		Assert.InRange( Time.realtimeSinceStartup - shown, ScreenDoorControl.Instance.m_tutorialMinTime, 1.5f );
		Assert.True( Loaded( "PlayChop" ) );
		Assert.Empty( Engine.Exceptions );
	}
}
