/*
 * Scales legacy particle emission by the current quality level, and hides the particle renderer
 * when the main camera is farther away vertically than that level's cull distance.
 */
using UnityEngine;

public class FXPerformanceModify : MonoBehaviour {
	
	/// <summary>
	/// Both arrays are indexed by quality level and need an entry for each level in use; level 2,
	/// for example, keeps half the emission and culls beyond 75.
	/// </summary>
	public float[] m_cullDistance = {30.0f, 50.0f, 75.0f, 100.0f, 200.0f, 1000.0f};
	public float[] m_emitPercentage = {0.25f, 0.25f, 0.5f, 0.75f, 1.0f, 1.0f};
	
	ParticleEmitter m_emitter;
	ParticleRenderer m_rend;
	int m_currLevel;
	
	float m_origEmitMin;
	float m_origEmitMax;
	
	// Use this for initialization
	void Start () {
		
		m_emitter = GetComponent<ParticleEmitter>();
		m_origEmitMin = m_emitter.minEmission;
		m_origEmitMax = m_emitter.maxEmission;
		m_rend = GetComponent<ParticleRenderer>();
		
		SetByQuality();
	}
	
	void SetByQuality()
	{
		int q = QualitySettings.GetQualityLevel();
		m_emitter.maxEmission = m_origEmitMax*m_emitPercentage[q];
		m_emitter.minEmission = m_origEmitMin*m_emitPercentage[q];
		m_currLevel = q;
	}
	
	// Update is called once per frame
	void Update () {
		int q = QualitySettings.GetQualityLevel();
		
		if(Camera.main==null)
			return;
		
		if(m_currLevel!=q)
			SetByQuality();
			
		if(Mathf.Abs(Camera.main.transform.position.y-transform.position.y)>m_cullDistance[q])
			m_rend.enabled = false;
		else
			m_rend.enabled = true;
	}
}
