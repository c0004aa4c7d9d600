using System;
using UnityEngine;
using Xunit;

// Play from the main menu's Sushi Chop button: the HUD, its pause and results, the weapon menu and
// the last chance.
public class HudTests : MenuTest
{
	// The Chop round up to its weapon menu, the doors open.
	static MenuWeaponSelect ToWeapons( )
	{
		Press( "MainMenuPanel/PlaySushiChop" );
		Assert.True( Engine.RunUntil( ( ) => Loaded( "PlayChop" ) && HUDManager.Exists( ) && DoorsOpen( ), 5f ) );
		return Find<MenuWeaponSelect>( "WeaponSelect" );
	}

	static HUDManager Play( )
	{
		ToWeapons( );
		return Choose( );
	}

	static HUDManager Choose( )
	{
		Press( "StandardButton" );
		Press( "Confirm" );
		return HUDManager.Instance;
	}

	static void Fail( int times )
	{
		for ( int i = 0; i < times; i++ )
			YoureFired.ReportFuckup( );
	}

	[Fact]
	public void TheHudFollowsTheScoreCoinsTrayTimerAndPowerup( )
	{
		Boot( );
		HUDManager hud = Play( );
		GameManager gm = GameManager.Instance;
		Assert.Equal( "PlayingHUD", Current( hud.m_panelMgr ) );
		Assert.Equal( new bool[] { false, true, true, true }, Array.ConvertAll( hud.m_BadFishIcons, i => i.activeSelf ) );	// three lives
		gm.AddScore( 150 );
		gm.AddCoins( 7 );
		Engine.Step( );
		Assert.Equal( new string[] { "150", "7" }, new string[] { hud.m_scoreLabel.Text, hud.m_coinsLabel.Text } );

		Assert.True( Engine.RunUntil( ( ) => gm.m_activeTray != null && gm.m_activeTray.IsReady, 10f ) );
		Engine.Run( 1f );
		Assert.True( hud.m_trayTimer.gameObject.activeSelf );
		Assert.InRange( hud.m_trayTimer.Value, 0.5f, 0.99f );
		Assert.Equal( gm.m_activeTray.TimeLeftRatio, hud.m_trayTimer.Value );
		Assert.True( hud.m_timerScrollBarAnimator.m_isActive );	// the tray timer's scroll opened with the tray's full time, and keeps it
		Assert.Equal( gm.m_activeTray.TimeLeft / gm.m_activeTray.TimeLeftRatio, hud.m_timerScrollBarAnimator.m_currentTrayTimer, 3 );

		Fish_Powerup trail = Array.Find( gm.m_specials, d => d.m_fishPrefab.name == "CoinTrail_Powerup" ).m_fishPrefab.GetComponent<Fish_Powerup>( );
		Transform cap = hud.m_powerupScrollAnimator.transform.parent.parent.Find( "scroll_right" );
		Vector3 closed = cap.position;
		PowerupsManager.Instance.ActivatePowerup( trail );
		Assert.Equal( "coinTrail", hud.m_activePowerupSprite.CurAnimName );
		Engine.Run( 1f );	// it flies to its place, then its scroll opens
		Assert.NotEqual( closed, cap.position );
		Assert.Equal( PowerupsManager.Instance.m_timeLeft / PowerupsManager.Instance.m_timeDuration, hud.m_activePowerupProgress.Value );
		Assert.True( hud.m_activePowerupProgress.gameObject.activeSelf );
		Assert.Empty( Engine.Exceptions );
	}

	// The pause button, or the back key, pauses.
	[Fact]
	public void PauseResumeRestartAndQuitRecordThePlayTimeOnce( )
	{
		Boot( );
		HUDManager hud = Play( );
		Engine.Run( 2f );
		Press( "PlayingHUD/Pause" );
		Assert.Equal( "PausePanel", Current( hud.m_pausePanelMgr ) );
		Assert.True( JALVANEXTime.IsPaused( ) );
		float first = GameManager.Instance.m_gameElapsed;
		Engine.Run( 1f );
		Assert.Equal( first, GameManager.Instance.m_gameElapsed );
		Press( "PausePanel/Resume" );
		Engine.Run( 0.5f );
		Assert.Null( hud.m_pausePanelMgr.CurrentPanel );
		Assert.False( JALVANEXTime.IsPaused( ) );
		Assert.True( GameManager.Instance.m_gameElapsed > first );

		Key( KeyCode.Escape );
		first = GameManager.Instance.m_gameElapsed;
		Press( "PausePanel/Restart" );
		Assert.True( Engine.RunUntil( ( ) => Loaded( "PlayChop" ) && HUDManager.Instance != hud && HUDManager.Exists( ) && DoorsOpen( ), 5f ) );
		Assert.Equal( first, Extra( "LTGameTime" ).AsFloat( ), 3 );
		hud = Choose( );
		Engine.Run( 1f );
		Key( KeyCode.Escape );
		float second = GameManager.Instance.m_gameElapsed;
		Press( "PausePanel/Quit" );
		Assert.True( Engine.RunUntil( ( ) => Loaded( "MainMenu" ), 5f ) );
		Assert.Equal( first + second, Extra( "LTGameTime" ).AsFloat( ), 3 );
		WaitMenu( );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void GameOverShowsTheResultsWithTheNewHighScoreTheRankTheRecentAchievementsAndScores( )
	{
		Boot( );
		JALVANEXLeaderboards.Instance.SubmitHighScore( "1109577", 300, string.Empty, false );	// the board of each mode keeps its own
		JALVANEXLeaderboards.Instance.SubmitHighScore( "1109567", 5000, string.Empty, false );
		HUDManager hud = Play( );
		GameManager gm = GameManager.Instance;
		gm.AddScore( 700 );
		gm.AddCoins( 320 );	// enough for an item: the store popup comes with the board
		Fail( 3 );	// below the last chance's lowest score: the round ends
		Assert.True( gm.GameOver );
		Assert.True( Engine.RunUntil( ( ) => hud.m_RankUpPopupMgr.CurrentPanel != null, 15f ) );
		Assert.True( hud.m_newHighScore.renderer.enabled );
		Assert.Equal( "800", hud.m_EOGScoreLabel.Text );	// with the 100 of the achievement just earned
		Assert.Equal( 800, JALVANEXLeaderboards.Instance.GetMyHighscore( SushiChop_GameInfo.Leaderboard_SushiChop ) );
		Assert.Equal( new string[] { "1.        300", "2.        0" }, new string[] { hud.m_EOGRecentScoreLabels[0].Text, hud.m_EOGRecentScoreLabels[1].Text } );
		Assert.Equal( "Apprentice", hud.m_rankUpLeaderboardTitles.m_title.Text );
		Engine.Run( 3f );
		Press( "PopupPanel/Next" );
		Assert.Null( hud.m_RankUpPopupMgr.CurrentPanel );
		Assert.True( Engine.RunUntil( ( ) => Current( hud.m_endOfGameMgr ) == "Achievements", 1f ) );
		Engine.Run( 0.5f );
		Assert.Equal( 1, hud.m_achievementCompletedScrollList.Count );
		Assert.Equal( "Pocket Change", hud.m_achievementCompletedScrollList.GetItem( 0 ).transform.Find( "nameText" ).GetComponent<SpriteText>( ).Text );
		Engine.Run( 2f );
		Assert.Equal( "Total Bonus +100", hud.m_totalBonusValueText.Text );
		Press( "Achievements/Next" );
		Engine.Run( 2f );
		Assert.Equal( "Score", Current( hud.m_endOfGameMgr ) );
		Assert.True( Array.TrueForAll( hud.m_EOGScoreObjects, o => o.activeSelf ) );

		// The board after the score: the end screen's banner and review prompt.
		string log = Logs.Of( ( ) => Press( "Score/Next" ) );
		Assert.Equal( "Leaderboard", Current( hud.m_endOfGameMgr ) );
		Assert.Contains( "EndScreen True", log );
		Assert.Contains( "Etcetera: askForReview", log );
		Assert.Equal( "PopupPanel", Current( hud.m_storePopupMgr ) );
		Assert.Equal( 3, HUDManager.m_numForStorePopup );	// three more round ends go by before it shows again
		Press( "StorePopup/PopupPanel/No" );
		Assert.Null( Current( hud.m_storePopupMgr ) );

		// The Facebook share, the sign-in refusing: the login is asked for, nothing is posted or earned.
		log = Logs.Of( ( ) => { Press( "Buttons/Facebook" ); Engine.Run( 0.2f ); } );
		Assert.Contains( "Facebook: login asking for publish_stream", log );
		Assert.Contains( "Failed to login to fb", log );
		Assert.DoesNotContain( "Alert:", log );
		Assert.Equal( 0, SushiChop_GameInfo.Achievement_SushiShare.GetCurrentVal( ) );

		// Signed in, the board shows its switches; the mode switch brings in the other mode's board.
		JALVANEXOpenFeint.Instance.StartUpOpenFeint( "Sushi", "key", "secret", "id", 0 );
		OpenFeint.RaiseUserLoggedIn( "u1" );
		Press( "SwitchMode" );
		Assert.Contains( "HeyZap: leaderboard for level WXD", Logs.Of( ( ) => Press( "Buttons/HeyZapBoard" ) ) );
		Press( "Buttons/Quit" );
		Assert.True( Engine.RunUntil( ( ) => Loaded( "MainMenu" ), 5f ) );

		// A Zen round has no board: its board sends Heyzap no score.
		WaitMenu( );
		Press( "MainMenuPanel/PlaySushiZen" );
		Assert.True( Engine.RunUntil( ( ) => Loaded( "PlayZen" ) && HUDManager.Exists( ) && DoorsOpen( ), 5f ) );
		hud = Choose( );
		Fail( 3 );
		Assert.True( Engine.RunUntil( ( ) => Current( hud.m_endOfGameMgr ) == "Score", 15f ) );
		Assert.DoesNotContain( "HeyZap: score", Logs.Of( ( ) => Press( "Score/Next" ) ) );
		Assert.Equal( "Leaderboard", Current( hud.m_endOfGameMgr ) );
		Assert.Empty( Engine.Exceptions );

		// The rank shown is saved: the next start reads it back, so the same title is no rank-up again.
		Engine.Reset( );
		FreshProcess( );
		Boot( );
		Assert.Equal( 1, Extra( "lastRank" ).AsInt( ) );
	}

	// Leaving a round, the remove-ads promo may stand in for an ad; its No closes it and the game goes on.
	[Fact]
	public void TheRemoveAdsPromoStandsInForTheAdOnLeavingARound( )
	{
		float removeAds = AdManager.fullscreenPercRemoveAds;
		int plays = AdManager.playsBeforeFullscreen;
		Boot( );
		Play( );
		AdManager.fullscreenPercRemoveAds = 1f;	// the served config leaves the other weights at 0
		AdManager.playsBeforeFullscreen = 0;	// nor does it set the plays before an ad: none here
		Key( KeyCode.Escape );
		Press( "PausePanel/Quit" );
		Assert.Equal( "NoAds", Current( MenuNoAdsAd.Instance.m_panelMgr ) );
		Engine.Run( 1f );
		Assert.True( Loaded( "PlayChop" ) && !ScreenDoorControl.Instance.IsClosed );
		Press( "NoAds/No" );
		Assert.True( Engine.RunUntil( ( ) => Loaded( "MainMenu" ), 5f ) );
		Assert.Empty( Engine.Exceptions );
		AdManager.fullscreenPercRemoveAds = removeAds;
		AdManager.playsBeforeFullscreen = plays;
	}

	// A round of 1200 points, within 1000 of the best, that fails: the knife, then the offer.
	static MenuLastChance LastChance( int coins )
	{
		Boot( );
		JALVANEXCurrency.Instance.AddCurrency( 0, coins );
		JALVANEXLeaderboards.Instance.SubmitHighScore( "1109577", 900, string.Empty, false );
		Play( );
		GameManager.Instance.AddScore( 1200 );
		Fail( 3 );
		Assert.Equal( GameManager.eGameState.LASTCHANCE, GameManager.Instance.GameState );
		Engine.Run( 1.1f );
		Assert.True( GameManager.Instance.m_eogKnifeAnimObj.activeSelf );
		Assert.True( Engine.RunUntil( ( ) => Current( MenuLastChance.Instance.m_panelMgr ) == "Offer", 2f ) );
		return MenuLastChance.Instance;
	}

	[Fact]
	public void ALastChanceBoughtWithCoinsKeepsTheRoundGoingAfterTheKnifeOnceARound( )
	{
		MenuLastChance chance = LastChance( 500 );
		GameManager gm = GameManager.Instance;
		// The price starts at the item's 100 when offered, beside the wallet, and rises by 10 every 1.5 s.
		Assert.Equal( new string[] { "One more life for 100 coins?", "500" }, new string[] { chance.m_offerText.Text, chance.m_coinsText.Text } );
		Engine.Run( 1.6f );
		Assert.Equal( "One more life for 110 coins?", chance.m_offerText.Text );
		Press( "LastChancePanels/Offer/OK" );
		Assert.Equal( 390, Coins );
		Assert.Equal( GameManager.eGameState.PLAYING, gm.GameState );
		Assert.False( gm.m_eogKnifeAnimObj.activeSelf );
		Assert.Equal( 2, YoureFired.Instance.NumFuckups );
		Engine.Run( 1f );
		Assert.False( gm.GameOver );
		Fail( 1 );	// offered once a round
		Assert.True( gm.GameOver );
		Assert.Null( chance.m_panelMgr.CurrentPanel );
	}

	// The wallet holds the item's cost, not the price risen while the offer was up.
	[Fact]
	public void ALastChanceThePlayerCannotPayOffersTheClosestCoinPackAndRefusedTheRoundEnds( )
	{
		MenuLastChance chance = LastChance( 100 );
		Assert.True( Engine.RunUntil( Store, 1f ) );
		Assert.True( Engine.RunUntil( ( ) => chance.m_offerText.Text != "One more life for 100 coins?", 3f ) );
		Press( "LastChancePanels/Offer/OK" );
		Assert.Equal( "Offer", Current( chance.m_buyCoinPanelMgr ) );
		Assert.Equal( "Get the 1000 coin pack for Unavailable?", chance.m_buyCoinMainText.Text );
		Press( "BuyCoinPanels/Offer/Yes" );
		Engine.Run( 0.2f );
		Assert.True( EtceteraAndroidManager.Answer( "OK" ) );	// bought unpaid: it failed, told once
		Assert.False( EtceteraAndroidManager.Answer( "OK" ) );
		Press( "BuyCoinPanels/Offer/No" );
		Assert.Null( Current( chance.m_buyCoinPanelMgr ) );
		Assert.Equal( GameManager.eGameState.LASTCHANCE, GameManager.Instance.GameState );
		Press( "LastChancePanels/Offer/No" );
		Assert.Null( Current( chance.m_panelMgr ) );
		Assert.True( GameManager.Instance.GameOver );
		string price = chance.m_offerText.Text;
		Assert.True( Engine.RunUntil( ( ) => HUDManager.Instance.m_RankUpPopupMgr.CurrentPanel != null, 3f ) );	// the results
		Assert.Null( Find<UIButton>( "LastChancePanels/Offer/OK" ) );	// the declined offer is gone: no rising price, nothing to pay
		Assert.Equal( price, chance.m_offerText.Text );
		Assert.Equal( 100, Coins );
	}

	[Fact]
	public void AnOwnedWeaponIsChosenALockedOneBoughtWithCoinsOrTheCoinPackOffered( )
	{
		Boot( );
		JALVANEXCurrency.Instance.AddCurrency( 0, 1000 );
		MenuWeaponSelect select = ToWeapons( );
		Func<int, bool> dimmed = i => select.m_weaponButtons[i].transform.parent.Find( "ImageDim" ).gameObject.activeSelf;
		Assert.Equal( new bool[] { false, true, true, true, true, true }, Array.ConvertAll( new int[] { 0, 1, 2, 3, 4, 5 }, i => dimmed( i ) ) );

		Press( "KnifeJadeButton" );
		Assert.True( select.m_buyButton.gameObject.activeSelf );
		Assert.False( select.m_confirmButton.gameObject.activeSelf );
		Assert.Equal( "800", select.m_itemCost.Text );
		Press( "Buy" );
		Assert.Equal( "KnifeJade?", Find<SpriteText>( "ConfirmBuy/itemText" ).Text );
		Press( "ConfirmBuy/Yes" );
		Assert.Null( Current( select.m_popupPanelMgr ) );
		Engine.Step( );
		Assert.Equal( 200, Coins );
		Assert.Equal( 1, Level( "KnifeJade" ) );
		Assert.False( dimmed( 1 ) );
		Assert.True( select.m_confirmButton.gameObject.activeSelf );

		Assert.True( Engine.RunUntil( Store, 1f ) );
		Press( "KnifeTwinButton" );
		Press( "Buy" );
		Assert.Equal( "CoinOffer", Current( select.m_popupPanelMgr ) );
		Assert.Equal( "Get the 5000 coin pack for Unavailable?", select.m_popupPanelMainText.Text );
		Press( "CoinOffer/No" );
		Assert.Null( Current( select.m_popupPanelMgr ) );

		Press( "KnifeJadeButton" );
		Press( "Confirm" );
		Engine.Step( );
		Assert.Equal( "KnifeJade(Clone)", PlayerInput.Instance.m_weapon.name );
		Assert.Equal( "KnifeJade", PlayerPrefs.GetString( "LastBlade" ) );
		Assert.Equal( "PlayingHUD", Current( HUDManager.Instance.m_panelMgr ) );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void TheTitleFromTheBestScoreTheBoardOfTheModeAndTheNextScoreToBeat( )
	{
		MainMenuControl menu = Boot( );
		JALVANEXLeaderboards boards = JALVANEXLeaderboards.Instance;
		boards.SubmitHighScore( "1109577", 2500, string.Empty, false );
		boards.SubmitHighScore( "1109567", 700, string.Empty, false );
		Press( "MainMenuPanel/Leaderboards" );
		string log = Logs.Of( ( ) => Engine.RunUntil( ( ) => Current( menu.m_menuPanelMgr ) == "LeaderboardPanel" && MenuUsable( ), 3f ) );
		LeaderBoardPlayerTitles titles = menu.m_leaderboardControl.m_playerTitles;
		Assert.Equal( new string[] { "Line Cook", "Sushi Chef at: 5000 " }, new string[] { titles.m_title.Text, titles.m_nextTitleScore.Text } );
		Assert.Contains( "HeyZap: leaderboard for level WXm", log );	// no board online: Heyzap's for the mode
		Assert.Null( Find<UIButton>( "SwitchMode" ) );
		// Signed in, the board fills again with its switches: the mode switch keeps the friends view; once
		// the board is left, a fetch elsewhere leaves its list alone.
		JALVANEXOpenFeint.Instance.StartUpOpenFeint( "Sushi", "key", "secret", "id", 0 );
		OpenFeint.RaiseUserLoggedIn( "u1" );
		Press( "SwitchMode" );
		Assert.Equal( "Show World", Find<UIButton>( "SwitchFilter" ).Text );
		Press( "LeaderboardPanel/Back" );
		Assert.True( Engine.RunUntil( MenuUsable, 3f ) );
		boards.m_leaderboards["1109567"] = new JALVANEXLeaderboards.PlayerRec { displayName = "Rival", score = 900 };
		boards.CombineLeaderboards( "1109577", true );
		Assert.Equal( 0, menu.m_leaderboardControl.m_leaderBoardList.Count );

		HUDManager hud = Play( );
		JALVANEXLeaderboards.PlayerRec rival = new JALVANEXLeaderboards.PlayerRec { displayName = "Rival", score = 300, rank = 1 };
		rival.next = new JALVANEXLeaderboards.PlayerRec { displayName = "Me", score = 100, rank = 2, prev = rival };
		boards.m_leaderboards["1109577"] = rival;	// as a board online answers
		GameManager.Instance.AddScore( 150 );
		// The fish challenge sends away the tray the notice waits for: the notice hides until the challenge is over.
		Assert.True( Engine.RunUntil( ( ) => GameManager.Instance.m_activeTray != null && hud.m_HUDLeaderboard.m_nameLabel.gameObject.activeInHierarchy, 10f ) );
		Engine.Step( );
		Assert.True( SpecialModeBase.ActivateMode( "MasterBaiter" ) );
		Engine.Step( );
		Assert.False( hud.m_HUDLeaderboard.m_nameLabel.gameObject.activeInHierarchy );
		Assert.True( Engine.RunUntil( ( ) => SpecialModeBase.m_activeMode == null, 30f ) );
		Assert.True( Engine.RunUntil( ( ) => hud.m_HUDLeaderboard.m_nameLabel.gameObject.activeInHierarchy && GameManager.Instance.m_activeTray != null && GameManager.Instance.m_activeTray.IsReady, 10f ) );
		Engine.Step( );
		Assert.Equal( "Rival", hud.m_HUDLeaderboard.m_nameLabel.Text );
		Assert.Equal( "You are about to beat", hud.m_HUDLeaderboard.m_noticeLabel.Text );
		// Beaten as its tray times out and leaves: the notice goes with the tray, its effect too, and comes for the next record.
		Tray tray = GameManager.Instance.m_activeTray;
		Assert.True( Engine.RunUntil( ( ) => GameManager.Instance.m_activeTray != tray, 20f ) );
		int children = hud.m_HUDLeaderboard.transform.GetChildCount( );
		GameManager.Instance.AddScore( 200 );
		Engine.Step( );
		Assert.Equal( "You beat", hud.m_HUDLeaderboard.m_noticeLabel.Text );
		rival.prev = new JALVANEXLeaderboards.PlayerRec { displayName = "Next", score = 500, rank = 1, next = rival };
		boards.m_leaderboards["1109577"] = rival.prev;
		Assert.True( Engine.RunUntil( ( ) => !hud.m_HUDLeaderboard.gameObject.activeSelf, 2f ) );
		Engine.Run( 0.5f );
		GameManager.Instance.AddScore( 100 );
		Assert.True( Engine.RunUntil( ( ) => hud.m_HUDLeaderboard.m_nameLabel.gameObject.activeInHierarchy, 5f ) );
		Assert.Equal( "Next", hud.m_HUDLeaderboard.m_nameLabel.Text );
		Assert.Equal( children, hud.m_HUDLeaderboard.transform.GetChildCount( ) );
		Assert.Empty( Engine.Exceptions );
	}
}
