/*
 * Drives the PellaRa storefront plugin by hand. Each test gets the initialized singleton with its
 * coroutine already stepped once, and Dispose tears that singleton down so the next test's
 * Instance is a new object. Step stands for one engine frame and requires every yield to be
 * WaitForEndOfFrame. NativeThreadCalls invokes the plugin's private callbacks by reflection, the
 * way calls from native code would arrive. The manager test goes through the game's PellaRaManager
 * and the engine's quit instead.
 */
using System;
using System.Collections;
using System.Reflection;
using PellaRa;
using UnityEngine;
using Xunit;

// The storefront plugin as PellaRaManager drives it, against the unpaid native stand-in.
public class PellaRaPluginTests : IDisposable
{
	/// <summary>
	/// Read once per test object; after Dispose, Instance hands out a different object, so this
	/// field then holds the old one.
	/// </summary>
	PellaRaPlugin m_plugin = PellaRaPlugin.Instance;
	IEnumerator m_coroutine;

	public PellaRaPluginTests( )
	{
		Assert.True( m_plugin.Initialize( ) );
		m_coroutine = m_plugin.PellaRaPluginCoroutine( );
		// The first MoveNext runs the coroutine to its first yield, so each later Step delivers
		// exactly one frame's answers.
		Step( );
	}

	public void Dispose( )
	{
		PellaRaPlugin.Instance.Dispose( );
	}

	// One frame of the coroutine, as the engine resumes it after WaitForEndOfFrame.
	void Step( )
	{
		Assert.True( m_coroutine.MoveNext( ) );
		Assert.IsType<WaitForEndOfFrame>( m_coroutine.Current );
	}

	void NativeThreadCalls( string callback, params object[] args )
	{
		typeof( PellaRaPlugin ).GetMethod( callback, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( m_plugin, args );
	}

	[Fact]
	public void InitializeIsRefusedInTheWindowsEditor( )
	{
		Application.platform = RuntimePlatform.WindowsEditor;
		try { Assert.False( m_plugin.Initialize( ) ); }
		finally { Application.platform = RuntimePlatform.LinuxPlayer; }
	}

	[Fact]
	public void ListsCarryNullForZeroItems( )
	{
		GetVirtualGoodsEventArgs goods = null;
		GetNotificationsEventArgs notes = null;
		m_plugin.GetVirtualGoodsEventHandler += ( s, e ) => goods = e;
		m_plugin.GetNotificationsEventHandler += ( s, e ) => notes = e;
		m_plugin.GetVirtualGoods( );
		m_plugin.GetNotifications( );
		// Requests are answered on a coroutine frame, not during the call itself.
		Assert.Null( goods );
		Step( );
		Assert.Equal( IgpStatus.Success, goods.igpStatus );
		Assert.Null( goods.virtualGoods );
		Assert.Equal( IgpStatus.Success, notes.igpStatus );
		Assert.Null( notes.notifications );
	}

	[Fact]
	public void StopWaitsUntilTheWindowTextureIsGone( )
	{
		NativeThreadCalls( "StartShowingWindowCallback", 640u, 480u );
		Step( );
		m_plugin.StopCoroutine( );
		// The stop request is refused while the window texture from the start callback is still
		// held.
		Assert.False( m_plugin.RequestStopCoroutine );
		NativeThreadCalls( "StopShowingWindowCallback" );
		Step( );
		m_plugin.StopCoroutine( );
		Assert.True( m_plugin.RequestStopCoroutine );
		Assert.False( m_coroutine.MoveNext( ) );
		Assert.False( m_plugin.CoroutineRunning );
	}

	[Fact]
	public void DisposeShutsDownAndTheNextInstanceRegistersAfresh( )
	{
		int oldAnswers = 0;
		m_plugin.GetVirtualGoodsEventHandler += ( s, e ) => oldAnswers++;
		m_plugin.Dispose( );
		PellaRaPlugin fresh = PellaRaPlugin.Instance;
		Assert.NotSame( m_plugin, fresh );
		GetVirtualGoodsEventArgs goods = null;
		fresh.GetVirtualGoodsEventHandler += ( s, e ) => goods = e;
		fresh.GetVirtualGoods( );
		Step( );
		Assert.NotNull( goods );
		// The handler on the disposed instance never fires, so none of the old registrations carry
		// over.
		Assert.Equal( 0, oldAnswers );
	}
}

// The storefront as the game's PellaRaManager drives it: quitting waits while a purchase is open.
public class PellaRaManagerTests : GameTest
{
	[Fact]
	public void QuitIsCancelledWhileAPurchaseIsOpen( )
	{
		PellaRaManager store = PellaRaManager.Instance;
		store.Initialize( "key" );
		store.MakePurchase( "coins_1000" );
		Application.Quit( );
		Assert.False( Application.HasQuit );
		Engine.Step( );
		Application.Quit( );
		Assert.True( Application.HasQuit );		// the purchase has failed
		Assert.Empty( Engine.Exceptions );
	}
}
