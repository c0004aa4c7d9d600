using UnityEngine;

public class HUDFPS : MonoBehaviour {
	
	public SpriteText m_sprite;
	
	float m_avgDT = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(m_sprite.IsHidden())
			m_sprite.Hide(false);
		
		// A running average weighted over about 30 frames smooths the readout; starting at 0 makes
		// the first frame's value equal to deltaTime/30.
		m_avgDT = (m_avgDT*29 + Time.deltaTime)/30;
		int fps = (int)(1/m_avgDT);
		// Text is only set when the number changes.
		if(m_sprite.text!=fps.ToString())
			m_sprite.Text = fps.ToString();
	}
}
