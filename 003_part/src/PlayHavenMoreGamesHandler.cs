/*
 * Drives a "more games" button. When AdManager hides more games, the button is destroyed on start.
 * When pressed, it opens a redirect URL or, if online, the first available source: the offer wall,
 * a Chartboost screen or the PlayHaven cross-promotion.
 */
using UnityEngine;

public class PlayHavenMoreGamesHandler : MonoBehaviour 
{
	public static string ms_urlRedirect = null;

	LocalizedString m_noInet = new LocalizedString("No internet connection!");
	LocalizedString m_connectText = new LocalizedString("Please connect to the internet and try again.");
	LocalizedString m_OKText = new LocalizedString("OK");
	LocalizedString m_failed = new LocalizedString("Still receiving more games.  Try again later.");

	void Start()
	{
		if( AdManager.m_bHideMoreGames > 0 )
		{
			// Walks up from this object, itself included, to the nearest object carrying a
			// UIButton and destroys that whole button.
			Transform parent = transform;
			while( parent != null )
			{
				if( parent.GetComponent<UIButton>() != null )
				{
					Destroy(parent.gameObject);
					break;
				}
				
				parent = parent.parent;
			}
		}
	}

	void OnOtherGames()
	{
		// A redirect URL takes priority and is opened without the reachability check.
		if( ms_urlRedirect != null && ms_urlRedirect.Length > 0 )
		{
			Application.OpenURL(ms_urlRedirect);
			return;
		}
		if( Application.internetReachability == NetworkReachability.NotReachable )
		{
			JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton( m_noInet, m_connectText, m_OKText );
			return;
		}
		
		JALVANEXAnalytics.LogEvent("ViewOtherGames_" + Application.loadedLevelName, false, true);
		
		if( GameConfig.IsEntaz )
		{
			MartazManager.Instance.ShowOffers();
		}
		else if( AdManager.bUseChartboostMoreGames )
		{
			// Falls back from the cached more-apps page to the cached interstitial, and shows an
			// alert only when neither is cached.
			if(ChartBoostAndroid.hasCachedMoreApps())
			{
				ChartBoostAndroid.showMoreApps();
			}
			else if(ChartBoostAndroid.hasCachedInterstitial("EOG_Interstitial"))
			{
				ChartBoostAndroid.showInterstitial("EOG_Interstitial");
			}
			else
			{
				JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton( m_failed, string.Empty, m_OKText );
			}
		}
		else if(PlayHavenManager.instance)
		{
			PlayHavenManager.instance.ShowCrossPromotionWidget();
		}
	}
}
