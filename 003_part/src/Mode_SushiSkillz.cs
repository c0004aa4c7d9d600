/*
 * Skillz tournament version of the standard chop rules. It loads PlaySkillz, is timed and disables
 * special modes and coins. Knives and powerups are allowed only when the Skillz game parameters
 * set "powerups" to "1".
 */
using UnityEngine;
using System.Collections.Generic;

public class Mode_SushiSkillz : RulesBase
{
	public override string GetModeName()
	{
		return "SkillzMode";
	}
	
	public override int GetLeaderboardID()
	{
		return SushiChop_GameInfo.Leaderboard_SushiChop;
	}
    public override string GetLevelToLoad()
    {
        return "PlaySkillz";
    }
    #region Modification flags
    public override bool IsKnivesAllowed
    {
        get
        {
			return SkillzDelegate.CheckPowerupsAllowed();
        }
    }

    public override bool IsPowerupsAllowed
    {
        get
        {
			return SkillzDelegate.CheckPowerupsAllowed();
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
	public override bool IsTimed
	{
		get
		{
			return true;
		}
	}
    #endregion

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Hands the final score to Skillz as a string under "score", clears IsSkillzGame and goes
    /// straight back to the main menu behind a closed screen door, skipping local achievements.
    /// </summary>
    public override void ReportScore(int score)
    {
		Dictionary <string, string> finalScore = new Dictionary <string, string>();
    	finalScore["score"] = score.ToString();
    	Skillz.ReportFinalScore(finalScore);
    	
    	SkillzDelegate.IsSkillzGame = false;
		ScreenDoorControl.Instance.CloseImmediate();
		SingletonResource<SushiChopCfg>.Instance.LoadMainMenu(true);
    }
}
