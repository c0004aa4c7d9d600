/*
 * Offers the player one more life for coins, at a price that rises while the offer is on screen.
 * Start reads the offer parameters from m_lastChanceItem: the starting cost, the rise interval
 * from upgrade level 0's desc, the rise amount from its display name, and further values from
 * levels 1 and 2. OnPanelEnable restarts the interval timer, and Update adds m_coinsUp each
 * interval. m_coinCost itself is set only in Start, so a raised price carries over between
 * showings. OnOK spends the coins through SuccessfulLife or, when short, opens a coin-pack offer
 * whose completed purchase also ends in SuccessfulLife.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuLastChance : MonoSingleton<MenuLastChance>
{
    public UIPanelManager m_panelMgr;
	public SpriteText m_introText;
    public SpriteText m_offerText;
    public JALVANEXStoreItem m_lastChanceItem;

    public UIPanelManager m_buyCoinPanelMgr;
    public SpriteText m_buyCoinMainText;
    public CoinsUIManager m_coinsManager;
    public SpriteText m_coinsText;


    private LocalizedString m_offerString = new LocalizedString("One more life for {0} coins?");
    public int m_rangeToHS = 1000;

    public int m_lastChanceSkip = 3;
    public int m_lastChanceMin = 1000;

    public int m_coinsUp = 10;
    private int m_coinCost = 1000;

    float m_timer;
    float m_upTime = 1.5f;

    /// <summary>
    /// Real-time timestamp of the last Update; measuring with realtimeSinceStartup keeps the price
    /// rising even while Time.timeScale is zero.
    /// </summary>
    float m_lastTime;

    JALVANEXCurrencyIAPManager.IAPInfo m_itemToBuy;
    
    private void Start()
    {
        m_coinCost = m_lastChanceItem.GetNextLevelCost();

        if (!float.TryParse((string)m_lastChanceItem.m_upgradeLevels[0].desc, out m_upTime))
        {
            m_upTime = 1.5f;
        }

        // A display name that isn't a number gives an increment of 0, so the price stays fixed.
        if (!int.TryParse((string)m_lastChanceItem.m_displayName, out m_coinsUp))
        {
            m_coinsUp = 0;
        }

        if (!int.TryParse((string)m_lastChanceItem.m_upgradeLevels[1].desc, out m_rangeToHS))
        {
            m_rangeToHS = 1000;
        }

        m_lastChanceSkip = m_lastChanceItem.m_upgradeLevels[1].cost;
        m_lastChanceMin = m_lastChanceItem.m_upgradeLevels[2].cost;

    }

    private void OnPanelEnable()
    {
        UpdateOfferText();
        m_timer = 0;
        m_lastTime = Time.realtimeSinceStartup;
        m_coinsText.Text = JALVANEXCurrency.Instance.GetCurrencyAmount(0).ToString();

    }

    private void UpdateOfferText()
    {
        m_offerText.Text = JALVANEXMiscTools.StringFormat(m_offerString, m_coinCost);
    }


    private void Update()
    {
        // Example: with m_upTime 1.5, m_coinsUp 10 and a start cost of 1000, the offer reads 1010
        // after 1.5 s and 1020 after 3 s; resetting the timer to zero drops any overshoot past the
        // interval.
        m_timer += (Time.realtimeSinceStartup - m_lastTime);
        m_lastTime = Time.realtimeSinceStartup;

        if (m_timer >= m_upTime)
        {
            m_coinCost += m_coinsUp;
            UpdateOfferText();
            m_timer = 0.0f;
        }
    }

    private void SuccessfulLife()
    {
        // Read before the deduction below, so analytics records the balance as it was before
        // paying.
        int coinsLeft = JALVANEXCurrency.Instance.GetCurrencyAmount(0);

        Dictionary<string, string> extraParams = new Dictionary<string, string>();
        extraParams["currency"] = coinsLeft.ToString();
        JALVANEXAnalytics.LogBuyItem(m_lastChanceItem.Key, extraParams, 0, m_coinCost, 0);

        JALVANEXCurrency.Instance.AddCurrency(0, -m_coinCost);
        m_panelMgr.Dismiss();
        MonoSingleton<YoureFired>.Instance.GiftALife();
        GameManager.Instance.ResetKnifeLastChance();
    }

    private void OnOK()
    {
        if (JALVANEXCurrency.Instance.GetCurrencyAmount(0) >= m_coinCost)
        {
            SuccessfulLife();
        }
        else
        {
            // When the store isn't available, panel 1 is shown after a config download or, if none
            // is due, an IAP check. Otherwise panel 5 offers the pack GetClosest picks for the
            // shortfall: a cost of 1200 with 900 coins gives needed 300.
            if ( JALVANEXStoreKit.Instance.GetStatus() != JALVANEXStoreKit.Status.Available )
            {
                if ( !SushiChopCfg.Instance.m_xmlCfg.DownloadCfgIfTime() )
                    JALVANEXCurrencyIAPManager.Instance.CheckValidIAP();
                m_buyCoinPanelMgr.BringIn(1);
            }
            else
            {
                m_buyCoinPanelMgr.BringIn( 5 );

                int coins = JALVANEXCurrency.Instance.GetCurrencyAmount(0);
                int cost = m_coinCost;

                int needed = cost - coins;
                m_itemToBuy = JALVANEXCurrencyIAPManager.Instance.GetClosest(0, needed);
                
                Dictionary<string, string> extraParams = new Dictionary<string, string>();
                extraParams[ "cost" ] = cost.ToString();
                extraParams[ "needed" ] = needed.ToString();
                JALVANEXAnalytics.LogEventWithParameters("LastChanceOffer_NotEnough", extraParams);

                if ( m_buyCoinMainText != null )
                {
                    m_buyCoinMainText.Text = JALVANEXMiscTools.StringFormat
                        ( MenuWeaponSelect.ms_coinsPackString, m_itemToBuy.currencyValue, m_itemToBuy.onSale ? m_itemToBuy.salePrice : m_itemToBuy.price );
                }
            }
        }
    }

    private void OnNo()
    {
        GameManager.Instance.DenyLastChance();
    }

    public void OnMoreCoinsPromptYes()
    {
        // Both outcome handlers remove both subscriptions, so a later purchase through the shared
        // coins manager doesn't call back into this menu.
        m_coinsManager.m_purchaseCompleteDel += TargetPurchaseComplete;
        m_coinsManager.m_purchaseFailedDel += TargetPurchaseFail;
            
        m_coinsManager.OnBuyItem( m_itemToBuy.id );
    }

    private void TargetPurchaseFail()
    {
        m_coinsManager.m_purchaseCompleteDel -= TargetPurchaseComplete;
        m_coinsManager.m_purchaseFailedDel -= TargetPurchaseFail;
    }

    private void TargetPurchaseComplete()
    {
        m_coinsManager.m_purchaseCompleteDel -= TargetPurchaseComplete;
        m_coinsManager.m_purchaseFailedDel -= TargetPurchaseFail;

        SuccessfulLife();
    }
}
