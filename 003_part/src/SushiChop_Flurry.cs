/*
 * Accumulates integer stats by name during a game, cleared by NewGame, and at game end sends them
 * as strings to an analytics service after closing the mode's timed event.
 */
using UnityEngine;
using System.Collections.Generic;

public class SushiChop_Flurry
{
	private static Dictionary<string, int> m_gameStats = new Dictionary<string, int>();

	public static void	NewGame()
	{
		m_gameStats.Clear();
	}

	public static void IncrementStat(string name, int byHowmany)
	{
		// A first increment creates the entry, so IncrementStat("x", 3) then IncrementStat("x", 2)
		// leaves 5.
		if (m_gameStats.ContainsKey(name))
		{
			m_gameStats[name] += byHowmany;
		}
		else
		{
			m_gameStats.Add(name, byHowmany);
		}
	}

	public static void SendEOGStats(string modeName, string tag)
	{
		Dictionary<string, string> stats = new Dictionary<string, string>();
		foreach (KeyValuePair<string, int> kvp in m_gameStats)
		{
			stats.Add(kvp.Key, kvp.Value.ToString());
		}
		JALVANEXAnalytics.EndTimedEvent(modeName);
		JALVANEXAnalytics.LogEventWithParameters(tag + modeName, stats, false, false);
		JALVANEXAnalytics.LogUserInfo(stats);
	}
}
