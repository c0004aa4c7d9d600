/*
 * Rules for the order-based master mode. Each new tray calls ConfigureTray, which builds a random
 * order of distinct fish from the current stage of a difficulty progression, lays out one order
 * card per fish and slides the cards up into view. Chopping updates per-fish lookups, so
 * IsPerfectTray drops when a fish is outside the order or chopped twice. Finished sushi and
 * spoiled trays slide cards back down, and Update lowers all cards while a special mode is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mode_SushiMaster : RulesBase
{
	[System.Serializable]
	public class OrderDifficulty
	{
		public float duration;
		public int minOrders;
		public int maxOrders;
	};
	
    #region Mode flags
    private int m_skippedSpecialModes = 0;

    /// <summary>
    /// The getter has a side effect: the first read on this instance returns false and counts the
    /// skip, and every later read returns true.
    /// </summary>
    public override bool IsSpecialModeAllowed
    {
        get
        {
            if (m_skippedSpecialModes >= 1)
            {
                return true;
            }
            else
            {
                ++m_skippedSpecialModes;
                return false;
            }
        }
    }
    #endregion
	
	public OrderDifficulty[] m_progression;
	
	public float m_cardDropYValue = 3.0f;
	public float m_cardSpreadXValue = 3.0f;
	public float m_cardShowHideTime = 0.4f;
	
	int m_currProgress;
	
	OrderCard[] m_orderCards;
    /// <summary>
    /// Both lookups are keyed by sushi name. Cards leave m_orderCardLookup as their sushi is
    /// finished, while m_orderChoppedLookup keeps every ordered name until the next order resets
    /// it.
    /// </summary>
    Dictionary<string, OrderCard> m_orderCardLookup = new Dictionary<string, OrderCard>(4);
	Dictionary<string, bool> m_orderChoppedLookup = new Dictionary<string, bool>(4);
	float m_timeOfLastDifficulty = 0.0f;
	
    public bool IsPerfectTray { get; private set; }
    
    public override string GetModeName()
    {
        return "SushiMasterMode";
    }
    
    public override int GetLeaderboardID()
    {
        return SushiChop_GameInfo.Leaderboard_SushiMaster;
    }

    public override void Start()
    {
        base.Start();
		m_progression = SingletonResource<GameConfig>.Instance.GetMasterProgression();
		m_orderCards = GetComponentsInChildren<OrderCard>();
		ResetCards();
    }

    public override string GetLevelToLoad()
    {
        return "PlayMaster";
    }

    bool m_bCardsHidden = false;
	void ResetCards()
	{
		foreach(OrderCard card in m_orderCards)
		{
			card.gameObject.SetActiveRecursively(false);
		}
        m_orderCardLookup.Clear();
		m_orderChoppedLookup.Clear();
	}

    public override void ConfigureTray(Tray tray)
    {
        tray.SetOrders(BuildOrder());
    }

	public override void MainFishChopped(Fish baseFish)
	{
		// A fish missing from the order, or chopped a second time, clears the perfect-tray flag
		// that BuildOrder set.
		if(!m_orderChoppedLookup.ContainsKey(baseFish.SushiName) || m_orderChoppedLookup[baseFish.SushiName])
		{
			IsPerfectTray = false;
		}
		m_orderChoppedLookup[baseFish.SushiName] = true;
		
		base.MainFishChopped(baseFish);
	}

    public List<GameManager.FishDefinition> BuildOrder()
    {
        GameManager gameManager = GameManager.Instance;
        IsPerfectTray = true;
		
		float curTime = gameManager.TimeSinceStart;
		// Zero means no stage has been timed yet, so the first order starts the clock.
		if(m_timeOfLastDifficulty == 0.0f)
		{
			m_timeOfLastDifficulty = curTime;
		}
		// Advances at most one stage per order and stays on the last stage. With a 30-second first
		// stage, an order built 31 seconds after the stamp moves to stage two and restamps the
		// time.
		if(m_currProgress+1 < m_progression.Length && 
			m_progression[m_currProgress].duration <= (curTime-m_timeOfLastDifficulty))
		{
			++m_currProgress;
			m_timeOfLastDifficulty = curTime;
		}
		
        int numFishToOrder = Random.Range(m_progression[m_currProgress].minOrders, m_progression[m_currProgress].maxOrders + 1);
        // Rounds down to an even count, but not below minOrders. With min 1 and max 4, a roll of 3
        // gives 2 and a roll of 1 gives 1.
        numFishToOrder = Mathf.Max(m_progression[m_currProgress].minOrders, (numFishToOrder/2)*2);
		
		ResetCards();
		
		List<GameManager.FishDefinition> order = new List<GameManager.FishDefinition>(numFishToOrder);
        for (int i = 0; i < numFishToOrder; ++i)
        {
            GameManager.FishDefinition fishDef = gameManager.FishLottery(gameManager.m_fish);
			//prevent duplicates
			foreach(GameManager.FishDefinition oldFish in order)
			{
				if(oldFish == fishDef)
				{
					// A repeat undoes the increment so the same slot is drawn again; card index i
					// therefore matches the fish's position in the order.
					--i;
					fishDef = null;
					break;
				}
			}
			
			if(fishDef != null)
			{
            	order.Add(fishDef);
				
				OrderCard card = m_orderCards[i];
				card.gameObject.SetActiveRecursively(true);
				Vector3 newPos = GameManager.Instance.m_orderCardCenterPlacement.position;
				// Replaces the anchor's x to centre the cards on zero: three cards with spread 3
				// sit at x -3, 0 and 3. They start m_cardDropYValue below the anchor before the
				// tween lifts them.
				newPos.x = (-(numFishToOrder-1) * 0.5f + i) * m_cardSpreadXValue;
				newPos.y -= m_cardDropYValue;
				card.transform.position = newPos; 
				
				Fish fish = fishDef.m_fishPrefab.GetComponent<Fish>();
				string sushiName = fish.SushiName;
				
				m_orderCardLookup.Add(sushiName,card);
				m_orderChoppedLookup.Add(sushiName,false);
				
				// Integer division of tray targets by fish count: 8 targets and 3 fish show 2 per
				// card.
				card.SetFish( (string)fish.m_locSushiName, GameManager.Instance.m_activeTray.m_targets.Length/numFishToOrder, fish.m_orderCardTex );
				
				iTween.MoveBy( card.gameObject , new Vector3(0.0f, m_cardDropYValue, 0.0f), m_cardShowHideTime );
			}
        }
        return order;
    }
	
	public override void FinishedSushi(string sushiName)
	{
		// The name must still be in the current order; removing it stops SpoiledTray from lowering
		// a card that is already down.
		OrderCard card = m_orderCardLookup[sushiName];
		m_orderCardLookup.Remove(sushiName);
		
		iTween.MoveBy( card.gameObject , new Vector3(0.0f, -m_cardDropYValue, 0.0f), m_cardShowHideTime );
	}
	
	public override void SpoiledTray()
	{
		base.SpoiledTray();
		
		foreach(KeyValuePair<string, OrderCard> kv in m_orderCardLookup)
		{
			iTween.MoveBy( kv.Value.gameObject , new Vector3(0.0f, -m_cardDropYValue, 0.0f), m_cardShowHideTime );
		}
	}

    public override void ReportScore(int score)
    {
        if (score >= 500)
        {
			SushiChop_GameInfo.Achievement_SushiMaster500.Add(1);
        }
        if (score >= 2500)
        {
			SushiChop_GameInfo.Achievement_SushiMaster2500.Add(1);
        }
        if (score >= 5000)
        {
			SushiChop_GameInfo.Achievement_SushiMaster5000.Add(1);
        }

        int highScore = Singleton<JALVANEXLeaderboards>.Instance.GetMyHighscore(SushiChop_GameInfo.Leaderboard_SushiChop);
        CheckForAchievement(score, highScore);
    }

	public override void Update()
	{
		base.Update();
		if(m_bCardsHidden)
		{
			// Cards are not raised here; they come back with the next order, which repositions
			// them.
			if(SpecialModeBase.m_activeMode == null)
			{
				m_bCardsHidden = false;
			}
        }
		else if(SpecialModeBase.m_activeMode != null)
		{
			m_bCardsHidden = true;
			for(int i = 0; i < m_orderCards.Length;++i)
			{
				OrderCard card = m_orderCards[i];
				iTween.MoveBy( card.gameObject , new Vector3(0.0f, -m_cardDropYValue, 0.0f), m_cardShowHideTime );
			}
		}
	}
}
