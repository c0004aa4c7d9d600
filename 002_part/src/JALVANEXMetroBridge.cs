/*
 * Connects game code to platform features through public static delegate fields. The features
 * include tile and badge updates, popups, sharing, dictionary files, purchases, trial licensing,
 * accessibility checks and ads. Each instance method checks its delegate and forwards the call
 * when it is set. When the delegate is unset, the method returns a default, logs a warning, falls
 * back to a Unity call, or does nothing. Other static delegates and events run the other way, so
 * platform code can report products, purchases, license changes or ad dismissal into the game.
 * Review prompting keeps its timing state in the player's saved data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JALVANEXMetroBridge : AutoCreatedSingleton<JALVANEXMetroBridge>
{
    public delegate void MetroFuncIntArg(int i);
    public delegate void MetroFuncUIntArg(uint i);
    public delegate void MetroFuncNoArg();
    public delegate void MetroFuncObjArg(System.Object o);
    public delegate object MetroFuncReturnObject();
    public delegate object MetroFunc2ObjArgReturnObj(System.Object o1, System.Object o2);

    public static MetroFuncReturnObject _GetVersion = null;

    public enum eSquareTemplates
    {
        TileSquareBlock,
        TileSquareText01,
        TileSquareText02,
        TileSquareText03,
        TileSquareText04,
        TileSquareImage,
        TileSquarePeekImageAndText01,
        TileSquarePeekImageAndText02,
        TileSquarePeekImageAndText03,
        TileSquarePeekImageAndText04
    };

    public enum eWideTemplates
    {
      TileWideText01,
      TileWideText02,
      TileWideText03,
      TileWideText04,
      TileWideText05,
      TileWideText06,
      TileWideText07,
      TileWideText08,
      TileWideText09,
      TileWideText10,
      TileWideText11,
      TileWideImage,
      TileWideImageCollection,
      TileWideImageAndText01,
      TileWideImageAndText02,
      TileWideBlockAndText01,
      TileWideBlockAndText02,
      TileWideSmallImageAndText01,
      TileWideSmallImageAndText02,
      TileWideSmallImageAndText03,
      TileWideSmallImageAndText04,
      TileWideSmallImageAndText05,
      TileWidePeekImageCollection01,
      TileWidePeekImageCollection02,
      TileWidePeekImageCollection03,
      TileWidePeekImageCollection04,
      TileWidePeekImageCollection05,
      TileWidePeekImageCollection06,
      TileWidePeekImageAndText01,
      TileWidePeekImageAndText02,
      TileWidePeekImage01,
      TileWidePeekImage02,
      TileWidePeekImage03,
      TileWidePeekImage04,
      TileWidePeekImage05,
      TileWidePeekImage06
    };

    /// <summary>
    /// Holds a template name with image URL and alt text arrays. The constructor stores the array
    /// references, so later changes by the caller show through.
    /// </summary>
    public class TileNotifyImageInfo
    {
        public string template;
        public string[] imageUrl;
        public string[] imageAltText;

        public TileNotifyImageInfo()
        { }

        public TileNotifyImageInfo(string in_templ, string[] imgs, string[] alts)
        {
            this.template = in_templ;
            this.imageUrl = imgs;
            this.imageAltText = alts;
        }
    }

    /// <summary>
    /// Handed unchanged to _AddTileNotification. Neither constructor takes the wide or square image
    /// parts, so they can only be set through the public fields.
    /// </summary>
    public class TileNotifyInfo
    {
        public string[] text;
        public string tag;
        public TileNotifyImageInfo wideImage;
        public TileNotifyImageInfo squareImage;
        public int expirationSeconds;

        public TileNotifyInfo()
        { }

        public TileNotifyInfo(string[] in_text, string in_tag, int in_expire)
        {
            this.text = in_text;
            this.tag = in_tag;
            this.expirationSeconds = in_expire;
        }
    }

    public delegate void AddTileNotificationDelegate(TileNotifyInfo info);

    public static AddTileNotificationDelegate _AddTileNotification;

    public static MetroFuncNoArg _ClearTile;
    public static MetroFuncNoArg _ClearBadge;
    public static MetroFuncIntArg _UpdateBadgeNumber;
    public static MetroFuncIntArg _UpdateBadgeGlyph;

    public static MetroShowPopupFunc _ShowPopup;
    public static MetroShowYesNoPopupFunc _ShowYesNoPopup;
    public static MetroShowPopupFunc _AskForReview;
    
    /// <summary>
    /// The explicit numbers are what UpdateBadgeGlyph passes to its hook; for example, NewMessage
    /// sends 6.
    /// </summary>
    public enum eGlyphValue
    {
        None = 0,
        Activity = 1,
        Alert = 2,
        Available = 3,
        Away = 4,
        Busy = 5,
        NewMessage = 6,
        Paused = 7,
        Playing = 8,
        Unavailable = 9,
        Error = 10,
        Attention = 11
    };

    public delegate void MetroFuncStringArg(System.String s);
    public delegate void MetroFuncBoolArg(System.Boolean b);
    public delegate void MetroFuncObjArrayArg(System.Object[] objects);
    public delegate bool MetroFuncReturnBool();
    public delegate bool MetroFuncStringArgReturnBool(System.String s);
    public delegate int MetroFuncReturnInt();
    public delegate void MetroShowPopupFunc(System.String title, System.String desc, System.Action onDismiss);
    public delegate void MetroShowYesNoPopupFunc(System.String title, System.String desc, System.Action onDismiss, System.Action onOK);

    /// <summary>
    /// IsReady is static and nothing here clears it, so it stays true once any instance has woken.
    /// </summary>
    protected void Awake()
    {
        Debug.EnableChannel("Metro", true);
        IsReady = true;
    }
    
    public static bool IsReady
    {
        get;
        private set;
    }
    public static MetroFuncReturnBool _dbEnabled = null;
    /// <summary>
    /// Returns false when no hook is set.
    /// </summary>
    public bool DbEnabled()
    {
        if(_dbEnabled != null)
            return _dbEnabled();
        return false;
    }
    
    /// <summary>
    /// Returns "NA" when unhooked. A hook result that is not a string becomes null through the as
    /// cast.
    /// </summary>
    public static string GetVersion()
    {
        if(_GetVersion!=null)
            return _GetVersion() as string;
        return "NA";
    }
    
    /// <summary>
    /// Unlike the badge and popup forwarders, this method and AddTileNotification log a warning on
    /// the Metro channel when unhooked.
    /// </summary>
    public void ClearTile()
    {
        if(_ClearTile!=null)
            _ClearTile();
        else
            Debug.LogWarning("JALVANEXMetro Bridge not initialized","Metro");
    }
    
    public  void AddTileNotification(TileNotifyInfo info)
    {
        if(_AddTileNotification!=null)
            _AddTileNotification(info);
        else
            Debug.LogWarning("JALVANEXMetro Bridge not initialized", "Metro");
    }
    
    public static string GetAppxURL(string imgPath)
    {
        return "ms-appx:///" + imgPath;
    }
    
    public static string GetAppDataURL(string imgPath)
    {
        return "ms-appdata:///" + imgPath;
    }
    
    public void ClearBadge()
    {
        if(_ClearBadge!=null)
            _ClearBadge();
    }
    
    public  void UpdateBadgeNumber(int i)
    {
        if(_UpdateBadgeNumber!=null)
            _UpdateBadgeNumber(i);
    }
    
    public  void UpdateBadgeGlyph(eGlyphValue type)
    {
        if(_UpdateBadgeGlyph!=null)
            _UpdateBadgeGlyph((int)type);
    }
    
    public void ShowPopup(System.String title, System.String desc, System.Action onDismiss)
    {
        if(_ShowPopup!=null)
            _ShowPopup(title, desc, onDismiss);
    }

    public void ShowYesNoPopup(System.String title, System.String desc, System.Action onDismiss, System.Action onOK)
    {
        if(_ShowYesNoPopup!=null)
            _ShowYesNoPopup(title, desc, onDismiss, onOK);
    }

    /// <summary>
    /// Prompts only when a pending skip count has run out and howOftenHours have passed since the
    /// last prompt. The state lives in the revReqLast, revReqSkipped and revReqStopVer player data
    /// keys.
    /// </summary>
    public void ShowAskForReview(System.String title, System.String desc, int howOftenHours, int howOftenAsks, System.Action onDismiss)
    {
        // A saved stop version silences prompts only while it equals the current bundle version. A
        // build with a different version string prompts again.
        if(JALVANEXPlayer.Instance.PlayerData["revReqStopVer"].AsString() == JALVANEXMiscTools.GetBundleVersion())
            return; //they hit cancel sometime before this version

        string lastAskStr = JALVANEXPlayer.Instance.PlayerData["revReqLast"].AsString();
        int skipAmount = JALVANEXPlayer.Instance.PlayerData["revReqSkipped"].AsInt();
        DateTime lastAsked;
        bool checkTS = false;
        // Example with howOftenHours 24 and howOftenAsks 3: the first call prompts and saves a
        // skip count of 3. The next three calls count it down to 0 without prompting. After that a
        // call prompts only once 24 hours have passed; otherwise the count keeps dropping below
        // zero, which still passes this test. A missing or unparseable timestamp counts as due.
        if (skipAmount <= 0 && (lastAskStr == string.Empty || !DateTime.TryParse(lastAskStr, out lastAsked) || ((DateTime.Now - lastAsked).TotalHours >= howOftenHours)))
        {
            // The time and skip count are saved before the hook is checked, so a call with no hook
            // still starts a new wait. The time is written with DateTime.ToString and read back
            // with DateTime.TryParse, both in the current culture.
            JALVANEXPlayer.Instance.PlayerData["revReqLast"].SetValue(DateTime.Now.ToString());
            JALVANEXPlayer.Instance.PlayerData["revReqSkipped"].SetValue(howOftenAsks);
            checkTS = true;            
        }
        else
        {
            skipAmount--;
            JALVANEXPlayer.Instance.PlayerData["revReqSkipped"].SetValue(skipAmount);
        }

        if(checkTS && _AskForReview!=null)
        {
            _AskForReview(title, desc, onDismiss);
        }
    }

    public bool IsMousePresent { get;  private set;}
    public bool IsTouchPresent { get;  private set;}
    /// <summary>
    /// Both flags stay false until this is first called.
    /// </summary>
    public void ReceiveCaps(bool bTouchPresent, bool bMousePresent)
    {
        IsMousePresent = bMousePresent;
        IsTouchPresent = bTouchPresent;
    }
    
    /// <summary>
    /// The values match the int returned by _GetSnapMode, which GetSnapMode casts directly. An
    /// unhooked bridge reports Full.
    /// </summary>
    public enum eSnapMode
    {
        Full = 0,
        Filled = 1,
        Snapped = 2,
        Portrait = 3,
        Invalid = 4
    };

    public MetroFuncIntArg OnOrientationChanged;
    public static MetroFuncReturnInt _GetSnapMode;
    public eSnapMode GetSnapMode()
    {
        if(_GetSnapMode!=null)
            return (eSnapMode) _GetSnapMode();
        return eSnapMode.Full;
    }
    
    /// <summary>
    /// A count rather than a flag: any value above zero means true. A negative value is reset to
    /// zero when read, so an extra decrement cannot leave later increments short of turning it on.
    /// </summary>
    public static int _bMetroNeedsCursor;
    public static bool NeedsCursor
    {
        get
        {
            if(_bMetroNeedsCursor < 0)
                _bMetroNeedsCursor = 0;
            return _bMetroNeedsCursor > 0;
        }
    }

    /// <summary>
    /// Counted and clamped the same way as _bMetroNeedsCursor.
    /// </summary>
    public static int _bMetroBlockUI;
    public static bool BlockUI
    {
        get
        {
            if(_bMetroBlockUI < 0)
                _bMetroBlockUI = 0;
            return _bMetroBlockUI > 0;
        }
    }

    public static MetroFuncNoArg m_OnWindowDeactivated;

    public static MetroFuncNoArg m_OnWindowActivated;    

    public static MetroFuncStringArg _OpenURL;
    /// <summary>
    /// Falls back to Unity's Application.OpenURL when no hook is set, while most forwarders here do
    /// nothing.
    /// </summary>
    public static void OpenURL(string url)
    {
        if(_OpenURL!=null)
            _OpenURL(url);
        else
            Application.OpenURL(url);
    }

    public delegate void MetroShareTextFunc(string title, string desc, string text);

    public static MetroShareTextFunc _ShareText;
    public static MetroShareTextFunc _SetShareText;
    public static MetroFuncStringArg _SetNoShare;
    public static MetroFuncNoArg _OpenOptionsMenu;
    
    public static MetroWriteDictionary _WriteDictionary;
    public static MetroReadDictionary _ReadDictionary;
    public static MetroFuncStringArg _DeleteFile;
    public static MetroFuncNoArg _BuyUnlockFull;
    public static MetroFuncReturnBool _CheckIsTrial;
    public delegate string MetroWriteDictionary(string fn, System.Object dict, System.Action<int> onComplete);
    public delegate void MetroReadDictionary(string fn, System.Action<System.Object> onComplete);
    
    public void SetNoShare(System.String text)
    {
        if(_SetNoShare!=null)
            _SetNoShare(text);
    }

    public void SetShareText(string title, string desc, string text)
    {
        if(_SetShareText!=null)
            _SetShareText(title, desc, text);
    }

    public void ShareText(string title, string desc, string text)
    {
        if(_ShareText!=null)
            _ShareText(title, desc, text);
    }

    public void OpenOptionsMenu()
    {
        if(_OpenOptionsMenu!=null)
            _OpenOptionsMenu();
    }
    
    /// <summary>
    /// Returns the hook's string, or string.Empty when unhooked; completion is reported through
    /// onComplete.
    /// </summary>
    public string WriteDictionary(string fn, System.Object dict, System.Action<int> onComplete)
    {
        if(_WriteDictionary!=null)
            return _WriteDictionary(fn, dict, onComplete);
        return string.Empty;
    }
    
    /// <summary>
    /// When unhooked, onComplete is never called, so a caller waiting on it gets no reply.
    /// </summary>
    public void ReadDictionary(string fn, System.Action<System.Object> onComplete)
    {
        if(_ReadDictionary!=null)
            _ReadDictionary(fn, onComplete);
    }
    
    public void DeleteFile(string fn)
    {
        if(_DeleteFile!=null)
            _DeleteFile(fn);
    }
    
    /// <summary>
    /// In the editor, with a listener attached, this also stores DEBUG_LICENSE as 1 and raises the
    /// license-changed event. That lets the license-changed path run without a purchase hook.
    /// </summary>
    public void BuyUnlockFull()
    {
        if(_BuyUnlockFull!=null)
            _BuyUnlockFull();

        if(Application.isEditor && OnTrialLicenseChangedEvent!=null)
        {
            PlayerPrefs.SetInt("DEBUG_LICENSE", 1);
            int newState = PlayerPrefs.GetInt("DEBUG_LICENSE",0);
            OnTrialLicenseChanged();
        }
    }

    public string TrialUnlockPrice
    {
        get;
        private set;
    }

    /// <summary>
    /// Lets outside code set TrialUnlockPrice, whose own setter is private.
    /// </summary>
    public void _SetPrice(string price)
    {
        TrialUnlockPrice = price;
    }
    
    public void OnTrialLicenseChanged()
    {
        if(OnTrialLicenseChangedEvent!=null)
            OnTrialLicenseChangedEvent();
    }

    public enum eLicenseState
    {
        Trial,
        Full
    }
    
    public MetroFuncNoArg OnTrialLicenseChangedEvent;
    
    public MetroFuncStringArg OnBuyUnlockFailed;
    
    bool bShowingDebugLicense = false;
    /// <summary>
    /// Every read returns Full and starts AlertDebugLicense. The coroutine's bShowingDebugLicense
    /// flag stops alerts from overlapping.
    /// </summary>
    public eLicenseState LicenseState
    {
        get
        {
            int iLicense = PlayerPrefs.GetInt("DEBUG_LICENSE", 0);
            
            StartCoroutine(AlertDebugLicense());
            return eLicenseState.Full;
        }
    }

    /// <summary>
    /// Forces the onscreen log on to show the stored DEBUG_LICENSE value, then restores the log's
    /// earlier setting after the timer.
    /// </summary>
    IEnumerator AlertDebugLicense()
    {
        if(bShowingDebugLicense)
            yield break;

        bShowingDebugLicense = true;

        bool oldEnable = OnscreenLog.m_bEnableLog;
        OnscreenLog.m_bEnableLog = true;
        OnscreenLog.LogData("DEBUG LICENSE", "Using debug license! "+PlayerPrefs.GetInt("DEBUG_LICENSE",0));
        
        // Each frame subtracts at most 1/30 s, so the alert lasts at least 150 frames. At 10 fps
        // each frame subtracts 0.033 rather than 0.1, so the alert lasts about 15 seconds instead
        // of 5.
        float timer = 5.0f;
        while(timer > 0)
        {
            yield return 1;
            timer -= Mathf.Min(1.0f/30.0f, Time.deltaTime);
        }
        
        OnscreenLog.m_bEnableLog = oldEnable;
        bShowingDebugLicense = false;
    }
    
    //IAP Stuff
    public static MetroFuncStringArg _BuyProduct;
    public static MetroFuncStringArgReturnBool _OwnsProduct;
    public static MetroFuncObjArrayArg _LoadProductInfo;
    public static MetroFuncStringArg OnProductPurchaseComplete;
    public static MetroFuncStringArg OnProductPurchaseFailed;
    public static Action<List<StoreKitProduct>> OnReceiveProductsEvent;

    /// <summary>
    /// Relays the product list to OnReceiveProductsEvent when a listener is attached.
    /// </summary>
    public static void _OnReceiveProducts(List<StoreKitProduct> productList)
    {
        if(OnReceiveProductsEvent!=null)
            OnReceiveProductsEvent(productList);
    }
    
    public void LoadProductInfo(object [] skus)
    {
        if(_LoadProductInfo!=null)
            _LoadProductInfo(skus);
    }
    
    public void BuyProduct(string sku)
    {
        if(_BuyProduct!=null)
            _BuyProduct(sku);
    }
    
    /// <summary>
    /// Reports not owned when unhooked.
    /// </summary>
    public bool OwnsProduct(string sku)
    {
        if(_OwnsProduct!=null)
            return _OwnsProduct(sku);
        return false;
    }

    public static MetroFuncReturnBool _CheckHighContrast;
    public bool IsHighContrast
    {
        get
        {
            if(_CheckHighContrast!=null)
                return _CheckHighContrast();
            return false;
        }
    }
    public static MetroFuncReturnBool _CheckMadeBigger;
    public bool IsMadeBigger
    {
        get
        {
            if(_CheckMadeBigger!=null)
                return _CheckMadeBigger();
            return false;
        }
    }
    public static MetroFuncBoolArg _SetShowStatusRing;
    public static MetroFuncReturnBool _CheckInternet;
    public bool IsOnTheInternet
    {
        get
        {
            if(_CheckInternet!=null)
                return _CheckInternet();
            return false;
        }
    }

    public void ShowStatusRing(bool bShow)
    {
        if(_SetShowStatusRing!=null)
            _SetShowStatusRing(bShow);
    }
    
    /// <summary>
    /// Without a hook, this returns a fixed three-language list. A hook result that is not a string
    /// array gives null through the as cast.
    /// </summary>
    public static MetroFuncReturnObject _GetSystemLanguages;
    public static string [] GetSystemLanguages()
    {
        if(_GetSystemLanguages!=null)
          return _GetSystemLanguages() as string [];
        return new [] {"es-US", "ja", "en-US" };
    }
    
    public delegate void MetroFunc2StringArg(string s1, string s2);

    public static MetroFuncBoolArg _ShowBannerAd;
    public static MetroFuncBoolArg _ShowLargeAd;
    public static MetroFuncBoolArg _ShowLargeAdDuplex;
    public static MetroFuncBoolArg _ShowBannerAdDuplex;
    public static MetroFuncNoArg OnDismissInterstitial;
    public static MetroFunc2StringArg OnNoAdEvent;

    /// <summary>
    /// Calls the listener once and then clears it, so each dismissal handler fires a single time.
    /// </summary>
    public void _CallDismissInterstitialDel()
    {
        if(OnDismissInterstitial!=null)
            OnDismissInterstitial();
        OnDismissInterstitial = null;
    }
    
    /// <summary>
    /// OnNoAdEvent is raised only for show requests with no hook set, with "banner" as the ad kind.
    /// </summary>
    public void ShowBannerAd(bool bShow)
    {
        if(_ShowBannerAd!=null)
            _ShowBannerAd(bShow);
        else
        if(OnNoAdEvent!=null && bShow)
            OnNoAdEvent("banner", "no registered func");
    }
    public void ShowLargeAd(bool bShow)
    {
        if(_ShowLargeAd!=null)
            _ShowLargeAd(bShow);
        else
        if(OnNoAdEvent!=null && bShow)
            OnNoAdEvent("large", "no registered func");
    }
    
    /// <summary>
    /// The duplex variants do nothing when unhooked and never raise OnNoAdEvent.
    /// </summary>
    public void ShowLargeAdDuplex(bool bShow)
    {
        if(_ShowLargeAdDuplex!=null)
            _ShowLargeAdDuplex(bShow);
    }

    public void ShowBannerAdDuplex(bool bShow)
    {
        if(_ShowBannerAdDuplex!=null)
            _ShowBannerAdDuplex(bShow);
    }
}
