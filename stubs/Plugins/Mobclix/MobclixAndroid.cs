// Stand-in for the Mobclix Android ad plugin: calls are logged; no ad loads or shows.
public enum MobclixAndroidAd
{
	Phone_320x50
}

public enum MobclixAdPlacement
{
	Top
}

public static class MobclixAndroid
{
	public static void Initialize()
	{
		UnityEngine.Debug.Log( "Mobclix: Initialize" );
	}

	public static void requestFullScreenAd()
	{
		UnityEngine.Debug.Log( "Mobclix: requestFullScreenAd" );
	}

	public static void displayFullScreenAd()
	{
		UnityEngine.Debug.Log( "Mobclix: displayFullScreenAd" );
	}

	// No ad is ever loaded.
	public static bool isFullScreenAdReady()
	{
		UnityEngine.Debug.Log( "Mobclix: isFullScreenAdReady" );
		return false;
	}

	public static void createBanner( MobclixAndroidAd ad, MobclixAdPlacement placement )
	{
		UnityEngine.Debug.Log( "Mobclix: createBanner " + ad + " " + placement );
	}

	public static void hideBanner( bool hide )
	{
		UnityEngine.Debug.Log( "Mobclix: hideBanner " + hide );
	}
}
