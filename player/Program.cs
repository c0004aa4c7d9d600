using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: registers the scenes, opens the first one (the splash) and runs the frame loop on
/// the simulated clock, fed by the player's input script, one command a line:
///   wait SECONDS | tap X Y | slice X1 Y1 X2 Y2 | key NAME | button NAME | quit
/// Options: --data DIR (the save folder), --cfg KEY=VALUE (a build setting, e.g. disttag=lorvoza).
/// </summary>
public static class Program
{
	const float kFrame = 1f / 30f;

	public static int Main( string[] args )
	{
		string script = null;
		List<string> cfg = new List<string>( );
		for ( int i = 0; i < args.Length; i++ )
		{
			if ( args[i] == "--data" && i + 1 < args.Length )
				Application.persistentDataPath = Path.GetFullPath( args[++i] );
			else if ( args[i] == "--cfg" && i + 1 < args.Length && ( args[i + 1].Split( '=' )[0].Trim( ) == "FakeIAP" || args[i + 1].IndexOfAny( new char[] { '\n', '\r' } ) >= 0 ) )
				Console.WriteLine( "Refused: --cfg " + args[++i] + " (one setting a line; the developer's fake purchase stays off)" );
			else if ( args[i] == "--cfg" && i + 1 < args.Length )
				cfg.Add( args[++i] );
			else
				script = args[i];
		}
		if ( cfg.Count > 0 )
		{
			string text = File.ReadAllText( Path.Combine( AppContext.BaseDirectory, "Resources", "JALVANEXCrossPlatformCfg.txt" ) ) + "\n" + string.Join( "\n", cfg );
			Engine.RegisterResource( "JALVANEXCrossPlatformCfg", ( ) => new TextAsset( "JALVANEXCrossPlatformCfg", System.Text.Encoding.UTF8.GetBytes( text ) ) );
		}

		foreach ( string host in Directory.GetDirectories( Path.Combine( AppContext.BaseDirectory, "server" ) ) )
			WWW.Hosts[Path.GetFileName( host )] = "file://" + host;	// stubs/server/<host>/ serves that host
		Scenes.Register( );
		Engine.LoadNow( "Splash" );
		TextReader input = script != null ? new StreamReader( script ) : Console.In;
		string line;
		while ( !Application.HasQuit && ( line = input.ReadLine( ) ) != null )
		{
			string[] words = line.Trim( ).Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
			if ( words.Length == 0 || words[0].StartsWith( "#" ) )
				continue;
			Console.WriteLine( "> " + line.Trim( ) );
			if ( !Run( words ) )
				Console.WriteLine( "Unknown command: " + line.Trim( ) );
			ShowScore( );
		}
		foreach ( UICurrencyToText coins in UnityEngine.Object.FindObjectsOfType<UICurrencyToText>( ) )
			Console.WriteLine( "On screen: " + coins.m_textElement.Text + " coins" );
		Console.WriteLine( "Player stopped." );
		return 0;
	}

	static bool Run( string[] words )
	{
		float[] n = Array.ConvertAll( words, w => { float f; return float.TryParse( w, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f ) ? f : float.NaN; } );
		switch ( words[0] )
		{
			case "wait":
				if ( words.Length != 2 || float.IsNaN( n[1] ) )
					return false;
				Engine.Run( n[1], kFrame );
				return true;
			case "tap":
				if ( words.Length != 3 || float.IsNaN( n[1] + n[2] ) )
					return false;
				Touch( TouchPhase.Began, n[1], n[2] );
				Touch( TouchPhase.Ended, n[1], n[2] );
				return true;
			case "slice":
				if ( words.Length != 5 || float.IsNaN( n[1] + n[2] + n[3] + n[4] ) )
					return false;
				Touch( TouchPhase.Began, n[1], n[2] );
				Touch( TouchPhase.Moved, n[3], n[4] );
				Touch( TouchPhase.Ended, n[3], n[4] );
				return true;
			case "key":
				KeyCode key;
				if ( words.Length != 2 || !Enum.TryParse( words[1], true, out key ) )
					return false;
				Input.SetKey( key, true );
				Engine.Step( kFrame );
				Input.SetKey( key, false );
				Engine.Step( kFrame );
				return true;
			case "button":
				if ( words.Length < 2 )
					return false;
				Press( string.Join( " ", words, 1, words.Length - 1 ) );
				return true;
			case "quit":
				Application.Quit( );
				if ( !Application.HasQuit )
					Console.WriteLine( "The game did not quit." );
				return true;
		}
		return false;
	}

	static string ms_shownScore;

	// What the HUD shows of the round, when it changes.
	static void ShowScore()
	{
		HUDManager hud = HUDManager.Instance;
		string score = hud != null ? "score " + hud.m_scoreLabel.Text + ", coins " + hud.m_coinsLabel.Text : null;
		if ( score != null && score != ms_shownScore )
			Console.WriteLine( "On screen: " + score );
		ms_shownScore = score;
	}

	// A finger on the screen; as on a device, it also moves the mouse position and holds the "Slice" button.
	static void Touch( TouchPhase phase, float x, float y )
	{
		Input.mousePosition = new Vector3( x, y, 0f );
		Input.AddTouch( new Touch( 0, new Vector2( x, y ), phase ) );
		Input.SetButton( "Slice", phase != TouchPhase.Ended );
		Engine.Step( kFrame );
	}

	// A button on screen, by its object's name, or a button of the open alert, by its text.
	static void Press( string name )
	{
		string[] alert = EtceteraAndroidManager.OpenAlertButtons;
		if ( alert != null && Array.IndexOf( alert, name ) >= 0 )
			EtceteraAndroidManager.Answer( name );
		else
		{
			GameObject go = GameObject.Find( name );
			AutoSpriteControlBase control = go != null ? go.GetComponent<AutoSpriteControlBase>( ) : null;
			if ( control == null )
			{
				Console.WriteLine( "No button \"" + name + "\" on screen." );
				return;
			}
			POINTER_INFO ptr = new POINTER_INFO( );
			ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
			control.OnInput( ref ptr );
		}
		Engine.Step( kFrame );
	}
}
