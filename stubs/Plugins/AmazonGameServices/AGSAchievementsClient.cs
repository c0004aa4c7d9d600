// Stand-in for the Amazon GameCircle achievements client: progress updates are logged, nothing is sent.
public static class AGSAchievementsClient
{
	public static void UpdateAchievementProgress( string achievementId, float progress )
	{
		UnityEngine.Debug.Log( "AGSAchievementsClient.UpdateAchievementProgress " + achievementId + " " + progress );
	}
}
