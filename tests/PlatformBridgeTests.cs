/*
 * Checks the Windows Store and Xbox Live bridges by putting lambdas into their static host-hook
 * delegates and recording what reaches them. It also checks the Android back key over a
 * UIPanelManager and the keep and destroy filters that JALVANEXPlatformHandler reads from
 * build-settings text. The hooks and the back-key gate are static and shared by every test, so
 * Dispose clears each one before the base cleanup. Kept builds a handler, runs one frame and
 * reports whether its GameObject survived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The Windows Store and Xbox Live host bridges, the Android back key and the per-platform object filter.
public class PlatformBridgeTests : GameTest
{
	public PlatformBridgeTests( )
	{
		JALVANEXPlayer.Instance.SetLocalPlayer( null );
	}

	public override void Dispose( )
	{
		// A hook left set would send a later test's calls into a lambda that still captures this
		// test's locals.
		JALVANEXMetroBridge._AskForReview = null;
		JALVANEXMetroBridge._ClearTile = JALVANEXMetroBridge._ClearBadge = JALVANEXMetroBridge._BuyUnlockFull = null;
		JALVANEXMetroBridge._AddTileNotification = null;
		JALVANEXMetroBridge._UpdateBadgeNumber = JALVANEXMetroBridge._UpdateBadgeGlyph = null;
		JALVANEXMetroBridge._ShowYesNoPopup = null;
		JALVANEXMetroBridge._GetSnapMode = null;
		RRGXBoxLiveBridge._LiveSignin = RRGXBoxLiveBridge._GetOffers = RRGXBoxLiveBridge.OnSignoutSuccess = null;
		RRGXBoxLiveBridge._UnlockAchievement = null;
		RRGXBoxLiveBridge._SubmitScore = null;
		RRGXBoxLiveBridge._BuyOffer = RRGXBoxLiveBridge.OnSigninFail = null;
		// The back-key test turns this static gate off at times; it is restored to on for the next
		// test.
		AndroidBackButtonEnabler.backEnabled = true;
		OnscreenLog.m_bEnableLog = false;
		base.Dispose( );
	}

	[Fact]
	public void TheReviewPromptIsThrottledByAsksHoursAndTheStopVersion( )
	{
		int asks = 0;
		JALVANEXMetroBridge._AskForReview = ( title, desc, done ) => asks++;
		JALVANEXMetroBridge bridge = JALVANEXMetroBridge.Instance;
		KapiNode data = JALVANEXPlayer.Instance.PlayerData;
		// With a 24-hour gap and a skip value of 2, only the first of four calls in a row prompts;
		// the rest fall inside the gap.
		for ( int i = 0; i < 4; i++ )
			bridge.ShowAskForReview( "Rate us", "Please", 24, 2, null );
		Assert.Equal( 1, asks );
		Assert.Equal( -1, data["revReqSkipped"].AsInt( ) );

		// The time is stored as text in the current culture's format. Putting it 25 hours back
		// clears the 24-hour gap, so the next call prompts and revReqSkipped becomes 2, the fourth
		// argument.
		data["revReqLast"].SetValue( DateTime.Now.AddHours( -25 ).ToString( ) );
		bridge.ShowAskForReview( "Rate us", "Please", 24, 2, null );
		Assert.Equal( 2, asks );
		Assert.Equal( 2, data["revReqSkipped"].AsInt( ) );

		// The stop version of the running build keeps the schedule as it is.
		data["revReqStopVer"].SetValue( JALVANEXMiscTools.GetBundleVersion( ) );
		bridge.ShowAskForReview( "Rate us", "Please", 24, 2, null );
		Assert.Equal( 2, data["revReqSkipped"].AsInt( ) );

		// With no host hook a due ask is used up without a prompt.
		data["revReqStopVer"].SetValue( "" );
		// All three keys are reset so that the next ask is due again.
		data["revReqSkipped"].SetValue( 0 );
		data["revReqLast"].SetValue( "" );
		JALVANEXMetroBridge._AskForReview = null;
		bridge.ShowAskForReview( "Rate us", "Please", 24, 2, null );
		Assert.Equal( 2, asks );
		// The count went from 0 to 2, the same value a prompted ask leaves, although the hook was
		// never called.
		Assert.Equal( 2, data["revReqSkipped"].AsInt( ) );
	}

	[Fact]
	public void TilesBadgesPopupsAndSnapModeGoThroughTheHostHooks( )
	{
		JALVANEXMetroBridge bridge = JALVANEXMetroBridge.Instance;
		string log = Logs.Of( ( ) =>
		{
			bridge.ClearTile( );
			bridge.AddTileNotification( null );
			bridge.ClearBadge( );
			bridge.UpdateBadgeNumber( 3 );
			bridge.ShowYesNoPopup( "Quit?", "", null, null );
		} );
		// Splitting on the message gives one more piece than there are matches, so the message was
		// logged twice across the five unhooked calls.
		Assert.Equal( 2, log.Split( "JALVANEXMetro Bridge not initialized" ).Length - 1 );
		Assert.Equal( JALVANEXMetroBridge.eSnapMode.Full, bridge.GetSnapMode( ) );

		List<string> host = new List<string>( );
		JALVANEXMetroBridge._ClearTile = ( ) => host.Add( "clear tile" );
		JALVANEXMetroBridge._AddTileNotification = info => host.Add( "tile " + info.tag + ": " + info.text[0] );
		JALVANEXMetroBridge._ClearBadge = ( ) => host.Add( "clear badge" );
		JALVANEXMetroBridge._UpdateBadgeNumber = n => host.Add( "badge " + n );
		JALVANEXMetroBridge._UpdateBadgeGlyph = g => host.Add( "glyph " + g );
		// The popup hook calls the fourth argument, the yes action, at once, which is what sets
		// quit.
		JALVANEXMetroBridge._ShowYesNoPopup = ( title, desc, no, yes ) => { host.Add( "ask " + title ); yes( ); };
		JALVANEXMetroBridge._GetSnapMode = ( ) => 2;
		bridge.ClearTile( );
		bridge.AddTileNotification( new JALVANEXMetroBridge.TileNotifyInfo( new[] { "Best: 120" }, "score", 60 ) );
		bridge.UpdateBadgeNumber( 3 );
		bridge.UpdateBadgeGlyph( JALVANEXMetroBridge.eGlyphValue.Playing );
		bridge.ClearBadge( );
		bool quit = false;
		bridge.ShowYesNoPopup( "Quit?", "", null, ( ) => quit = true );
		// The badge glyph arrives at the hook as a number, while the tile reaches it as its info
		// object.
		Assert.Equal( new[] { "clear tile", "tile score: Best: 120", "badge 3", "glyph 8", "clear badge", "ask Quit?" }, host );
		Assert.True( quit );

		// The host reports a new orientation; the handler reads the snap mode it gives.
		JALVANEXMetroBridge.eSnapMode seen = JALVANEXMetroBridge.eSnapMode.Invalid;
		// The handler ignores the orientation value; it reads the snap mode from the hook, which
		// answers 2 and so gives Snapped.
		bridge.OnOrientationChanged = o => seen = bridge.GetSnapMode( );
		bridge.OnOrientationChanged( 1 );
		Assert.Equal( JALVANEXMetroBridge.eSnapMode.Snapped, seen );
	}

	[Fact]
	public void TheLicenceAlwaysReadsFullAndShowsTheDebugNoticeForFiveSeconds( )
	{
		JALVANEXMetroBridge bridge = JALVANEXMetroBridge.Instance;
		int buys = 0, changes = 0;
		JALVANEXMetroBridge._BuyUnlockFull = ( ) => buys++;
		bridge.OnTrialLicenseChangedEvent = ( ) => changes++;
		string log = Logs.Of( ( ) =>
		{
			Assert.Equal( JALVANEXMetroBridge.eLicenseState.Full, bridge.LicenseState );
			Assert.Equal( JALVANEXMetroBridge.eLicenseState.Full, bridge.LicenseState );
		} );
		// Reading the licence twice logs the debug notice once, and doing so turns the onscreen
		// log on.
		Assert.Equal( "[Onscreen] DEBUG LICENSE: Using debug license! 0\n", log );
		Assert.True( OnscreenLog.m_bEnableLog );
		// The log stays on at 4.9 s and is off by 5.1 s.
		Engine.Run( 4.9f );
		Assert.True( OnscreenLog.m_bEnableLog );
		Engine.Run( 0.2f );
		Assert.False( OnscreenLog.m_bEnableLog );

		bridge.BuyUnlockFull( );
		Assert.Equal( 1, buys );
		// Buying only calls the host hook; it raises no trial-licence change and writes no
		// DEBUG_LICENSE preference.
		Assert.Equal( 0, changes );
		Assert.False( PlayerPrefs.HasKey( "DEBUG_LICENSE" ) );
	}

	[Fact]
	public void XboxSignInThenAchievementsAndScoresGoStraightToTheHost( )
	{
		RRGXBoxLiveBridge live = RRGXBoxLiveBridge.Instance;
		live.SignIn( );
		// Without a sign-in hook, SignIn leaves the status Offline.
		Assert.Equal( RRGXBoxLiveBridge.eSigninState.Offline, live.Status );

		List<string> host = new List<string>( );
		RRGXBoxLiveBridge._LiveSignin = ( ) => host.Add( "sign in" );
		RRGXBoxLiveBridge._GetOffers = ( ) => host.Add( "offers" );
		RRGXBoxLiveBridge._UnlockAchievement = id => host.Add( "achievement " + id );
		RRGXBoxLiveBridge._SubmitScore = ( lb, agg, score, done ) => { host.Add( "score " + lb + " " + agg + " " + score ); done( ); };
		live.SignIn( );
		Assert.Equal( RRGXBoxLiveBridge.eSigninState.SigningIn, live.Status );
		live.UnlockAchievement( 3 );
		// A null second argument records the gamer tag but leaves the status Offline; the call
		// with "x1" signs in.
		live._OnSignedIn( "Kai", null );
		Assert.Equal( RRGXBoxLiveBridge.eSigninState.Offline, live.Status );
		Assert.Equal( "Kai", live.GamerTag );
		live._OnSignedIn( "Kai", "x1" );
		Assert.True( live.IsSignedIn );

		// The licence never reads Trial, so nothing is queued or withheld.
		live._ReceiveAchievements( new List<RRGXBoxLiveBridge.Achievement> { new RRGXBoxLiveBridge.Achievement { id = 3 } } );
		live.UnlockAchievement( 3 );
		int done = 0;
		live.SubmitScore( 7, RRGXBoxLiveBridge.LeaderboardAggregation.Max, 120, ( ) => done++ );
		// The host sees an offers request the test never made, and achievement 3 only once across
		// the two unlocks.
		Assert.Equal( new[] { "sign in", "offers", "achievement 3", "score 7 Max 120" }, host );
		Assert.Empty( live.m_pendingTrialAchievements );
		Assert.Equal( 1, done );

		string failed = null;
		// The handler reads Status when it is raised, so the Error state is already set before
		// OnSigninFail fires.
		RRGXBoxLiveBridge.OnSigninFail = err => failed = err + ":" + live.Status;
		live._OnLiveSigninError( "no network" );
		Assert.Equal( "no network:Error", failed );
	}

	[Fact]
	public void AnXboxOfferIsBoughtThroughTheHostAndTheProfilePictureFollowsSignInAndOut( )
	{
		RRGXBoxLiveBridge live = RRGXBoxLiveBridge.Instance;
		live._OnSignedIn( "Kai", "x1" );
		JALVANEXXboxLiveOffer unlock = new JALVANEXXboxLiveOffer( "full" );
		Assert.False( unlock.IsPurchased( ) );
		string bought = null, result = null;
		RRGXBoxLiveBridge._BuyOffer = id => bought = id;
		unlock.Purchase( );
		Assert.Equal( "full", bought );
		Action<string> onBought = err => result = err;
		RRGXBoxLiveBridge.OnBuyOfferComplete += onBought;
		try
		{
			live._OnBuyOfferComplete( "" );
			// An offer with numPurchased 1 reads as bought, one left at its default does not, and
			// an id missing from the list gives no offer info.
			live._ReceiveOffers( new List<RRGXBoxLiveBridge.Offer> { new RRGXBoxLiveBridge.Offer { offerId = "full", numPurchased = 1 }, new RRGXBoxLiveBridge.Offer { offerId = "coins" } } );
		}
		finally { RRGXBoxLiveBridge.OnBuyOfferComplete -= onBought; }
		Assert.Equal( "", result );
		Assert.True( unlock.IsPurchased( ) );
		Assert.False( new JALVANEXXboxLiveOffer( "coins" ).IsPurchased( ) );
		Assert.Null( new JALVANEXXboxLiveOffer( "pack" ).GetOfferInfo( ) );

		byte[] png = new byte[32];
		// A minimal file whose loaded texture reports a width of 48, which the test then checks.
		png[1] = (byte)'P'; png[2] = (byte)'N'; png[3] = (byte)'G'; png[19] = 48; png[23] = 48;
		File.WriteAllBytes( Path.Combine( m_dataPath, "pic.png" ), png );
		GameObject pic = new GameObject( "gamerpic" );
		Texture blank = new Texture2D( 4, 4 );
		pic.AddComponent<MeshRenderer>( ).sharedMaterial = new Material( (Shader)null ) { mainTexture = blank };
		WWWTexture tex = pic.AddComponent<WWWTexture>( );
		pic.AddComponent<RRGXBoxLiveProfilePic>( );
		// One frame lets the new components start before the profile arrives.
		Engine.Step( );
		live._ReceiveProfile( new RRGXBoxLiveBridge.UserProfile { GamerPictureUrl = "file://" + Path.Combine( m_dataPath, "pic.png" ) } );
		Engine.Step( );
		Assert.Equal( 48, tex.RemoteTexture.width );
		Assert.Same( tex.RemoteTexture, pic.renderer.material.mainTexture );

		// Signing out puts the original blank texture back, clears the purchase and returns the
		// status to Offline.
		RRGXBoxLiveBridge.OnSignoutSuccess( );
		Assert.Same( blank, pic.renderer.material.mainTexture );
		Assert.False( unlock.IsPurchased( ) );
		Assert.Equal( RRGXBoxLiveBridge.eSigninState.Offline, live.Status );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void TheBackKeyPressesTheChosenButtonOrStepsTheNewestPanelBack( )
	{
		UIPanelManager menus = null;
		UIPanel first = null, second = null;
		BackKeyTarget target = null;
		Engine.Build( ( ) =>
		{
			menus = new GameObject( "menus" ).AddComponent<UIPanelManager>( );
			first = Panel( menus, "first" );
			second = Panel( menus, "second" );
			menus.initialPanel = first;
			target = new GameObject( "target" ).AddComponent<BackKeyTarget>( );
			UIButton quit = MenuScenes.Button( "quit", null, target, "OnBack" );
			first.gameObject.AddComponent<AndroidBackButtonEnabler>( ).m_buttonToPress = quit;
			second.gameObject.AddComponent<AndroidBackButtonEnabler>( );
		} );
		// Half a second lets the initial panel finish coming in before any key is sent.
		Engine.Run( 0.5f );
		AndroidBackButtonEnabler.backEnabled = false;
		// Even with the gate off, the first panel's chosen button is pressed by Escape.
		Key( KeyCode.Escape );
		Assert.Equal( 1, target.m_presses );

		// The newest panel's key waits out its transition, then the gate, then steps back.
		AndroidBackButtonEnabler.backEnabled = true;
		menus.BringIn( "second" );
		// This press falls within the second panel's transition, and no press counts there.
		Key( KeyCode.Escape );
		Engine.Run( 0.5f );
		AndroidBackButtonEnabler.backEnabled = false;
		// With the gate off, the newest panel stays; with it on, the next Escape steps back to the
		// first panel without pressing its button.
		Key( KeyCode.Escape );
		Assert.Same( second, menus.CurrentPanel );
		AndroidBackButtonEnabler.backEnabled = true;
		Key( KeyCode.Escape );
		Assert.Same( first, menus.CurrentPanel );
		Assert.Equal( 1, target.m_presses );

		Engine.Run( 0.5f );
		menus.BringIn( "second" );
		Engine.Run( 0.5f );
		// With m_useDismiss set, Escape dismisses the panel instead of stepping back, which leaves
		// the manager with no current panel.
		second.GetComponent<AndroidBackButtonEnabler>( ).m_useDismiss = true;
		Key( KeyCode.Escape );
		Assert.Null( menus.CurrentPanel );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void APlatformHandlerKeepsItsObjectByTheBuildSettingsAndTheDevicesMaker( )
	{
		// Settings are key=value lines with a comment line; MartazKey is present but empty, and
		// premium is absent.
		BuildSettings( "# test build\nazas=1\ndisttag=sg\nMartazKey=\n" );
		try
		{
			// Taken together, these four cases show that "!^" matches the non-empty disttag "sg"
			// but not the empty MartazKey, that a key missing from the settings such as premium
			// matches nothing, and that a keep list with no match destroys the object.
			Assert.False( Kept( h => h.m_destroyFilters = new[] { Filter( "azas", "1" ) } ) );
			Assert.True( Kept( h => h.m_destroyFilters = new[] { Filter( "MartazKey", "!^" ), Filter( "premium", "5" ) } ) );
			Assert.False( Kept( h => h.m_keepFilters = new[] { Filter( "disttag", "pellara" ), Filter( "MartazKey", "!^" ) } ) );
			Assert.True( Kept( h => h.m_keepFilters = new[] { Filter( "disttag", "pellara" ), Filter( "disttag", "!^" ) } ) );

			// An unknown maker counts as Android; "Amazon" as Amazon.
			Assert.False( Kept( h => h.m_Android = false ) );
			AndroidJavaObject.Answers["MANUFACTURER"] = "Amazon";
			Assert.True( Kept( h => h.m_Android = false ) );
			Assert.False( Kept( h => h.m_Amazon = false ) );
		}
		finally
		{
			// Both overrides are undone even if an assertion fails, so later tests see the default
			// maker and settings.
			AndroidJavaObject.Answers.Remove( "MANUFACTURER" );
			BuildSettings( null );
		}
		// With the settings reset, static initialization no longer logs the missing-config
		// message, and azas reads empty.
		Assert.DoesNotContain( "No cross platform config found", Logs.Of( JALVANEXCrossPlatformCfg.StaticInitialize ) );
		Assert.Equal( "", JALVANEXCrossPlatformCfg.GetValue( "azas" ) );
	}

	static UIPanel Panel( UIPanelManager manager, string name )
	{
		UIPanel panel = new GameObject( name ).AddComponent<UIPanel>( );
		panel.transform.parent = manager.transform;
		return panel;
	}

	static JALVANEXPlatformHandler.Filter Filter( string key, string value )
	{
		return new JALVANEXPlatformHandler.Filter { m_key = key, m_value = value };
	}

	static bool Kept( Action<JALVANEXPlatformHandler> setup )
	{
		GameObject go = new GameObject( "platform only" );
		// The setup runs inside Build before the handler's first frame, and one Step gives the
		// handler its chance to destroy the object; a destroyed Unity object compares equal to
		// null.
		Engine.Build( ( ) => setup( go.AddComponent<JALVANEXPlatformHandler>( ) ) );
		Engine.Step( );
		return go != null;
	}
}

// What a back-key button calls.
public class BackKeyTarget : MonoBehaviour
{
	public int m_presses;

	/// <summary>
	/// Reached by name, as "OnBack" is passed to MenuScenes.Button together with this target; each
	/// call adds one to m_presses.
	/// </summary>
	void OnBack( )
	{
		m_presses++;
	}
}
