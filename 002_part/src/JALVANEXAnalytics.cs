/*
 * Reports analytics as log lines only: every public call builds a short description and passes it
 * to Record, which writes one line to the engine log. Timed events keep their start time in a
 * static table until EndTimedEvent reports the elapsed time. The instance side attaches a Swrve
 * component to this object and forwards its user resources to the A/B test manager.
 * RegisterWithCfg hooks config updates straight into that same manager.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Analytics facade: every event, timed event, purchase and user property goes to the log. With
/// a config registered, each new config's A/B tests go to the A/B test manager, and so do the A/B
/// resources of the Swrve session that SetSwrveInfo starts.
/// </summary>
public class JALVANEXAnalytics : AutoCreatedSingleton<JALVANEXAnalytics>
{
	/// <summary>
	/// Start time in real seconds by event name. Timing a name again before it ends overwrites the
	/// earlier start, so each name has at most one running timer.
	/// </summary>
	private static Dictionary<string, float> ms_timedEvents = new Dictionary<string, float>();

	private int m_swrveAppId;
	private string m_swrveKey;
	private SwrveComponent m_swrve;

	// On once SetSwrveInfo has started a Swrve session; A/B data then comes from Swrve.
	public bool IsSwrveOn { get { return m_swrve != null && m_swrve.IsSessionStarted; } }

	public static void StartSession( string apiKey )
	{
		Record( "StartSession", null );
	}

	private static void Record( string what, Dictionary<string, string> parameters )
	{
		string line = "Analytics: " + what;
		if ( parameters != null )
		{
			List<string> pairs = new List<string>();
			foreach ( KeyValuePair<string, string> kv in parameters )
				pairs.Add( kv.Key + "=" + kv.Value );
			// Pairs follow the dictionary's enumeration order, e.g. {a=1, b=2} makes "Analytics:
			// event x {a=1, b=2}".
			line += " {" + string.Join( ", ", pairs.ToArray( ) ) + "}";
		}
		UnityEngine.Debug.Log( line );
	}

	public static void LogEvent( string eventName )
	{
		LogEventWithParameters( eventName, null, false, false );
	}

	public static void LogEvent( string eventName, bool bTimed )
	{
		LogEventWithParameters( eventName, null, bTimed, false );
	}

	public static void LogEvent( string eventName, bool bTimed, bool bImmediate )
	{
		LogEventWithParameters( eventName, null, bTimed, bImmediate );
	}

	public static void LogEventWithParameters( string eventName, Dictionary<string, string> parameters )
	{
		LogEventWithParameters( eventName, parameters, false, false );
	}

	public static void LogEventWithParameters( string eventName, Dictionary<string, string> parameters, bool bTimed, bool bImmediate )
	{
		if ( bTimed )
			ms_timedEvents[eventName] = Time.realtimeSinceStartup;
		Record( ( bTimed ? "timed event " : "event " ) + eventName, parameters );
	}

	public static void EndTimedEvent( string eventName )
	{
		float started;
		// A name that was never timed, or has already ended, logs nothing.
		if ( ms_timedEvents.TryGetValue( eventName, out started ) )
		{
			ms_timedEvents.Remove( eventName );
			// Started at 10.5 and ended at 13 gives "end x after 2.5s"; removing the entry makes a
			// second end call do nothing.
			Record( "end " + eventName + " after " + ( Time.realtimeSinceStartup - started ) + "s", null );
		}
	}

	public static void LogBuyItem( string itemKey, Dictionary<string, string> parameters, int level, int cost, int currencyType )
	{
		Record( "buy " + itemKey + " level " + level + " for " + cost + " of currency " + currencyType, parameters );
	}

	public static void LogBuyCurrency( string eventName, Dictionary<string, string> parameters, JALVANEXCurrencyIAPManager.IAPInfo info )
	{
		Record( eventName + " " + info.id + " (" + info.currencyValue + " of currency " + info.currencyType + ", " + info.price + ")", parameters );
	}

	public static void LogGivenCurrency( int currencyType, int amount, string source )
	{
		Record( "given " + amount + " of currency " + currencyType + " by " + source, null );
	}

	public static void LogUserInfo( Dictionary<string, string> info )
	{
		Record( "user info", info );
	}

	public static void LogUserInfo( string key, string value )
	{
		Record( "user info", new Dictionary<string, string> { { key, value } } );
	}

	public static void PushEvents( )
	{
		Record( "push events", null );
	}

	public void SetSwrveInfo( int appId, string apiKey )
	{
		m_swrveAppId = appId;
		m_swrveKey = apiKey;
		// The component is added and the handler subscribed only once, so later calls re-Init the
		// same component without firing OnSwrveResources twice per delivery.
		if ( m_swrve == null )
		{
			m_swrve = gameObject.AddComponent<SwrveComponent>( );
			m_swrve.UserResourcesReceived += OnSwrveResources;
		}
		m_swrve.Init( m_swrveAppId, m_swrveKey );
	}

	// Swrve's user resources are the A/B test data.
	private void OnSwrveResources( List<object> resources )
	{
		AutoCreatedSingleton<RRGABTestManager>.Instance.ReceiveABTestData( resources );
	}

	public void RegisterWithCfg( JALVANEXConfig cfg )
	{
		// RegisterForUpdates calls the listener at once when the config already holds data, so the
		// A/B manager gets the current config right away.
		cfg.RegisterForUpdates( AutoCreatedSingleton<RRGABTestManager>.Instance.UseXMLData );
	}
}
