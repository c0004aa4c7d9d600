/*
 * Collects the achievement definitions reported through NotifyUnlocked, in order and with
 * duplicates kept, until ClearRecent empties them; GetRecentlyAchieved returns them as a new
 * array.
 */
using System.Collections.Generic;

public class JALVANEXAchievementTracker : Singleton<JALVANEXAchievementTracker>
{
	List<JALVANEXAchievements.AchievementDef> m_recentlyAchieved = new List<JALVANEXAchievements.AchievementDef>();
	public void ClearRecent()
	{
		m_recentlyAchieved.Clear();
	}
	
	public void NotifyUnlocked(JALVANEXAchievements.AchievementDef achievement)
	{
		m_recentlyAchieved.Add(achievement);
	}
	
	public JALVANEXAchievements.AchievementDef[] GetRecentlyAchieved()
	{
		return m_recentlyAchieved.ToArray();
	}
}
