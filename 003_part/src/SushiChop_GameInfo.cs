/*
 * Holds the game's fixed tables and runs its one-time startup. Coin amounts, leaderboard IDs and
 * achievement definitions are static fields, while the two mode leaderboard IDs are properties
 * worked out on every read from GameConfig build flags. The static constructor registers the coin
 * currency and sets the crypt prefix before any non-constant member is used. StaticInitialize then
 * brings up config, analytics, store, achievements, leaderboards, ads and banner in a fixed order,
 * branching on IsEntaz, IsAmazon, IsSamsung, IsBFG, IsThe9, IsIpad and IsDebug. InitHeyZap is a
 * separate entry point that reads the leaderboard properties.
 */
using UnityEngine;

public class SushiChop_GameInfo
{
    /// <summary>
    /// These are const, so the compiler copies their values into the code that reads them, and
    /// reading them does not run this class's static constructor. Tray, TrayPerfect and
    /// TrayUltimate are 6, 12 and 18, which is one, two and three times the base tray amount.
    /// </summary>
    public const int Coins_Tray = 6;
    public const int Coins_TrayPerfect = 12;
    public const int Coins_TrayUltimate = 18;
    public const int Coins_Round = 15;

    /// <summary>
    /// Unlike Leaderboard_SushiChop and Leaderboard_SushiMaster further down, these two IDs are the
    /// same in every build and OverrideThe9 does not change them.
    /// </summary>
    public const int Leaderboard_LongestStreak = 912907;
    public const int Leaderboard_CareerFish = 912927;


    // This is used for Metro SDK
    // this is only assigned if MetroSDK exists, so safe to use
    public static JALVANEXMetroBridge.MetroFuncNoArg _HideLoadingScreen = null;

    /// <summary>
    /// Set only near the end of StaticInitialize. If a step before that throws, the flag stays
    /// false and the next call runs the whole sequence again from the top.
    /// </summary>
    static bool ms_bInitialized = false;

    //
    // Achievements
    //

	public static JALVANEXAchievements.AchievementDef Achievement_20Rotten = new JALVANEXAchievements.AchievementDef(1039032, 20 ) ;
	/// <summary>
	/// This def and the one just above use the two-integer constructor. Their first arguments are
	/// the IDs that OverrideThe9 replaces in IsThe9 builds. For several of them the second argument
	/// matches the count in the field name, such as 50 for 50Chopped, but the streak defs pass 1.
	/// </summary>
	public static JALVANEXAchievements.AchievementDef Achievement_50Chopped = new JALVANEXAchievements.AchievementDef(1064652, 50 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_250Chopped = new JALVANEXAchievements.AchievementDef(1064672, 250 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_500Chopped = new JALVANEXAchievements.AchievementDef(1064682, 500 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_1000Chopped = new JALVANEXAchievements.AchievementDef(1064692, 1000 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_5000Chopped = new JALVANEXAchievements.AchievementDef(1064702, 5000 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_PerfectCut = new JALVANEXAchievements.AchievementDef(1064712, 1 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_5PerfectStreak = new JALVANEXAchievements.AchievementDef(1064732, 1 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_10PerfectStreak = new JALVANEXAchievements.AchievementDef(1064742, 1 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_PerfectTray10 = new JALVANEXAchievements.AchievementDef(1064762, 10 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_Africa = new JALVANEXAchievements.AchievementDef(1064772, 500 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_SushiShare = new JALVANEXAchievements.AchievementDef(1064782, 1 ) ;
    public static JALVANEXAchievements.AchievementDef Achievement_SushiFail = new JALVANEXAchievements.AchievementDef(1064792, 1 ) ;
    public static JALVANEXAchievements.AchievementDef Achievement_SushiChop500 = new JALVANEXAchievements.AchievementDef(1064802, 1 ) ;
    public static JALVANEXAchievements.AchievementDef Achievement_SushiChop2500 = new JALVANEXAchievements.AchievementDef(1064812, 1 ) ;
    public static JALVANEXAchievements.AchievementDef Achievement_SushiChop5000 = new JALVANEXAchievements.AchievementDef(1064822, 1 ) ;
    public static JALVANEXAchievements.AchievementDef Achievement_SushiChop10000 = new JALVANEXAchievements.AchievementDef(1241432, 1 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_SushiMaster500 = new JALVANEXAchievements.AchievementDef(1064832, 1 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_SushiMaster2500 = new JALVANEXAchievements.AchievementDef(1064842, 1 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_SushiMaster5000 = new JALVANEXAchievements.AchievementDef(1064852, 1 ) ;
    /// <summary>
    /// This is passed to the same two-integer constructor as its neighbours and is also one of the
    /// defs that OverrideThe9 changes.
    /// </summary>
    public static JALVANEXAchievements.AchievementDef Achievement_SushiMaster10000 = new JALVANEXAchievements.AchievementDef(0, 1 ) ;
    /// <summary>
    /// Its second argument, 24, is the same as the last argument of Achievement_3StarAllFish below.
    /// </summary>
    public static JALVANEXAchievements.AchievementDef Achievement_SushiAllStar = new JALVANEXAchievements.AchievementDef(1241442,24) ;

	/// <summary>
	/// These defs use the five-argument constructor with a title, a description and three integers.
	/// Across the 43 defs, the fourth integer takes each value from 1 to 43 exactly once, so a new
	/// def that keeps this pattern would use 44.
	/// </summary>
	public static JALVANEXAchievements.AchievementDef Achievement_1Fish = new JALVANEXAchievements.AchievementDef("N00b", "Chop your first fish", 100, 1, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_1Perfect = new JALVANEXAchievements.AchievementDef("Getting Warmed Up", "First Perfect Chop", 100, 2, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_1Rotten = new JALVANEXAchievements.AchievementDef("FAIL!", "First Rotten Fish ", 100, 3, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_1Frozen = new JALVANEXAchievements.AchievementDef("Stay frosty", "First Frozen Fish ", 100, 4, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_100CoinInGame = new JALVANEXAchievements.AchievementDef("Pocket Change", "Collect 100 coins in a single session", 100, 5, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_1PerfectTray = new JALVANEXAchievements.AchievementDef("Easy Money", "Get a Perfect Tray (Ginger and Wasabi on a tray with a Perfect Chop)", 150, 6, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_BoughtKnife = new JALVANEXAchievements.AchievementDef("Blade Envy", "Purchase your first new knife", 200, 7, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_Wave2FullHealth = new JALVANEXAchievements.AchievementDef("Too Easy", "Proceed to wave 2 without losing a life", 300, 21, 1) ;
    
    public static JALVANEXAchievements.AchievementDef Achievement_1Star = new JALVANEXAchievements.AchievementDef("Initiation", "Earned first Fish Challenge star", 350, 9, 1) ;
	/// <summary>
	/// Where the description gives a cumulative count, the last argument carries that count, here
	/// 100, as with 500Fish, 30Rotten, 30Swatted, 30Frozen, 1000Fish, 50Tropical and 3StarAllFish.
	/// The one-off defs pass 1.
	/// </summary>
	public static JALVANEXAchievements.AchievementDef Achievement_100Fish = new JALVANEXAchievements.AchievementDef("The Chopper", "Chop 100 fish", 400, 10, 100) ;
    public static JALVANEXAchievements.AchievementDef Achievement_10Perfects = new JALVANEXAchievements.AchievementDef("Perfectionist", "Get 10 Perfect Chops", 450, 11, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_UseExtraLife = new JALVANEXAchievements.AchievementDef("I don't want to die", "Start with an extra life", 500, 27, 1) ;
    public static JALVANEXAchievements.AchievementDef Achievement_1000PtBothModes = new JALVANEXAchievements.AchievementDef("Grooving", "Get 1000 Points in both SushiChop and SushiMaster modes", 500, 12, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_1000CoinInGame = new JALVANEXAchievements.AchievementDef("Cha-Ching!", "Collect 1000 coins in a single session", 550, 13, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_SushiKids = new JALVANEXAchievements.AchievementDef("Play time", "Unlock and play Sushi kids", 600, 31, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_FishPack = new JALVANEXAchievements.AchievementDef("Aquarium", "Purchase the Tropical fish pack", 600, 20, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_500Fish = new JALVANEXAchievements.AchievementDef("Sushi Regular", "Chop 500 fish", 600, 14, 500 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_20PerfectStreak = new JALVANEXAchievements.AchievementDef("Slice-a-holic", "Get a 20 Perfect Streak", 650, 15, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_2000PtBothModes = new JALVANEXAchievements.AchievementDef("Learning the moves", "Get 2000 Points in both SushiChop and SushiMaster modes", 700, 16, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_30Rotten = new JALVANEXAchievements.AchievementDef("0_o", "Chop 30 Rotten Fish", 750, 17, 30) ;
	public static JALVANEXAchievements.AchievementDef Achievement_30Swatted = new JALVANEXAchievements.AchievementDef("It's outta here!", "Knocked away 30 Rotten fish with the Bamboo Blade", 750, 18, 30) ;
    public static JALVANEXAchievements.AchievementDef Achievement_UpgradeAll = new JALVANEXAchievements.AchievementDef("Chirashi", "Upgrade every powerup at least once", 300, 8, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_3StarComplete = new JALVANEXAchievements.AchievementDef("Now I am the master", "Get 3 stars in any Fish Challenge", 800, 19, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_30Frozen = new JALVANEXAchievements.AchievementDef("Get out of my way", "Chop 30 cumulative frozen fish ", 950, 22, 30) ;
	public static JALVANEXAchievements.AchievementDef Achievement_1000Fish = new JALVANEXAchievements.AchievementDef("Fish Shredder", "Chop 1000 cumulative fish", 1050, 24, 1000) ;
	public static JALVANEXAchievements.AchievementDef Achievement_20StreakTwin = new JALVANEXAchievements.AchievementDef("Double Trouble", "Get a 20 Perfect streak with Twin Blades", 1100, 25, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_2000PtShuriken = new JALVANEXAchievements.AchievementDef("Sushi Ninja", "Get 2000 points using Shurikens", 1150, 26, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_5000PtBothModes = new JALVANEXAchievements.AchievementDef("Well Known Chef", "Get 5000 Points in both SushiChop and SushiMaster modes", 1200, 28, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_50Tropical = new JALVANEXAchievements.AchievementDef("Beautiful Food", "Chop 50 tropical fish", 1300, 30, 50 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_10000PtBothModes = new JALVANEXAchievements.AchievementDef("Incredible Chef", "Get 10,000 Points in both SushiChop and SushiMaster modes", 1400, 32, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_Wave5FullHealth = new JALVANEXAchievements.AchievementDef("Immortal", "Reach wave 5 without losing a life", 1450, 33, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_FullUpgradePowerup = new JALVANEXAchievements.AchievementDef("Upgrade Complete", "Fully upgrade one item", 1500, 29, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_Wave7NoSkip = new JALVANEXAchievements.AchievementDef("A cut above the rest", "Reach wave 7 without skipping any waves", 1550, 35, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_25000PtBothModes = new JALVANEXAchievements.AchievementDef("Famous Chef", "Get 25,000 Points in both SushiChop and SushiMaster modes", 1600, 36, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_3000CoinInGame = new JALVANEXAchievements.AchievementDef("I'm Rich!", "Collect 3000 coins in a single session", 1650, 37, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_35Streak = new JALVANEXAchievements.AchievementDef("Perfect Streaker", "Get 35 Perfect Steak", 1700, 38, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_3StarAllFish = new JALVANEXAchievements.AchievementDef("Sushi All-Star", "Get 3 stars in ALL Fish Challenges", 1750, 34, 24 ) ;
	public static JALVANEXAchievements.AchievementDef Achievement_25StreakThrowing = new JALVANEXAchievements.AchievementDef("This is how you throw a knife", "Get a 25 Perfect streak using the Throwing Knife", 1800, 23, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_50StreakJade = new JALVANEXAchievements.AchievementDef("Power Up!", "Get 50 Perfect streak with a powered up Jade Blade", 1850, 39, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_Wave10NoSkip = new JALVANEXAchievements.AchievementDef("Keep up if you can", "Reach wave 10 without skipping any waves", 1900, 40, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_50000PtBothModes = new JALVANEXAchievements.AchievementDef("SuperStar Chef", "Get 50,000 Points in both SushiChop and SushiMaster modes", 1950, 41, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_Wave15NoSkip = new JALVANEXAchievements.AchievementDef("You got served", "Reach wave 15 without skipping any waves", 2050, 42, 1) ;
	public static JALVANEXAchievements.AchievementDef Achievement_100000PtBothModes = new JALVANEXAchievements.AchievementDef("Legendary Chef", "Get 100,000 Points in both SushiChop and SushiMaster modes", 10000, 43, 1) ;



    // This is in a function so SetCrypt occur after JALVANEXConfig.StaticInitialize is called
    static SushiChop_GameInfo()
    {
        // The static field initializers, including every AchievementDef above, have already run
        // before this body starts. Because StaticInitialize is itself a static member, calling it
        // triggers this constructor first, so the single "Coins" currency is set up before
        // JALVANEXCurrency.CreateInstance runs there.
        JALVANEXCurrency.SetupCurrencies(new string[] { "Coins" });

        SetCrypt();
    }

    /// <summary>
    /// SetCrypt is public, so it can be called again. Each call simply assigns the same hash again.
    /// </summary>
    public static void SetCrypt()
    {
        // Set prefix for state encryption
        JALVANEXCrypt.ms_applicationHash = "YOUR_APPLICATION_HASH";    
    }

    public static void StaticInitialize()
    {
        // A second call returns at once. StaticInitialize can therefore be called from several
        // places, and the expensive setup below still runs only once after a run that completes.
        if (ms_bInitialized)
            return;

        // The "Platform" channel is switched on before the two logs that use it, this one and the
        // manufacturer log near the end.
        Debug.EnableChannel("Platform", true);
        Debug.Log("Mfr: " + JALVANEXMiscTools.GetManufacturer() + "  model: " + SystemInfo.deviceModel, "Platform");

        // The cross-platform config must be ready before the GetValue calls below, which read
        // "MartazKey" and "disttag". InitHeyZap's "NoSocial" check also reads from it.
        JALVANEXCrossPlatformCfg.StaticInitialize();

        // If the sliding screen is not loaded, load it
        if (MonoSingleton<ScreenDoorControl>.Instance == null)
            Application.LoadLevelAdditiveAsync("sliding_screen") ;

        // Exactly one analytics session is started. IsEntaz is checked first, so an Entaz debug
        // build uses the Entaz key and skips the debug warning below.
        if (GameConfig.IsEntaz)
        {
            JALVANEXAnalytics.StartSession("YOUR_FLURRY_ENTAZ_API_KEY");
            if (GameConfig.IsDebug)
            {
                // If GetValue returns null, C# string concatenation treats it as empty. The event
                // name is then just "EntazDebug_" here or "Entaz_" in the branch below.
                JALVANEXAnalytics.LogEvent("EntazDebug_"+JALVANEXCrossPlatformCfg.GetValue("MartazKey"), false, false);
            }
            else
            {
                JALVANEXAnalytics.LogEvent("Entaz_"+JALVANEXCrossPlatformCfg.GetValue("MartazKey"), false, false);
            }
        }
        else if (GameConfig.IsDebug)
        {
            Debug.LogError("WARN: using debug flurry");
            JALVANEXAnalytics.StartSession("YOUR_FLURRY_DEBUG_API_KEY");
        }
        else
        {
            JALVANEXAnalytics.StartSession("YOUR_FLURRY_API_KEY");
        }

        if (true)
        {
            var flurryparam = new System.Collections.Generic.Dictionary<string, string>();
            // The value logged is the name of Unity's NetworkReachability enum member, for example
            // "NotReachable" or "ReachableViaLocalAreaNetwork".
            flurryparam["connectivity"] = Application.internetReachability.ToString();
            JALVANEXAnalytics.LogEventWithParameters("inet", flurryparam, false, true);
        }


        // Initialize PlayHaven
        if (GameConfig.IsEntaz || GameConfig.IsAmazon || GameConfig.IsSamsung)
        {
        }
        else if (!Application.isEditor || PlayHavenManager.instance == null)
        {
            // This runs in every build that is not Entaz, Amazon or Samsung. On a device it always
            // runs, and in the editor it runs only when no PlayHavenManager instance exists yet.
            // The copy is renamed because Unity appends "(Clone)" to instantiated objects.
            var ph_manager = Resources.Load("PlayHavenManager") as GameObject;
            var obj = UnityEngine.Object.Instantiate(ph_manager) as GameObject;
            obj.name = "PlayHavenManager";
        }

        Debug.Log("Static Init A", "StaticInit");
        if (GameConfig.IsEntaz)
        {
            // This must be set before JALVANEXAchievementTracker is created further down.
            JALVANEXAchievements.m_bUseOF = false;
        }
        Debug.Log("Static Init C", "StaticInit");

        SingletonResource<GameConfig>.CreateInstance();

        // This runs after GameConfig's instance exists and before the achievement tracker is
        // created, which is the order that OverrideThe9 requires.
        if (GameConfig.IsThe9)
        {
            OverrideThe9();
        }

        global::RRGABTestManager.CreateInstance();

        // SushiChopCfg must exist before the two RegisterWithCfg calls below, which both read its
        // m_xmlCfg.
        SingletonResource<SushiChopCfg>.CreateInstance();


        // This will set up swrve depending on the distribution tag
        string forcedTag = JALVANEXCrossPlatformCfg.GetValue("disttag");
        Debug.LogWarning("*** disttag: " + forcedTag);
        // A "swrve" disttag takes priority over IsDebug, so a debug build tagged "swrve" still
        // gets the first set of values. A null tag fails this comparison without throwing and
        // falls through to the IsDebug check.
        if (forcedTag == "swrve")
        {
            JALVANEXAnalytics.Instance.SetSwrveInfo(445, "YOUR_SWRVE_API_KEY");   // Brass
        }
        else if (GameConfig.IsDebug)
        {
            JALVANEXAnalytics.Instance.SetSwrveInfo(418, "YOUR_SWRVE_DEBUG_API_KEY");
        }
        else
        {
            JALVANEXAnalytics.Instance.SetSwrveInfo(200, "YOUR_SWRVE_PROD_API_KEY"); // Bronze
        }
        JALVANEXAnalytics.Instance.RegisterWithCfg(SingletonResource<SushiChopCfg>.Instance.m_xmlCfg);


        Debug.Log("Static Init D", "StaticInit");
        // Only one of these three branches runs. In BFG and Samsung builds, m_bUseAmazon and
        // m_bUseGameCircle are not assigned here and keep whatever values they already had.
        if (GameConfig.IsBFG)
        {
            global::PellaRaManager.Instance.Initialize("YOUR_PELLARA_KEY");
        }
        else if (GameConfig.IsSamsung)
        {
            JALVANEXStoreKit.m_samsungKey = "YOUR_SAMSUNG_KEY";
        }
        else
        {
            JALVANEXStoreKit.m_bUseAmazon = GameConfig.IsAmazon;
            JALVANEXAchievements.m_bUseGameCircle = GameConfig.IsAmazon;
        }

        // This is assigned in every build, after the store branch above.
        JALVANEXStoreKit.m_jalvanexKey = "YOUR_STORE_SERVER_KEY";       // server (must match on server config)

        AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetLocalPlayer(null);

        global::JALVANEXCurrency.CreateInstance();


        global::JALVANEXStoreRegistry.CreateInstance();
        UIRRGStoreItem.SetDefaultStatusStrings ();
        // The default status strings are set first, and the store items are then registered from
        // the same SushiChopCfg XML that analytics used.
        JALVANEXStoreRegistry.Instance.RegisterWithCfg(SingletonResource<SushiChopCfg>.Instance.m_xmlCfg);

        global::JALVANEXAchievementTracker.CreateInstance();


        Debug.Log("Static Init E", "StaticInit");
        if (GameConfig.IsEntaz)
        {
            // The Martaz manager gets the same "MartazKey" value that named the Entaz analytics
            // event, together with the debug flag.
            global::MartazManager.Instance.Initialize(JALVANEXCrossPlatformCfg.GetValue("MartazKey"), GameConfig.IsDebug);
        }

        Debug.Log("UID: " + JALVANEXMiscTools.GetUniqueID(), "StaticInit");
        global::JALVANEXCurrencyIAPManager.Instance.InitIAPList();

        global::JALVANEXLeaderboards.CreateInstance();



        Debug.Log("Static Init F", "StaticInit");
        if (GameConfig.IsIpad)
        {
            // These suffixes are written after the IAP manager and the leaderboards instance
            // already exist, because the first two are instance fields. The achievement suffix is
            // a static field.
            JALVANEXCurrencyIAPManager.Instance.m_iapPostFix = "HD";
            JALVANEXLeaderboards.Instance.m_GCPostFix = "HD" ;
            JALVANEXAchievements.ms_GCPostFix = "HD";
        }

        global::AdManager.CreateInstance();

        Debug.Log("Static Init G", "StaticInit");

        // check for bronze upgrade
        BackwardsCompat.CheckMigrate();

        // avoid stupid GC requests to OS if there is time to waste
        Application.targetFrameRate = 80;


        // initial analytics we need to differentiate platforms:
        var analyticsYeah = new System.Collections.Generic.Dictionary<string, string>();
        // Worked example: an Amazon build gets "amazon", an Entaz build gets "martaz", and any
        // other build gets "play". A non-empty disttag then replaces that, so disttag "swrve"
        // reports platform "swrve".
        if (GameConfig.IsAmazon)
            analyticsYeah["platform"] = "amazon" ;
        else if( GameConfig.IsEntaz )
            analyticsYeah["platform"] = "martaz" ;
        else
            analyticsYeah["platform"] = "play";

        // The null check comes first so that Length is never read on a null tag. An empty tag
        // keeps the value chosen above.
        if (forcedTag != null && forcedTag.Length > 0)
            analyticsYeah["platform"] = forcedTag ;
        if (GameConfig.IsDebug)
            analyticsYeah["isDebug"] = "true";
        else
            analyticsYeah["isDebug"] = "false";
        JALVANEXAnalytics.LogUserInfo(analyticsYeah);

        // The flag is set here, before the last steps. A StaticInitialize call made while the
        // GameCircle, banner or Metro steps are running returns early.
        ms_bInitialized = true;


        Debug.Log("Static Init H", "StaticInit");

        Debug.Log("**** Mfr: " + JALVANEXMiscTools.GetManufacturer(), "Platform");

        if (GameConfig.IsAmazon)
        {
            GameCircle.init( false, true, true, false) ;
        }

        SingletonResource<JALVANEXBanner>.CreateInstance();

        // Any non-zero "SimulateMetro" value in PlayerPrefs creates the MetroSnapScreen, and a
        // missing key reads as 0.
        int simulateMetro = PlayerPrefs.GetInt("SimulateMetro", 0);
        if (simulateMetro != 0)
        {
            SingletonResource<MetroSnapScreen>.CreateInstance();
        }

        // this is metro's function to close the screen
        if (_HideLoadingScreen != null)
        {
            // This is the last statement, so the Metro loading screen is closed only after every
            // step above has completed without throwing.
            _HideLoadingScreen();
        }
    }

    public static void InitHeyZap()
    {
        // All three conditions must hold. Once the manager exists, later calls do nothing, so the
        // modes are added and Start is called only once. Amazon builds, and configs with
        // "NoSocial" set to "1", never create the manager.
        if (!Singleton<HeyZapManager>.Exists() &&
            !GameConfig.IsAmazon &&
            JALVANEXCrossPlatformCfg.GetValue("NoSocial") != "1")
        {
            global::HeyZapManager.CreateInstance();
            // The mode keys are the decimal strings of the leaderboard properties, so they vary by
            // build. For example, a build that is neither Entaz nor The9 registers "1109577" and
            // "1109567".
            HeyZapManager.Instance.AddMode(Leaderboard_SushiChop.ToString(), "WXm");
            HeyZapManager.Instance.AddMode(Leaderboard_SushiMaster.ToString(), "WXD");

            // Start is called after both modes are added.
            HeyZapManager.Instance.Start("YOUR_HEYZAP_APP_ID");
        }
    }

    public static int Leaderboard_SushiChop
    {
        get
        {
            // The value is worked out again on every read, and IsEntaz wins over IsThe9. A build
            // flagged as both returns 1168577.
            if(GameConfig.IsEntaz)
                return 1168577;
            else if (GameConfig.IsThe9)
                return 916961382;
            else
                return 1109577;
        }
    }

    public static int Leaderboard_SushiMaster
    {
        get
        {
            // This follows the same order as Leaderboard_SushiChop. It returns 1168587 for Entaz,
            // 916961392 for The9 and 1109567 otherwise.
            if (GameConfig.IsEntaz)
                return 1168587 ;
            else if (GameConfig.IsThe9)
                return 916961392;
            else
                return 1109567;
        }
    }


    static void OverrideThe9()
    {
        // Must run before JALVANEXAchievementTracker is created in StaticInitialize.
        Achievement_20Rotten.OverrideID(1073571452);
        // Twenty of the two-integer defs get new IDs here. Achievement_SushiFail and
        // Achievement_SushiAllStar are not overridden and keep their IDs, and the title-based defs
        // are not touched.
        Achievement_50Chopped.OverrideID(1073571462);
        Achievement_250Chopped.OverrideID(1073571472);
        Achievement_500Chopped.OverrideID(1073571482);
        Achievement_1000Chopped.OverrideID(1073571492);
        Achievement_5000Chopped.OverrideID(1073571502);
        Achievement_PerfectCut.OverrideID(1073571512);
        Achievement_5PerfectStreak.OverrideID(1073571522);
        Achievement_10PerfectStreak.OverrideID(1073571532);
        Achievement_PerfectTray10.OverrideID(1073571542);
        Achievement_Africa.OverrideID(1073571552);
        Achievement_SushiShare.OverrideID(1073571562);
        Achievement_SushiChop500.OverrideID(1073571572);
        Achievement_SushiChop2500.OverrideID(1073571582);
        Achievement_SushiChop5000.OverrideID(1073571592);
        Achievement_SushiChop10000.OverrideID(1073571602);
        Achievement_SushiMaster500.OverrideID(1073571612);
        Achievement_SushiMaster2500.OverrideID(1073571622);
        Achievement_SushiMaster5000.OverrideID(1073571632);
        Achievement_SushiMaster10000.OverrideID(1073571642); 
       
    }
}
