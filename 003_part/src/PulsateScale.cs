using UnityEngine;

/// <summary>
/// Pulses the object's scale around the scale it woke with while enabled. Disabling stops the
/// pulse where it is; callers set the scale they want back.
/// </summary>
public class PulsateScale : MonoBehaviour
{
	public bool m_bRealTime = false;		// pulse on real time, so it goes on while the game is paused
	public float m_scaleAmount = 0.1f;		// largest change, as a fraction of the base scale

	private const float kPulsesPerSecond = 1.0f;

	private Vector3 m_baseScale;

	void Awake()
	{
		m_baseScale = transform.localScale;
	}

	void Update()
	{
		float t = m_bRealTime ? JALVANEXTime.realtimeSinceStartup : Time.time;
		transform.localScale = m_baseScale * (1.0f + m_scaleAmount * Mathf.Sin(t * kPulsesPerSecond * 2.0f * Mathf.PI));
	}
}
