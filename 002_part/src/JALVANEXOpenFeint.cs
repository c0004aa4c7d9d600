using System;

/// <summary>
/// Tracks whether the service was started and whether a user is logged in. JALVANEXLeaderboards
/// checks both before submitting.
/// </summary>
public class JALVANEXOpenFeint : AutoCreatedSingleton<JALVANEXOpenFeint>
{
    bool m_bLoggedIn = false;
    bool m_started = false;

    public JALVANEXOpenFeint()
    {
    }

	public delegate void UserLogInEventHandler(string userId);
	public static event UserLogInEventHandler OnUserLoggedIn;
	public static event UserLogInEventHandler OnUserLoggedOut;

    void HandleUserLoggedIn(string userId)
    {
		Debug.Log("JALVANEXOpenFeint HandleUserLoggedIn" + userId, "OF");

        // Set before raising the event, so handlers already see IsLoggedIn as true.
        m_bLoggedIn = true;
		if (OnUserLoggedIn!=null)
			OnUserLoggedIn(userId);
    }

    void HandleUserLoggedOut(string userId)
    {
		m_bLoggedIn = false;
		if (OnUserLoggedOut!=null)
			OnUserLoggedOut(userId);
    }

    public void StartUpOpenFeint(string name, string key, string secret, string id, int orientation)
    {
        Debug.Log("JALVANEXOpenFeint:StartUpOpenFeint " + id, "OF");

        // Repeat calls return here, so the login and logout handlers are subscribed only once. Of
        // the parameters, only id is used, and only for the log.
        if (m_started)
            return;

            OpenFeint.OnUserLoggedIn += HandleUserLoggedIn;
            OpenFeint.OnUserLoggedOut += HandleUserLoggedOut;

            m_started = true;
    }

    public bool IsStarted()
    {
        return m_started;
    }

    public bool IsLoggedIn()
    {
        return m_bLoggedIn;
    }

    public string GetLocalUsername()
    {
        return string.Empty;
    }

    /// <summary>
    /// Returns empty, so IsMe never matches an OpenFeint entry with a non-empty id, and
    /// GetNAroundMe locates the player by local best score.
    /// </summary>
    public string GetLocalUserId()
    {
        return string.Empty;
    }

    /////////////////////////////////////////////////////////////////////////////
    ////////////////            Login Methods
    /////////////////////////////////////////////////////////////////////////////

    public void LaunchMainPage()
    {
    }

    public void LaunchLoginPage()
    {
    }



    public void LaunchAchievementsPage()
    {
    }

    public void LaunchLeaderboardsPage()
    {
    }

    public void LaunchLeaderboardsPageWithLeaderboardID(string id)
    {
    }

    #region Submission

    public void SubmitHighScore(int score, string leaderboardId, string displayText, bool silently)
    {
    }

	public void SubmitHighScore(int score, string leaderboardId)
	{
	}

    public void UnlockAchievement(int achievementId)
    {
    }

    public void UpdateAchievement(int achievementId, float percent, bool bNotify)
    {
    }

	public void SendSocialNotification(string note, string img)
	{
	}

    public void GetHighScoresFromLeaderBoardId(string leaderboardId, bool bFriendsOnly )
    {
    }
#endregion
	
	public static System.Action< System.Collections.Generic.List<object> > OnHighscoresReceived;
	public static System.Action<string> OnHighscoresFailed;
	/// <summary>
	/// JALVANEXLeaderboards' constructor subscribes to both submit results.
	/// </summary>
	public static System.Action<string> OnSubmitHighscoreDone;
	public static System.Action<string> OnSubmitHighscoreFailed;



}
