using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

// A fresh start (the game's start-up not yet run) with the player, wallet and scenes; the config, games and
// DLC hosts point at a server on this machine answering each path from m_files, else with nothing.
public abstract class PartnerTest : GameTest
{
	static readonly string[] kHosts = { "svc.game-config.example", "alt.game-config.example", "www.games-service.example" };
	protected readonly Dictionary<string, string> m_files = new Dictionary<string, string>( );
	protected readonly LocalServer m_server;

	protected PartnerTest( )
	{
		JALVANEXPlayer.Instance.SetLocalPlayer( null );
		JALVANEXCurrency.SetupCurrencies( new[] { "Coins" } );
		JALVANEXCurrency.CreateInstance( );
		Scenes.Register( );
		m_server = new LocalServer( ( req, body ) => { lock ( m_files ) return m_files.ContainsKey( req.Url.AbsolutePath ) ? m_files[req.Url.AbsolutePath] : ""; } );
		foreach ( string host in kHosts )
			WWW.Hosts[host] = new Uri( m_server.Url ).Authority;
	}

	public override void Dispose( )
	{
		foreach ( string host in kHosts )
			WWW.Hosts.Remove( host );
		m_server.Dispose( );
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Bundle( "com.quameren.game" );
		BuildSettings( null );
		base.Dispose( );
	}

	// The installed package's name, read afresh (the game keeps its first answer).
	protected static void Bundle( string id )
	{
		AndroidJavaObject.Answers["packageName"] = id;
		typeof( JALVANEXMiscTools ).GetField( "ms_bundleID", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
	}
}

// Interstitials, the banner and the remove-ads promo of AdManager, the offer walls, and Skillz tournaments.
public class AdsTests : PartnerTest
{
	static readonly string[] kWeights = { "fullscreenPercMobclix", "fullscreenPercPlayhaven", "fullscreenPercRemoveAds", "fullscerenPercW3i",
		"fullscreenPercAppFlood", "fullscreenPercAppLovin", "bannerMobclixPerc", "bannerAppLovinPerc", "bannerJALVANEXPerc" };

	// The ad manager starting with the settings an earlier config saved: these weights, the rest 0.
	static void Ads( int plays, int bannerLoading, params object[] weights )
	{
		foreach ( string key in kWeights )
			PlayerPrefs.SetFloat( key, 0f );
		for ( int i = 0; i < weights.Length; i += 2 )
			PlayerPrefs.SetFloat( (string)weights[i], Convert.ToSingle( weights[i + 1] ) );
		PlayerPrefs.SetInt( "playsBeforeFullscreen", plays );
		PlayerPrefs.SetInt( "bUseBanner", 1 );
		PlayerPrefs.SetInt( "bUseBannerLoading", bannerLoading );
		AdManager.StaticDestroy( );
		AdManager.ReassertHideBanner( );
		Engine.Step( );
		AdManager.CreateInstance( );
		Engine.Step( );
	}

	[Fact]
	public void AfterThePlaysBeforeItTheInterstitialComesFromTheWeightedNetworksAndTheGameGoesOnOnce( )
	{
		Ads( 2, 1, "fullscerenPercW3i", 1, "fullscreenPercAppLovin", 3 );
		UnityEngine.Random.seed = 1;
		int goneOn = 0, w3i = 0, appLovin = 0;
		for ( int i = 0; i < 30; i++ )
		{
			string log = Logs.Of( ( ) => AdManager.NotifyQuitRestart( ( ) => goneOn++ ) );
			w3i += log.Contains( "W3i: showFeaturedOffer" ) ? 1 : 0;
			appLovin += log.Contains( "AppLovin: ShowInterstitial" ) ? 1 : 0;
			Assert.Equal( i + 1, goneOn );
			Assert.Equal( ( i + 1 ) % 3, PlayerPrefs.GetInt( "NumPlays" ) );
		}
		Assert.Equal( 10, w3i + appLovin );		// every third play
		Assert.InRange( w3i, 1, 4 );

		// PlayHaven's end-of-level content: each time the game goes on once its request has ended.
		PlayerPrefs.SetInt( "bUseChartboost", 0 );
		Ads( 0, 1, "fullscreenPercPlayhaven", 1 );
		UnityEngine.Object.Instantiate( Resources.Load( "PlayHavenManager" ) );
		for ( int i = 31; i <= 32; i++ )
		{
			Assert.Contains( "PlayHaven: ContentRequest level_complete", Logs.Of( ( ) => AdManager.NotifyQuitRestart( ( ) => goneOn++ ) ) );
			Assert.Equal( i - 1, goneOn );
			Engine.Run( 0.1f );
			Assert.Equal( i, goneOn );
		}
		AdManager.bUseChartboost = true;
		Assert.Empty( Engine.Exceptions );
	}

	// Ads bought while the remove-ads promo is up close it as "no thanks" does; the button then does nothing more.
	// A "no thanks" closes it, and it comes up and closes again on the next ad.
	[Fact]
	public void AdsBoughtWhileTheRemoveAdsPromoIsUpCloseItAndTheGameGoesOnOnce( )
	{
		Ads( 0, 1, "fullscreenPercRemoveAds", 1 );
		MenuNoAdsAd promo = null;
		Engine.Build( ( ) =>
		{
			Build.Add<UIManager>( "UI" );
			promo = Build.Add<MenuNoAdsAd>( "NoAdsAd" );
			promo.m_panelMgr = BootScenes.Panels( "NoAdsPanels", promo.transform, "NoAds" );
			promo.m_noButton = MenuScenes.Button( "No", promo.transform, promo, "OnNoThanks" );
			Build.Fill( promo ).m_camera.enabled = false;
		} );
		int goneOn = 0;
		AdManager.NotifyQuitRestart( ( ) => goneOn++ );
		Tap( promo.m_noButton );
		Assert.Equal( 1, goneOn );
		Assert.DoesNotContain( "hideBanner", Logs.Of( ( ) => Engine.Run( 0.2f ) ) );	// its camera off, the banner left alone
		AdManager.NotifyQuitRestart( ( ) => goneOn++ );
		Engine.Run( 0.5f );
		Assert.Equal( 1, goneOn );
		AdManager.Instance.DisableAds( );
		Engine.Step( );
		Assert.Equal( 2, goneOn );
		Tap( promo.m_noButton );
		Assert.Equal( 2, goneOn );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void NoAdsAfterAPurchaseOnTheHDBuildOrForPremium( )
	{
		Ads( 0, 1, "fullscreenPercAppLovin", 1, "bannerJALVANEXPerc", 1 );
		AdManager ads = AdManager.Instance;
		Assert.False( ads.AdsDisabled );
		Action[] offs = { ( ) => ads.DisableAds( ), ( ) => Bundle( "com.quameren.gameHD" ), ( ) => BuildSettings( "premium=5\n" ) };
		foreach ( Action off in offs )
		{
			JALVANEXPlayer.Instance.PlayerExtra["AdsDisabled"].SetValue( 0 );
			Bundle( "com.quameren.game" );
			BuildSettings( null );
			off( );
			Assert.True( ads.AdsDisabled );
			int goneOn = 0;
			string log = Logs.Of( ( ) =>
			{
				AdManager.NotifyQuitRestart( ( ) => goneOn++ );
				AdManager.NotifyEndScreen( );
				AdManager.NotifyPause( );
				ads.NotifyMainMenu( );
				Engine.Run( 0.5f );
			} );
			Assert.Equal( 1, goneOn );
			Assert.DoesNotContain( "AppLovin: Show", log );
			Assert.DoesNotContain( "JALVANEXBanner: show", log );
			Assert.Equal( 0, PlayerPrefs.GetInt( "NumPlays" ) + PlayerPrefs.GetInt( "numMainMenu" ) );
		}
	}

	[Fact]
	public void TheBannerShowsByItsWeightsDuringPauseLoadingAndTheEndScreen( )
	{
		Ads( 0, 1, "bannerJALVANEXPerc", 1 );
		GameObject banner = JALVANEXBanner.Instance.gameObject;
		Func<Action, string> frame = notify => Logs.Of( ( ) => { notify( ); Engine.Step( ); } );
		Assert.Contains( "JALVANEXBanner: show", frame( AdManager.NotifyPause ) );
		Assert.True( banner.activeSelf );
		Assert.Contains( "AdManager: hiding banner", frame( AdManager.NotifyUnpause ) );
		Assert.False( banner.activeSelf );
		frame( AdManager.NotifyLoadingScreen );
		frame( AdManager.NotifyLoadingScreenDone );
		Assert.True( banner.activeSelf );			// until the loading screen is gone, four frames on
		Engine.Run( 0.15f );
		Assert.False( banner.activeSelf );
		frame( AdManager.NotifyEndScreen );
		Assert.True( banner.activeSelf );
		Assert.Equal( 16, banner.layer );

		// Weighted to AppLovin and not shown while loading: the pause shows nothing, the end screen AppLovin.
		Ads( 0, 0, "bannerAppLovinPerc", 1 );
		Assert.False( banner.activeSelf );
		Assert.DoesNotContain( "Show", frame( AdManager.NotifyPause ) );
		string log = frame( AdManager.NotifyEndScreen );
		Assert.Contains( "AppLovin: ShowAd", log );
		Assert.DoesNotContain( "JALVANEXBanner: show", log );
	}

	[Fact]
	public void EachOfferWallOpensAndEachRewardReachesTheWalletOnce( )
	{
		AdManager.bW3iOfferwall = false;
		typeof( CoinsUIManager ).GetField( "bTapjoyInited", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, false );
		m_files["/cfg.3.0a.xml"] = "<data><data/><currency><item id=\"sushichop_0_1000\" price=\"$0.99\" desc=\"1,000\"/></currency></data>";
		UnityEngine.Object.Instantiate( Resources.Load( "PlayHavenManager" ) );
		JALVANEXCurrencyIAPManager.Instance.InitIAPList( );
		CoinsUIManager shop = new GameObject( "CoinsUI" ).AddComponent<CoinsUIManager>( );
		UIButton free = MenuScenes.Button( "GetFreeCurrency", null, shop, "GetFreeCurrency" );		// the store's free coins button
		Assert.True( Engine.RunUntil( ( ) => JALVANEXCurrencyIAPManager.Instance.m_idToInfo.ContainsKey( "sushichop_0_1000" ), 2f ) );

		string log = Logs.Of( ( ) => Tap( free ) );
		Assert.Contains( "TapjoyAndroid.init YOUR_TAPJOY_APP_ID", log );
		Assert.Contains( "TapjoyAndroid.showOffers", log );
		TapjoyAndroidManager.RaiseUpdatePoints( 40 );
		Assert.Equal( 0, Coins );					// the points are spent first
		TapjoyAndroidManager.RaiseSpendPointsResponse( "0" );
		Assert.Equal( 40, Coins );
		Assert.True( EtceteraAndroidManager.Answer( "OK" ) );

		Engine.Run( 3.1f );						// a request within 3 s is ignored
		AdManager.bW3iOfferwall = true;				// as the config's bW3iOfferwall sets it
		Assert.Contains( "W3i: showOfferWall", Logs.Of( ( ) => Tap( free ) ) );
		AdManager.bW3iOfferwall = false;
		W3iAndroidManager.RaiseRedeem( new List<W3iBalance> { new W3iBalance { amount = "25" }, new W3iBalance { amount = "x" } } );
		Assert.Equal( 65, Coins );

		MartazManager.RaiseGotReward( 2, 15 );
		Assert.Equal( 95, Coins );
		Assert.True( EtceteraAndroidManager.Answer( "OK" ) );
		PlayHavenManager.RaiseRewardGiven( 1, new PlayHaven.Reward { name = "coins", quantity = 5 } );
		PlayHavenManager.RaiseRewardGiven( 2, new PlayHaven.Reward { name = "gems", quantity = 5 } );
		Assert.Equal( 100, Coins );
		Assert.Null( EtceteraAndroidManager.OpenAlertButtons );

		// A refunded pack takes its coins back; a refund of an unknown product takes nothing.
		GoogleIABManager.RaiseQueryInventorySucceeded( new List<GooglePurchase> {
			new GooglePurchase { productId = "sushichop_0_1000", purchaseState = GooglePurchase.GooglePurchaseState.Refunded },
			new GooglePurchase { productId = "other", purchaseState = GooglePurchase.GooglePurchaseState.Refunded } }, new List<GoogleSkuInfo>( ) );
		Assert.Equal( -900, Coins );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void ATournamentKeepsItsTimeLimitStartingWaveAndRandomnessThenReportsItsScore( )
	{
		Engine.RegisterScene( "MainMenu", ( ) => new GameObject( "MainMenu" ) );
		Engine.LoadNow( "sliding_screen", true );
		MainMenuControl menu = null;
		Engine.Build( ( ) =>
		{
			new GameObject( "UI" ).AddComponent<UIManager>( );
			menu = Build.Add<MainMenuControl>( "MainMenuControl" );
			menu.m_menuPanelMgr = BootScenes.Panels( "Menus", menu.transform, "MainMenuPanel" );
			menu.m_skillzIsNew = Build.Obj( "SkillzIsNew", menu.transform );
		} );
		Engine.Run( 1.5f );
		string log = Logs.Of( ( ) => { Tap( MenuScenes.Button( "OnSkillz", null, menu, "OnSkillz" ) ); Engine.Step( ); } );
		Assert.Contains( "Skillz: StartSkillzActivity", log );
		Assert.True( JALVANEXPlayer.Instance.PlayerData["SkillzPressed"].AsBool( ) );
		Assert.True( menu.m_skillzIsNew == null );

		// The SDK hands the match to the delegate.
		new GameObject( "SkillzDelegate" ).AddComponent<SkillzDelegate>( ).receiveSkillzMessage( "mode=0&time_limit=20&starting_wave=3" );
		Assert.True( Engine.RunUntil( ( ) => GameManager.Instance != null && GameManager.Instance.m_ruleMgr != null, 2f ) );
		float start = Time.time;
		Engine.Run( 1f );
		Assert.InRange( GameManager.Instance.SkillzTimer, 18.5f, 19.5f );
		Assert.Equal( 4, GameManager.Instance.m_ruleMgr.m_currWave );		// three waves skipped past the first
		Assert.Equal( Vector3.zero, HUDManager.Instance.m_restartButton.transform.localScale );
		Skillz.Random.SetSeed( 5 );
		float[] draws = { RandomManager.Range( 0f, 10f ), RandomManager.value, RandomManager.Range( 0, 100 ), RandomManager.onUnitSphere.x };
		Skillz.Random.SetSeed( 5 );
		Assert.Equal( new[] { Skillz.Random.Range( 0f, 10f ), Skillz.Random.Value( ), Skillz.Random.Range( 0, 100 ), Skillz.Random.OnUnitSphere( ).x }, draws );

		GameManager.Instance.DebugSetScore( 1234 );
		log = Logs.Of( ( ) => Assert.True( Engine.RunUntil( ( ) => Application.loadedLevelName == "MainMenu", 30f ) ) );
		Assert.InRange( Time.time - start, 20f, 30f );
		Assert.Contains( "Skillz: ReportFinalScore score=1234", log );
		Assert.False( SkillzDelegate.IsSkillzGame );
		UnityEngine.Random.seed = 6;
		float roll = RandomManager.value;	// the engine's stream again
		UnityEngine.Random.seed = 6;
		Assert.Equal( UnityEngine.Random.value, roll );

		// The next game outside a tournament starts at its first wave.
		Engine.LoadNow( "PlayKids" );
		Engine.Run( 2f );
		Assert.Equal( 1, GameManager.Instance.m_ruleMgr.m_currWave );
		Assert.Empty( Engine.Exceptions );
	}
}
