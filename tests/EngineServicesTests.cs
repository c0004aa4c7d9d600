/*
 * Exercises engine-level services on the test engine: JALVANEXTime's counted pause, slow motion
 * and real-time invokes, JALVANEXMiscTools' device id and version rules, and MonoSingleton
 * lifetimes across level loads. Dispose resets the time scale before the base teardown, so a pause
 * or slow motion left on cannot carry into the next test.
 */
using UnityEngine;
using Xunit;

// The pause and slow-motion clock, device ids, and the singleton bases, as the game uses them.
public class EngineServicesTests : GameTest
{
	/// <summary>
	/// Host gives coroutines and InvokeRT a MonoBehaviour to run on; m_done records that Done was
	/// called.
	/// </summary>
	class Host : MonoBehaviour { public bool m_done; public void Done( ) { m_done = true; } }
	class Menu : MonoSingleton<Menu> { }

	public override void Dispose( )
	{
		JALVANEXTime.ResetTimeScale( );
		base.Dispose( );
	}

	[Fact]
	public void PauseIsReferenceCounted( )
	{
		// Two pauses need two unpauses before the scale set beforehand, 0.5, returns; the third
		// UnPause, one more than the pauses, leaves it unpaused at 0.5.
		Time.timeScale = 0.5f;
		JALVANEXTime.Pause( );
		JALVANEXTime.Pause( );
		JALVANEXTime.UnPause( );
		Assert.True( JALVANEXTime.IsPaused( ) );
		Assert.Equal( 0f, Time.timeScale );
		JALVANEXTime.UnPause( );
		JALVANEXTime.UnPause( );
		Assert.False( JALVANEXTime.IsPaused( ) );
		Assert.Equal( 0.5f, Time.timeScale );
	}

	[Fact]
	public void SlowMotionAndRealTimeWaitsRunWhilePaused( )
	{
		Host host = new GameObject( "host" ).AddComponent<Host>( );
		// The scale reads 0.25 half a second in and 1 again two seconds in.
		host.StartCoroutine( JALVANEXTime.SlowMo( 0.25f, 2f, 1f, false ) );
		Engine.Run( 0.5f );
		Assert.Equal( 0.25f, Time.timeScale );
		Engine.Run( 1.5f );
		Assert.Equal( 1f, Time.timeScale );

		JALVANEXTime.Pause( );
		// InvokeRT counts real time, so with the clock paused Done still fires between 0.9 and 1.1
		// seconds.
		JALVANEXTime.InvokeRT( host, "Done", 1f );
		Engine.Run( 0.9f );
		Assert.False( host.m_done );
		Engine.Run( 0.2f );
		Assert.True( host.m_done );
	}

	[Fact]
	public void TheUniqueIdFallsBackFromAndroidToDeviceToAStoredId( )
	{
		// With this Android answer the device identifier is returned; with a device identifier of
		// "0" an id is made, stored under __intID and returned again; any other Android answer is
		// used as it is.
		AndroidJavaObject.Answers["GetAndroidID"] = "9774d56d682e549c";
		string device = SystemInfo.deviceUniqueIdentifier;
		try
		{
			SystemInfo.deviceUniqueIdentifier = "device-7";
			Assert.Equal( "device-7", JALVANEXMiscTools.GetUniqueID( ) );
			SystemInfo.deviceUniqueIdentifier = "0";
			string stored = JALVANEXMiscTools.GetUniqueID( );
			Assert.Equal( stored, PlayerPrefs.GetString( "__intID" ) );
			Assert.Equal( stored, JALVANEXMiscTools.GetUniqueID( ) );
			AndroidJavaObject.Answers["GetAndroidID"] = "a1b2";
			Assert.Equal( "a1b2", JALVANEXMiscTools.GetUniqueID( ) );
		}
		finally
		{
			AndroidJavaObject.Answers.Remove( "GetAndroidID" );
			SystemInfo.deviceUniqueIdentifier = device;
		}
	}

	[Fact]
	public void TheVersionMarksAQABuild( )
	{
		JALVANEXMiscTools.SetVersionString( "3.1_QA" );
		Assert.True( JALVANEXMiscTools.IsQABuild( ) );
		// The package's answers (3.0) fill the bundle id, not over the version set.
		typeof( JALVANEXMiscTools ).GetField( "ms_bundleID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static ).SetValue( null, null );
		Assert.Equal( "com.quameren.game", JALVANEXMiscTools.GetBundleIdentifier( ) );
		Assert.True( JALVANEXMiscTools.IsQABuild( ) );
		JALVANEXMiscTools.SetVersionString( "3.1" );
		Assert.False( JALVANEXMiscTools.IsQABuild( ) );
	}

	[Fact]
	public void SingletonsKeepOneInstanceAcrossALevelLoad( )
	{
		// Each load of Level builds a new Menu, so after the second load only one remains.
		Engine.RegisterScene( "Level", ( ) => new GameObject( "menu" ).AddComponent<Menu>( ) );
		Engine.RegisterResource( "JALVANEXStoreRegistry", ( ) =>
		{
			GameObject go = new GameObject( "JALVANEXStoreRegistry" );
			go.AddComponent<JALVANEXStoreRegistry>( ).m_storeItems = new JALVANEXStoreItem[0];
			return go;
		} );
		JALVANEXPlayer player = JALVANEXPlayer.Instance;
		JALVANEXStoreRegistry registry = JALVANEXStoreRegistry.Instance;
		Assert.Equal( "JALVANEXPlayerSingleton", player.name );
		Application.LoadLevel( "Level" );
		Engine.Step( );
		Menu first = Menu.Instance;
		new GameObject( "second" ).AddComponent<Menu>( );
		Engine.Step( );
		Assert.Same( first, Menu.Instance );		// the duplicate is gone, the first kept
		Assert.True( Menu.Exists( ) );
		Application.LoadLevel( "Level" );
		Engine.Step( );

		// The player and store registry persist across the load as the same instances, while the
		// earlier Menu is destroyed and compares to null.
		Assert.Same( player, JALVANEXPlayer.Instance );
		Assert.Same( registry, JALVANEXStoreRegistry.Instance );
		Assert.True( first == null );
		Assert.Single( Object.FindObjectsOfType<Menu>( ) );
		// StaticDestroy plus a step destroys the player, and the next Instance call creates a new
		// one.
		JALVANEXPlayer.StaticDestroy( );
		Engine.Step( );
		Assert.True( player == null );
		Assert.NotSame( player, JALVANEXPlayer.Instance );
	}
}
