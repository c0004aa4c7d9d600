/*
 * Rules for the standard chop mode: it loads the PlayChop level and posts to the Sushi Chop
 * leaderboard. At game end it credits score-threshold achievements, then runs the base achievement
 * check.
 */
using UnityEngine;

public class Mode_SushiChop : RulesBase
{
	public override string GetModeName()
	{
		return "SushiChopMode";
	}
	
	public override int GetLeaderboardID()
	{
		return SushiChop_GameInfo.Leaderboard_SushiChop;
	}
    public override string GetLevelToLoad()
    {
        return "PlayChop";
    }

    public override void Start()
    {
        base.Start();
    }

    public override void ReportScore(int score)
    {
        // The thresholds are separate tests, so a score of 6000 credits the 5000, 2500 and 500
        // achievements.
        if (score >= 10000)
        {
			SushiChop_GameInfo.Achievement_SushiChop10000.Add(1);
        }
        if (score >= 5000)
        {
			SushiChop_GameInfo.Achievement_SushiChop5000.Add(1);
        }
        if (score >= 2500)
        {
			SushiChop_GameInfo.Achievement_SushiChop2500.Add(1);
        }
        if (score >= 500)
        {
			SushiChop_GameInfo.Achievement_SushiChop500.Add(1);
        }
        int highScore = Singleton<JALVANEXLeaderboards>.Instance.GetMyHighscore(SushiChop_GameInfo.Leaderboard_SushiMaster); ;
        CheckForAchievement(score, highScore);
    }
}
