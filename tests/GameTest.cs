using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

// Each test starts the engine afresh, with its save folder in a new temporary directory.
public abstract class GameTest : IDisposable
{
	protected readonly string m_dataPath = Path.Combine( Path.GetTempPath( ), "gametest-" + Guid.NewGuid( ).ToString( "N" ) );

	protected GameTest( )
	{
		Engine.Reset( );
		FreshProcess( );
		Directory.CreateDirectory( m_dataPath );
		Application.persistentDataPath = m_dataPath;
		Engine.NetworkWait = 10f;
	}

	public virtual void Dispose( )
	{
		Engine.Reset( );
		FreshProcess( );
		Directory.Delete( m_dataPath, true );
	}

	static void Static( Type type, string field, object value )
	{
		type.GetField( field, BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, value );
	}

	// The game's statics as a new process has them: the one-time start-up not run yet, nobody
	// listening to the billing, alert and Tapjoy events, no alert open, no slow motion, special mode or
	// tournament on, the end of game's store popup due.
	protected static void FreshProcess( )
	{
		Static( typeof( SushiChop_GameInfo ), "ms_bInitialized", false );
		foreach ( Type t in new Type[] { typeof( GoogleIABManager ), typeof( AmazonIAPManager ), typeof( JALVANEXStoreKitManager ), typeof( JALVANEXEtceteraManager ),
			typeof( EtceteraAndroidManager ), typeof( TapjoyAndroidManager ), typeof( PellaRaManager ) } )
			foreach ( FieldInfo f in t.GetFields( BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public ) )
				if ( typeof( Delegate ).IsAssignableFrom( f.FieldType ) )
					f.SetValue( null, null );
				else if ( f.GetValue( null ) is System.Collections.IList open )
					open.Clear( );	// no alert left open
		JALVANEXAnimDoneDelegate.m_globalOnDoneDelegate = null;
		JALVANEXTime.ResetTimeScale( );
		Static( typeof( JALVANEXTime ), "m_bSlowMoInAction", false );
		Static( typeof( Fish ), "m_numFishDroppingCoins", 0 );
		Static( typeof( Slice ), "ms_sliceCount", 0 );
		Fish.ms_liveFish.Clear( );
		SpecialModeBase.m_activeMode = null;
		SkillzDelegate.IsSkillzGame = false;
		SkillzDelegate.ms_gameParams = null;
		HUDManager.m_numForStorePopup = 0;
	}

	protected static int Coins => JALVANEXCurrency.Instance.GetCurrencyAmount( 0 );
	protected static KapiNode Extra( string key ) => JALVANEXPlayer.Instance.PlayerExtra[key];

	protected static void Key( KeyCode key )
	{
		Input.SetKey( key, true );
		Engine.Step( );
		Input.SetKey( key, false );
		Engine.Step( );
	}

	// A tap on a control, as a finger gives it.
	protected static void Tap( AutoSpriteControlBase control )
	{
		POINTER_INFO tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		control.OnInput( ref tap );
	}

	// The build's distribution settings; null for the shipped file.
	protected static void BuildSettings( string text )
	{
		Engine.RegisterResource( "JALVANEXCrossPlatformCfg", ( ) => text == null ? null : new TextAsset( "JALVANEXCrossPlatformCfg", Encoding.UTF8.GetBytes( text ) ) );
		JALVANEXCrossPlatformCfg.StaticInitialize( );
	}

	protected string WriteFile( string name, string text )
	{
		string path = Path.Combine( m_dataPath, name );
		File.WriteAllText( path, text );
		return path;
	}
}
