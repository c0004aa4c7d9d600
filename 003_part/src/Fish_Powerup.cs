/*
 * This is the base for powerup fish, which show an animated sprite chosen by m_powerupTag and
 * launch only while powerups are allowed, no tray wait has ended and none is active. Slicing one
 * starts slow motion, calls ApplyEffects, plays the slice effect and destroys the fish instead of
 * splitting it.
 */
using UnityEngine;

public abstract class Fish_Powerup : Fish
{
	public string m_powerupTag;
	public float[] m_upgradeValues;
	public float m_slowMoScale = 0.05f;
	public float m_slowMoTime = 2.0f;
	public float m_slowMoChangeRate = 3.0f;
	public JALVANEXStoreItem m_storeItem = null;
		
	public override bool Sliceable {
		get { return true; }
		set { } // Fixed as sliceable.
	}

	public override bool Launchable {
		get
		{
			GameManager gm = GameManager.Instance;
			if ( gm.IsWaitingTrayOver )
			{
				return false;
			}

			if ( GameManager.Instance.m_ruleMgr.IsPowerupsAllowed )
			{
				return MonoSingleton<PowerupsManager>.Instance.m_activePowerup == null;
			}

			return false;
		}
	}
		
	public override void Awake()
	{
		m_storeItem = m_storeItem.ValidateStoreItem();
		m_bDropsCoins = false;
		m_bCoinTrailAllowed = false;
		
		base.Awake();
		
		// Since powerups don't have actual icons, they should always face forward.
		transform.rotation = Quaternion.identity;

		GameObject go = Object.Instantiate(
			MonoSingleton<PowerupsManager>.Instance.m_powerupsSprite,
			transform.position, transform.rotation) as GameObject;
		go.transform.parent = transform;
		go.GetComponent<PackedSprite>().PlayAnim(m_powerupTag);
	}
	
	public override void SlicedAt(Vector3 point, Vector3 sliceVec)
	{
		if( m_bRecentlyChopped )
		{
			return;
		}
		
		// This is set before destruction, which Unity defers, so repeated slices return early.
		m_bRecentlyChopped = true;
		
		if (m_slowMoScale != 1.0f)
			GameManager.Instance.StartCoroutine(JALVANEXTime.SlowMo(m_slowMoScale, m_slowMoChangeRate, m_slowMoTime, false));
		
		ApplyEffects();
		
		SliceFX(sliceVec);
		
		Object.Destroy(gameObject);
	}
	
	virtual public void ApplyEffects()
	{
		MonoSingleton<PowerupsManager>.Instance.ActivatePowerup(this);
	}
	
	public float GetValue()
	{
		// The purchased level is clamped to the table. For example, with three values and level 5,
		// the index is 2, so higher levels reuse the last value.
		int upIndex = Mathf.Min(m_storeItem.PurchasedLevel(), m_upgradeValues.Length - 1);
		return m_upgradeValues[upIndex];
	}
	
	public abstract float GetDuration();
	
	// This powerup sprite should always be right-side up and should fall straight.
	public override void SetStartingVel(Vector3 vel, Vector3 angVel)
	{
		// Angular velocity is ignored so the sprite never spins.
		m_startingVel = vel;
	}
}
