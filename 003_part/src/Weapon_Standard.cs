/*
 * Cuts fish with finger swipes. HandleSlash moves the trail effect for that touch and may play a
 * random slice sound. If the swipe moved far enough for the time elapsed, it capsule-casts between
 * the two ray origins against fish. LateUpdate hides trails above the highest touch index slashed
 * this frame and resets the timestamp, so dt measures time since the previous LateUpdate.
 */
using UnityEngine;

public class Weapon_Standard : WeaponBase
{
	public GameObject m_sliceFXPrefab;
	
	private GameObject[] m_sliceFXInst;
	private TrailRenderer[] m_sliceRenderer;
	
	public AudioClip[] m_SliceSfxSelection;
	
	private int numSlices;
	
	public float m_capCastRadius = 0.05f;
	public float m_minTravelSqrForCutPerSecond = (2.0f * 2.0f);
	public float m_minTravelSqrForSfxPerSecond = (2.0f*2.0f);
	private float m_lastTimeStamp;
	
	public override void Start()
	{	
		base.Start();

		// Creates one trail instance per possible touch, once, and starts each inactive.
		if (m_sliceFXInst == null)
		{
			m_sliceFXInst = new GameObject[PlayerInput.kMaxTouches];
			m_sliceRenderer = new TrailRenderer[PlayerInput.kMaxTouches];
			for (int i = 0; i < PlayerInput.kMaxTouches; ++i )
			{
				m_sliceFXInst[i] = Instantiate(m_sliceFXPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				m_sliceRenderer[i] = m_sliceFXInst[i].GetComponent<TrailRenderer>();
				m_sliceFXInst[i].active = false;
			}
		}
	}
	
	protected virtual void LateUpdate()
	{
		if (m_sliceFXInst != null)
		{
			// numSlices is one past the highest touch index slashed this frame, so trails from
			// there upward are switched off.
			for (int i= numSlices; i < m_sliceFXInst.Length; ++i )
			{		
				m_sliceFXInst[i].active = false;
			}
		}
		numSlices = 0;
		m_lastTimeStamp = JALVANEXTime.realtimeSinceStartup;
	}

	
	protected virtual void InsufficientSlice()
	{
	}
	
	public override void HandleSlash(Ray pt1Ray, Ray pt2Ray, int touchIdx)
	{	
		Vector3 dirVect = pt2Ray.origin - pt1Ray.origin;
		float sqrDist = dirVect.sqrMagnitude;
		dirVect.Normalize();
		
		Vector3 sliceFXPos = pt2Ray.origin + pt2Ray.direction*-PlayerInput.Instance.m_gameCamera.transform.position.z;
		m_sliceFXInst[touchIdx].active = true;
		m_sliceFXInst[touchIdx].transform.position = sliceFXPos;
		
		float dt = JALVANEXTime.realtimeSinceStartup - m_lastTimeStamp;
		// Thresholds are squared travel per second scaled by dt. With 4.0 and dt = 0.02, sqrDist
		// must reach 0.08, which is about 0.28 units.
		if (sqrDist >= m_minTravelSqrForSfxPerSecond*dt &&
		    !audio.isPlaying && OptionsHandler.m_bSfxOn && m_SliceSfxSelection.Length > 0)
		{
			audio.clip = m_SliceSfxSelection[Random.Range(0, m_SliceSfxSelection.Length)];
			audio.Play();
		}

		if (sqrDist >= m_minTravelSqrForCutPerSecond*dt )
		{	
			RaycastHit hitinfo;
			// Sweeps a capsule of m_capCastRadius along the second ray's direction for up to 100
			// units, on the fish layer only.
			if ( Physics.CapsuleCast(
				pt1Ray.origin, pt2Ray.origin, 
				m_capCastRadius, pt2Ray.direction, 
				out hitinfo, 
				100.0f, Fish.LAYER_MASK)
				&& hitinfo.collider != null )
			{
				Fish fish = hitinfo.collider.GetComponent<Fish>();
				if ( fish != null )
				{	
					// HIT FISH!
					HitFish(fish, hitinfo.point, dirVect);
				}
			}
		}
		else
		{
			// Hook for subclasses, called when the swipe is too slow to cut.
			InsufficientSlice();
		}
		numSlices = Mathf.Max(touchIdx+1, numSlices);
	}
	
	protected virtual void HitFish(Fish hitfish, Vector3 pt, Vector3 dir)
	{
		// single slice is enough
		hitfish.SlicedAt(pt, dir);
	}
}
