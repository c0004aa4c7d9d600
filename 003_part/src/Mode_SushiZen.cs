/*
 * Rules for the zen mode, which loads the PlayZen level, returns -1 as its leaderboard id and
 * ignores the final score.
 */
using UnityEngine;

public class Mode_SushiZen : RulesBase
{
    public override string GetModeName()
    {
        return "SushiZenMode";
    }
    
    public override int GetLeaderboardID()
    {
        return -1;
    }
    
    public override void Start()
    {
        base.Start();
    }

    public override string GetLevelToLoad()
    {
        return "PlayZen";
    }

    public override void ReportScore(int score)
    {
    }
}
