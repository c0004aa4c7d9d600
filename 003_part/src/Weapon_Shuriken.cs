/*
 * Throws pooled shuriken objects from a fixed point near the game camera toward each touched
 * point. Start fills a static pool of m_maxShurikens instances, and every finger-down reuses the
 * next one in turn.
 */
using UnityEngine;

public class Weapon_Shuriken : WeaponBase
{
	public float m_initialVelocity = 5.0f;
	public GameObject m_shurikenPrefab;
	public int m_maxShurikens = 15;
	public Vector3 m_startingOffsetFromCamera;
	
	public AudioClip[] m_SliceSfxSelection;
	
	int m_shurikenIdx = 0;
	private Vector3 m_startingPos;
	
	static Weapon_ShurikenObject[] m_shurikens;

	public override void HandleFingerDown (Ray hitRay1, int touchIdx)
	{
		Weapon_ShurikenObject shuriken = m_shurikens[m_shurikenIdx];
		// Round-robin index: with 15 shurikens it runs 0 to 14 and back to 0, so the oldest
		// shuriken is thrown again.
		m_shurikenIdx = (m_shurikenIdx+1) % m_maxShurikens;
		// Walks along the touch ray by the camera's negated z. For example, a camera at z = -10
		// gives 10 units.
		Vector3 endingPos = hitRay1.origin + hitRay1.direction*-PlayerInput.Instance.m_gameCamera.transform.position.z;
		shuriken.Throw(m_startingPos, endingPos-m_startingPos, m_initialVelocity);
		
		if (!audio.isPlaying && OptionsHandler.m_bSfxOn && m_SliceSfxSelection.Length > 0)
		{
			audio.clip = m_SliceSfxSelection[Random.Range(0, m_SliceSfxSelection.Length)];
			audio.Play();
		}
	}
	
	public override void Start()
	{	
		base.Start();
		
		m_shurikens = new Weapon_ShurikenObject[m_maxShurikens];
		m_startingPos = PlayerInput.Instance.m_gameCamera.transform.position + m_startingOffsetFromCamera;
		for (int i = 0; i < m_maxShurikens; ++i )
		{
			GameObject shurikenObj = Instantiate(m_shurikenPrefab) as GameObject;
			shurikenObj.transform.position = m_startingPos;
			m_shurikens[i] = shurikenObj.GetComponent<Weapon_ShurikenObject>();
		}
	}
}
