/*
 * Rotten fish that spoil the active tray and start slow motion when sliced, unless the freeze
 * powerup has frozen them, in which case they shatter instead. Each fish keeps one particle effect
 * in m_fxInstance: StartFX creates the rotten or frozen effect according to m_bIsFrozen, Freeze
 * swaps it, and DetachFX lets it fade out on its own.
 */
using UnityEngine;

public class FishRotten : Fish
{
	public float m_slowMoScale = 0.05f;
	public float m_slowMoTime = 2.0f;
	public float m_slowMoChangeRate = 3.0f;
	public GameObject m_rottenFX = null;
	public GameObject m_frozenFX = null;
	public Fish_Powerup m_freezeRottenFishPowerup = null;
	public GameObject m_frozenSmashFX = null;
	public Texture2D m_frozenTex = null;

	private GameObject m_fxInstance;
	private bool m_bIsFrozen = false;
	
	public bool IsFrozen {
		get { return m_bIsFrozen; }
	}
	
	override public void Start()
	{
		m_bDropsCoins = false;
		m_bCoinTrailAllowed = false;
		base.Start();

		// We already started the FX if we're being chopped.
		if (transform.parent == null)
		{
			// Freeze runs while m_fxInstance is still null, so it only swaps the texture, and
			// StartFX then creates the frozen effect.
			if (MonoSingleton<PowerupsManager>.Instance.IsPowerupActive(m_freezeRottenFishPowerup))
			{
				Freeze();
			}
			
			StartFX();
		}
	}
	
	public void Freeze()
	{
		m_bIsFrozen = true;
		// Expects a child named rotten_fish with a Renderer, whose main texture is replaced to
		// give the frozen look.
		Transform tran = transform.FindChild("rotten_fish");
		
		tran.GetComponent<Renderer>().material.mainTexture = m_frozenTex;
		
		if ( m_fxInstance != null )
		{
			ParticleEmitter[] particles = m_fxInstance.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter ps in particles)
			{
				ps.emit = false;
			}
			
			// The old effect is unparented and kept alive, and StartFX overwrites the reference
			// with a frozen effect because m_bIsFrozen is already set.
			m_fxInstance.transform.parent = null;
			m_fxInstance.AddComponent<FXKeepAliveWithSound>();
			StartFX();
		}
	}
	
	private void StartFX()
	{
		if(m_bIsFrozen)
			m_fxInstance = Object.Instantiate(m_frozenFX) as GameObject;
		else
			m_fxInstance = Object.Instantiate(m_rottenFX) as GameObject;
		m_fxInstance.transform.parent = transform;
		m_fxInstance.transform.localPosition = Vector3.zero;
	}
	
	private void DetachFX()
	{
		if ( m_fxInstance != null )
		{
			m_fxInstance.transform.parent = null;
			
			ParticleEmitter[] particles = m_fxInstance.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter ps in particles)
			{
				ps.emit = false;
			}
			
			// Removed one second after emission stops, with its sound faded over the same second.
			m_fxInstance.AddComponent<SelfDestruct>().m_deathTime = 1.0f;
			m_fxInstance.AddComponent<SFXFadeOut>().m_fadeTime = 1.0f;
		}
	}
	
	void OnDisable()
	{
		DetachFX();
	}
	
	override public void SlicedAt(Vector3 point, Vector3 sliceVec)
	{
		if( m_bRecentlyChopped || m_halves == null || m_halves.Length == 0 )
		{
			return;
		}

		if ( m_fxInstance != null )
		{
			DetachFX();
		}

		// Frozen fish count toward the frozen achievements, spawn the smash effect and are
		// destroyed without base.SlicedAt, so no halves appear and the tray is not spoiled.
		if(m_bIsFrozen)
		{
			SushiChop_GameInfo.Achievement_1Frozen.SetValue(1);
			SushiChop_GameInfo.Achievement_30Frozen.Add(1);
			Object.Instantiate(m_frozenSmashFX, transform.position, transform.rotation);
            Object.Destroy(gameObject);
		}
		else
		{
			Tray tray = GameManager.Instance.m_activeTray;
			if (tray != null)
				tray.Spoil();
			
			// If we're actually playing, count rottens.
			if (GameManager.Instance.m_ruleMgr.GetLeaderboardID() > 0)
			{
		         SushiChop_GameInfo.Achievement_20Rotten.Add(1);
			}
			SushiChop_GameInfo.Achievement_1Rotten.SetValue(1);
			SushiChop_GameInfo.Achievement_30Rotten.Add(1);
	
			// A scale of exactly 1.0 means no slow motion.
			if (m_slowMoScale != 1.0f)
				GameManager.Instance.StartCoroutine(JALVANEXTime.SlowMo(m_slowMoScale, m_slowMoChangeRate, m_slowMoTime, false));
	
			if ( m_halves != null )
			{
				foreach ( Transform half in m_halves )
				{
					FishRotten halfFish = half.GetComponent<FishRotten>();
					
					// Halves that lack their own rotten effect inherit this one and start it.
					if ( halfFish != null && halfFish.m_rottenFX == null )
					{
						halfFish.m_rottenFX = m_rottenFX;
						halfFish.StartFX();
					}
				}
			}
	
			base.SlicedAt(point, sliceVec);
		}
	}
}
