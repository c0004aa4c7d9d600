/*
 * Runs a timed challenge: the player must chop a set number of one randomly chosen fish type
 * before the time runs out. Progress for each fish is kept in the player's PlayerExtra store as a
 * level from 0 to 3 under lvl_ plus the fish name, and the next level (stored plus one) selects
 * the progression pushed into GameManager. ActivateMode sets the target count and the timer,
 * MainFishChopped counts matches and ends the run on success or on a rotten fish, and Update
 * counts the timer down. PoppedProgression tears everything down once the rules see
 * ReadyToPopProgression return true.
 */
using UnityEngine;
using System.Collections.Generic;


public class SpecialMode_MasterBaiter : SpecialModeBase
{
    public const string m_fishLevelPrefix = "lvl_";
    public float m_extraTime = 2.00f;

    public float m_3starScoreMultiplier = 1.25f;

    [HideInInspector]
    public int m_numFishNeeded;
    [HideInInspector]
    public int m_numFishChopped;

    [HideInInspector]
    public string m_fishTypeString;
    [HideInInspector]
    public Fish m_fishType;

    [HideInInspector]
    public float m_totalTime;
    [HideInInspector]
    public float m_timeLeft;



    /// <summary>
    /// Fish that are summed into stars and drawn from for a run. With eight names at level 3 each,
    /// the star total reaches 24.
    /// </summary>
    public static readonly string[] fishtypes = { "Blowfish_Fish", "Bluefin_Fish", "Eel_Fish", "Halibut_Fish", "Octopus_Fish", "Salmon_Fish", "Shrimp_Fish", "Yellowfin_Fish" };


    /// <summary>
    /// Remembers that every fish reached level 3, so later checks skip the store lookups; no shown
    /// code resets it.
    /// </summary>
    private bool m_bAllFishDone = false;

    public bool IsSuccessful { get { return m_numFishChopped >= m_numFishNeeded; } }

    public static Dictionary<string, object> m_debugSettings;
    /// <summary>
    /// Debug hook: when the override flag is set, this mode becomes the mode change of the
    /// progression at the forced index, and indices outside the progression array are ignored. The
    /// dictionary must hold these keys with bool and int values, or the casts throw.
    /// </summary>
    void Start()
    {
        if (m_debugSettings != null)
        {
            if ((bool)m_debugSettings["bOverrideBaiter"])
            {
                int forceOnProg = (int)m_debugSettings["ForceOnProgression"];
                if (forceOnProg >= 0 && forceOnProg < GameManager.Instance.m_progression.Length)
                {
                    GameManager.Instance.m_progression[forceOnProg].m_changeMode = name;
                }
            }
        }
    }

    /// <summary>
    /// Sums the stored level of every fish type. For example, levels 3,1,0,0,2,0,0,0 give 6 stars.
    /// </summary>
    public int CountStars()
    {
        int stars = 0;
        for (int i = 0; i < fishtypes.Length; i++)
        {
            int fishlvl = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + fishtypes[i]].AsInt();
            stars += fishlvl;
        }

        Debug.Log("Now have " + stars + " stars", "MasterBait");
        return stars;
    }

    /// <summary>
    /// The mode stays valid while any fish is below level 3. The first call that finds none left
    /// sets the cached flag and sends the completion achievements again.
    /// </summary>
    public override bool IsStillValid()
    {
        if (m_bAllFishDone)
            return false;

        // Any number of times before success
        for (int i = 0; i < fishtypes.Length; i++)
        {
            int fishlvl = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + fishtypes[i]].AsInt();
            if (fishlvl < 3)
                return true;
        }

        // All fish completed
        m_bAllFishDone = true;
        ReassertAchievements();

        return false;
    }

    public static int GetFishLevel(string fishName)
    {
        return AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + fishName].AsInt();
    }

    void ReassertAchievements()
    {
        SushiChop_GameInfo.Achievement_1Star.SetValue(1);

        int stars = CountStars();
        SushiChop_GameInfo.Achievement_SushiAllStar.SetValue(stars);

        SushiChop_GameInfo.Achievement_3StarAllFish.SetValue(stars);

        SushiChop_GameInfo.Achievement_3StarComplete.SetValue(1);
    }

    public override bool ActivateMode(string[] args)
    {
        // reset count
        m_numFishChopped = 0;


        // Ends up as the target level, one above the chosen fish's stored level; the debug path
        // uses the override level as given instead.
        int level = 0;
        // All fish are a 3
        if (m_bAllFishDone)
        {
            ReassertAchievements();
            return false;
        }
        // Debug override mode
        if (m_debugSettings != null)
        {
            if ((bool)m_debugSettings["bOverrideBaiter"])
            {
                m_fishTypeString = fishtypes[(int)m_debugSettings["fishSelected"]];
                level = (int)m_debugSettings["overrideLevel"];
            }
            else
            {
                // first go through and count the number of fish that have not reached level 3
                // that's the number of 'options'
                List<string> options = new List<string>();
                for (int i = 0; i < fishtypes.Length; i++)
                {
                    level = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + fishtypes[i]].AsInt();
                    if (level < 3)
                    {
                        options.Add(fishtypes[i]);
                    }
                }
                if (options.Count == 0)
                    return false;

                // Same random pick as the non-debug path below.
                m_fishTypeString = options[UnityEngine.Random.Range(0, options.Count)];
                level = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + m_fishTypeString].AsInt() + 1;
            }
        }
        else
        {
            List<string> options = new List<string>();
            for (int i = 0; i < fishtypes.Length; i++)
            {
                level = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + fishtypes[i]].AsInt();
                if (level < 3)
                {
                    options.Add(fishtypes[i]);
                }
            }
            if (options.Count == 0)
                return false;

            // Picks evenly among the fish below level 3. Range with int arguments excludes the
            // upper bound, so every index is valid. Example: a stored Salmon level of 1 gives
            // level 2, and the progression looked up below is Salmon_Fish2.
            m_fishTypeString = options[UnityEngine.Random.Range(0, options.Count)];
            level = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + m_fishTypeString].AsInt() + 1;
        }

        // Those fish are chopped ON custom configs
        m_fishType = GameManager.Instance.FindFishByName(m_fishTypeString).m_fishPrefab.GetComponent<Fish>();


        // Track number of attempts per fish and level
        string statName = "mb_" + m_fishType + "_" + level;
        // The attempt counter is keyed by fish and target level and is incremented before play, so
        // the end events below read a count that includes this attempt.
        int numTries = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[statName].AsInt();
        numTries++;
        AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[statName].SetValue(numTries);
        Dictionary<string, string> analyticsParams = new Dictionary<string, string>();
        analyticsParams["numTries"] = numTries.ToString();
        JALVANEXAnalytics.LogEventWithParameters("MBMode_Start_" + m_fishTypeString + "_" + level, analyticsParams, false, true);



        // Determine number of fish to chop
        string fishdesc;
        // The progression is looked up by fish name plus target level, and its description text is
        // parsed as the number of fish to chop. Text that fails to parse or is below 1 falls back
        // to 57; a null description leaves the previous count in place.
        GameManager.Difficulty[] proddesc = SingletonResource<GameConfig>.Instance.GetProgression(m_fishTypeString + level, out fishdesc);
        if (fishdesc != null)
        {
            int.TryParse( fishdesc, out m_numFishNeeded);
            if (m_numFishNeeded < 1)
                m_numFishNeeded = 57;
        }

        // Get the total time for this level
        m_totalTime = m_extraTime;
        // The time limit is the extra time plus every step's launch delay: delays of 1.5, 1.5 and
        // 2 with the default extra of 2 give 7 seconds.
        foreach (var prod in proddesc)
        {
            m_totalTime += prod.m_launchDelay;
        }
        m_timeLeft = m_totalTime;

        // Actually send down the production
        GameManager gm = GameManager.Instance;
        gm.PushProgression(proddesc);
        // This is a counter, not a flag; PoppedProgression decrements it, so each activation needs
        // exactly one matching pop.
        gm.m_bIgnoreTrays++;

        // remove the tray if there is one
        if (gm.m_activeTray != null)
        {
            // The tray is marked no-score before it moves away, so the discarded tray is not
            // scored.
            gm.m_activeTray.m_bNoScore = true;
            gm.m_activeTray.MoveOffscreen();
        }


        bool bActivated = base.ActivateMode(args);

        // Active the HUD (Note: We show the HUD based on 'm_activeMode', so this must come after it's been assigned
        // in SpecialModeBase.ActivateMode
        MonoSingleton<HUDMasterBaiter>.Instance.Activated(this);

        return bActivated;
    }

    /// <summary>
    /// Success and rotten-fish endings set the timer to zero, so this turns true right after them
    /// as well, not only on a time-out.
    /// </summary>
    public override bool ReadyToPopProgression()
    {
        return m_timeLeft <= 0f;
    }

    /// <summary>
    /// Reverses ActivateMode: clears the active mode and the background, hides the HUD and releases
    /// the tray-ignore count taken at the start.
    /// </summary>
    public override void PoppedProgression()
    {
        DeactivateMode();
        MonoSingleton<HUDMasterBaiter>.Instance.Deactivated();

        // Restore tray thing
        GameManager.Instance.m_bIgnoreTrays--;

    }
       
    public override void MainFishChopped(Fish baseFish)
    {
        // Only chops of the target sushi type count. Other fish pass through, except rotten ones,
        // which fail the run.
        if (baseFish.IsSameSushiType(m_fishType))
        {
            m_numFishChopped++;
            if (m_numFishChopped >= m_numFishNeeded)
            {
                Debug.Log("MasterBaiter success!", "game");
                // After the increment, level equals the target level chosen at the start, so the
                // end event reads the same attempt counter that the start event wrote.
                int level = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + m_fishTypeString].AsInt();
                level++;
                
                AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + m_fishTypeString].SetValue(level);
                string statName = "mb_" + m_fishType + "_" + level;
                int numTries = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[statName].AsInt();
                Dictionary<string, string> analyticsParams = new Dictionary<string, string>();
                analyticsParams["numTries"] = numTries.ToString();
                analyticsParams["result"] = "success";
                JALVANEXAnalytics.LogEventWithParameters("MBMode_End_" + m_fishTypeString + "_" + level, analyticsParams, false, true);

                // ACHIEVEMENT - First star
                // ACHIEVEMENT - All star
                SushiChop_GameInfo.Achievement_1Star.SetValue(1);
                int stars = CountStars();
                SushiChop_GameInfo.Achievement_SushiAllStar.SetValue(stars);
                SushiChop_GameInfo.Achievement_3StarAllFish.SetValue(stars);

                // ACHIEVEMENT - 3 star a single fish
                if (level > 2)
                    SushiChop_GameInfo.Achievement_3StarComplete.SetValue(1);

                // Ending the progression and setting the timer to zero lets ReadyToPopProgression
                // return true and keeps Update from logging a time-out for this run; SetDirty then
                // marks the player data as changed.
                GameManager.Instance.QueueEndProgression();
                m_timeLeft = 0;

                AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
            }
            else
            {
                Debug.Log("MasterBaiter: " + m_numFishChopped + " / " + m_numFishNeeded, "game");
            }
        }
        else if (baseFish is FishRotten)
        {
            GameManager.Instance.QueueEndProgression();

            // The level tried (stored + 1), the one the start counted the attempt under.
            int level = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + m_fishTypeString].AsInt() + 1;
            string statName = "mb_" + m_fishType + "_" + level;
            int numTries = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[statName].AsInt();
            Dictionary<string, string> analyticsParams = new Dictionary<string, string>();
            analyticsParams["numTries"] = numTries.ToString();
            analyticsParams["result"] = "fail_rottenFish";
            analyticsParams["timeLeft"] = ((int)m_timeLeft).ToString();
            JALVANEXAnalytics.LogEventWithParameters("MBMode_End_" + m_fishTypeString + "_" + level, analyticsParams, false, true);
            m_timeLeft = 0;
        }


        // Called for every chop; the base implementation does nothing.
        base.MainFishChopped(baseFish);
    }

    /// <summary>
    /// The fail event fires only on the frame the timer crosses zero without success. Runs that end
    /// by success or a rotten fish have already set the timer to 0, so this branch skips them.
    /// </summary>
    void Update()
    {
        if (m_timeLeft > 0f)
        {
            m_timeLeft -= Time.deltaTime;
            if (m_timeLeft <= 0f && IsSuccessful == false)
            {
                int level = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_fishLevelPrefix + m_fishTypeString].AsInt() + 1;
                string statName = "mb_" + m_fishType + "_" + level;
                int numTries = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[statName].AsInt();
                Dictionary<string, string> analyticsParams = new Dictionary<string, string>();
                analyticsParams["numTries"] = numTries.ToString();
                analyticsParams["result"] = "fail_timesUp";
                analyticsParams["timeLeft"] = "0";
                JALVANEXAnalytics.LogEventWithParameters("MBMode_End_" + m_fishTypeString + "_" + level, analyticsParams, false, true);
            }
        }
    }


}
