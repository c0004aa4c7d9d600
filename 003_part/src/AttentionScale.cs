using UnityEngine;

/// <summary>
/// Attention() bumps the object's scale up at once, then eases it back to its rest scale.
/// </summary>
public class AttentionScale : MonoBehaviour
{
	private const float kScaleAmount = 0.25f;	// the bump, as a fraction of the rest scale
	private const float kTime = 0.25f;			// seconds back to rest

	private Vector3 m_baseScale;
	private float m_timeLeft = 0.0f;

	public void Attention()
	{
		// The rest scale is taken when a bump starts from rest; a bump during a bump restarts it.
		if (m_timeLeft <= 0.0f)
		{
			m_baseScale = transform.localScale;
		}
		m_timeLeft = kTime;
		transform.localScale = m_baseScale * (1.0f + kScaleAmount);
	}

	void Update()
	{
		if (m_timeLeft <= 0.0f)
		{
			return;
		}
		m_timeLeft = Mathf.Max(0.0f, m_timeLeft - Time.deltaTime);
		transform.localScale = m_baseScale * (1.0f + kScaleAmount * m_timeLeft / kTime);
	}
}
