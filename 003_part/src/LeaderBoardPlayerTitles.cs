/*
 * Builds a list of score thresholds with titles from parsed data in Start, then picks the title
 * that the player's high score on the current leaderboard has reached. UpdateScore shows that
 * title, its subtitle and the next title with its score. CheckHigherRank shows the same texts
 * without the subtitle and also stores the rank index in player data, returning whether it rose.
 * Both expect Start to have run, the list to be non-empty and thresholds to ascend.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderBoardPlayerTitles : MonoBehaviour {
	
	class Title
	{
		public int score;
		public LocalizedString title;
		public LocalizedString subtitle;
	}
	
	public ParsedData m_titlesParsed;
	public SpriteText m_title;
	public SpriteText m_nextTitleScore;
	public SpriteText m_subtitle;
	public LocalizedString m_nextTitleString = new LocalizedString("{0} at: {1} ");
	
	List<Title> m_titles = new List<Title>();
	
	void Awake()
	{
		m_nextTitleScore.Text = string.Empty;
		m_title.Text = string.Empty;
		m_nextTitleScore.Text = string.Empty;
	}
	
	void Start()
	{
		List<KapiNode> nodes = (List<KapiNode>)m_titlesParsed.GetParsedData();
		foreach(KapiNode node in nodes)
		{
			Title t = new Title();
			t.score = node["score"].AsInt();
			t.title = new LocalizedString(node["title"].AsString());
			if(node.ContainsKey("subtitle"))
			{
				t.subtitle = new LocalizedString(node["subtitle"].AsString());	
			}
			m_titles.Add(t);
		}
	}		
	
	public void UpdateScore()
	{	
		int highScore = Singleton<JALVANEXLeaderboards>.Instance.GetMyHighscore(LeaderboardID());
		int i = 0;
		// Stops at the last title whose successor needs more than the high score; with thresholds
		// 0, 100 and 500 and a score of 250, i is 1 and the next title shows at 500. A score below
		// every threshold still gets the first title.
		for(; i < m_titles.Count - 1; i++)
		{
			if(m_titles[i+1].score > highScore)
			{
				break;	
			}
		}
		m_title.Text = m_titles[i].title;
		if(m_subtitle != null)
		{
			m_subtitle.Text = m_titles[i].subtitle;
		}
		// At the top title there is no next score to show.
		if(i >= m_titles.Count - 1)
		{
			m_nextTitleScore.Text = string.Empty;
		}
		else
		{
			m_nextTitleScore.Text = JALVANEXMiscTools.StringFormat(m_nextTitleString,m_titles[i+1].title.ToString(),m_titles[i+1].score);
		}
	}
	
	// The board of the mode being played; the main menu's is the default board.
	int LeaderboardID()
	{
		return GameManager.Instance != null ? GameManager.Instance.m_ruleMgr.GetLeaderboardID() : SushiChop_GameInfo.Leaderboard_SushiChop;
	}

	public bool CheckHigherRank()
	{
		int highScore = Singleton<JALVANEXLeaderboards>.Instance.GetMyHighscore(LeaderboardID());
		bool higherRank;
		int i = 0;
		for(; i < m_titles.Count - 1; i++)
		{
			if(m_titles[i+1].score > highScore)
			{
				break;	
			}
		}
		
		// Only a rise above the stored rank is saved and reported, so the same rank is reported
		// once.
		if(i > AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["lastRank"].AsInt())
		{
			higherRank = true;
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["lastRank"].SetValue(i);
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();	// the round's save came before this
		}
		else
		{
			higherRank = false;	
		}

		m_title.Text = m_titles[i].title;
		if(i >= m_titles.Count - 1)
		{
			m_nextTitleScore.Text = string.Empty;
		}
		else
		{
			m_nextTitleScore.Text = JALVANEXMiscTools.StringFormat(m_nextTitleString,m_titles[i+1].title.ToString(),m_titles[i+1].score);
		}
		
		return higherRank;
	}
}
