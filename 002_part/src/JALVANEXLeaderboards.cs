/*
 * Keeps per-board score lists and a local history of the player's best scores, which is stored in
 * the player's PlayerExtra values. InsertScore builds each list as a doubly linked PlayerRec chain
 * sorted by descending score and stores its head under the board id in m_leaderboards. Fetches and
 * submissions share m_onlineUpdateCount: starting an operation raises it and the result handlers
 * lower it. When it reaches zero or below, HandleScoresDone fires m_UpdatesDone for fetches, and
 * SubmitDone or SubmitFailed fire m_SubmitsDone for submits. CombineLeaderboards clears a board
 * and starts a fetch, and GetNAroundMe and FindNextClosestScore read the finished chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GC = AGSLeaderboardsClient;

public class JALVANEXLeaderboards:Singleton<JALVANEXLeaderboards> 
{
	/// <summary>
	/// In this class it serves as the upper bound of the first random score in DebugScoresResult.
	/// </summary>
	public const int MAX_FRIENDS = 100;
	/// <summary>
	/// CombineLeaderboards treats a pending count older than this as stale, measured from the most
	/// recent increase of the count.
	/// </summary>
	public const float MAX_WAIT = 5f;	// 5 seconds
	[System.Serializable]
	public class PlayerRec
	{
		public int rank;				
		public string displayName;		
		public string id;
		public int score;
		public eSource source;

		/// <summary>
		/// next leads to an equal or lower score; the head's prev stays null.
		/// </summary>
		public PlayerRec next;
		public PlayerRec prev;

		/// <summary>
		/// GameCenter records never match; GameCircle records match the name stored by
		/// ReceivedGameCircleName.
		/// </summary>
		public bool IsMe 
		{
    		get 
			{
				switch (source)
				{
				case eSource.GameCenter:
					return false;
				case eSource.OpenFeint:
					return id == AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.GetLocalUserId();
				case eSource.AZGameCircle:
					return id == Singleton<JALVANEXLeaderboards>.Instance.m_AZGameCircleName;
				}
				return false;
			}
		}
	}

	public delegate void UpdateDoneDelegate();
	bool m_bAZGameCircle = false;
	string m_AZGameCircleName ;
    public int m_numLastHighScores = 5;
    public string m_GCPostFix = string.Empty;

	public UpdateDoneDelegate m_UpdatesDone;	// when score base updtes are done
	public UpdateDoneDelegate m_SubmitsDone;	// when submitting is done

	/// <summary>
	/// A key mapped to null means the board was cleared and not refilled, which callers see
	/// differently from a missing key.
	/// </summary>
	public Dictionary<string, PlayerRec > m_leaderboards = new Dictionary<string, PlayerRec>();

	System.Action< List<AGSLeaderboard> > m_ProcessLBs;

    public enum eSource
    {
        GameCenter,
        OpenFeint,
		AZGameCircle,
        NUM_SOURCES,
    };

	int m_onlineUpdateCount = 0;
	float m_onlineUpdateTimestamp =0;
	public JALVANEXLeaderboards()
	{
		JALVANEXOpenFeint.OnSubmitHighscoreDone += SubmitDone;
		JALVANEXOpenFeint.OnSubmitHighscoreFailed += SubmitFailed;

	}

	void ChangeOnlineUpdateCount(string tag, int diff)
	{
		m_onlineUpdateCount += diff;
		// Only increases refresh the timestamp, so the MAX_WAIT window restarts whenever new work
		// begins, not when results arrive.
		if (diff>0)
			m_onlineUpdateTimestamp = Time.time;

		Debug.Log("UpdateOnlineCount "+tag+": " + m_onlineUpdateCount, "LB");
	}

	public bool IsGameCircleOn { get { return m_bAZGameCircle; }}
	bool m_bLastWasFriendsOnly = false;
	public bool IsFriendsOnly { get { return m_bLastWasFriendsOnly;}}

	bool m_bFoundFriends;
	public bool FriendsAvailable {get{return m_bFoundFriends;}}

	
	public string GCLBName(string id)
	{
		return id + m_GCPostFix;
	}

	public void Clear(string boardid)
	{
		m_leaderboards[boardid] = null;

	}
	/**
	 * boardid: unique string Id for the leaderboard
	 */
	public void CombineLeaderboards( string boardid, bool bFriendsOnly)
	{
		// A positive count older than MAX_WAIT is dropped to zero; a fresh one blocks the request
		// unless GameCircle is on.
		if (m_onlineUpdateCount > 0)
		{
			if (Time.time - m_onlineUpdateTimestamp > MAX_WAIT)
				m_onlineUpdateCount = 0;
			else
			{
				// are we in the middle of an update????
				Debug.LogError("ERR: leaderboard online activity is happening, you're trying to do too much shit at once. "+m_onlineUpdateCount);
				if (!m_bAZGameCircle)
					return;
			}
		}
		// SubmitDone can push the count below zero when no submit was pending, so it is brought
		// back to zero here.
		if (m_onlineUpdateCount < 0)
			ChangeOnlineUpdateCount("Reset negative", -m_onlineUpdateCount);

		Debug.Log("Filling leaderboard: "+boardid, "LB");
	
		// The board is emptied first, so readers see no stale records while the new request is
		// pending.
		m_leaderboards[boardid] = null;

		m_bLastWasFriendsOnly = bFriendsOnly;
		m_lastLB = boardid;

        if (!Application.isEditor)
        {
			if (m_bAZGameCircle)
			{
				Debug.Log("** Getting gamecircle scores", "LB");

				ChangeOnlineUpdateCount("GameCircle request scores",1);

				// Taken off first, so repeated requests keep one handler of each on the static events.
				GC.RequestLeaderboardsFailedEvent -= ReceivedGameCircleScoresFailed;
				GC.RequestLeaderboardsSucceededEvent -= OnGotLeaderboards;
				GC.RequestLeaderboardsFailedEvent += ReceivedGameCircleScoresFailed;
				GC.RequestLeaderboardsSucceededEvent += OnGotLeaderboards;
				GC.RequestLeaderboards();
				
			}
            else if (AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.IsStarted())
            { 
            }
        }

		// With no request started, as in the editor, m_UpdatesDone runs before this method
		// returns.
		if (m_onlineUpdateCount <= 0)
			HandleScoresDone();

    }


	/// <summary>
	/// lastRec is a cursor: the search starts after it and it ends on the new record, so records
	/// fed in descending order insert without rescanning. The search only moves forward, so a
	/// cursor past the correct spot misplaces the record; pass null to search from the head.
	/// </summary>
	void InsertScore(string lb, ref PlayerRec lastRec, PlayerRec newRec)
	{
		// insert into list..
		if (!m_leaderboards.ContainsKey(lb) || m_leaderboards[lb]==null)
		{
			m_leaderboards[lb]= newRec;
			lastRec = newRec;
			return;
		}
		

		PlayerRec search = null;
		if (lastRec != null)
			search = lastRec.next;
		else
			search = m_leaderboards[lb];

		// Ties keep arrival order, since the new record goes after every equal score. Example: in
		// 90,70, inserting 80 with a null cursor stops at 70, giving 90,80,70.
		while (search!=null && search.score >= newRec.score)
		{
			lastRec = search;
			search = search.next;
		}
		if (search == null)
		{
			if (lastRec != null)
				lastRec.next = newRec;

			newRec.prev = lastRec;
			lastRec = newRec;
			return;
		}

		newRec.next = search;
		newRec.prev = lastRec;

		search.prev = newRec;

		if (lastRec!=null)
		{
			lastRec.next = newRec;
			lastRec = newRec;
		}
		else
		{
			// With no earlier record, the new one becomes the head of the board.
			m_leaderboards[lb] = newRec;
		}

	}

	string m_lastLB;
	void DebugScores(string lb)
	{
		ChangeOnlineUpdateCount("DebugScores",1);

		// fill with junk
		GameObject go = new GameObject("debug_"+lb);
		MonoBehaviour mo = go.AddComponent<MonoBehaviour>();

		mo.StartCoroutine(DebugScoresResult(lb, mo));

	}
	/// <summary>
	/// Waits one second of real time, then fills the board with twelve descending random scores and
	/// adds a "ME!" record, destroying the helper object at the end.
	/// </summary>
	public IEnumerator DebugScoresResult(string lb, MonoBehaviour mo)
	{
		// fake latency
		float start = JALVANEXTime.realtimeSinceStartup;
		while (JALVANEXTime.realtimeSinceStartup - start < 1f)
		{
			yield return 1;
		}

		ChangeOnlineUpdateCount("Debug Scores result",-1);

		PlayerRec lastRec = null;
		int targetPos = 5;
		int myscore = GetMyHighscore(lb);

		int lastScore = MAX_FRIENDS;
		for (int i=0;i<12;i++)
		{
			PlayerRec rec = new PlayerRec();
			rec.rank = i;
			rec.source = eSource.GameCenter;
			// Random.Range on ints excludes the maximum, so each score is below the previous one
			// or equal when lastScore is 1. Example: 100 gives 50 to 99, and 73 then gives 36 to
			// 72.
			rec.score = UnityEngine.Random.Range(lastScore/2, lastScore);
			lastScore = rec.score;
			if (i==targetPos)
			{
				// inser my high score
				if (rec.score > GetMyHighscore(lb))
				{
					AddHighScore(lb, rec.score);
				}
				// One above the fifth-index score, so "ME!" lands just ahead of that record.
				myscore = rec.score+1;
			}

			if (m_bLastWasFriendsOnly)
			{
				m_bFoundFriends = m_bFoundFriends || m_bLastWasFriendsOnly;

				rec.displayName = "test friend "+i;
			}
			else
			{
				rec.displayName = "test dude "+i;
			}
			Debug.Log("debug SCORE: "+rec.displayName + " / "+ rec.score, "LB");
			InsertScore(lb, ref lastRec, rec);
		}

		// add my record
		if (myscore>0)
		{
			PlayerRec rec = new PlayerRec();
			rec.rank = 0;
			rec.source = eSource.GameCenter;
			rec.score = myscore;
			rec.displayName = "ME!";

			// The cursor is reset because "ME!" can belong above records already passed.
			lastRec = null;
			InsertScore(lb, ref lastRec, rec);
		}

		if (m_onlineUpdateCount <= 0)
			HandleScoresDone();

		GameObject.Destroy( mo.gameObject );
	}

	public void StartOverClosestScores()
	{
	}
	/// <summary>
	/// Returns the lowest record scoring strictly above score. Example: in 90,80,70, score 75 gives
	/// 80, and score 95 gives null because the head's prev is null. It also returns null when every
	/// record is above score, or when the board is missing or cleared.
	/// </summary>
	public PlayerRec FindNextClosestScore(string leaderboard, int score)
	{
		if (!m_leaderboards.ContainsKey(leaderboard))
			return null;

		PlayerRec cur = m_leaderboards[leaderboard];
		while (cur!=null && cur.score > score)
		{
			cur = cur.next;
		}
		if (cur == null || cur.score > score)
			return cur;

		return cur.prev;
	}

	void HandleScoresDone()
	{
		Debug.Log("Calling updated done", "LB");
		
		if (m_UpdatesDone != null)
			m_UpdatesDone.Invoke();

		Debug.Log("Done Calling updated done", "LB");
	}

	public int GetMyHighscore(int leaderboard)
	{
		return GetMyHighscore(leaderboard.ToString());
	}
	public int GetMyHighscore(string leaderboard)
	{	
		// Slot 0 of the history is the best, because AddHighScore keeps the slots in descending
		// order.
		int score = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(leaderboard,0)].AsInt();

		return score;
	}

	/// <summary>
	/// Inserts into a fixed-length descending history and drops the last value. Example:
	/// [50,40,30,20,10] with 35 becomes [50,40,35,30,20], and a tie goes ahead of the equal value.
	/// </summary>
	void AddHighScore(string leaderboard, int score)
	{
		// -1 marks that no slot has been taken yet; afterward each slot receives the value
		// displaced from the slot above.
		int shift = -1;
		for (int i=0;i<m_numLastHighScores;i++)
		{
			int tmp = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(leaderboard,i)].AsInt();
			if (shift >=0)
			{
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(leaderboard,i)].SetValue(shift);
				shift = tmp;
			}
			else if (score>= tmp)
			{
				// insert
				shift = tmp;
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(leaderboard,i)].SetValue( score );
			}
		}

	}

	public int[] GetHighScoresHistory(string lb)
	{
		int[] scores = new int[m_numLastHighScores];
		for (int i=0;i<m_numLastHighScores;i++)
		{
			scores[i] = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[GetLBKey(lb,i)].AsInt();
		}

		return scores;
	}
	


	/// <summary>
	/// For example, board "7" at history 0 gives "lb_7_0".
	/// </summary>
	string GetLBKey(string leaderboard, int history)
	{
		return "lb_"+leaderboard+"_"+history;
	}
	public bool SubmitHighScore(string leaderboard, int score, string desc, bool bSilent)
	{
		// The local history is updated before any online step, so it changes even when no service
		// is active.
		AddHighScore(leaderboard, score);

        if (AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.IsStarted() && AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.IsLoggedIn())
        {
			ChangeOnlineUpdateCount("OF Submit score",1);
            AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.SubmitHighScore(score, leaderboard, desc, bSilent);
        }

		if (m_bAZGameCircle)
		{
			ChangeOnlineUpdateCount("GameCirlce Submit score",1);
		}

		if (Application.isEditor)
		{
			ChangeOnlineUpdateCount("Debug Submit score",1);
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.StartCoroutine( DebugSubmitScore(score, leaderboard) );
		}

		// With nothing pending, SubmitDone still runs, which lowers the count and fires
		// m_SubmitsDone at once.
		if (m_onlineUpdateCount <= 0)
			SubmitDone(leaderboard);

        return true;
    }

    private IEnumerator DebugSubmitScore(int score, string lb)
    {
        // fake latency
        float start = JALVANEXTime.realtimeSinceStartup;
        while (JALVANEXTime.realtimeSinceStartup - start < 1f)
        {
            yield return 1;
        }
		SubmitDone(lb);
    }


	void ReceivedGameCircleName(string n)
	{
		Debug.Log("My AMZ name: "+ n, "LB");

		m_AZGameCircleName = n;
	}
	void GameCircleReady()
	{
		Debug.Log("AMZ ready!", "LB");

		m_bAZGameCircle = true;

	}	
	
	/// <summary>
	/// Only logs the id and name of each board returned by the GameCircle request.
	/// </summary>
	void OnGotLeaderboards( List<AGSLeaderboard> lbs )
	{
		foreach (AGSLeaderboard lb in lbs) {
			UnityEngine.Debug.Log (" LB: " + lb.id + " - " + lb.name);
		}
	}	
	
	void ReceivedGameCircleScoresFailed(string err)
	{
		ChangeOnlineUpdateCount("ReceivedGameCircleScoresFailed",-1);

		Debug.LogError("Failed to retreive GameCircle scores: "+ err);
		
		// Finishes the fetch only if no other operation is still counted.
		if (m_onlineUpdateCount <= 0)
			HandleScoresDone();
	}	



	void SubmitDoneNoArg()
	{
		SubmitDone("na");
	}

	/// <summary>
	/// The board id is used only in the log, and SubmitDoneNoArg passes "na" for it.
	/// </summary>
	void SubmitDone(string lb)
	{

		ChangeOnlineUpdateCount("SubmitDone",-1);

		Debug.Log("Submit done: " + lb + " count: " + m_onlineUpdateCount, "LB");
		if (m_onlineUpdateCount <= 0)
		{
			if (m_SubmitsDone!=null)
				m_SubmitsDone.Invoke();
		}
				
	}

	/// <summary>
	/// m_SubmitsDone fires the same way as on success, so listeners cannot tell a failed batch from
	/// a finished one.
	/// </summary>
	void SubmitFailed(string err)
	{
		ChangeOnlineUpdateCount("SubmitFailed",-1);

		Debug.LogError("Submit FAILED: " + err + " count: " + m_onlineUpdateCount);

		if (m_onlineUpdateCount <= 0)
		{
			if (m_SubmitsDone!=null)
				m_SubmitsDone.Invoke();
		}
	}


	
    /// <summary>
    /// Returns null for a missing board and an empty list for a cleared one; otherwise up to n
    /// consecutive records near the player.
    /// </summary>
    public List<PlayerRec> GetNAroundMe(string lb, int n)
    {
		if (!m_leaderboards.ContainsKey(lb))
		{
			Debug.LogError("Could not find leaderboard: "+lb);
			return null;
		}

		PlayerRec rec = m_leaderboards[lb];

        PlayerRec searchRec = rec;
        PlayerRec startRec = rec;
        PlayerRec endRec = rec;

        string uid = string.Empty;
        eSource src = eSource.NUM_SOURCES;
        if (AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.IsStarted() && AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.IsLoggedIn())
        {
            uid = AutoCreatedSingleton<JALVANEXOpenFeint>.Instance.GetLocalUserId();
            src = eSource.OpenFeint;
        }

        int my_score = GetMyHighscore( lb );
        int offset = 0;

		Debug.Log("my score: "+my_score, "LB");
        // Without an OpenFeint login, the walk stops at the first score not above the local best.
        // With a login, it stops at the first record whose source is OpenFeint or whose id
        // matches.
        while (searchRec != null && ((uid != string.Empty && searchRec.source != src && searchRec.id != uid) || (uid == string.Empty && (searchRec.score - my_score) > 0)))
        {
            // go back two for every one forward..
            searchRec = searchRec.next;
            if (offset >= (n))
            {
                endRec = endRec.next;
            }

            // Example with n = 5: the start moves on every step after the first, so a player at
            // index 6 gives a window of indices 5 to 9.
            if (offset >= ((n / 2) - 1))
            {
                startRec = startRec.next;
                offset++;
            }
            else
            {
                offset++;
            }
        }

        // endRec trails the walk by n records, so an unmatched walk returns the last n records.
        if (searchRec == null)
            startRec = endRec;

        List<PlayerRec> startFrame = new List<PlayerRec>();
        for (int i = 0; i < n; i++)
        {

            if (startRec != null)
            {
                startFrame.Add(startRec);
                startRec = startRec.next;
            }
            else
                break;
        }

        return startFrame;
    }
}
