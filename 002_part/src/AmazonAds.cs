using UnityEngine;


/// <summary>
/// custom AmazonAds class.
/// </summary>
public class AmazonAds
{
	/// <summary>
	/// The Plugin.
	/// </summary>
	private static AndroidJavaObject _plugin;
	
	public enum eAdSize
	{
		Ad_300x50,
		Ad_320x50,
		Ad_300x250,
		Ad_600x90,
		Ad_728x90,
		Ad_1024x50,
		Auto
	};

	/// <summary>
	/// Initializes the <see cref="AmazonAds"/> class.
	/// </summary>
	static AmazonAds()
	{
		// Only on Android
		if (Application.platform != RuntimePlatform.Android)
		{
			// Off Android _plugin stays null; each call repeats this platform check before using
			// it.
			return;
		}
		using (AndroidJavaClass jc = new AndroidJavaClass( "com.quameren.unity3d.AmazonAds" ))
		{
			_plugin = jc.CallStatic<AndroidJavaObject> ("instance");
		}
	}
	
	/// Initialize the amazon ads plugin
	/// <param name="appId" >Application ID</param>
	/// <param name="bDebug" >Enable or not logging</param>
	public static void initialize ( string appId, bool bDebug )
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		_plugin.Call( "Init", appId, bDebug );
	}

	/// Show banner.
	/// <param name="adsize" >size of the banner.</param>
	public static void showBanner ( eAdSize adsize = eAdSize.Ad_320x50)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		// The enum member name is sent as text, so renaming an eAdSize member changes the size
		// string the Android side receives.
		_plugin.Call ( "ShowBanner", true, adsize.ToString() );
	}
	
	
	/// Hide banner.
	public static void hideBanner()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		_plugin.Call ( "ShowBanner", false, string.Empty );
	}
}
