/*
 * Each slice raises a static in-flight count on Awake, asks the active tray for a landing target
 * in Start, and flies along a three-point arc for m_tweenTime seconds while spinning. iTween calls
 * Done on arrival: a slice with a target is parented onto it and leaves the count, otherwise it is
 * destroyed. OnDestroy decrements only for slices that never landed, so each slice is counted out
 * once. CheckForPerfect must be called before Start to affect the lookup.
 */
using UnityEngine;

public class Slice : MonoBehaviour
{
	const float m_tweenTime = 1.2f;

	public GameObject m_slice;
	public GameObject m_sliceFlat;

	float m_timer;
	Quaternion m_startingRot;

	protected SliceTarget m_targetSlice = null;
	bool m_bCheckPerfect = false;

	static int ms_sliceCount = 0;

	//for achiements:
	[HideInInspector]
	public string m_sushiName;
	[HideInInspector]
	public int m_level; //1-based

	bool m_bLanded = false;

	public static bool ExistsSlices()
	{
		return ms_sliceCount > 0;
	}

	void Awake()
	{
		if(m_sliceFlat != null)
		{
			//flatten:
			m_slice.active = false;
		}

		++ms_sliceCount;
	}

	void OnDestroy()
	{
		if(!m_bLanded)
			--ms_sliceCount;
	}

	void Start ()
	{
		GameManager gm = GameManager.Instance;

		Vector3 startPos = transform.position;
		Vector3 destPos = startPos;
		// Fallback drop point when no target is found: 5 units below the fish line, e.g. an
		// m_fishY of 2 gives a y of -3.
		destPos.y = gm.m_fishY - 5f;

		GetTargetLocation();

		//if still null:
		if(m_targetSlice == null)
		{
			gm.AddWasted();
		}

		Vector3[] path = new Vector3[3];
		if(m_targetSlice != null)
			destPos = m_targetSlice.LandingPos;
		else
		{
			if(!(this is RottenSlice) && !(this is SpecialSlice) && 
				gm.m_ruleMgr.GetLeaderboardID() > 0) //only on real games
			{
				SushiChop_GameInfo.Achievement_Africa.Add(1);
			}
		}

		path[0] = startPos;
		path[1] = Vector3.Lerp(startPos, destPos, 0.5f);
		// Lifts the arc's midpoint 1.5 units so the slice hops rather than sliding straight.
		path[1].y += 1.5f;
		path[2] = destPos;

		iTween.MoveTo(gameObject, iTween.Hash("position", destPos, "time", m_tweenTime, 
			"path", path,
			"easeType", iTween.EaseType.linear, "oncomplete", "Done"));

		m_startingRot = transform.rotation;
		m_timer = 0f;
	}

	protected virtual void GetTargetLocation()
	{
		//find target:
		GameManager gm = GameManager.Instance;
		Tray t = gm.m_activeTray;

		if(t != null && t.IsReady) //must be ready!
		{
			if(m_bCheckPerfect && m_targetSlice != null)
			{
				//legit check?
				if(gm.m_activeTray == null || gm.m_activeTray.IsReady)
				{
					Debug.LogWarning("WARN: tried to set perfect cut, when the tray isn't done yet!");
					return;
				}
			}

			m_targetSlice = t.FulfillSushi(transform.position, m_sushiName, m_bCheckPerfect, m_level);
		}
	}
	
	void Update ()
	{
		m_timer += Time.deltaTime;

		// Quaternion.Lerp clamps t, so the spin stops once m_timer passes 1.2 seconds, matching
		// the tween length.
		transform.rotation = Quaternion.Lerp(m_startingRot, Quaternion.Euler(360, 360, 360), m_timer / m_tweenTime);
	}

	public void CheckForPerfect()
	{
		m_bCheckPerfect = true;
	}

	void Done()
	{
		if(m_targetSlice != null)
		{
			if(m_sliceFlat != null)
				m_sliceFlat.active = false;
			m_slice.active = true;

			transform.parent = m_targetSlice.transform;
			transform.localPosition = new Vector3(0f, m_targetSlice.m_topY, 0f);

			m_bLanded = true;
			--ms_sliceCount;
		}
		else
			Destroy(gameObject);
	}
}
