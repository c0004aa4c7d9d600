// Stand-in for the Chartboost Android plugin: calls are logged; nothing is ever cached, so nothing shows.
public static class ChartBoostAndroid
{
	/// <summary>
	/// init logs only the app id and ignores the signature and first-session flag; both cache
	/// checks always return false.
	/// </summary>
	public static void init( string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession )
	{
		UnityEngine.Debug.Log( "ChartBoost: init " + appId );
	}

	public static void onStart()
	{
		UnityEngine.Debug.Log( "ChartBoost: onStart" );
	}

	public static void cacheInterstitial( string location )
	{
		UnityEngine.Debug.Log( "ChartBoost: cacheInterstitial " + location );
	}

	public static bool hasCachedInterstitial( string location )
	{
		UnityEngine.Debug.Log( "ChartBoost: hasCachedInterstitial " + location );
		return false;
	}

	public static void showInterstitial( string location )
	{
		UnityEngine.Debug.Log( "ChartBoost: showInterstitial " + location );
	}

	public static void cacheMoreApps()
	{
		UnityEngine.Debug.Log( "ChartBoost: cacheMoreApps" );
	}

	public static bool hasCachedMoreApps()
	{
		UnityEngine.Debug.Log( "ChartBoost: hasCachedMoreApps" );
		return false;
	}

	public static void showMoreApps()
	{
		UnityEngine.Debug.Log( "ChartBoost: showMoreApps" );
	}
}
