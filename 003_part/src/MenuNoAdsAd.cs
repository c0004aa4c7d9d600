/*
 * Shows a promo panel about removing ads and reports back through the delegate given to Launch.
 * Launch brings the panel in, turns on its camera and clears the exit guard. Update keeps the ad
 * banner hidden while that camera is on. It also closes the promo through OnNoThanks as soon as
 * AdManager reports ads disabled. The panel's texts can be replaced from A/B test data, but only
 * when the language is English.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuNoAdsAd : MonoSingleton<MenuNoAdsAd>
{
    public UIPanelManager m_panelMgr;
    public Camera m_camera;

    public SpriteText m_desc;
    public SpriteText m_descShadow;
    public SpriteText m_desc2;
    public SpriteText m_desc2Shadow;
    public SpriteText m_title;
    public SpriteText m_titleShadow;

    public UIButton m_storeButton;
    public UIButton m_noButton;

    /// <summary>
    /// Set on the first close so OnNoThanks dismisses and calls back once per Launch, whether it is
    /// reached from a button or from Update.
    /// </summary>
    bool m_bExiting;

    AdManager.AdDoneDelegate m_doneDelegate;

    void Start()
    {
        AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForCategoryAB( ApplyABTestData );
    }

    private void OnDestroy()
    {
        AutoCreatedSingleton<RRGABTestManager>.Instance.UnregisterForCategoryAB( ApplyABTestData );
    }

    private void ApplyABTestData( Dictionary<string, List<object>> in_data )
    {
        if ( Language.CurrentLanguage() == LanguageCode.en &&
            in_data.ContainsKey( "default" ) )
        {
            List<object> data = in_data[ "default" ];
            if ( data != null )
            {
                // Each entry is cast to SafeHashtable and must have a uid; every key after that is
                // optional. Each text is copied to its shadow so the pair match, and when several
                // uids start with NoAdsAd the last one wins.
                foreach ( SafeHashtable sht in data )
                {
                    if ( sht[ "uid" ].ToString().StartsWith( "NoAdsAd" ) )
                    {
                        if ( sht.ContainsKey( "description" ) )
                        {
                            m_desc.Text = sht[ "description" ].ToString();
                            m_descShadow.Text = sht[ "description" ].ToString();
                        }

                        if ( sht.ContainsKey( "description2" ) )
                        {
                            m_desc2.Text = sht[ "description2" ].ToString();
                            m_desc2Shadow.Text = sht[ "description2" ].ToString();
                        }

                        if ( sht.ContainsKey( "title" ) )
                        {
                            m_title.Text = sht[ "title" ].ToString();
                            m_titleShadow.Text = sht[ "title" ].ToString();
                        }

                        if ( sht.ContainsKey( "storeButton" ) )
                        {
                            m_storeButton.Text = sht[ "storeButton" ].ToString();
                        }
                        if ( sht.ContainsKey( "noButton" ) )
                        {
                            m_noButton.Text = sht[ "noButton" ].ToString();
                        }
                    }
                }
            }
        }
    }

    public void Launch( AdManager.AdDoneDelegate del )
    {
        m_panelMgr.BringIn( 0 );
        m_doneDelegate = del;
        m_bExiting = false;

        m_camera.enabled = true;
        UIManager.instance.blockInput = false;	// the HUD blocked its own buttons on leaving; the promo's must take taps

        JALVANEXAnalytics.LogEvent( "MenuNoAdsAd" );
    }

    private void Update()
    {
        if ( m_camera.enabled )
        {
            MobclixAndroid.hideBanner( true );
        }
        // m_doneDelegate is not cleared on exit, so after the first Launch it is m_bExiting that
        // stops this from firing every frame.
        if ( m_doneDelegate != null && !m_bExiting && AutoCreatedSingleton<AdManager>.Instance.AdsDisabled )
        {
            OnNoThanks();
        }
    }

    void OnNoThanks()
    {
        if ( m_bExiting )
        {
            return;
        }

        JALVANEXAnalytics.LogEvent( "MenuNoAdsAd_No" );

        m_bExiting = true;

        m_panelMgr.Dismiss();
        m_camera.enabled = false;

        if ( m_doneDelegate != null )
        {
            m_doneDelegate();
        }
    }
}
