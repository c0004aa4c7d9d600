using UnityEngine;

/// <summary>
/// Destroys its object m_deathTime seconds of game time after it starts.
/// </summary>
public class SelfDestruct : MonoBehaviour
{
	public float m_deathTime = 1.0f;

	// Start, not Awake, so the time set right after AddComponent is the one used.
	void Start()
	{
		Destroy(gameObject, m_deathTime);
	}
}
