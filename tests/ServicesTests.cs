/*
 * Covers achievement progress and how it persists, the local top-five score history, board queries
 * over a linked list of records, A/B segment choice and the objects it hides, and CSV parsing.
 * xUnit builds a new instance for each test, so the constructor reloads the local profile before
 * every test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Achievements, leaderboards, A/B tests and CSV data over the player profile.
public class ServicesTests : GameTest
{
	public ServicesTests( )
	{
		JALVANEXPlayer.Instance.SetLocalPlayer( null );
	}

	[Fact]
	public void AnAchievementUnlocksIsListedAndSurvivesAReload( )
	{
		// The tests treat the last argument as the goal: 2 units do not unlock the achievement,
		// and a third does.
		JALVANEXAchievements.AchievementDef chef = new JALVANEXAchievements.AchievementDef( "Test Chef", "Chop three", 0, 0, 3 );
		JALVANEXAchievementTracker.CreateInstance( );

		Assert.False( chef.Add( 2 ) );
		Assert.True( chef.Add( 1 ) );
		Assert.True( chef.IsUnlocked( ) );
		Assert.Contains( chef, JALVANEXAchievementTracker.Instance.GetRecentlyAchieved( ) );
		JALVANEXPlayer.Instance.SaveData( );

		// Zeroing after the save changes only memory; reloading the profile brings back 3, so
		// progress is stored in the profile.
		chef.SetValue( 0 );
		JALVANEXPlayer.StaticDestroy( );
		JALVANEXPlayer.Instance.SetLocalPlayer( null );
		Assert.Equal( 3, chef.GetCurrentVal( ) );
	}

	[Fact]
	public void ScoresKeepTheLocalTopFive( )
	{
		JALVANEXLeaderboards.CreateInstance( );
		JALVANEXLeaderboards boards = JALVANEXLeaderboards.Instance;
		int done = 0;
		// All six submissions are counted, including those that do not stay in the history.
		boards.m_SubmitsDone = ( ) => done++;
		foreach ( int score in new int[] { 50, 30, 10, 40, 60, 20 } )
			boards.SubmitHighScore( "7", score, "", true );

		Assert.Equal( 6, done );
		// Of six scores the lowest, 10, is dropped and the rest are kept in descending order; a
		// board with no scores reports 0.
		Assert.Equal( new int[] { 60, 50, 40, 30, 20 }, boards.GetHighScoresHistory( "7" ) );
		Assert.Equal( 60, boards.GetMyHighscore( "7" ) );
		Assert.Equal( 0, boards.GetMyHighscore( "8" ) );
	}

	[Fact]
	public void BoardRowsAroundThePlayerAndTheNextScoreToBeat( )
	{
		JALVANEXLeaderboards.CreateInstance( );
		JALVANEXLeaderboards boards = JALVANEXLeaderboards.Instance;
		boards.SubmitHighScore( "7", 55, "", true );
		// With no board rows the result is null, whereas after Clear it is an empty list.
		Assert.Null( boards.GetNAroundMe( "7", 4 ) );
		JALVANEXLeaderboards.PlayerRec head = null, tail = null;
		// Builds a doubly linked list of seven records in descending order; the head becomes the
		// board.
		foreach ( int score in new int[] { 90, 80, 70, 60, 50, 40, 30 } )
		{
			JALVANEXLeaderboards.PlayerRec rec = new JALVANEXLeaderboards.PlayerRec { score = score, prev = tail };
			if ( tail != null ) tail.next = rec; else head = rec;
			tail = rec;
		}
		boards.m_leaderboards["7"] = head;

		List<JALVANEXLeaderboards.PlayerRec> around = boards.GetNAroundMe( "7", 4 );
		Assert.Equal( new int[] { 60, 50, 40, 30 }, around.ConvertAll( r => r.score ).ToArray( ) );
		// Returns the closest score strictly above the given one: 55 gives 60, 80 skips the equal
		// 80 and gives 90, and 95 gives null because nothing is higher.
		Assert.Equal( 60, boards.FindNextClosestScore( "7", 55 ).score );
		Assert.Equal( 90, boards.FindNextClosestScore( "7", 80 ).score );
		Assert.Null( boards.FindNextClosestScore( "7", 95 ) );
		boards.Clear( "7" );
		Assert.Empty( boards.GetNAroundMe( "7", 4 ) );
	}

	[Fact]
	public void TheSavedSeedChoosesTheABSegmentAndHidesTheLosingObject( )
	{
		// A saved seed of 3 with segments A and B must select "B".
		JALVANEXPlayer.Instance.PlayerExtra["ABGroup"].SetValue( 3 );
		JALVANEXConfigXML cfg = new GameObject( "cfg" ).AddComponent<JALVANEXConfigXML>( );
		JALVANEXAnalytics.Instance.RegisterWithCfg( cfg );
		cfg.DownloadCfg( "file://" + WriteFile( "cfg.xml", "<data><ABTests><test location=\"HUD\" testID=\"t1\">"
			+ "<segment value=\"A\"/><segment value=\"B\"/></test></ABTests></data>" ) );
		Engine.Step( );

		Assert.True( RRGABTestManager.Instance.IsTestDataReady );
		Assert.Equal( "B", RRGABTestManager.Instance.GetTestValue( "HUD" ) );
		RRGABTestComponent shown = new GameObject( "shown" ).AddComponent<RRGABTestComponent>( );
		RRGABTestComponent hidden = new GameObject( "hidden" ).AddComponent<RRGABTestComponent>( );
		shown.m_ABValueID = hidden.m_ABValueID = "HUD";
		shown.m_onValue = "B";
		hidden.m_onValue = "A";
		// On this step each component compares its m_onValue with the test value; the one that
		// does not match is destroyed, which Unity's == reports as null.
		Engine.Step( );
		Assert.True( shown != null );
		Assert.True( hidden == null );
		// The chosen segment is saved under "ab_" plus the test location.
		Assert.Equal( "B", PlayerPrefs.GetString( "ab_HUD" ) );
	}

	[Fact]
	public void CsvRowsBecomeNodesKeyedByTheHeader( )
	{
		// Header fields are trimmed, so "title" matches; CRLF and LF both end a row. The "#" line,
		// the blank line and the row with an empty first field yield no rows, which leaves two.
		List<KapiNode> rows = CSVParser.LoadCSV( "id, title\r\n1,Novice\n# skipped\n\n2,Master\n,empty\n" );
		Assert.Equal( 2, rows.Count );
		Assert.Equal( 2, rows[1]["id"].AsInt( ) );
		Assert.Equal( "Master", rows[1]["title"].AsString( ) );
	}
}
