/*
 * Fades a material color channel from m_from to m_to over m_animTime after m_delayTime, either on
 * this renderer or on every child renderer, then disables itself and can restore the colors saved
 * at Start. One countdown, m_currTime, drives both the delay and the fade.
 */
using UnityEngine;

public class AnimateMatColor : MonoBehaviour {

	public Color m_from = Color.white;
	public Color m_to = Color.white;
	public float m_animTime = 0.0f;
	float m_currTime;
	public float m_delayTime = 0.0f;
	public string m_colorChannel = "_Color";
	public bool m_bApplyToChildren = false;
	public bool m_bReturnToOriginal = false;

	Color[] m_origColors;
	Renderer[] m_renderers;

	// Use this for initialization
	void Start () {
		// The countdown covers delay plus fade; with delay 1 and anim 2 it starts at 3, and the
		// fade runs while it falls from 2 to 0.
		m_currTime = m_animTime+m_delayTime;

		if (!m_bApplyToChildren)
		{
			m_origColors = new Color[1];
			m_origColors[0] = renderer.material.GetColor(m_colorChannel);
		}
		else
		{
			m_renderers = GetComponentsInChildren<Renderer>();
			m_origColors = new Color[m_renderers.Length];
			for (int i = 0; i < m_renderers.Length; i++)
				m_origColors[i] = m_renderers[i].material.GetColor(m_colorChannel);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(m_currTime>0)
		{
			m_currTime -=Time.deltaTime;
			if(m_currTime<=0)
			{
				m_currTime = 0;
				enabled = false;

				if (m_bReturnToOriginal)
				{
					if (m_bApplyToChildren)
					{
						for (int i = 0; i < m_renderers.Length; i++)
						{
							if (m_renderers[i] != null)
								m_renderers[i].material.SetColor(m_colorChannel, m_origColors[i]);
						}
					}
					else
					{
						if (renderer != null)
							renderer.material.SetColor(m_colorChannel, m_origColors[0]);
					}
				}
			}
			else if(m_currTime<=m_animTime)
			{
				if (m_bApplyToChildren)
				{
					foreach (Renderer r in m_renderers)
					{
						if (r != null)
							r.material.SetColor(m_colorChannel, Color.Lerp(m_to, m_from, m_currTime / m_animTime));
					}
				}
				else
				{
					if(renderer!=null)
						renderer.material.SetColor(m_colorChannel, Color.Lerp(m_to, m_from, m_currTime/m_animTime));
				}
			}
		}
	}
}
