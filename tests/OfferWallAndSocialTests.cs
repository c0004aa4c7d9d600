using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The Tapjoy offer wall and the social score services (OpenFeint) over the leaderboards.
public class OfferWallAndSocialTests : GameTest
{
	public OfferWallAndSocialTests( )
	{
		JALVANEXPlayer.Instance.SetLocalPlayer( null );
	}

	[Fact]
	public void TapjoyOffersShowAndPointsReachTheManagersEvents( )
	{
		List<string> got = new List<string>( );
		Action<int> received = p => got.Add( "got " + p ), spent = p => got.Add( "left " + p );
		Action failed = ( ) => got.Add( "failed" ), spendFailed = ( ) => got.Add( "spend failed" );
		JALVANEXTapjoyManager.tapPointsReceivedEvent += received;
		JALVANEXTapjoyManager.tapPointsSpentEvent += spent;
		JALVANEXTapjoyManager.receiveTapPointsFailedEvent += failed;
		JALVANEXTapjoyManager.spendTapPointsFailedEvent += spendFailed;
		try
		{
			string log = Logs.Of( ( ) =>
			{
				JALVANEXTapjoy.Instance.Init( "app1", "secret", true );
				JALVANEXTapjoy.Instance.ShowOffers( );
				JALVANEXTapjoy.Instance.SpendTapPoints( 40 );
			} );
			Assert.True( JALVANEXTapjoy.ms_isAvailable );
			Assert.Contains( "TapjoyAndroid.init app1\nTapjoyAndroid.getTapPoints\n", log );
			Assert.Contains( "TapjoyAndroid.showOffers\nTapjoyAndroid.spendTapPoints 40\n", log );
			Assert.NotNull( UnityEngine.Object.FindObjectOfType<TapjoyAndroidManager>( ) );

			TapjoyAndroidManager.RaiseUpdatePoints( 40 );
			TapjoyAndroidManager.RaiseSpendPointsResponse( "15" );
			TapjoyAndroidManager.RaiseUpdatePointsFailed( "offline" );
			TapjoyAndroidManager.RaiseSpendPointsResponseFailed( "offline" );
			Assert.Equal( new[] { "got 40", "left 15", "failed", "spend failed" }, got );

			// Losing focus asks for the points again one frame later.
			Engine.SendToAll( "OnApplicationFocus", false );
			Assert.Contains( "TapjoyAndroid.getTapPoints", Logs.Of( ( ) => Engine.Step( ) ) );
			Assert.Empty( Engine.Exceptions );
		}
		finally
		{
			JALVANEXTapjoyManager.tapPointsReceivedEvent -= received;
			JALVANEXTapjoyManager.tapPointsSpentEvent -= spent;
			JALVANEXTapjoyManager.receiveTapPointsFailedEvent -= failed;
			JALVANEXTapjoyManager.spendTapPointsFailedEvent -= spendFailed;
			JALVANEXTapjoy.ms_isAvailable = false;
		}
	}

	[Fact]
	public void AnOpenFeintLoginKeepsScoreSubmitsPendingUntilItsAnswer( )
	{
		JALVANEXLeaderboards.CreateInstance( );
		JALVANEXLeaderboards boards = JALVANEXLeaderboards.Instance;
		int submits = 0, updates = 0;
		boards.m_SubmitsDone = ( ) => submits++;
		boards.m_UpdatesDone = ( ) => updates++;
		JALVANEXOpenFeint of = JALVANEXOpenFeint.Instance;
		of.StartUpOpenFeint( "Sushi", "key", "secret", "id", 0 );
		Assert.True( of.IsStarted( ) );
		Assert.False( of.IsLoggedIn( ) );
		boards.SubmitHighScore( "7", 10, "", true );
		Assert.Equal( 1, submits );
		// That submit left the count at -1; a fetch sets it back to 0 and, with nothing to ask, is done at once.
		boards.CombineLeaderboards( "7", false );
		Assert.Equal( 1, updates );

		string user = null;
		JALVANEXOpenFeint.UserLogInEventHandler onLogin = id => user = id + ":" + JALVANEXOpenFeint.Instance.IsLoggedIn( );
		JALVANEXOpenFeint.OnUserLoggedIn += onLogin;
		try { OpenFeint.RaiseUserLoggedIn( "u1" ); }
		finally { JALVANEXOpenFeint.OnUserLoggedIn -= onLogin; }
		Assert.Equal( "u1:True", user );

		// Logged in, a submit waits for OpenFeint's answer, and a board fetch within 5 s is refused.
		boards.SubmitHighScore( "7", 20, "", true );
		Assert.Equal( 1, submits );
		Assert.Contains( "online activity is happening", Logs.Of( ( ) => boards.CombineLeaderboards( "7", false ) ) );
		Assert.Equal( 1, updates );
		JALVANEXOpenFeint.OnSubmitHighscoreDone( "7" );
		Assert.Equal( 2, submits );

		// A pending request older than 5 s is forgotten.
		boards.SubmitHighScore( "7", 30, "", true );
		Engine.Run( 5.5f );
		boards.CombineLeaderboards( "7", false );
		Assert.Equal( 2, updates );
		Assert.Equal( new[] { 30, 20, 10, 0, 0 }, boards.GetHighScoresHistory( "7" ) );

		// Logged out, the event is raised and a submit is done at once again.
		JALVANEXOpenFeint.OnUserLoggedOut += onLogin;
		try { OpenFeint.RaiseUserLoggedOut( "u1" ); }
		finally { JALVANEXOpenFeint.OnUserLoggedOut -= onLogin; }
		Assert.Equal( "u1:False", user );
		boards.SubmitHighScore( "7", 40, "", true );
		Assert.Equal( 3, submits );
	}
}

// What the game and the stand-ins write to the log while an action runs.
static class Logs
{
	public static string Of( Action action )
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter { NewLine = "\n" };
		Console.SetOut( log );
		try { action( ); }
		finally { Console.SetOut( old ); }
		return log.ToString( );
	}
}
