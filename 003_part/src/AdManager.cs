/*
 * Chooses and shows banner and fullscreen ads across several ad SDKs, using tunable weights held
 * in static fields. Those fields start from compiled defaults, are overridden from PlayerPrefs in
 * Start, and are then replaced by remote config (OnNewConfig) and A/B data (ApplyABTestData), both
 * of which write the values back to PlayerPrefs for the next launch. Banner requests are only
 * queued: ShowBanner and HideBanner set m_bQueueBannerChange, and LateUpdate compares it with
 * m_bShowingBanner before calling any SDK. Fullscreen ads are picked by a weighted roll in
 * NotifyQuitRestart once every few plays. The caller's delegate runs at once, or after dismissal
 * when a PlayHaven request starts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using PlayHaven;

/// <summary>
/// Most settings and banner state are static, so they are shared by every caller. The static
/// notifiers reach instance members such as AdsDisabled and StartCoroutine through
/// AdManager.Instance.
/// </summary>
public class AdManager : AutoCreatedSingleton<AdManager> 
{
    public   static 		bool 	bUseBanner = true;
    public   static 		bool 	bUseBannerLoading = true;
    public   static 		float 	bannerRefresh = 15.0f;
    /// <summary>
    /// The six fullscreen values act as relative weights. NotifyQuitRestart rolls in [0, their
    /// sum), so each one is a true chance only when they sum to 1. The defaults do sum to 1: .05 +
    /// 0 + .05 + .30 + .30 + .30, counting Mobclix only while its ad is ready.
    /// </summary>
    public   static 		float 	fullscreenPercMobclix = .05f;  //percent chance that will show Mobclix fullscreen ad instead of RemoveAds remote promo
    public   static 		float 	fullscreenPercAppLovin = 0;  //percent chance that will show Applovin fullscreen ad instead of RemoveAds remote promo
    public   static 		float 	fullscreenPercRemoveAds = .05f; //percent chance that will show RemoveAds remote promo
    public   static 		float 	fullscreenPercPlayhaven = .30f;  //percent chance that will show Playhaven fullscreen ad instead of RemoveAds remote promo
    public   static 		float 	fullscreenPercW3i = .30f;  //percent chance that will show W3i fullscreen ad instead of RemoveAds remote promo
    public   static 		float 	fullscreenPercAppFlood = .30f;  //percent chance that will show AppFlood fullscreen ad instead of RemoveAds remote promo
	public   static		bool	bUseChartboost = true;
    public   static 		bool 	bUseChartboostMoreGames = true;
    public   static 		bool 	bW3iOfferwall = false;

	/// <summary>
	/// These are banner weights for LateUpdate's roll, which uses the Mobclix, AppLovin and
	/// JALVANEX weights.
	/// </summary>
	private   static 		float bannerAppLovinPerc = 1f;
	private   static 		float bannerMobclixPerc = 1f;
	private   static 		float bannerW3iPerc = 0.0f;
	private   static 		float bannerJALVANEXPerc = 0.0f;
	/// <summary>
	/// ShowBanner sets this false, while NotifyPause and NotifyEndScreen set it true right after
	/// calling ShowBanner. While it is false, LateUpdate shows Mobclix unless the roll lands in the
	/// JALVANEX range.
	/// </summary>
	private   static 		bool m_bBannerHack = false;
	/// <summary>
	/// This keeps createBanner to a single call until OnAdFailed clears it.
	/// </summary>
	private   static 		bool m_bCreatedBanner = false;
    /// <summary>
    /// m_bShowingBanner is the state LateUpdate last applied, and m_bQueueBannerChange is the state
    /// requested since then.
    /// </summary>
    private   static 		bool m_bShowingBanner = false;
    private   static 		bool m_bQueueBannerChange = false;
    
	/// <summary>
	/// While this is set, ShowBanner refuses to queue a banner over a fullscreen ad.
	/// </summary>
	private   static 		bool m_bShowingInterstitial = false;

	private   		 		ScreenOrientation m_lastOrientation;
	
	/// <summary>
	/// TapjoyFeatureDidLoad sets this to 2.
	/// </summary>
	public    static int 		m_bTapjoyFeatureAvailable = 0;
	public    static int 		m_bHideMoreGames = 0;

	public    static bool 	m_bShowOffersFirst = false;

	/// <summary>
	/// Keyed by the ad name passed to OnMetroAdError, which sets an entry true for any error except
	/// "RefreshNotAllowed".
	/// </summary>
	private 				SafeDictionary<string,bool> 	m_bNoMetroAd = new SafeDictionary<string,bool>();
	
	/// <summary>
	/// With 2, NotifyQuitRestart stores NumPlays 1 and 2 on its first two calls, then sees 2 &gt;=
	/// 2 on the third, resets the count and shows a fullscreen ad. That gives one ad every third
	/// call.
	/// </summary>
	public    static int 		playsBeforeFullscreen = 2;
	
	/// <summary>
	/// With 4, NotifyMainMenu counts visits 1 to 5, and 5 &gt; 4 shows the featured offer and
	/// resets the count, so the offer appears every fifth visit.
	/// </summary>
	private   static 	int 	m_W3iLaunchesToFeature = 4;

	/// <summary>
	/// Requests the Mobclix fullscreen ad ahead of time, because its weight only counts in
	/// NotifyQuitRestart once IsFullscreenReady reports true.
	/// </summary>
	public	  static void		NotifyStartGame()
	{
		if( fullscreenPercMobclix > 0 && !GameConfig.IsEntaz )
		{
			JALVANEXMiscTools.StartupCookieSyncManager();
			MobclixAndroid.requestFullScreenAd();
		}
	}

	/// <summary>
	/// Hooks the metro no-ad event and initializes the SDKs whose setup depends only on the store
	/// flavour. For W3iAndroid.init, the flavour chooses the package string.
	/// </summary>
	private void Awake()
	{
		Debug.EnableChannel("AD", true);

		JALVANEXMetroBridge.OnNoAdEvent += OnMetroAdError;

		AppLovin.SetSdkKey( "YOUR_APPLOVIN_SDK_KEY" );

		if( GameConfig.IsSamsung )
		{
			AdHubSamsung.initAdHub("YOUR_ADHUB_BANNER_ID","YOUR_ADHUB_INTERSTITIAL_ID",0,0,false);
		}

		if( GameConfig.IsAmazon )
		{
			W3iAndroid.init(0,  JALVANEXMiscTools.GetUniqueID(),"SushiChop","com.quameren.amazon.sushichop",false);
		}
		else
		{
			W3iAndroid.init(0,  JALVANEXMiscTools.GetUniqueID(),"SushiChop","com.quameren.sushichop",false);
		}
	}

	void offerWallDidFailToInitializeEvent()
	{
		Debug.Log("offerWallDidFailToInitializeEvent", "IAP");
	}
	
	
	void offerWallDidInitializeEvent()
	{
		Debug.Log("offerWallDidInitializeEvent", "IAP");
	}

	/// <summary>
	/// PlayerPrefs keys are read with the current field as the fallback, so a missing key keeps the
	/// compiled default. The SDK setup below reads these restored values, not freshly downloaded
	/// ones.
	/// </summary>
	private void Start()
	{
		m_lastOrientation = Screen.orientation;

		bUseBanner =  PlayerPrefs.GetInt("bUseBanner",(bUseBanner?1:0)) > 0;
		bUseBannerLoading =  PlayerPrefs.GetInt("bUseBannerLoading",(bUseBannerLoading?1:0)) > 0;
		bannerRefresh =  PlayerPrefs.GetFloat("bannerRefresh",bannerRefresh);
		fullscreenPercMobclix =  PlayerPrefs.GetFloat("fullscreenPercMobclix",fullscreenPercMobclix);
		fullscreenPercPlayhaven =  PlayerPrefs.GetFloat("fullscreenPercPlayhaven",fullscreenPercPlayhaven);
		fullscreenPercRemoveAds =  PlayerPrefs.GetFloat("fullscreenPercRemoveAds",fullscreenPercRemoveAds);
		// This key must be spelled exactly like the one written in OnNewConfig and
		// ApplyABTestData, or the saved W3i weight is never found.
		fullscreenPercW3i =  PlayerPrefs.GetFloat("fullscerenPercW3i",fullscreenPercW3i);
		fullscreenPercAppFlood =  PlayerPrefs.GetFloat("fullscreenPercAppFlood",fullscreenPercAppFlood);
		fullscreenPercAppLovin =  PlayerPrefs.GetFloat("fullscreenPercAppLovin",fullscreenPercAppLovin);

		bannerMobclixPerc  =  PlayerPrefs.GetFloat("bannerMobclixPerc",bannerMobclixPerc);
		bannerAppLovinPerc  =  PlayerPrefs.GetFloat("bannerAppLovinPerc",bannerAppLovinPerc);
      	bannerJALVANEXPerc  =  PlayerPrefs.GetFloat("bannerJALVANEXPerc",bannerJALVANEXPerc);
		
		playsBeforeFullscreen =  PlayerPrefs.GetInt("playsBeforeFullscreen",playsBeforeFullscreen);
		m_bHideMoreGames = PlayerPrefs.GetInt("bHideMoreGames", m_bHideMoreGames);
		
		bUseChartboostMoreGames =  PlayerPrefs.GetInt("bUseChartboostMoreGames",(bUseChartboostMoreGames?1:0)) > 0;
		bUseChartboost =  PlayerPrefs.GetInt("bUseChartboost",(bUseChartboost?1:0)) > 0;
		bW3iOfferwall = PlayerPrefs.GetInt("bW3iOfferwall",(bW3iOfferwall?1:0) ) > 0;

		// An empty or missing URL leaves the existing redirect untouched. The config handlers
		// store this key when bHideMoreGames carries a URL.
		string tempStr = PlayerPrefs.GetString("moreGamesURL", null);
		if( tempStr != null && tempStr.Length > 0 )
		{
			PlayHavenMoreGamesHandler.ms_urlRedirect = tempStr;
		}
	
		Debug.Log(" ** starting ad settings: "+bUseBanner+", "+bUseBannerLoading+", "+bannerRefresh
				+", "+fullscreenPercMobclix+", "+fullscreenPercRemoveAds+", "+fullscreenPercPlayhaven+" ,"
				+playsBeforeFullscreen, "AD");

		if( !GameConfig.IsEntaz )
		{
			MobclixAndroid.Initialize();


			// Chartboost is set up only when it serves the PlayHaven slot of NotifyQuitRestart.
			// Caching "EOG_Interstitial" here is what hasCachedInterstitial checks there.
			if( bUseChartboost && fullscreenPercPlayhaven > 0 )
			{
				if( GameConfig.IsAmazon )
				{
					ChartBoostAndroid.init("YOUR_CHARTBOOST_AMAZON_APP_ID","YOUR_CHARTBOOST_AMAZON_APP_SIGNATURE",true);
				}
				else
				{
					ChartBoostAndroid.init("YOUR_CHARTBOOST_APP_ID","YOUR_CHARTBOOST_APP_SIGNATURE",true);
				}
				ChartBoostAndroid.onStart();
				
				ChartBoostAndroid.cacheInterstitial("EOG_Interstitial");
			}

			if( bUseChartboostMoreGames )
			{
				ChartBoostAndroid.cacheMoreApps();
			}


			// AppFlood is skipped on Amazon, and NotifyQuitRestart likewise never calls
			// AppFlood.showFullScreenAd on Amazon.
			if( !GameConfig.IsAmazon )
			{
				AppFlood.init(
					AppFlood.CrossPromotionConfig.PANEL_LANDSCAPE, 
        			"YOUR_APPFLOOD_APP_KEY", 
        			"YOUR_APPFLOOD_SECRET_KEY");
			}
		}


		// This registration comes after the PlayerPrefs restore, so downloaded config and A/B
		// values overwrite the restored ones.
		SushiChopCfg.Instance.m_xmlCfg.RegisterForUpdates( OnNewConfig );
		RRGABTestManager.Instance.RegisterForCategoryAB(ApplyABTestData);
	}

	private void OnDestroy()
	{
		if(SushiChopCfg.Exists())
		{
			SushiChopCfg.Instance.m_xmlCfg.UnregisterForUpdates(OnNewConfig);
		}
		W3iManager.offerWallDidFailToInitializeEvent -= offerWallDidFailToInitializeEvent;
		W3iManager.offerWallDidInitializeEvent -= offerWallDidInitializeEvent;
	}
    
	/// <summary>
	/// Stores the flag in player extra data, which the AdsDisabled property reads back. It does
	/// nothing on Entaz builds.
	/// </summary>
	public void DisableAds()
	{
		if( GameConfig.IsEntaz )
			return;

		JALVANEXPlayer.Instance.PlayerExtra["AdsDisabled"].SetValue(1);
	}

	/// <summary>
	/// True if any one of the three holds: the bundle id contains "HD" (case-sensitive), the player
	/// flag is set, or "premium" equals "5".
	/// </summary>
	public bool AdsDisabled
	{
		get 
		{
			return JALVANEXMiscTools.GetBundleIdentifier().Contains("HD") || JALVANEXPlayer.Instance.PlayerExtra["AdsDisabled"].AsBool() || JALVANEXCrossPlatformCfg.GetValue("premium")=="5";
		}
	}

	/// <summary>
	/// Unsubscribes itself, so each subscription is handled once.
	/// </summary>
	void TapjoyFeatureDidLoad( Hashtable info)
	{		
		Debug.Log("** TJ feature received ");
		m_bTapjoyFeatureAvailable = 2;

		JALVANEXTapjoyManager.featuredAppDidLoadEvent -= TapjoyFeatureDidLoad;
	}

	
	/// <summary>
	/// Reads attributes from the first "data" node. The banner flags stay on unless an attribute is
	/// exactly "0", while the Chartboost and offer flags further down are on only when exactly "1".
	/// </summary>
	public void OnNewConfig(JALVANEXConfig in_cfg)
	{
		XMLNode data = in_cfg.GetData<XMLNode>();

		Debug.Log("New cfg", "AD");

		if (data != null)
		{
			XMLNode node = data.GetNode("data>0");

			bUseBanner = node.GetValue("@bUseBanner") != "0";
			bUseBannerLoading = node.GetValue("@bUseBannerLoading") != "0";
			string tempStr = node.GetValue("@fullscreenPercMobclix");
			// float.TryParse writes 0 to its out argument on failure, so a missing or malformed
			// weight turns that network off.
			float.TryParse(tempStr, out fullscreenPercMobclix);

			tempStr = node.GetValue("@fullscreenPercRemoveAds");
			float.TryParse(tempStr, out fullscreenPercRemoveAds);

			tempStr = node.GetValue("@fullscreenPercPlayhaven"); 
			float.TryParse(tempStr, out fullscreenPercPlayhaven);

			tempStr = node.GetValue("@fullscreenPercW3i"); 
			float.TryParse(tempStr, out fullscreenPercW3i);
				
			tempStr = node.GetValue("@fullscreenPercAppFlood"); 
			float.TryParse(tempStr, out fullscreenPercAppFlood);
			
			tempStr = node.GetValue("@bannerRefresh"); 
			float refresh;
			// Parsing into a local keeps the current refresh value when the attribute cannot be
			// parsed. playsBeforeFullscreen below works the same way.
			if( float.TryParse(tempStr, out refresh) )
				bannerRefresh = refresh;

			tempStr = node.GetValue("@fullscreenPercAppLovin"); 
			float.TryParse(tempStr, out fullscreenPercAppLovin);

			tempStr = node.GetValue("@bannerMobclixPerc");
			float.TryParse(tempStr, out bannerMobclixPerc);
			
			tempStr = node.GetValue("@bannerAppLovinPerc");
			float.TryParse(tempStr, out bannerAppLovinPerc);

			tempStr = node.GetValue("@bannerJALVANEXPerc");
			float.TryParse(tempStr, out bannerJALVANEXPerc);
			
			tempStr = node.GetValue("@playsBeforeFullscreen"); 
			int plays;
			if( int.TryParse(tempStr, out plays) )
				playsBeforeFullscreen = plays;
			
			tempStr = node.GetValue("@bHideMoreGames");
			if( tempStr != null )
			{
				// The same attribute is either a more-games URL or a number. A URL sets the
				// redirect and is saved for Start. A number is parsed (0 on failure) and removes
				// the saved URL, so the next launch does not restore it.
				if( tempStr.Contains("http") )
				{
					PlayHavenMoreGamesHandler.ms_urlRedirect = tempStr;
					m_bHideMoreGames = 0;
					PlayerPrefs.SetString("moreGamesURL",tempStr);
				}
				else
				{
					int.TryParse(tempStr, out m_bHideMoreGames);
					PlayerPrefs.DeleteKey("moreGamesURL");
				}
			}
			
			bUseChartboost = node.GetValue("@bUseChartboost") == "1";
			bUseChartboostMoreGames = node.GetValue("@bUseChartboostMoreGames") == "1";
			bW3iOfferwall = node.GetValue("@bW3iOfferwall") == "1";
			m_bShowOffersFirst = (node.GetValue("@bShowOffersFirst") == "1");
			
			tempStr = node.GetValue("@W3iLaunchesToFeature");
			// An empty value keeps the current count. A non-empty malformed one parses to 0, and
			// then NotifyMainMenu shows the offer on every visit, because 1 > 0.
			if( tempStr != null && tempStr.Length > 0 )
			{
				int.TryParse(tempStr, out m_W3iLaunchesToFeature);
			}
			
			// Saves the values so Start restores them on the next launch. m_bShowOffersFirst and
			// m_W3iLaunchesToFeature are not written, so they return to their defaults until
			// config arrives again.
			PlayerPrefs.SetInt("bUseBanner",(bUseBanner?1:0));
			PlayerPrefs.SetInt("bUseBannerLoading",(bUseBannerLoading?1:0));
			
			PlayerPrefs.SetFloat("fullscreenPercMobclix",fullscreenPercMobclix);
			PlayerPrefs.SetFloat("fullscreenPercRemoveAds",fullscreenPercRemoveAds);
			PlayerPrefs.SetFloat("fullscreenPercPlayhaven",fullscreenPercPlayhaven);
			PlayerPrefs.SetFloat("fullscerenPercW3i",fullscreenPercW3i);
			PlayerPrefs.SetFloat("fullscreenPercAppFlood",fullscreenPercAppFlood);
			PlayerPrefs.SetFloat("fullscreenPercAppLovin",fullscreenPercAppLovin);
			
			PlayerPrefs.SetFloat("bannerMobclixPerc",bannerMobclixPerc);
			PlayerPrefs.SetFloat("bannerAppLovinPerc",bannerAppLovinPerc);
			PlayerPrefs.SetFloat("bannerJALVANEXPerc",bannerJALVANEXPerc);
			
			PlayerPrefs.SetFloat("bannerRefresh",bannerRefresh);
			PlayerPrefs.SetInt("playsBeforeFullscreen",playsBeforeFullscreen);
			PlayerPrefs.SetInt("bHideMoreGames",m_bHideMoreGames);
			
			PlayerPrefs.SetInt("bUseChartboost",(bUseChartboost?1:0));
			PlayerPrefs.SetInt("bUseChartboostMoreGames",(bUseChartboostMoreGames?1:0));
			PlayerPrefs.SetInt("bW3iOfferwall",(bW3iOfferwall?1:0));
			
			tempStr = node.GetValue("@TJVideo"); 
			int tj;
			int.TryParse(tempStr, out tj);
			// A missing or malformed TJVideo value is stored as 0.
			PlayerPrefs.SetInt("TJV",tj);
			
			Debug.Log(" ** new downloaded ad settings: "+bUseBanner+", "+bUseBannerLoading+", "+bannerRefresh+", "
				      +fullscreenPercMobclix+", "+fullscreenPercRemoveAds+", "+fullscreenPercPlayhaven+", "+playsBeforeFullscreen, "AD");
		}
		else
		{
			Debug.LogError("No data received from config");
		}
	}

	/// <summary>
	/// Applies the entries in the "default" list whose uid is "az.AdCfg" on Amazon or "gplay.AdCfg"
	/// otherwise. Only keys that are present change anything.
	/// </summary>
	private void ApplyABTestData( Dictionary<string, List<object>> in_data )
	{
		if( in_data.ContainsKey( "default" ) == true )
		{
			List< object > iapCfg = in_data[ "default" ] as List<object>;

			if( iapCfg != null )
			{
				string appName = "AdCfg";

				if(GameConfig.IsAmazon)
				{
					appName = "az." + appName;
				}
				else
				{
					appName = "gplay." + appName;
				}

				foreach( SafeHashtable iapData in iapCfg )
				{
					if( iapData[ "uid" ].ToString() == appName )
					{
						if( iapData.ContainsKey( "bUseBanner" ) == true )
						{
							bUseBanner = iapData[ "bUseBanner" ].ToString() != "0";
						}
						if( iapData.ContainsKey( "bUseBannerLoading" ) == true )
						{
							bUseBannerLoading = iapData[ "bUseBannerLoading" ].ToString() != "0";
						}
						if( iapData.ContainsKey( "fullscreenPercMobclix" ) == true )
						{
							string tempStr = iapData[ "fullscreenPercMobclix" ].ToString( );
							float.TryParse(tempStr, out fullscreenPercMobclix);
						}
						if( iapData.ContainsKey( "fullscreenPercRemoveAds" ) == true )
						{
							string tempStr = iapData[ "fullscreenPercRemoveAds" ].ToString( );
							float.TryParse(tempStr, out fullscreenPercRemoveAds);
						}
						if( iapData.ContainsKey( "fullscreenPercPlayhaven" ) == true )
						{
							string tempStr = iapData[ "fullscreenPercPlayhaven" ].ToString( ); 
							float.TryParse(tempStr, out fullscreenPercPlayhaven);
						}
						if( iapData.ContainsKey( "fullscreenPercW3i" ) == true )
						{
							string tempStr = iapData[ "fullscreenPercW3i" ].ToString( ); 
							float.TryParse(tempStr, out fullscreenPercW3i);
						}
						if( iapData.ContainsKey( "fullscreenPercAppFlood" ) == true )
						{
							string tempStr = iapData[ "fullscreenPercAppFlood" ].ToString( ); 
							float.TryParse(tempStr, out fullscreenPercAppFlood);
						}
						if( iapData.ContainsKey( "bannerRefresh" ) == true )
						{
							string tempStr = iapData[ "bannerRefresh" ].ToString( );
							// Unlike OnNewConfig, this parses straight into the field, so a
							// present but malformed value sets it to 0.
							float.TryParse(tempStr, out bannerRefresh);
						}
						if( iapData.ContainsKey( "fullscreenPercAppLovin" ) == true )
						{
							string tempStr = iapData[ "fullscreenPercAppLovin" ].ToString( );
							float.TryParse(tempStr, out fullscreenPercAppLovin);
						}
						if( iapData.ContainsKey( "bannerMobclixPerc" ) == true )
						{
							string tempStr = iapData[ "bannerMobclixPerc" ].ToString( );
							float.TryParse(tempStr, out bannerMobclixPerc);
						}
						if( iapData.ContainsKey( "bannerAppLovinPerc" ) == true )
						{
							string tempStr = iapData[ "bannerAppLovinPerc" ].ToString( );
							float.TryParse(tempStr, out bannerAppLovinPerc);
						}
						if( iapData.ContainsKey( "bannerJALVANEXPerc" ) == true )
						{
							string tempStr = iapData[ "bannerJALVANEXPerc" ].ToString( ); 
							float.TryParse(tempStr, out bannerJALVANEXPerc);
						}
						if( iapData.ContainsKey( "playsBeforeFullscreen" ) == true )
						{
							string tempStr = iapData[ "playsBeforeFullscreen" ].ToString( );
							// A malformed value gives 0 here, and then NumPlays >= 0 always holds,
							// so every NotifyQuitRestart call tries a fullscreen ad.
							int.TryParse(tempStr, out playsBeforeFullscreen);
						}
						if( iapData.ContainsKey( "bHideMoreGames" ) == true )
						{
							string tempStr = iapData[ "bHideMoreGames" ].ToString( );
							if( tempStr != null )
							{
								if( tempStr.Contains("http") )
								{
									PlayHavenMoreGamesHandler.ms_urlRedirect = tempStr;
									m_bHideMoreGames = 0;
									PlayerPrefs.SetString("moreGamesURL",tempStr);
								}
								else
								{
									int.TryParse(tempStr, out m_bHideMoreGames);
									PlayerPrefs.DeleteKey("moreGamesURL");
								}
							}
						}
						
						if( iapData.ContainsKey( "bUseChartboost" ) == true )
						{
							bUseChartboost = iapData["bUseChartboost"].ToString( ) == "1";
                        }
						if( iapData.ContainsKey( "bUseChartboostMoreGames" ) == true )
						{
							bUseChartboostMoreGames = iapData["bUseChartboostMoreGames"].ToString( ) == "1";
						}
						if( iapData.ContainsKey( "bW3iOfferwall" ) == true )
						{
							bW3iOfferwall = iapData["bW3iOfferwall"].ToString( ) == "1";
						}

						if( iapData.ContainsKey( "bShowOffersFirst" ) == true)
						{
							Debug.Log( "ShowOffersFirst: " + iapData["bShowOffersFirst"].ToString(), "AD" );
							m_bShowOffersFirst = iapData[ "bShowOffersFirst" ].ToString() == "1";
						}				
						if( iapData.ContainsKey( "W3iLaunchesToFeature" ) )
						{
							string tempStr = iapData[ "W3iLaunchesToFeature" ].ToString( );
							if( tempStr != null && tempStr.Length > 0 )
							{
								int.TryParse(tempStr, out m_W3iLaunchesToFeature);
							}
						}				
						
						// These writes run once for each matching entry, so when several entries
						// share the uid, the last one's values are the ones saved.
						PlayerPrefs.SetInt("bUseBanner",(bUseBanner?1:0));
						PlayerPrefs.SetInt("bUseBannerLoading",(bUseBannerLoading?1:0));
						
						PlayerPrefs.SetFloat("fullscreenPercMobclix",fullscreenPercMobclix);
						PlayerPrefs.SetFloat("fullscreenPercRemoveAds",fullscreenPercRemoveAds);
						PlayerPrefs.SetFloat("fullscreenPercPlayhaven",fullscreenPercPlayhaven);
						PlayerPrefs.SetFloat("fullscerenPercW3i",fullscreenPercW3i);
						PlayerPrefs.SetFloat("fullscreenPercAppFlood",fullscreenPercAppFlood);
						PlayerPrefs.SetFloat("fullscreenPercAppLovin",fullscreenPercAppLovin);
						
						PlayerPrefs.SetFloat("bannerMobclixPerc",bannerMobclixPerc);
						PlayerPrefs.SetFloat("bannerAppLovinPerc",bannerAppLovinPerc);
						PlayerPrefs.SetFloat("bannerJALVANEXPerc",bannerJALVANEXPerc);
						
						PlayerPrefs.SetFloat("bannerRefresh",bannerRefresh);
						PlayerPrefs.SetInt("playsBeforeFullscreen",playsBeforeFullscreen);
						PlayerPrefs.SetInt("bHideMoreGames",m_bHideMoreGames);
						
						PlayerPrefs.SetInt("bUseChartboost",(bUseChartboost?1:0));
						PlayerPrefs.SetInt("bUseChartboostMoreGames",(bUseChartboostMoreGames?1:0));
						PlayerPrefs.SetInt("bW3iOfferwall",(bW3iOfferwall?1:0));
						
						// Unlike OnNewConfig, TJV is written only when the key is present.
						if( iapData.ContainsKey( "TJVideo" ) == true )
						{
							string tempStr = iapData[ "TJVideo" ].ToString( ); 
							int tj;
							int.TryParse(tempStr, out tj);
							PlayerPrefs.SetInt("TJV",tj);
						}
						
						Debug.Log(" ** new swrve downloaded ad settings: "+bUseBanner+", "+bUseBannerLoading+", "+bannerRefresh+", "
							      +fullscreenPercMobclix+", "+fullscreenPercRemoveAds+", "+fullscreenPercPlayhaven+", "+playsBeforeFullscreen, "AD");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Hides a Mobclix banner that finishes loading while LateUpdate has no banner showing, so a
	/// late load stays hidden.
	/// </summary>
	private void OnAdLoaded()
	{
		if(!m_bShowingBanner) 
		{
			MobclixAndroid.hideBanner(true);
		} 
	}
	
	/// <summary>
	/// Clearing the flag makes the next show pass in LateUpdate call createBanner again.
	/// </summary>
	private void OnAdFailed(string error)
	{
		Debug.LogError("Ad load failed: " + error);
		m_bCreatedBanner = false;
	}

	/// <summary>
	/// Applies at most one show or hide per frame, at the end of the frame. Because of this timing,
	/// NotifyPause can set m_bBannerHack after ShowBanner and LateUpdate still sees the new value.
	/// </summary>
	private void LateUpdate()
	{
		if( m_bQueueBannerChange && !m_bShowingBanner )
		{
			m_bShowingBanner = true;
			if( GameConfig.IsSamsung )
			{
				AdHubSamsung.showBannerAd(true);
			}
			else if( !GameConfig.IsEntaz )
			{
				if( !m_bCreatedBanner )
				{
					m_bCreatedBanner = true;
					
					// The banner is created unless the Mobclix weight is 0 and m_bBannerHack is
					// true.
					if( bannerMobclixPerc > 0 || !m_bBannerHack )
					{
						MobclixAndroid.createBanner(MobclixAndroidAd.Phone_320x50, MobclixAdPlacement.Top);
					}
				}

				// With the default weights (Mobclix 1, AppLovin 1, JALVANEX 0), the total is 2. A
				// roll of 0.7 shows Mobclix. A roll of 1.4 shows AppLovin when m_bBannerHack is
				// true, and Mobclix when it is false. If all weights are 0, the roll is 0 and the
				// final else shows Mobclix.
				float totProb = bannerMobclixPerc + bannerAppLovinPerc + bannerJALVANEXPerc;
				float roll = UnityEngine.Random.Range(0,totProb);
				
				if( roll < bannerJALVANEXPerc )
				{
					JALVANEXBanner.ShowBanner(true); 
				}
				else if( (bannerMobclixPerc > 0 && roll < ((bannerMobclixPerc+bannerJALVANEXPerc)) ) || !m_bBannerHack )
				{
					MobclixAndroid.hideBanner(false);
				}
				else if( bannerAppLovinPerc > 0 && roll < (bannerMobclixPerc + bannerAppLovinPerc + bannerJALVANEXPerc) )
				{
					AppLovin.SetAdPosition(-10000, -50000);
					AppLovin.SetAdWidth(320);

					AppLovin.ShowAd();
				}
				else
				{
					MobclixAndroid.hideBanner(false);
				}
			}
		}
		else if( !m_bQueueBannerChange && m_bShowingBanner )
		{
			Debug.Log("AdManager: hiding banner", "AD");
         
			JALVANEXBanner.ShowBanner(false);
			AdHubSamsung.showBannerAd(false);
			if( !GameConfig.IsEntaz )
			{
				MobclixAndroid.hideBanner(true);
				AppLovin.HideAd();
			}
			
			m_bShowingBanner = false;
		}
	}
	
	/// <summary>
	/// These subscriptions are paired with the removals in OnDisable, so a disabled manager gets no
	/// Mobclix callbacks.
	/// </summary>
	private void OnEnable() 
	{
		MobclixAndroidManager.adDidLoadEvent += OnAdLoaded; 
		MobclixAndroidManager.openAllocationLoadedEvent += OnAdLoaded;
		MobclixAndroidManager.adDidFailEvent += OnAdFailed;
	}
	
	private void OnDisable() 
	{
		MobclixAndroidManager.adDidLoadEvent -= OnAdLoaded;
		MobclixAndroidManager.openAllocationLoadedEvent -= OnAdLoaded;
		MobclixAndroidManager.adDidFailEvent -= OnAdFailed;
	}
	
	
	void fullScreenAdViewControllerDidFinishLoadEvent()
	{
		Debug.Log("fullScreenAdViewControllerDidFinishLoadEvent");
	}

	void fullScreenAdViewControllerDidFailToLoadEvent( string error)
	{
		Debug.Log("fullScreenAdViewControllerDidFailToLoadEvent: "+error);
	}

	private static bool isPad()
	{
		return false;
	}

	/// <summary>
	/// For example, 1280x800 counts as a tablet because one side reaches 1000 pixels.
	/// </summary>
	private static bool isTablet()
	{
		if( Screen.width >= 1000 || Screen.height >= 1000 )
		{
			return true;
		}
		return false;
	}
	

	/// <summary>
	/// Only queues the change; LateUpdate does the hiding.
	/// </summary>
	public static void HideBanner()
	{
		m_bQueueBannerChange = false;
	}

	/// <summary>
	/// Hides every banner at once, bypassing LateUpdate. Clearing both flags means LateUpdate then
	/// has nothing to do. It runs before each fullscreen ad.
	/// </summary>
	public static void ReassertHideBanner()
	{
		m_bQueueBannerChange = false;
		m_bShowingBanner = false;
        JALVANEXBanner.ShowBanner(false);

		if( GameConfig.IsSamsung )
		{
			AdHubSamsung.showBannerAd(false);
		}
		else if( !GameConfig.IsEntaz )
		{
			MobclixAndroid.hideBanner(true);
		}
		AppLovin.HideAd();
	}
    
    /// <summary>
    /// Resets m_bBannerHack before any early return. It only queues a banner when ads are enabled,
    /// no interstitial is flagged, and no banner is already showing.
    /// </summary>
    public static void ShowBanner()
    {
        m_bBannerHack = false;

		if( AutoCreatedSingleton<AdManager>.Instance.AdsDisabled )
			return;

		if( m_bShowingInterstitial )
			return;
	
		Debug.Log("AdManager: showing banner");
		
	
		if( m_bShowingBanner )
		{
			Debug.Log("Already showing");
			return;
		}
        
		m_bQueueBannerChange = true;
	}
	
    public static void NotifyPause()
    {
		if( AutoCreatedSingleton<AdManager>.Instance.AdsDisabled )
			return;

        if( bUseBannerLoading )
        {
            ShowBanner();
            // This must come after ShowBanner, because ShowBanner resets the flag to false.
            m_bBannerHack = true;
        }
    }
    
    public static void NotifyUnpause()
    {
		if( AutoCreatedSingleton<AdManager>.Instance.AdsDisabled )
			return;

        if( bUseBannerLoading )
        {
            HideBanner();
        }
    }

    public static void NotifyLoadingScreen()
    {
		if( AutoCreatedSingleton<AdManager>.Instance.AdsDisabled )
			return;

        if( bUseBannerLoading )
        {
            ShowBanner();
        }
    }

    /// <summary>
    /// This is not gated by AdsDisabled. Hiding is delayed through the coroutine when an instance
    /// exists, and done at once otherwise.
    /// </summary>
    public static void NotifyLoadingScreenDone()
    {
        if( bUseBannerLoading || bUseBanner )
        {
			if( AdManager.Instance != null )
			{
				AdManager.Instance.StartCoroutine(AdManager.Instance.WaitOneHideBanner());
			}
			else
			{
            	HideBanner();
			}
        }
    }

	/// <summary>
	/// In a Unity coroutine, each yield of a plain value waits one frame, so the hide lands four
	/// frames later.
	/// </summary>
	IEnumerator WaitOneHideBanner()
	{
		// wait for the loading screen to go away
		yield return 1;
		yield return 1;
		yield return 1;
		yield return 1;

	    Debug.Log("Hiding Banner - loading screen done");
		HideBanner();
	}
	
	
	/// <summary>
	/// After the same four-frame delay, ShowBanner still applies its AdsDisabled and interstitial
	/// checks.
	/// </summary>
	IEnumerator WaitOneShowBanner()
	{
		// wait for the loading screen to go away
		yield return 1;
		yield return 1;
		yield return 1;
		yield return 1;
		
	    Debug.Log("Hiding Banner - loading screen done");
		ShowBanner();
	}


    public static void NotifyEndScreen()
    {
		if( AutoCreatedSingleton<AdManager>.Instance.AdsDisabled )
			return;

        Debug.Log("EndScreen "+bUseBanner);

        // Layer 16 is set here, and NotifyQuitRestart puts the banner object back on layer 9.
        UIPanelManager.SetLayerRecursively(SingletonResource<JALVANEXBanner>.Instance.gameObject, 16);

        if( bUseBanner && !isPad() )
        {
            ShowBanner();
            m_bBannerHack = true;
        }
    }

    public delegate void AdDoneDelegate();
	
	/// <summary>
	/// Holds the caller's delegate only while a PlayHaven request is pending. W3iDone and
	/// PlayhavenDone invoke it.
	/// </summary>
	private static AdDoneDelegate m_storedDel = null;
	
    public static void NotifyQuitRestart( AdDoneDelegate del )
    {
        UIPanelManager.SetLayerRecursively(SingletonResource<JALVANEXBanner>.Instance.gameObject, 9);

		AppLovin.HideAd();

		// When ads are off, on Entaz builds, or when IsSkillzGame is set, the delegate runs
		// immediately and no play is counted.
		if( AutoCreatedSingleton<AdManager>.Instance.AdsDisabled
		    || GameConfig.IsEntaz
			|| SkillzDelegate.IsSkillzGame)
		{
			if( del != null )
				del();
			
			return;
		}

		int newCnt = PlayerPrefs.GetInt("NumPlays",0);

		if( newCnt >= playsBeforeFullscreen )
		{
			PlayerPrefs.SetInt("NumPlays",0);

			// Mobclix's weight joins the total only when its ad is already loaded.
			float showMobclix = IsFullscreenReady()?fullscreenPercMobclix:0;
			float total = showMobclix + fullscreenPercRemoveAds + fullscreenPercW3i + fullscreenPercAppFlood + fullscreenPercPlayhaven + fullscreenPercAppLovin;
			
			
			
			// The cumulative thresholds are checked in this order: RemoveAds, Mobclix, AppFlood,
			// W3i, PlayHaven, AppLovin. With the defaults and Mobclix ready, the total is 1.0: a
			// roll of 0.03 gives RemoveAds, 0.08 gives Mobclix, 0.25 gives AppFlood (below 0.40),
			// 0.55 gives W3i (below 0.70) and 0.9 gives PlayHaven.
			float rem = UnityEngine.Random.Range(0,total);
			
			// When offline, the RemoveAds promo is always shown. It receives del and returns
			// before the common tail, so no banner is re-shown here.
			if( rem < fullscreenPercRemoveAds || Application.internetReachability == NetworkReachability.NotReachable )
              {
				MenuNoAdsAd.Instance.Launch(del);
				return;
			}
			
			// On Samsung builds, any roll past RemoveAds shows the AdHub interstitial instead.
			if( GameConfig.IsSamsung )
			{
				AdHubSamsung.showInterstitialAd(true);
			}
			else if( showMobclix > 0 && rem < (fullscreenPercRemoveAds + showMobclix))
			{
				Debug.Log("FS AD: Mobclix", "AD");
				
				ReassertHideBanner();
				m_bShowingInterstitial = true;

				// This compares the exact model string, while the PlayHaven branch compares a
				// lowercased copy.
				if( GameConfig.IsAmazon && SystemInfo.deviceModel == "Amazon KFTT") 
				{
					Debug.Log("FS AD: Chartboost fallback from mobclix", "AD");
					ChartBoostAndroid.showInterstitial("EOG_Interstitial");
				}
				else
				{
					MobclixAndroid.displayFullScreenAd();
				}
			}
			else if( fullscreenPercAppFlood > 0 && rem <  (fullscreenPercAppFlood + showMobclix + fullscreenPercRemoveAds) )
			{
				Debug.Log("FS AD: Appflood", "AD");
				
				ReassertHideBanner();
				m_bShowingInterstitial = true;

				if(!GameConfig.IsAmazon)
				{
					AppFlood.showFullScreenAd();
				}
			}
			else if( fullscreenPercW3i > 0 && rem < ( fullscreenPercW3i + fullscreenPercAppFlood + showMobclix + fullscreenPercRemoveAds))
			{
				Debug.Log("FS AD: W3i", "AD");
				
				ReassertHideBanner();
				m_bShowingInterstitial = true;
				
				W3iAndroid.showFeaturedOffer();
			}
			else if( fullscreenPercPlayhaven > 0 && rem < ( showMobclix + fullscreenPercRemoveAds + fullscreenPercW3i + fullscreenPercAppFlood + fullscreenPercPlayhaven))
			{
                Debug.Log("FS AD: Playhaven", "AD");
                
                ReassertHideBanner();
                m_bShowingInterstitial = true;

				// When Chartboost is on, it serves this slot. Mobclix is used instead for the
				// listed older device and OS pairs, or when no interstitial is cached, except on
				// the kftt model.
				if(bUseChartboost)
				{
					string deviceModel = SystemInfo.deviceModel.ToLower();
					
					if ( deviceModel != "amazon kftt" &&
					    (
							(
					     		(deviceModel.Contains("sch-i800") || deviceModel.Contains("sgh-t849"))
						 		&& SystemInfo.operatingSystem.Contains("FROYO")
					        )
					 		|| !ChartBoostAndroid.hasCachedInterstitial("EOG_Interstitial")
					    ))
					{
						Debug.Log("FS AD: Playhaven fell back to mobclix", "AD");
						MobclixAndroid.displayFullScreenAd();
					}
					else 
					{
						Debug.Log("FS AD: Playhaven fell back to Chartboost", "AD");
	                    ChartBoostAndroid.showInterstitial("EOG_Interstitial");
					}
				}
				else if( PlayHavenManager.instance != null)
				{
					// A non-zero result means the request started. The handlers and del are then
					// stored, and del runs later from PlayhavenDone. A zero result falls through
					// to the common tail.
					if ( PlayHavenManager.instance.ContentRequest("level_complete", false) != 0)
					{
	                    PlayHavenManager.instance.OnDismissContent += HandlePlayHavenManagerOnDismissContent;
	                    PlayHavenManager.instance.OnErrorContentRequest += PlayHavenErrorHandler;
						
						m_storedDel = del;
						
						return;                
	                }
				}
			}
			else if( fullscreenPercAppLovin > 0 && rem < ( fullscreenPercAppLovin + showMobclix + fullscreenPercRemoveAds + fullscreenPercW3i + fullscreenPercAppFlood + fullscreenPercPlayhaven) )
			{                      	
				Debug.Log("FS AD: AppLovin", "AD");
				
				ReassertHideBanner();
				m_bShowingInterstitial = true;
				
				AppLovin.ShowInterstitial();	
			}
		}
		else
		{
			// The pre-increment stores the new count, such as 1 after a stored 0.
			PlayerPrefs.SetInt("NumPlays", ++newCnt);
		}

		// On every path that reaches this point, the flag is cleared right after the show call.
		// ShowBanner is then retried four frames later, and del runs at once.
		m_bShowingInterstitial = false;

		AdManager.Instance.StartCoroutine(AdManager.Instance.WaitOneShowBanner());

		if( del != null )
			del();
    }
	


	/// <summary>
	/// Counts main-menu visits in PlayerPrefs and shows the W3i featured offer once the count
	/// exceeds m_W3iLaunchesToFeature.
	/// </summary>
	public void NotifyMainMenu()
	{
		if (!AdsDisabled )
		{
			int count = PlayerPrefs.GetInt("numMainMenu", 0);
			count++;
			PlayerPrefs.SetInt("numMainMenu", count);
			if( count > m_W3iLaunchesToFeature )
			{
				W3iAndroid.showFeaturedOffer();
				
				PlayerPrefs.SetInt("numMainMenu", 0);
			}
		}
	}
	
	
	/// <summary>
	/// Follows the same steps as PlayhavenDone: unsubscribe, restart the delayed banner, clear the
	/// interstitial flag and run the stored delegate.
	/// </summary>
	static void W3iDone()
	{
		W3iManager.interstitialDidDismissEvent -= W3iDone;
		W3iManager.interstitialDidFailEvent -= W3iDone;
		W3iManager.interstitialDidDismissEvent -= W3iDone;
		
		AdManager.Instance.StartCoroutine(AdManager.Instance.WaitOneShowBanner());
		
		m_bShowingInterstitial = false;
		
		if( m_storedDel != null )
			m_storedDel();
	}

    /// <summary>
    /// Unsubscribes both handlers first, so only one of dismiss or error finishes the request. The
    /// delayed ShowBanner runs after the flag below is cleared, so the flag does not block it.
    /// </summary>
    static void PlayhavenDone()
    {
        PlayHavenManager.instance.OnDismissContent -= HandlePlayHavenManagerOnDismissContent;
        PlayHavenManager.instance.OnErrorContentRequest -= PlayHavenErrorHandler;
		
		AdManager.Instance.StartCoroutine(AdManager.Instance.WaitOneShowBanner());

		m_bShowingInterstitial = false;

		if( m_storedDel != null )
			m_storedDel();
    }

    static void HandlePlayHavenManagerOnDismissContent(int hashCode, PlayHaven.DismissType dismissType)
    {
        PlayhavenDone();
    }

    /// <summary>
    /// Logs the error text to analytics, then finishes the same way as a dismissal.
    /// </summary>
    static void PlayHavenErrorHandler(int requestId, PlayHaven.Error error)
	{
        Dictionary<string, string> paramDict = new Dictionary<string, string>();
		paramDict.Add("error", error.ToString());
		JALVANEXAnalytics.LogEventWithParameters("PlayHavenErrorHandler", paramDict, false, true);
        PlayhavenDone();
	}

    static bool IsFullscreenReady()
    {
        return MobclixAndroid.isFullScreenAdReady();
    }

    /// <summary>
    /// Unity calls this after a scene loads. It asks PlayHavenManager to re-check network
    /// reachability when that manager exists.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if( PlayHavenManager.instance != null )
        {
            PlayHavenManager.instance.DetectNetworkReachable( );
        }
    }

	private void OnMetroAdError(string which, string err)
	{
		if(err != "RefreshNotAllowed")
		{
			m_bNoMetroAd[which] = true;
		}
	}
}
