/*
 * A sliceable fish whose halves are child fish, split recursively until the pieces have no halves,
 * with slice objects spawned at the end of the chain. Start copies shared settings to each half
 * and adds the fish to a static live list, which the static queries read and OnDestroy trims.
 * Update holds the launch velocity for 0.1 s, destroys the fish once it falls below the play line,
 * and drops HUD coins when the coin-trail powerup picked it. SlicedAt records stats, launches the
 * halves, links their sibling lists, decides whether slices may spawn and destroys the fish.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class Fish : MonoBehaviour
{
	public LocalizedString m_locSushiName;
	public Texture2D m_orderCardTex;
	public Transform[] m_halves;
	public GameObject m_slicePrefab;
	public GameObject m_sliceFXPrefab;
	protected Vector3 m_startingVel;
	
	public bool m_bPerfectable = true;
	protected bool m_bParent = true;
	public bool m_bCoinTrailAllowed = true;
	
	protected bool m_bDropsCoins = true;
	private float m_timer;
	protected bool m_bRecentlyChopped;
	
	/// <summary>
	/// Other pieces of the same original fish; SlicedAt holds back the final slices while any of
	/// them can still be cut further.
	/// </summary>
	protected List<Fish> m_siblings = new List<Fish>();
	
	private int m_level;
	public int m_fishCollection = 0;
	
	/// <summary>
	/// Selects layer 8 only (1 &lt;&lt; 8 = 256).
	/// </summary>
	public const int LAYER_MASK = 1 << 8;
	
	/// <summary>
	/// Hashes the localized name once and caches it; fish count as the same type when their names
	/// hash alike. A hash of 0 is recomputed on every read.
	/// </summary>
	protected int SushiHash
	{
		get
		{
			if (m_sushiHash == 0)
				m_sushiHash = SushiName.GetHashCode();
			return m_sushiHash;
		}
	}
	
	public static bool ExistsFishOfType(Fish aFish)
	{
		// A fish leaves the list in OnDestroy; destroyed fish also compare equal to null in Unity, so
		// this drops one dead entry left per call.
		ms_liveFish.Remove(null);
		foreach (Fish live in ms_liveFish)
			if (live != null && live.SushiHash == aFish.SushiHash)
				return true;
		return false;
	}
	
	public static bool ExistsFish()
	{
		ms_liveFish.Remove(null);
		return ms_liveFish.Count > 0;
	}
	
	public string SushiName
	{
		get
		{
			return m_locSushiName.m_string;
		}
	}

	/// <summary>
	/// False for the first 0.05 s after spawn and for a fish with no halves. Setting false forces
	/// it off; setting true only removes that override.
	/// </summary>
	public virtual bool Sliceable
	{
		get
		{
			if (m_bOverrideNotSliceable)
				return false;
			return m_timer >= m_sliceableTimeOut && m_halves != null && m_halves.Length > 0;
		}
		set
		{
			m_bOverrideNotSliceable = !value;
		}
	}
	
	public virtual bool Launchable
	{
		get
		{
			return true;
		}
	}
	
	private int m_sushiHash;
	private const float BASE_DROP_TIME = 0.1f;
	private const float m_maintainVelTime = 0.1f;
	private const float m_splitVelMult = 2f;
	private const float m_splitAngMult = (3f/2f);
	private const float m_splitUpVel = 0.3f;
	private const float m_sliceVecEffect = 0.2f;
	private const float m_sliceableTimeOut = 0.05f;
	
	public static List<Fish> ms_liveFish = new List<Fish>();
	private bool m_bOverrideNotSliceable;
	
	public bool IsSameSushiType(Fish other)
	{
		return SushiHash == other.SushiHash;
	}
	
	public virtual void Awake()
	{
	}
	
	public virtual void Start()
	{
		if (m_halves != null)
		{
			// A level already set, as a parent sets on its halves below, skips the lookup by name;
			// a half of a tropical fish is then forced to level 2.
			if (m_level == 0)
				m_level = SpecialMode_MasterBaiter.GetFishLevel(name);
			else if (m_fishCollection == (int)GameManager.Collection.Tropical)
				m_level = 2;
			foreach (Transform half in m_halves)
			{
				// Halves stay inactive until SlicedAt turns them on, so their own Start runs only
				// then.
				half.gameObject.SetActiveRecursively(false);
				Fish fish = half.GetComponent<Fish>();
				if (fish != null) // ignore non-fish halves (e.g. ball)
				{
					fish.m_bParent = false;
					if (fish.m_slicePrefab == null)
						fish.m_slicePrefab = m_slicePrefab;
					if (fish.m_sliceFXPrefab == null)
						fish.m_sliceFXPrefab = m_sliceFXPrefab;
					fish.m_bPerfectable = m_bPerfectable;
					fish.m_locSushiName = m_locSushiName;
					fish.m_level = m_level;
					fish.m_fishCollection = m_fishCollection;
				}
			}
		}
		ms_liveFish.Add(this);
		// The static counter lets only one unparented parent fish drop coins at a time, until that
		// fish is destroyed.
		if (m_bCoinTrailAllowed && m_bParent && transform.parent == null && MonoSingleton<PowerupsManager>.Instance.IsPowerupActive("coinTrail") && m_numFishDroppingCoins <= 0)
		{
			++m_numFishDroppingCoins;
			m_droppingCoins = true;
			m_dropDelay = BASE_DROP_TIME;
			m_spawnedCoins = new List<GameObject>();
		}
	}
	
	private void OnDestroy()
	{
		ms_liveFish.Remove(this);
		// Coins still held here were never collected by a slice (SlicedAt slurps and clears its
		// list), so they vanish.
		if (m_spawnedCoins != null)
		{
			HUDCoins coinsMgr = HUDManager.Instance.m_coinsMgr;
			foreach (GameObject coin in m_spawnedCoins)
				coinsMgr.VanishCoin(coin);
		}
		if (m_droppingCoins)
			--m_numFishDroppingCoins;
	}
	
	public virtual void SetStartingVel(Vector3 vel, Vector3 angVel)
	{
		m_startingVel = vel;
		// Raises Unity's default cap of 7 so the spin given at a split is not clipped.
		rigidbody.maxAngularVelocity = 40;
		rigidbody.angularVelocity = angVel;
	}
	
	private static int m_numFishDroppingCoins = 0;
	private bool m_droppingCoins;
	private float m_lastDropTime;
	private float m_dropDelay;
	private List<GameObject> m_spawnedCoins;
	
	void Update()
	{
		// For the first 0.1 s the launch velocity is rewritten each frame, so physics cannot
		// change it yet.
		if (m_timer < m_maintainVelTime)
			rigidbody.velocity = m_startingVel;
		else if (m_timer >= m_sliceableTimeOut && transform.position.y < GameManager.Instance.m_fishY - 0.5f)
		{
			Destroy(gameObject);
			return;
		}
		m_timer += Time.deltaTime;
		// A coin drops every 0.1 s of the fish's lifetime. Its position is mapped from the main
		// camera to the HUD camera.
		if (m_droppingCoins && m_timer - m_lastDropTime > m_dropDelay)
		{
			m_lastDropTime = m_timer;
			Vector3 worldPos = RRGUITools.CameraToCameraPosition(transform.position, Camera.main, HUDManager.Instance.m_hudCamera);
			m_spawnedCoins.Add(HUDManager.Instance.m_coinsMgr.SpawnObject(worldPos, Quaternion.identity));
		}
	}
	
	private void LateUpdate()
	{
		// Clearing the flag every frame allows at most one effective slice per fish per frame.
		m_bRecentlyChopped = false;
	}
	
	void OnEnable()
	{
		// Turns on every child except the halves, which must stay hidden until the cut.
		for (int i = 0, length = transform.GetChildCount(); i < length; ++i)
		{
			Transform child = transform.GetChild(i);
			bool bIsHalf = false;
			if (m_halves != null)
			{
				for (int j = 0; !bIsHalf && j < m_halves.Length; j++)
				{
					if (child == m_halves[j])
						bIsHalf = true;
				}
			}
			if (!bIsHalf)
				child.gameObject.SetActiveRecursively(true);
		}
	}
	
	public void SliceAllHalves(Vector3 point, Vector3 sliceVec)
	{
		// The array is read before SlicedAt destroys this fish. A timer of 1.05 passes both the
		// 0.05 s timeout and the 0.1 s velocity hold, so each half is cut at once.
		Transform[] halves = m_halves;
		SlicedAt(point, sliceVec);
		foreach (Transform other in halves)
		{
			Fish halfFish = other.GetComponent<Fish>();
			if (halfFish == null) // ignore non-fish halves (e.g. ball)
				continue;
			halfFish.m_timer = 1.05f;
			halfFish.SliceAllHalves(point, sliceVec);
		}
	}

	public virtual void SlicedAt(Vector3 point, Vector3 sliceVec)
	{
		if (m_bRecentlyChopped || m_halves == null || m_halves.Length == 0 || !Sliceable)
			return;
		if (m_spawnedCoins != null)
		{
			HUDCoins coinsMgr = HUDManager.Instance.m_coinsMgr;
			foreach (GameObject coin in m_spawnedCoins)
				coinsMgr.SlurpCoin(coin, false);
			m_spawnedCoins.Clear();
			m_spawnedCoins = null;
		}
		GameManager.Instance.PlayChopSFX();
		// The rule manager hears only about the top-level fish, and not when the slice prefab is a
		// SpecialSlice.
		if (m_bParent && GameManager.Instance.m_ruleMgr != null && m_slicePrefab.GetComponent<SpecialSlice>() == null)
			GameManager.Instance.m_ruleMgr.MainFishChopped(this);
		if (m_bParent && !(this is FishRotten)) // not using Is... to avoid extra dll dependency
		{
			if (GameManager.Instance.m_ruleMgr.GetLeaderboardID() > 0)
			{
				SushiChop_GameInfo.Achievement_50Chopped.Add(1);
				SushiChop_GameInfo.Achievement_250Chopped.Add(1);
				SushiChop_GameInfo.Achievement_500Chopped.Add(1);
				SushiChop_GameInfo.Achievement_1000Chopped.Add(1);
				SushiChop_GameInfo.Achievement_5000Chopped.Add(1);
			}
			SushiChop_GameInfo.Achievement_1Fish.SetValue(1);
			SushiChop_GameInfo.Achievement_100Fish.Add(1);
			SushiChop_GameInfo.Achievement_500Fish.Add(1);
			SushiChop_GameInfo.Achievement_1000Fish.Add(1);
			if (m_fishCollection == (int)GameManager.Collection.Tropical)
				SushiChop_GameInfo.Achievement_50Tropical.Add(1);
		}
		
		m_bRecentlyChopped = true;
		bool bCanSpawnSlices = true;
		Fish[] halfFishes = null;
		if (m_halves.Length > 0)
		{
			halfFishes = new Fish[m_halves.Length];
			int i = 0;
			foreach (Transform half in m_halves)
			{
				halfFishes[i] = half.GetComponent<Fish>();
				// A half with no Fish, or one with halves of its own, means this cut is not the
				// last, so no extra slices spawn.
				if (halfFishes[i] == null || halfFishes[i].m_halves.Length > 0)
					bCanSpawnSlices = false;
				
				if (halfFishes[i] != null)
				{
					// Each half gets this fish's siblings plus its own fellow halves, so all
					// pieces of the original stay linked.
					halfFishes[i].m_siblings = new List<Fish>(m_siblings);
					foreach (Transform other in m_halves)
						if (other != half)
							halfFishes[i].m_siblings.Add(other.GetComponent<Fish>());
				}
				
				++i;
				half.gameObject.active = true;
				Fish fish = half.GetComponent<Fish>();
				half.parent = null;
				// For example, a half 0.2 right of centre gives (0.2, 0.3, 0) × 2 = (0.4, 0.6, 0),
				// plus 0.2 × sliceVec, added to the parent's velocity. The spin is the parent's
				// angular speed × 1.5 in a random direction.
				Vector3 spawnVel = (half.position - transform.position);
				spawnVel.y += m_splitUpVel;
				Vector3 vel = spawnVel * m_splitVelMult + m_sliceVecEffect * sliceVec;
				if (fish != null) // ignore non-fish halves (e.g. ball)
					fish.SetStartingVel(rigidbody.velocity + vel, rigidbody.angularVelocity.magnitude * m_splitAngMult * Random.onUnitSphere);
			}
		}
		
		// A destroyed sibling or one still holding halves also blocks slices. Each live sibling
		// swaps this fish for its halves.
		foreach (Fish sibling in m_siblings)
		{
			if (sibling == null)
				bCanSpawnSlices = false;
			else
			{
				if (halfFishes != null)
					sibling.AddSiblings(halfFishes, this);
				if (sibling.m_halves.Length > 0)
					bCanSpawnSlices = false;
			}
		}

		if (m_slicePrefab != null)
		{
			// One slice spawns whenever a prefab is set, without the perfect check; extra slices
			// need the whole chain to be finished.
			var slice = Instantiate(m_slicePrefab, transform.position, Random.rotation) as GameObject;
			Slice sliceObj = slice.GetComponent<Slice>();
			sliceObj.m_sushiName = SushiName;
			sliceObj.m_level = m_level;
			if (bCanSpawnSlices)
			{
			var tray = GameManager.Instance.m_activeTray;
                // With no tray, or a tray of any other size, one extra slice spawns. A tray of 5
                // to 7 targets gets one per free slot, so 6 targets with 2 slots left gives 2.
                int numLeft = tray != null ? tray.GetNumSlotsLeft() : 1;
                int numExtraSlices = 1;
                if (tray != null)
                {
                    int numTargets = tray.m_targets.Length;
                    if (numTargets > 4 && numTargets < 8)
                        numExtraSlices = numLeft;
                }
                for (int i = 0; i < numExtraSlices; i++)
                {
			    slice = Instantiate(m_slicePrefab, transform.position, Random.rotation) as GameObject;
			    sliceObj = slice.GetComponent<Slice>();      
				sliceObj.m_sushiName = SushiName;
				sliceObj.m_level = m_level;
				if (m_bPerfectable)
				    sliceObj.CheckForPerfect();
				}
			}
		}
		SliceFX(sliceVec);
		
		Destroy(gameObject);
	}
	
	protected void SliceFX(Vector3 sliceVec)
	{
		if(m_sliceFXPrefab)
		{
			// The angle is measured from straight up and is negative for rightward cuts: sliceVec
			// (1, 0, 0) gives -90 about z.
			float angle = Vector3.Angle(Vector3.up, sliceVec);
			if (sliceVec.x > 0)
				angle = -angle;

			Instantiate(m_sliceFXPrefab, transform.position, Quaternion.Euler(0, 0, angle));
		}
	}
	
	public void AddSibling(Fish sibling)
	{
		m_siblings.Add(sibling);
	}
	
	/// <summary>
	/// Replaces the sliced parent with its halves in this fish's sibling list.
	/// </summary>
	public void AddSiblings(Fish[] siblings, Fish parent)
	{
		m_siblings.Remove(parent);
		foreach (Fish sibling in siblings)
			m_siblings.Add(sibling);
	}
}
