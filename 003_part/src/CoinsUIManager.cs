/*
 * Runs the coin store: it fills the store buttons from currency product data, starts purchases,
 * and turns store, offer-wall and reward callbacks into coin balance changes, analytics events and
 * alerts. Start subscribes its handlers to static events of the store kit and offer-wall managers
 * and registers for config and A/B test updates, and OnDestroy removes them. A purchase goes
 * through OnUIButtonPressed or OnBuyItem, which set m_bWaitingTransaction and ask the store kit to
 * buy. One of purchaseSuccessful, purchaseFailed or purchaseCancelled then clears the flag and
 * calls m_purchaseCompleteDel or m_purchaseFailedDel. UseXMLData and ApplyABTestData fill
 * JALVANEXCurrencyIAPManager, and PopulateStore and the purchase handlers read it.
 */
using System.Collections;
using UnityEngine;

public class CoinsUIManager : MonoBehaviour, IUIButtonResponder
{
    public delegate void PurchaseCompletedDelegate();

    public UIPanelManager m_panelMgr;
    /// <summary>
    /// Called once a coin purchase finishes with coins added. In the BFG flow it is called only
    /// after BFGSequence has shown the completion panel.
    /// </summary>
    public PurchaseCompletedDelegate m_purchaseCompleteDel;
    /// <summary>
    /// Called when a purchase cannot start (no payments, no internet), when the store reports a
    /// failure, or when it reports a cancel while a transaction was pending.
    /// </summary>
    public PurchaseCompletedDelegate m_purchaseFailedDel;
    public bool m_isWeaponPanel;
    /// <summary>
    /// The index in this array is the button id. PopulateStore writes that id into each button, and
    /// OnUIButtonPressed reads the product back from the same slot.
    /// </summary>
    public UIButton[] m_buttons;
    public UIIAPButtonManager m_IAPButtonManager;
    public SpriteText m_completeLabel;
    public SpriteText m_completeLabelShadow;

    /// <summary>
    /// {0} is filled with the amount granted and {1} with the currency name. The Tapjoy and Martaz
    /// reward alerts both use this text.
    /// </summary>
    public LocalizedString m_tapjoySuccessMsg = new LocalizedString("You earned {0} free {1}!");
    public LocalizedString m_okString = new LocalizedString("OK");
    public LocalizedString m_freeText = new LocalizedString("Free!");
    public LocalizedString m_coinsText = new LocalizedString("Coins");
    public LocalizedString m_noInetText = new LocalizedString("No internet connection!");
    public LocalizedString m_noInetDesc = new LocalizedString("Please connect to the internet and try again.");

    private LocalizedString m_iapNotAvailableTextAndroid = new LocalizedString("In App Billing not available");
    private LocalizedString m_iapNotAvailableDescAndroid = new LocalizedString("Please check that your Android Marketplace App is set up.");
    private LocalizedString m_iapNotAvailableText = new LocalizedString("In App Purchases are disabled");
    private LocalizedString m_iapNotAvailableDesc = new LocalizedString("Please enable them in your device settings and try again.");
    private LocalizedString m_canceledString = new LocalizedString("Purchase Canceled");
    private LocalizedString m_canceledMsgString = new LocalizedString("The transaction was cancelled");
    private LocalizedString m_purchaseFailedString = new LocalizedString("Purchase failed");
    /// <summary>
    /// Appended directly after the store's error text, so it starts with punctuation.
    /// </summary>
    private LocalizedString m_purchaseFailedMsgString = new LocalizedString(".  Please try again");
    private LocalizedString m_purchaseCompleteString = new LocalizedString("Coins Purchase Complete");
    /// <summary>
    /// {0} is filled with the pack's currencyValue.
    /// </summary>
    private LocalizedString m_coinsBoughtString = new LocalizedString("Thanks for buying {0} coins!");

    /// <summary>
    /// Starts at float.MinValue so the first GetFreeCurrency call passes the 3 second throttle:
    /// realtimeSinceStartup minus MinValue is a huge positive number, never below 3.
    /// </summary>
    private float m_lastFreeCurrencyRequested = float.MinValue;
    /// <summary>
    /// Static, so it is shared by every CoinsUIManager. Tapjoy is initialised at most once per run,
    /// even if this panel is created again.
    /// </summary>
    private static bool bTapjoyInited = false;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // These are static events, so the matching removals in OnDestroy are needed. Otherwise the
        // events keep calling handlers on a destroyed component.
        JALVANEXStoreKitManager.purchaseSucceededEvent += purchaseSuccessful;
        JALVANEXStoreKitManager.purchaseCancelledEvent += purchaseCancelled;
        JALVANEXStoreKitManager.purchaseFailedEvent += purchaseFailed;
        JALVANEXStoreKitManager.purchaseRefundedEvent += purchaseRefunded;

        // The store kit is initialised and its manager enabled only when CanMakePayments reports
        // false at startup.
        if (!JALVANEXStoreKit.Instance.CanMakePayments())
        {
            JALVANEXStoreKit.Instance.Init("YOUR_BILLING_PUBLIC_KEY");

            m_storekitMgr = JALVANEXStoreKitManager.Instance;
            m_storekitMgr.enabled = true;
        }

        // UseXMLData and ApplyABTestData both fill the product list. Whichever update arrives
        // later overwrites or adds to what the other supplied, as the IAP manager decides.
        SingletonResource<SushiChopCfg>.Instance.m_xmlCfg.RegisterForUpdates(UseXMLData);

        RRGABTestManager.Instance.RegisterForCategoryAB(ApplyABTestData);

        // On iPad the remove-ads description is replaced with the localized "Free!" text.
        if (GameConfig.IsIpad && m_removeAdsDesc != null)
        {
            m_removeAdsDesc.Text = m_freeText;
        }

        JALVANEXTapjoyManager.tapPointsReceivedEvent += TapjoyGotCurrency;
        JALVANEXTapjoyManager.tapPointsSpentEvent += TapjoySpentCurrency;

        if (JALVANEXTapjoy.Exists())
        {
            // Asks Tapjoy for the current point balance. The answer arrives through
            // tapPointsReceivedEvent, which TapjoyGotCurrency handles.
            JALVANEXTapjoy.Instance.GetTapPoints();
        }

        if (PlayHavenManager.instance != null)
        {
            PlayHavenManager.instance.OnRewardGiven += PHRewardTriggerHandler;
        }

        W3iAndroidManager.onRedeemEvent += W3iRedeemedAndroid;
        W3iAndroidManager.dialogShownEvent += W3iDialogShown;
        // Claims any pending W3i balance at startup. OnApplicationPause repeats this each time the
        // app resumes.
        W3iAndroid.redeemCurrency();


        MartazManager.GotRewardEvent += MartazGotReward;

        if (GameConfig.IsEntaz)
        {
            MartazManager.Instance.CheckForReward();
        }
    }

    /// <summary>
    /// Config update callback. It walks down to the first "currency" node and its "item" children
    /// and hands them to the IAP manager. If any level is missing it returns without changing the
    /// product list.
    /// </summary>
    private void UseXMLData(JALVANEXConfig cfg)
    {
        XMLNode node = cfg.GetData<XMLNode>();
        if( node == null )
        {
            return;
        }
        
        XMLNode cur = node.GetNode("currency>0");

        if (cur != null)
        {
            XMLNodeList itemList = cur.GetNodeList("item");

            if (itemList != null)
            {
                JALVANEXCurrencyIAPManager.Instance.FillXMLProducts(itemList);
            }
        }
    }

    /// <summary>
    /// A/B test callback. It loads IAP products from the "IAP" category, may grant a one-time free
    /// coin gift, and then makes sure the offer wall is initialised.
    /// </summary>
    private void ApplyABTestData(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<object>> in_data)
    {
        if (in_data.ContainsKey("IAP"))
        {
            System.Collections.Generic.List<object> items = in_data["IAP"];
            if (items != null)
            {
                JALVANEXCurrencyIAPManager.Instance.FillArrayListProducts(items);
            }
        }

        int freeCoins;

        // The gift needs all three conditions, checked left to right with short-circuit: currency
        // 0 balance is exactly 0, the "FreeCoins" test value parses as an int, and the "GFC"
        // player flag is not set yet. For example, balance 0, "FreeCoins" = "50" and GFC unset
        // grants 50 coins. If the value is missing or not numeric, TryParse fails and nothing is
        // granted.
        if (Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(0) == 0 &&
            int.TryParse(RRGABTestManager.Instance.GetTestValue("FreeCoins"), out freeCoins) &&
            !JALVANEXPlayer.Instance.PlayerExtra["GFC"].AsBool())
        {
            // The flag is set before the coins are added, so a later A/B update cannot grant the
            // gift again, even once the balance is back at 0.
            JALVANEXPlayer.Instance.PlayerExtra["GFC"].SetValue(1);
            Singleton<JALVANEXCurrency>.Instance.AddCurrency(0, freeCoins);
        }
        StartOfferwall();
    }

    /// <summary>
    /// Initialises Tapjoy with one of three key sets. Amazon and Samsung builds use the store set.
    /// Other builds use the test set when the "SkillzTJ" A/B value is exactly "1", and the default
    /// set otherwise.
    /// </summary>
    private void StartOfferwall()
    {
        if (bTapjoyInited)
        {
            return;
        }

        if (GameConfig.IsAmazon || GameConfig.IsSamsung)
        {
            JALVANEXTapjoy.Instance.Init("YOUR_TAPJOY_APP_ID_STORES", "YOUR_TAPJOY_SECRET_KEY_STORES", true);
        }
        else
        {
            if (RRGABTestManager.Instance.GetTestValue("SkillzTJ") == "1")
            {

                UnityEngine.Debug.Log("SzTJ on");
                JALVANEXTapjoy.Instance.Init("YOUR_TAPJOY_APP_ID_TEST", "YOUR_TAPJOY_SECRET_KEY_TEST", true);
            }
            else
            {
                UnityEngine.Debug.Log("SzTJ off");
                JALVANEXTapjoy.Instance.Init("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY", true);
            }
        }
        bTapjoyInited = true;
    }

    /// <summary>
    /// Mirrors Start. It removes every static event handler. The singleton registrations are
    /// removed only where the singleton still exists.
    /// </summary>
    private void OnDestroy()
    {
        if (SingletonResource<SushiChopCfg>.Exists())
        {
            SingletonResource<SushiChopCfg>.Instance.m_xmlCfg.UnregisterForUpdates(UseXMLData);
        }

        if (RRGABTestManager.Exists())
        {
            RRGABTestManager.Instance.UnregisterForCategoryAB(ApplyABTestData);
        }

        JALVANEXTapjoyManager.tapPointsReceivedEvent -= TapjoyGotCurrency;
        JALVANEXTapjoyManager.tapPointsSpentEvent -= TapjoySpentCurrency;

        JALVANEXStoreKitManager.purchaseSucceededEvent -= purchaseSuccessful;
        JALVANEXStoreKitManager.purchaseCancelledEvent -= purchaseCancelled;
        JALVANEXStoreKitManager.purchaseFailedEvent -= purchaseFailed;
        JALVANEXStoreKitManager.purchaseRefundedEvent -= purchaseRefunded;

        if (PlayHavenManager.instance != null)
        {
            PlayHavenManager.instance.OnRewardGiven -= PHRewardTriggerHandler;
        }

        // Removing a handler that was never added is a no-op for C# events, so these lines are
        // harmless.
        W3iManager.offerWallDidRedeemGameBalancesEvent -= W3iRedeemed;
        W3iManager.offerWallDidFailToRedeemGameBalancesEvent -= W3iRedeemFailed;
        W3iManager.offerWallDidInitializeEvent -= W3iofferWallDidInitializeEvent;
        W3iAndroidManager.onRedeemEvent -= W3iRedeemedAndroid;
        W3iAndroidManager.dialogShownEvent -= W3iDialogShown;

        MartazManager.GotRewardEvent -= MartazGotReward;
    }

    /// <summary>
    /// buttonID is the index PopulateStore gave the button. Its data holds the IAPInfo stored
    /// there, so a button that was never populated cannot be bought.
    /// </summary>
    public void OnUIButtonPressed(int buttonID)
    {
        JALVANEXCurrencyIAPManager.IAPInfo iap = (JALVANEXCurrencyIAPManager.IAPInfo)m_buttons[buttonID].data;

        OnBuyItem(iap.id);
    }

    /// <summary>
    /// Starts a store purchase for the product id. Repeat taps are ignored while a transaction is
    /// pending. Each early exit shows an alert and calls m_purchaseFailedDel so the caller can
    /// close its waiting state.
    /// </summary>
    public void OnBuyItem(string iap)
    {
        if (m_bWaitingTransaction)
        {
            return;
        }

        Debug.Log("On buy item, item ID is: " + iap, "IAP");

        // The payments check is skipped in the editor, so editor purchases go on to the fake
        // transaction below.
        if (!JALVANEXStoreKit.Instance.CanMakePayments() && !Application.isEditor)
        {
            Debug.Log("In editor, cannot make payments");
            JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton(m_iapNotAvailableTextAndroid, m_iapNotAvailableDescAndroid, m_okString);

            if (m_purchaseFailedDel != null)
            {
                m_purchaseFailedDel();
            }
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton(m_noInetText, m_noInetDesc, m_okString);

            if (m_purchaseFailedDel != null)
            {
                m_purchaseFailedDel();
            }
            return;
        }


        // The flag is set before PurchaseProduct. Store callbacks may arrive synchronously, and
        // purchaseCancelled reads this flag to decide whether to call the failure delegate.
        m_bWaitingTransaction = true;
        JALVANEXStoreKit.Instance.PurchaseProduct(iap);

        // In the editor (except Entaz builds), or when the cross-platform config sets "FakeIAP" to
        // "1", a simulated success follows about one second later.
        if ((Application.isEditor && !GameConfig.IsEntaz) || JALVANEXCrossPlatformCfg.GetValue("FakeIAP") == "1")
        {
            StartCoroutine(FakeTransaction(iap));
        }
    }

    /// <summary>
    /// Waits about one second of real time, yielding one frame per loop, then reports success. It
    /// passes a null receipt and bSuspicious = true, so the pack is granted but logged as
    /// suspicious instead of as a normal sale.
    /// </summary>
    private IEnumerator FakeTransaction( string iap )
    {
        Debug.Log("WAITING");
        float startTime = JALVANEXTime.realtimeSinceStartup;
        while (JALVANEXTime.realtimeSinceStartup - startTime < 1f)
        {
            yield return 1;
        }
        Debug.Log("DONE");
        purchaseSuccessful(iap, null, true);
    }
    
    /// <summary>
    /// Copies the product list into the store buttons in order. Product i goes to m_buttons[i].
    /// Extra products beyond the button count are only logged, but i still advances.
    /// </summary>
    public void PopulateStore()
    {
        Debug.Log("Free coins first: " + AdManager.m_bShowOffersFirst, "AD");
        // When offers are set to show first and ads are enabled, opening the store also opens the
        // free-currency offer wall.
        if (AdManager.m_bShowOffersFirst && !AdManager.Instance.AdsDisabled)
        {
            GetFreeCurrency();
        }

        int i = 0;
        foreach (JALVANEXCurrencyIAPManager.IAPInfo iap in JALVANEXCurrencyIAPManager.Instance.m_iaps[0])
        {
            Debug.Log("Populate Store: " + iap.id, "IAP");
            if (i < m_buttons.Length)
            {
                UIButton b = m_buttons[i];
                b.transform.FindChild("AmountLabel").GetComponent<SpriteText>().Text = iap.desc;
                b.transform.FindChild("BonusCoinLabel").GetComponent<SpriteText>().Text = iap.coinBonus;
                b.m_buttonId = i;
                // The matching-graphic and sale-enabled arrays of m_IAPButtonManager are indexed
                // by the same i as m_buttons.
                m_IAPButtonManager.m_buttonMatchingGraphic[i] = (int)iap.m_iconSizeValue;
                // The split old/sale price layout is used only when the store manager exists and
                // reports "$" as its currency symbol. Otherwise a single price label shows the
                // sale price if the item is on sale, or the normal price.
                if (iap.onSale && JALVANEXStoreKitManager.Exists() && JALVANEXStoreKitManager.Instance.CurrencySymbol == "$")
                {
                    m_IAPButtonManager.m_buttonSaleEnabled[i] = true;
                    b.transform.FindChild("PriceLabel").GetComponent<SpriteText>().Text = string.Empty;
                    b.transform.FindChild("SaleGroup/oldPrice").GetComponent<SpriteText>().Text = iap.price;
                    b.transform.FindChild("SaleGroup/salePrice").GetComponent<SpriteText>().Text = iap.salePrice;
                }
                else
                {
                    b.transform.FindChild("PriceLabel").GetComponent<SpriteText>().Text = iap.onSale ? iap.salePrice : iap.price;
                    m_IAPButtonManager.m_buttonSaleEnabled[i] = false;
                }
                b.m_clickResponder = this;
                b.data = iap;
            }
            else
            {
                Debug.LogError(" TOO MUCH IAP DATA: " + i);
            }

            i++;
        }
    }

    private void receiptValidationSuccessful()
    {
        Debug.Log("receipt validation successful", "IAP");
    }


    private void receiptValidationFailed( string error )
    {
        Debug.Log("receipt validation failed with error: " + error, "IAP");
    }


    private void receiptValidationRawResponseReceived( string response )
    {
        Debug.Log("receipt validation raw response: " + response, "IAP");
    }


    /// <summary>
    /// Store failure handler. It logs analytics, shows an alert with the store's error text (except
    /// on Amazon), reports an error resolution to PlayHaven, clears the pending flag, and always
    /// calls the failure delegate.
    /// </summary>
    private  void purchaseFailed( string error )
    {
        System.Collections.Generic.Dictionary<string, string> paramDict = new System.Collections.Generic.Dictionary<string, string>();
        paramDict.Add("error", error);

        JALVANEXAnalytics.LogEventWithParameters("Coin_IAP_Failed", paramDict);

        Debug.Log("purchase failed with error: " + error, "IAP");
        if (!JALVANEXStoreKit.m_bUseAmazon)
        {
            JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton(m_purchaseFailedString, error + m_purchaseFailedMsgString, m_okString);
        }

        if (PlayHavenManager.instance != null)
        {
            PlayHavenManager.instance.ProductPurchaseResolutionRequest(PlayHaven.PurchaseResolution.Error);
        }
        m_bWaitingTransaction = false;
        if (m_purchaseFailedDel != null)
        {
            m_purchaseFailedDel();
        }
    }


    /// <summary>
    /// Unlike purchaseFailed, the failure delegate runs only if a transaction was pending. The flag
    /// is read before it is cleared below.
    /// </summary>
    private void purchaseCancelled( string error )
    {
        System.Collections.Generic.Dictionary<string, string> paramDict = new System.Collections.Generic.Dictionary<string, string>();
        paramDict.Add("Error", error);

        JALVANEXAnalytics.LogEventWithParameters("Coin_IAP_Cancelled", paramDict);

        Debug.Log("purchase cancelled with error: " + error, "IAP");
        if (!JALVANEXStoreKit.m_bUseAmazon)
        {
            JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton(m_canceledString, m_canceledMsgString, m_okString);
        }

        if (PlayHavenManager.instance != null)
        {
            PlayHavenManager.instance.ProductPurchaseResolutionRequest(PlayHaven.PurchaseResolution.Cancel);
        }
        if (m_bWaitingTransaction && m_purchaseFailedDel != null)
        {
            m_purchaseFailedDel();
        }
        m_bWaitingTransaction = false;
    }


    /// <summary>
    /// Store success handler, also used by FakeTransaction. Ids not found in m_idToInfo only clear
    /// the pending flag. Known ids are logged with lifetime stats, credited, disable ads, raise the
    /// completion alert, and finish through a delegate or BFGSequence.
    /// </summary>
    private void purchaseSuccessful( string productIdentifier, JALVANEXStoreKit.ReceiptBase receipt, bool bSuspicious )
    {
        Debug.Log("CoinsUIManager purchased product: " + productIdentifier + " suspicious " + bSuspicious, "IAP");
        if (JALVANEXCurrencyIAPManager.Instance.m_idToInfo.ContainsKey(productIdentifier))
        {
            JALVANEXCurrencyIAPManager.IAPInfo info = JALVANEXCurrencyIAPManager.Instance.m_idToInfo[productIdentifier];
            if (info != null)
            {
                System.Collections.Generic.Dictionary<string, string> paramDict = new System.Collections.Generic.Dictionary<string, string>();
                paramDict.Add("CoinPack", productIdentifier);

                //LT stats!
                float gameTimeSpent = JALVANEXPlayer.Instance.PlayerExtra["LTGameTime"].AsFloat();
                float coinsEarnedLT = JALVANEXPlayer.Instance.PlayerExtra["LTCoins"].AsInt();
                // Lifetime coins per minute. Example: 1234 coins over 300 s is 1234 / 5 = 246.8.
                float lt_coinsPerMinute = coinsEarnedLT / (gameTimeSpent / 60f);

                paramDict.Add("LTCoins", coinsEarnedLT.ToString());
                // Rounds down to hundreds, e.g. 1234 becomes (int)12.34 * 100 = 1200.
                paramDict.Add("LTCoinsGrouped", ((int)(coinsEarnedLT / 100f) * 100).ToString());
                paramDict.Add("LTGameTime", ((int)gameTimeSpent).ToString());
                paramDict.Add("LTCoinsPerMin", lt_coinsPerMinute.ToString());
                // Rounds down to multiples of five, e.g. 246.8 becomes (int)49.36 * 5 = 245.
                paramDict.Add("LTCPMGrouped", ((int)(lt_coinsPerMinute / 5)*5).ToString());

                if (GameConfig.IsAmazon)
                {
                    paramDict.Add("provider", "Amazon");
                }
                else if (GameConfig.IsEntaz)
                {
                    paramDict.Add("provider", "Martaz");
                }
                else
                {
                    paramDict.Add("provider", "Play");
                }

                // A suspicious purchase is logged as given currency plus a user flag, not as a
                // buy. The coins below are added either way.
                if (!bSuspicious)
                {
                    JALVANEXAnalytics.LogBuyCurrency("Coin_IAP_Success", paramDict, info);
                }
                else
                {
                    JALVANEXAnalytics.LogGivenCurrency(info.currencyType, info.currencyValue, "IAP_Suspicious");
                    JALVANEXAnalytics.LogUserInfo("IAPSuspicious", "true");
                }

                

                // The pack is credited to its own currency type by its currencyValue.
                JALVANEXCurrency.Instance.AddCurrency(info.currencyType, info.currencyValue);
            }
            if (PlayHavenManager.instance != null)
            {
                PlayHaven.Purchase p = new PlayHaven.Purchase();
                p.productIdentifier = productIdentifier;
                p.quantity = 1;
                PlayHavenManager.instance.ProductPurchaseTrackingRequest(p, PlayHaven.PurchaseResolution.Error);
            }

            // Any successful coin purchase turns ads off.
            AdManager.Instance.DisableAds();

            if (!JALVANEXStoreKit.m_bUseAmazon)
            {
                JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton(m_purchaseCompleteString, JALVANEXMiscTools.StringFormat(m_coinsBoughtString, info.currencyValue.ToString()), m_okString);
            }

            if (GameConfig.IsBFG)
            {
                m_completeLabel.Text = JALVANEXMiscTools.StringFormat(m_coinsBoughtString, info.currencyValue.ToString());

                if (m_completeLabelShadow != null)
                {
                    m_completeLabelShadow.Text = JALVANEXMiscTools.StringFormat(m_coinsBoughtString, info.currencyValue.ToString());
                }

                if (m_panelMgr != null)
                {
                    // In the BFG flow with a panel manager, BFGSequence takes over. The early
                    // return leaves m_bWaitingTransaction set so BFGSequence can see that this
                    // transaction is still open.
                    StartCoroutine(BFGSequence(info));
                    return;
                }
                else
                {
                    if (m_purchaseCompleteDel != null)
                    {
                        m_purchaseCompleteDel();
                    }
                }
            }
            else
            {
                if (m_purchaseCompleteDel != null)
                {
                    m_purchaseCompleteDel();
                }
            }
        }
        m_bWaitingTransaction = false;
    }

    /// <summary>
    /// Closes the "IAPInProgress" panel if it is showing, then waits 0.5 s and shows "IAPComplete"
    /// for 2 s. It then moves back and calls the completion delegate. The pending flag is cleared
    /// only at the end.
    /// </summary>
    IEnumerator BFGSequence( JALVANEXCurrencyIAPManager.IAPInfo info )
    {
        if (m_bWaitingTransaction && m_panelMgr != null && m_panelMgr.CurrentPanel.name == "IAPInProgress")
        {
            m_panelMgr.MoveBack();
        }
        yield return new WaitForSeconds(0.5f);

        if (m_panelMgr != null)
        {
            m_panelMgr.BringIn("IAPComplete");
        }

        yield return new WaitForSeconds(2f);


        if (m_bWaitingTransaction && m_panelMgr != null)
        {
            m_panelMgr.MoveBack();
        }

        if (m_purchaseCompleteDel != null)
        {
            m_purchaseCompleteDel();
        }

        m_bWaitingTransaction = false;
    }


    /// <summary>
    /// Reverses a refunded pack. It logs the same lifetime stats as a sale, then adds the negative
    /// currencyValue. It does not touch the pending-transaction flag.
    /// </summary>
    private void purchaseRefunded( string productIdentifier )
    {
        Debug.Log("refunded product: " + productIdentifier, "IAP");
        if (JALVANEXCurrencyIAPManager.Instance.m_idToInfo.ContainsKey(productIdentifier))
        {
            JALVANEXCurrencyIAPManager.IAPInfo info = JALVANEXCurrencyIAPManager.Instance.m_idToInfo[productIdentifier];
            if (info != null)
            {
                System.Collections.Generic.Dictionary<string, string> paramDict = new System.Collections.Generic.Dictionary<string, string>();
                paramDict.Add("CoinPack", productIdentifier);
                //LT stats!
                float gameTimeSpent = JALVANEXPlayer.Instance.PlayerExtra["LTGameTime"].AsFloat();
                float coinsEarnedLT = JALVANEXPlayer.Instance.PlayerExtra["LTCoins"].AsInt();
                float lt_coinsPerMinute = coinsEarnedLT / (gameTimeSpent / 60f);

                paramDict.Add("LTCoins", coinsEarnedLT.ToString());
                paramDict.Add("LTCoinsGrouped", ((int)(coinsEarnedLT / 100f) * 100).ToString());
                paramDict.Add("LTGameTime", ((int)gameTimeSpent).ToString());
                paramDict.Add("LTCoinsPerMin", lt_coinsPerMinute.ToString());
                paramDict.Add("LTCPMGrouped", ((int)(lt_coinsPerMinute / 5) * 5).ToString());

                JALVANEXAnalytics.LogEventWithParameters("Coin_IAP_Refunded", paramDict);

                JALVANEXCurrency.Instance.AddCurrency(info.currencyType, -info.currencyValue);
                JALVANEXAnalytics.LogGivenCurrency(info.currencyType, -info.currencyValue, "REFUND");
            }
        }
    }

    /// <summary>
    /// Opens an offer wall, throttled to once per 3 s of real time. Entaz builds use Martaz. Tapjoy
    /// is used when it exists and the W3i wall is off, or on Samsung. Every other case uses the W3i
    /// Android wall.
    /// </summary>
    private void GetFreeCurrency()
    {
        if (Time.realtimeSinceStartup - m_lastFreeCurrencyRequested < 3f)
        {
            return;
        }

        Debug.Log("Get free currency", "IAP");
        JALVANEXAnalytics.LogEvent("GetFreeCoins");
        m_lastFreeCurrencyRequested = Time.realtimeSinceStartup;

        // Makes sure Tapjoy is initialised even if no A/B update has arrived yet.
        StartOfferwall();

        if (GameConfig.IsEntaz)
        {
            MartazManager.Instance.ShowOffers();
        }
        else if ((JALVANEXTapjoy.Exists() && !AdManager.bW3iOfferwall) || GameConfig.IsSamsung)
        {
            JALVANEXTapjoy.Instance.ShowOffers();
        }
        else
        {
            W3iAndroid.showOfferWall();
        }
    }


    /// <summary>
    /// bPause is false when the app resumes, so W3i rewards earned outside the app are claimed on
    /// return.
    /// </summary>
    private void OnApplicationPause( bool bPause )
    {
        if (!bPause)
        {
            W3iAndroid.redeemCurrency();
        }
    }

    /// <summary>
    /// First step of the Tapjoy payout. It records the points as pending and asks Tapjoy to spend
    /// them. Only after tapPointsSpentEvent does TapjoySpentCurrency credit them, so points are
    /// granted once they are removed on Tapjoy's side.
    /// </summary>
    private void TapjoyGotCurrency( int howmany )
    {
        if (howmany > 0)
        {
            Debug.Log("tapjoy currency: " + howmany, "IAP");
            System.Collections.Generic.Dictionary<string, string> paramDict = new System.Collections.Generic.Dictionary<string, string>();
            paramDict.Add("amount", howmany.ToString());
            JALVANEXAnalytics.LogEventWithParameters("GetFreeCoins", paramDict);
            m_pendingCurrency = howmany;
            JALVANEXTapjoy.Instance.SpendTapPoints(howmany);
        }
    }

    /// <summary>
    /// Credits the amount stored by TapjoyGotCurrency to m_tapjoyCurrencyType and shows the reward
    /// alert. It then resets the pending amount to 0, so a second spent event without a new receipt
    /// adds 0.
    /// </summary>
    private void TapjoySpentCurrency( int remaining )
    {
        Debug.Log("tapjoy spent currency, remaining: " + remaining, "IAP");
        Singleton<JALVANEXCurrency>.Instance.AddCurrency(m_tapjoyCurrencyType, m_pendingCurrency);
        JALVANEXAnalytics.LogGivenCurrency(m_tapjoyCurrencyType, m_pendingCurrency, "Tapjoy");
        Debug.Log("Show message", "IAP");
        string msg = JALVANEXMiscTools.StringFormat(m_tapjoySuccessMsg, m_pendingCurrency, JALVANEXCurrency.ms_currencies[m_tapjoyCurrencyType]);
        JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton(msg, string.Empty, m_okString);
        m_pendingCurrency = 0;
    }

    /// <summary>
    /// The reward is count times points, e.g. 3 * 20 = 60, and always goes to currency 0.
    /// </summary>
    private void MartazGotReward( int count, int points )
    {
        int totalPoints = count * points;

        Singleton<JALVANEXCurrency>.Instance.AddCurrency(0, totalPoints);
        JALVANEXAnalytics.LogGivenCurrency(0, totalPoints, "Martaz");
        string msg = JALVANEXMiscTools.StringFormat(m_tapjoySuccessMsg, totalPoints, JALVANEXCurrency.ms_currencies[0]);
        JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton(msg, string.Empty, m_okString);
    }


    /// <summary>
    /// Only rewards named exactly "coins" are credited, using the reward quantity. Other rewards
    /// are only logged.
    /// </summary>
    private void PHRewardTriggerHandler( int requestId, PlayHaven.Reward reward )
    { 
        Debug.Log("Playhaven reward given: " + reward.ToString());
        if (reward.name == "coins")
        {
            Singleton<JALVANEXCurrency>.Instance.AddCurrency(m_tapjoyCurrencyType, reward.quantity);
            JALVANEXAnalytics.LogGivenCurrency(m_tapjoyCurrencyType, reward.quantity, "PlayHaven");
        }
    }

    private void W3iRedeemFailed( string err )
    {
        Debug.LogError("Failed to redeem w3i: " + err);
    }

    /// <summary>
    /// Each entry must be a Dictionary whose "Amount" is a boxed double. Unboxing any other type
    /// throws InvalidCastException. The int cast truncates, e.g. 12.9 gives 12. Amounts of 0 or
    /// less are skipped.
    /// </summary>
    private void W3iRedeemed( System.Collections.Generic.List<object> response )
    {
        Debug.Log("w3i redeemed: " + response.Count, "IAP");
        for (int i = 0; i < response.Count; ++i)
        {
            System.Collections.Generic.Dictionary<string, object> info = (System.Collections.Generic.Dictionary<string, object>)response[i];
            Debug.Log("W3i: Reward " + info["Amount"] + ", " + info["Amount"].GetType(), "IAP");
            int amount = (int)((double)info["Amount"]);
            if (amount > 0)
            {
                Singleton<JALVANEXCurrency>.Instance.AddCurrency(m_tapjoyCurrencyType, amount);
                JALVANEXAnalytics.LogGivenCurrency(m_tapjoyCurrencyType, amount, "W3i");
            }
        }
    }

    void W3iofferWallDidInitializeEvent()
    {
    }

    private void W3iDialogShown( string blah )
    {
        Debug.EnableChannel("AD");
        Debug.Log("W3iDialogShown: " + blah, "AD");
    }

    /// <summary>
    /// Sums all balances before crediting once. Unparseable amounts count as 0 because a failed
    /// TryParse sets result to 0. For example, "10", "x" and "5" give 15.
    /// </summary>
    private void W3iRedeemedAndroid( System.Collections.Generic.List<W3iBalance> balances )
    {
        int total = 0;
        foreach (W3iBalance balance in balances)
        {
            int result;
            int.TryParse(balance.amount, out result);
            total += result;
        }

        if (total > 0)
        {
            Singleton<JALVANEXCurrency>.Instance.AddCurrency(m_tapjoyCurrencyType, total);
            JALVANEXAnalytics.LogGivenCurrency(m_tapjoyCurrencyType, total, "W3i");
        }
    }

    public SpriteText m_removeAdsDesc;
    private JALVANEXStoreKitManager m_storekitMgr;
    private bool m_bWaitingForProducts;
    private bool m_bWaitingTransaction;
    public SpriteText m_waitingText;
    /// <summary>
    /// The currency slot credited by Tapjoy, PlayHaven and W3i rewards. Martaz rewards always use
    /// slot 0 instead.
    /// </summary>
    public int m_tapjoyCurrencyType;
    /// <summary>
    /// Carries the Tapjoy amount between the received event and the spent event.
    /// </summary>
    private int m_pendingCurrency;
}
