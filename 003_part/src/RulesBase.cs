/*
 * Abstract base for a game mode's rules: subclasses supply the mode name, leaderboard ID and
 * level, and the virtual properties and hooks let a mode turn powerups, knives, coins, timing and
 * tray handling on or off. On Start it additively loads the Play scene and, once loading finishes,
 * installs itself as GameManager's rule manager, so code reading m_ruleMgr sees this object only
 * after that point. Progression and chop events go to the active special mode when there is one,
 * and a spoiled tray counts as a failure through YoureFired.
 */
using UnityEngine;
using System.Collections;

public abstract class RulesBase : MonoBehaviour
{
    public int m_startingProgression;

    public abstract string GetModeName ();
    public abstract int GetLeaderboardID ();

    public abstract string GetLevelToLoad();

    public bool m_bRottenFishAllowed = true;

    
    // returns if knives & powerups should be visible
    public virtual bool IsPowerupsAllowed
    {
        get
        {
            return true;
        }
    }
    public virtual bool IsKnivesAllowed
    {
        get
        {
            return true;
        }
    }
    public virtual bool IsSpecialModeAllowed
    {
        get
        {
            return true;
        }
    }
    public virtual bool GivesCoins
    {
        get
        {
            return true;
        }
    }
    public virtual bool IsTimed
    {
        get
        {
            return false;
        }
    }
    public bool m_bTrayTimer = true;
    public int m_currWave = 1;

    public virtual void Awake()
    {
        SushiChop_GameInfo.StaticInitialize();
    }

    public virtual void Start()
    {
        StartCoroutine(LoadMainLevel());
    }

    /// <summary>
    /// Polls the async load once per frame, and the assignment comes after the loop, so m_ruleMgr
    /// does not point at this object while Play is still loading.
    /// </summary>
    IEnumerator LoadMainLevel()
    {
        // Load the play level
        AsyncOperation op = Application.LoadLevelAdditiveAsync("Play");
        while (!op.isDone)
        {
            yield return null;
        }

        GameManager.Instance.m_ruleMgr = this;
    }

    public virtual void Update()
    {
    }

    public virtual void ReportScore(int score)
    {
    }

    public virtual void ReportPoppedProgression()
    {
        if (SpecialModeBase.m_activeMode != null)
        {
            SpecialModeBase.m_activeMode.PoppedProgression();
        }
    }
    /// <summary>
    /// With no special mode active nothing is holding the progression, so the answer defaults to
    /// true.
    /// </summary>
    public bool ReadyToPopProgression()
    {
        if (SpecialModeBase.m_activeMode != null)
        {
            return SpecialModeBase.m_activeMode.ReadyToPopProgression();
        }

        return true;
    }

    public virtual void MainFishChopped(Fish baseFish)
    {
        if (SpecialModeBase.m_activeMode != null)
        {
            SpecialModeBase.m_activeMode.MainFishChopped(baseFish);
        }
    }

    public virtual void FinishedSushi(string sushiName)
    {
    }

    public virtual void SpoiledTray()
    {
        YoureFired.ReportFuckup();
    }

    public virtual void ConfigureTray(Tray tray)
    {

    }
    
    public virtual void ModifyFish(Fish f)
    {

    }

    /// <summary>
    /// The base version always advances the wave and always allows the next one; an override can
    /// return false to refuse it.
    /// </summary>
    public virtual bool NextWave()
    {
        m_currWave++;
        return true;
    }

    /// <summary>
    /// Each tier needs both scores at or above it. Example: a score of 12000 with another high
    /// score of 3000 sets only the 1000 and 2000 achievements, because 3000 falls short of 5000.
    /// </summary>
    protected void CheckForAchievement(int score,  int otherHighScore)
    {
        if (score >= 1000 && otherHighScore >= 1000)
            SushiChop_GameInfo.Achievement_1000PtBothModes.SetValue(1);

        if (score >= 2000 && otherHighScore >= 2000)
            SushiChop_GameInfo.Achievement_2000PtBothModes.SetValue(1);

        if (score >= 5000 && otherHighScore >= 5000)
            SushiChop_GameInfo.Achievement_5000PtBothModes.SetValue(1);

        if (score >= 10000 && otherHighScore >= 10000)
            SushiChop_GameInfo.Achievement_10000PtBothModes.SetValue(1);

        if (score >= 25000 && otherHighScore >= 25000)
            SushiChop_GameInfo.Achievement_25000PtBothModes.SetValue(1);

        if (score >= 50000 && otherHighScore >= 50000)
            SushiChop_GameInfo.Achievement_50000PtBothModes.SetValue(1);

        if (score >= 100000 && otherHighScore >= 100000)
            SushiChop_GameInfo.Achievement_100000PtBothModes.SetValue(1);
    }
}
