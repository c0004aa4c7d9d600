using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Heyzap social leaderboards. Each game leaderboard id is added as a mode with its Heyzap level
/// key; scores and boards are asked for by the game's id. Start and a score are only logged; a
/// board is logged with its level key, then HeyzapLib.showLeaderboards is called.
/// </summary>
public class HeyZapManager : Singleton<HeyZapManager>
{
	// Heyzap level key by game leaderboard id.
	private Dictionary<string, string> m_modes = new Dictionary<string, string>();

	public void AddMode(string leaderboardId, string key)
	{
		m_modes[leaderboardId] = key;
	}

	public void Start(string appId)
	{
		Debug.Log("HeyZap: start " + appId + " with " + m_modes.Count + " modes");
	}

	public void SubmitScore(string leaderboardId, string score, string displayText)
	{
		string key;
		if (!m_modes.TryGetValue(leaderboardId, out key))
		{
			Debug.LogWarning("HeyZap: no mode for leaderboard " + leaderboardId);
			return;
		}
		Debug.Log("HeyZap: score " + score + " (" + displayText + ") for level " + key);
	}

	public void ShowLeaderboard(string leaderboardId)
	{
		string key;
		m_modes.TryGetValue(leaderboardId, out key);
		Debug.Log("HeyZap: leaderboard for level " + key);
		HeyzapLib.showLeaderboards();
	}
}
