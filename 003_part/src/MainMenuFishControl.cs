/*
 * Spawns menu fish in a loop: the first entry at start, then the next entry after the current
 * one's m_timeToNext seconds, wrapping to index 0 after the last.
 */
using UnityEngine;

public class MainMenuFishControl : MonoBehaviour
{
	public FishSpawn[] m_spawns;

	private float timer = 0.0f;

	private int which = 0;

	void Start()
	{
		Spawn( 0 );
	}
	
	void Update()
	{
		timer += Time.deltaTime;

		if ( timer > m_spawns[ which ].m_timeToNext )
		{
			timer = 0.0f;
			++which;
			if ( which >= m_spawns.Length )
				which = 0;
			Spawn( which );
		}
	}

	void Spawn( int idx )
	{
		GameObject.Instantiate( m_spawns[ idx ].m_fishPrefab, m_spawns[ idx ].m_spawnPoint.position, m_spawns[ idx ].m_spawnPoint.rotation );
	}

	[System.Serializable]
	public class FishSpawn
	{
		public GameObject m_fishPrefab;
		public Transform m_spawnPoint;
		public float m_timeToNext;
	}
}
