using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The order tray. It slides in from the game's start placement, takes sushi slices into its
/// slots while ready, and counts down its time limit. A full tray scores, pays coins and leaves
/// for the end placement, then the next order comes; a spoiled or timed-out tray is a mistake and
/// spins away to the discard placement.
/// </summary>
public class Tray : MonoBehaviour
{
	public SliceTarget[] m_targets;				// sushi slots
	public SliceTarget[] m_specialTargets;		// condiment slots, in SpecialSlice.eTypes order
	public float m_moveTime = 0.75f;			// slide in and out
	public float m_leaveDelay = 1.5f;			// a full tray stays while the last slices land
	public int m_scorePerSlice = 10;

	[HideInInspector]
	public bool m_bNoScore;

	enum eState
	{
		Arriving,
		Ready,
		Finished,
		Leaving,
	}

	eState m_state = eState.Arriving;
	float m_timeLimit;
	float m_timeLeft;
	float m_finishedTime;
	bool m_bDiscarded;
	bool m_bPerfect;
	int m_lastPerfectFrame = -1;
	string[] m_slotSushi;			// what each slot holds, null while open
	string[] m_slotOrder;			// the ordered sushi a slot is kept for, null for any
	int[] m_slotLevel;				// the level of the fish each slot's slice came from
	bool[] m_specialFilled;
	List<GameManager.FishDefinition> m_orders;

	static GameManager ms_perfectsGame;
	static int ms_perfectsThisGame;

	public float TimeLimit
	{
		set
		{
			m_timeLimit = value;
			m_timeLeft = value;
		}
	}

	public float TimeLeft { get { return m_timeLeft; } }
	public float TimeLeftRatio { get { return m_timeLimit > 0f ? Mathf.Clamp01( m_timeLeft / m_timeLimit ) : 0f; } }
	public bool IsReady { get { return m_state == eState.Ready; } }
	public bool IsWaitingToLeave { get { return m_state == eState.Finished; } }

	void Awake()
	{
		m_slotSushi = new string[m_targets.Length];
		m_slotOrder = new string[m_targets.Length];
		m_slotLevel = new int[m_targets.Length];
		m_specialFilled = new bool[m_specialTargets != null ? m_specialTargets.Length : 0];
	}

	void Start()
	{
		MoveTo( GameManager.Instance.m_trayPlacement, "Arrived" );
	}

	void MoveTo( Transform placement, string onDone )
	{
		iTween.MoveTo( gameObject, iTween.Hash( "position", placement.position, "time", m_moveTime,
			"easetype", iTween.EaseType.easeInOutSine, "oncomplete", onDone ) );
	}

	void Arrived()
	{
		if ( m_state == eState.Arriving )
			m_state = eState.Ready;
	}

	void Update()
	{
		GameManager gm = GameManager.Instance;
		if ( m_state == eState.Ready && gm.m_ruleMgr.m_bTrayTimer && m_timeLimit > 0f )
		{
			m_timeLeft -= Time.deltaTime;
			if ( m_timeLeft <= 0f )
			{
				m_timeLeft = 0f;
				Discard( );
			}
		}
		else if ( m_state == eState.Finished && Time.time - m_finishedTime >= m_leaveDelay )
		{
			Leave( gm.m_trayEndPlacement );
		}

		if ( m_bDiscarded )
			transform.Rotate( 0f, 0f, gm.m_trayDiscardSpinSpeed );
	}

	/// <summary>
	/// Each order keeps an equal share of the slots; the last one also keeps what is left over.
	/// </summary>
	public void SetOrders( List<GameManager.FishDefinition> orders )
	{
		if ( orders.Count == 0 )
			return;
		m_orders = orders;
		int share = Mathf.Max( 1, m_targets.Length / orders.Count );
		for ( int i = 0; i < m_targets.Length; i++ )
			m_slotOrder[i] = orders[Mathf.Min( i / share, orders.Count - 1 )].m_fishPrefab.GetComponent<Fish>().SushiName;
	}

	public Queue<GameManager.FishDefinition> GetUnfulfilledOrders()
	{
		Queue<GameManager.FishDefinition> open = new Queue<GameManager.FishDefinition>();
		if ( m_orders != null )
			foreach ( GameManager.FishDefinition order in m_orders )
				if ( OpenSlotFor( order.m_fishPrefab.GetComponent<Fish>().SushiName, Vector3.zero ) >= 0 )
					open.Enqueue( order );
		return open;
	}

	public int GetNumSlotsLeft()
	{
		int left = 0;
		foreach ( string sushi in m_slotSushi )
			if ( sushi == null )
				left++;
		return left;
	}

	// The open slot nearest to fromPos that takes this sushi, or -1.
	int OpenSlotFor( string sushiName, Vector3 fromPos )
	{
		int best = -1;
		float bestDist = 0f;
		for ( int i = 0; i < m_targets.Length; i++ )
		{
			if ( m_slotSushi[i] != null || ( m_orders != null && m_slotOrder[i] != sushiName ) )
				continue;
			float dist = ( m_targets[i].transform.position - fromPos ).sqrMagnitude;
			if ( best < 0 || dist < bestDist )
			{
				best = i;
				bestDist = dist;
			}
		}
		return best;
	}

	/// <summary>
	/// Takes a sushi slice while the tray is ready: the slot it lands in, or null when no slot
	/// takes it. A perfect chop raises the perfect chain.
	/// </summary>
	public SliceTarget FulfillSushi( Vector3 fromPos, string sushiName, bool bCheckPerfect, int level )
	{
		if ( m_state != eState.Ready )
			return null;
		int slot = OpenSlotFor( sushiName, fromPos );
		if ( slot < 0 )
			return null;
		m_slotSushi[slot] = sushiName;
		m_slotLevel[slot] = level;

		if ( bCheckPerfect )
			Perfect( );
		if ( m_orders != null && OpenSlotFor( sushiName, fromPos ) < 0 )
			GameManager.Instance.m_ruleMgr.FinishedSushi( sushiName );
		if ( GetNumSlotsLeft( ) == 0 )
			Finish( );
		return m_targets[slot];
	}

	public SliceTarget FulfillSpecial( SpecialSlice.eTypes type )
	{
		int i = (int)type;
		if ( i >= m_specialFilled.Length || m_specialFilled[i] )
			return null;
		m_specialFilled[i] = true;
		return m_specialTargets[i];
	}

	/// <summary>
	/// Any open slot, for a rotten slice to land on.
	/// </summary>
	public SliceTarget AnyOpenSushi()
	{
		for ( int i = 0; i < m_targets.Length; i++ )
		{
			if ( m_slotSushi[i] == null )
			{
				m_slotSushi[i] = string.Empty;
				return m_targets[i];
			}
		}
		return null;
	}

	// The slices of one chop ask for their slots in the same frame, so a chop counts once.
	void Perfect()
	{
		if ( m_lastPerfectFrame == Time.frameCount )
			return;
		m_lastPerfectFrame = Time.frameCount;
		m_bPerfect = true;

		GameManager gm = GameManager.Instance;
		gm.m_perfectChain++;
		if ( !m_bNoScore )
			gm.AddScore( gm.m_perfectFishScore * gm.m_perfectChain );
		if ( gm.m_Hud != null )
			gm.m_Hud.NotifyPerfect();

		if ( ms_perfectsGame != gm )
		{
			ms_perfectsGame = gm;
			ms_perfectsThisGame = 0;
		}
		ms_perfectsThisGame++;
		SushiChop_GameInfo.Achievement_PerfectCut.SetValue( 1 );
		SushiChop_GameInfo.Achievement_1Perfect.SetValue( 1 );
		if ( ms_perfectsThisGame >= 10 )
			SushiChop_GameInfo.Achievement_10Perfects.SetValue( 1 );

		int chain = gm.m_perfectChain;
		if ( chain >= 5 )
			SushiChop_GameInfo.Achievement_5PerfectStreak.SetValue( 1 );
		if ( chain >= 10 )
			SushiChop_GameInfo.Achievement_10PerfectStreak.SetValue( 1 );
		if ( chain >= 20 )
			SushiChop_GameInfo.Achievement_20PerfectStreak.SetValue( 1 );
		if ( chain >= 35 )
			SushiChop_GameInfo.Achievement_35Streak.SetValue( 1 );

		WeaponBase weapon = PlayerInput.Instance.m_weapon;
		JALVANEXStoreItem blade = weapon != null ? weapon.m_lockedByItem : null;
		string bladeName = blade != null ? blade.name : string.Empty;
		if ( chain >= 20 && bladeName == "KnifeTwin" )
			SushiChop_GameInfo.Achievement_20StreakTwin.SetValue( 1 );
		if ( chain >= 25 && bladeName == "KnifeThrowing" )
			SushiChop_GameInfo.Achievement_25StreakThrowing.SetValue( 1 );
		if ( chain >= 50 && bladeName == "KnifeJade" && blade.PurchasedLevel() > 1 )
			SushiChop_GameInfo.Achievement_50StreakJade.SetValue( 1 );
	}

	// Every sushi slot is full: each slice scores by its fish's level, times the wave; the order
	// pays; a perfect chop with both condiments makes a perfect tray.
	void Finish()
	{
		m_state = eState.Finished;
		m_finishedTime = Time.time;
		if ( m_bNoScore )
			return;

		GameManager gm = GameManager.Instance;
		int score = 0;
		foreach ( int level in m_slotLevel )
			score += m_scorePerSlice * Mathf.Max( 1, level );
		gm.AddScore( score * gm.m_ruleMgr.m_currWave );

		bool bCondiments = m_specialFilled.Length > 0 && System.Array.TrueForAll( m_specialFilled, b => b );
		int coins = SushiChop_GameInfo.Coins_Tray;
		if ( m_bPerfect && bCondiments )
		{
			coins = SushiChop_GameInfo.Coins_TrayUltimate;
			SushiChop_GameInfo.Achievement_1PerfectTray.SetValue( 1 );
			SushiChop_GameInfo.Achievement_PerfectTray10.Add( 1 );
		}
		else if ( m_bPerfect )
		{
			coins = SushiChop_GameInfo.Coins_TrayPerfect;
		}
		HUDManager hud = HUDManager.Instance;
		if ( hud != null )
			hud.m_coinsMgr.SpewCoins( coins, RRGUITools.CameraToCameraPosition( transform.position, Camera.main, hud.m_hudCamera ), 10f, false, 1f );
	}

	/// <summary>
	/// A rotten fish spoils the tray: a mistake, and the tray is thrown away.
	/// </summary>
	public void Spoil()
	{
		if ( m_state == eState.Arriving || m_state == eState.Ready )
			Discard( );
	}

	void Discard()
	{
		m_bDiscarded = true;
		Leave( GameManager.Instance.m_trayDiscardPlacement );
	}

	/// <summary>
	/// Leaves without being done, taking what it holds along: not a mistake.
	/// </summary>
	public void MoveOffscreen()
	{
		if ( m_state != eState.Leaving )
			Leave( GameManager.Instance.m_trayEndPlacement );
	}

	void Leave( Transform placement )
	{
		m_state = eState.Leaving;
		GameManager gm = GameManager.Instance;
		if ( gm.m_activeTray == this )
			gm.m_activeTray = null;
		if ( m_bDiscarded )
			gm.ReportFuckup();
		else
			gm.NextOrder();
		iTween.Stop( gameObject );
		MoveTo( placement, "Gone" );
	}

	void Gone()
	{
		Destroy( gameObject );
	}
}
