/*
 * Rules for the kids mode: no powerups, special modes, coins or leaderboard, a fixed game speed
 * and scaled fish. The kids achievement is set as soon as the mode starts.
 */
using UnityEngine;

public class Mode_SushiKids : RulesBase
{
    #region Modification flags
    public override bool IsPowerupsAllowed
    {
        get
        {
            return false;
        }
    }

    public override bool IsSpecialModeAllowed
    {
        get
        {
            return false;
        }
    }


    public override bool GivesCoins
    {
        get
        {
            return false;
        }
    }
    #endregion

    public float m_timeScale;
    
    public override string GetModeName()
    {
        return "SushiKidsMode";
    }
    
    public override int GetLeaderboardID()
    {
        return -1;
    }
    public override void Start()
    {
        base.Start();
        SushiChop_GameInfo.Achievement_SushiKids.SetValue(1);
    }

    public override string GetLevelToLoad()
    {
        return "PlayKids";
    }

    public override void Update()
    {
        // Reapplies m_timeScale every frame while the game runs. A time scale of 0 is left alone,
        // so a pause still holds, and nothing changes after game over.
        if (Time.timeScale > 0.0f && GameManager.Instance != null && !GameManager.Instance.GameOver)
        {
            Time.timeScale = m_timeScale;
        }
    }

    public override void ReportScore(int score)
    {
    }

    public float m_fishScale;
    public override void ModifyFish(Fish f)
    {
        Vector3 fishScale = f.transform.localScale;
        // The scale is uniform, so an m_fishScale of 0.5 halves every axis.
        fishScale *= m_fishScale;
        f.transform.localScale = fishScale;
    }
}
