/*
 * Cycles a background through a list of textures, each held until its own time threshold. Each
 * layer is drawn as a left and right half. BG1 is the pair in front and BG2 the pair behind. A
 * switch loads the new texture onto BG2 and slides BG1's halves apart to reveal it. On completion
 * BG1 takes the texture, snaps back and BG2 hides. OverrideSpecialDoors runs the slide the other
 * way for a texture passed in, and Update starts timed switches while no special mode is active.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

public class BGManager : MonoSingleton<BGManager>
{
	public GameObject m_BG1Left;
	public GameObject m_BG1Right;
	public GameObject m_BG2Left;
	public GameObject m_BG2Right;
	
	/// <summary>
	/// Indexed by m_current; each entry pairs a texture with the threshold that Update compares
	/// against m_timer.
	/// </summary>
	public BGManager.BGDef[] m_bgTextures;
	
	public float m_moveByX;
	public float m_moveByTime;
	
	private int m_current;
	private float m_timer;
	
	private Vector3 m_BG1PosLeft;
	private Vector3 m_BG1PosRight;
	
	private bool m_bTransitioning;
	
	void Start()
	{
		// Home positions of the BG1 halves, used to snap them back after a slide.
		m_BG1PosLeft = m_BG1Left.transform.position;
		m_BG1PosRight = m_BG1Right.transform.position;
		m_BG2Left.active = false;
		m_BG2Right.active = false;
	}
	
	void OnNewBGComplete()
	{
		// m_current still indexes the texture that SwitchToCurrent put on BG2, so BG1 takes the
		// same texture before the index advances.
		Texture2D newBG = m_bgTextures[m_current].m_texture;
		iTween.Stop(m_BG1Left);
		iTween.Stop(m_BG1Right);
		m_BG1Left.renderer.material.mainTexture = newBG;
		m_BG1Right.renderer.material.mainTexture = newBG;
		// Each half shows half the texture width; for example, a 1024×512 texture gives two
		// 512×512 halves.
		m_BG1Left.GetComponent<SimpleSprite>().SetPixelDimensions(newBG.width/2, newBG.height);
		m_BG1Right.GetComponent<SimpleSprite>().SetPixelDimensions(newBG.width/2, newBG.height);
		m_BG1Left.transform.position = m_BG1PosLeft;
		m_BG1Right.transform.position = m_BG1PosRight;
		// Moving past the last entry leaves m_current out of range, so Update starts no further
		// switches; SwitchToCurrent clamps it if called directly.
		++m_current;
		m_bTransitioning = false;
		m_BG2Left.active = false;
		m_BG2Right.active = false;
	}
	
	/// <summary>
	/// The override texture is already on BG1, so only the transition flag and BG2 need resetting.
	/// </summary>
	void OnOverrideBGComplete()
	{
		m_bTransitioning = false;
		m_BG2Left.active = false;
		m_BG2Right.active = false;
	}
	
	public void OverrideSpecialDoors(Texture2D tex)
	{
		// The shown texture moves to BG2 and BG1 takes the new one. BG1 starts pushed open by
		// m_moveByX and slides closed over it, so the halves close onto the new image.
		Texture current = m_BG1Left.renderer.material.mainTexture;
		m_BG2Left.renderer.material.mainTexture = current;
		m_BG2Right.renderer.material.mainTexture = current;
		m_BG2Left.GetComponent<SimpleSprite>().SetPixelDimensions(current.width/2, current.height);
		m_BG2Right.GetComponent<SimpleSprite>().SetPixelDimensions(current.width/2, current.height);
		
		m_BG1Left.renderer.material.mainTexture = tex;
		m_BG1Right.renderer.material.mainTexture = tex;
		m_BG1Left.GetComponent<SimpleSprite>().SetPixelDimensions(tex.width/2, tex.height);
		m_BG1Right.GetComponent<SimpleSprite>().SetPixelDimensions(tex.width/2, tex.height);
		Vector3 opened = m_BG1PosLeft;
		opened.x -= m_moveByX;
		m_BG1Left.transform.position = opened;
		opened = m_BG1PosRight;
		opened.x += m_moveByX;
		m_BG1Right.transform.position = opened;
		m_BG2Left.active = true;
		m_BG2Right.active = true;
		iTween.MoveTo(m_BG1Left, iTween.Hash("position", m_BG1PosLeft, "time", m_moveByTime, "space", Space.World,
											 "easeType", iTween.EaseType.easeInOutCubic, "ignoretimescale", true,
											 "oncomplete", "OnOverrideBGComplete", "oncompletetarget", gameObject));
		iTween.MoveTo(m_BG1Right, iTween.Hash("position", m_BG1PosRight, "time", m_moveByTime, "space", Space.World,
											  "easeType", iTween.EaseType.easeInOutCubic, "ignoretimescale", true));
		m_bTransitioning = true;
		// The next switch reuses the lowered index and OnNewBGComplete raises it again. With
		// m_current at 2 after texture 1 was shown, this sets 1, so the next switch brings texture
		// 1 back and restores 2.
		m_current--;		
	}
	
	public void SwitchToCurrent(bool bRealtime)
	{
		// Keeps the index valid: with 4 entries, 5 becomes 3 and -1 becomes 0.
		if(m_current >= m_bgTextures.Length)
			m_current = m_bgTextures.Length - 1;
		else if(m_current < 0)
			m_current = 0;
		m_BG2Left.active = true;
		m_BG2Right.active = true;
		Texture2D newBG = m_bgTextures[m_current].m_texture;
		m_BG2Left.renderer.material.mainTexture = newBG;
		m_BG2Right.renderer.material.mainTexture = newBG;
		m_BG2Left.GetComponent<SimpleSprite>().SetPixelDimensions(newBG.width/2, newBG.height);
		m_BG2Right.GetComponent<SimpleSprite>().SetPixelDimensions(newBG.width/2, newBG.height);
		// Only the left half's tween carries the completion callback; both halves share time and
		// easing, so they finish together. Update passes false, so timed switches follow the
		// timescale.
		iTween.MoveBy(m_BG1Left, iTween.Hash("amount", new Vector3(-m_moveByX, 0, 0), "time", m_moveByTime, "space", Space.World, 
											 "easeType", iTween.EaseType.easeInOutCubic, "ignoretimescale", bRealtime,
											 "oncomplete", "OnNewBGComplete", "oncompletetarget", gameObject));
		iTween.MoveBy(m_BG1Right, iTween.Hash("amount", new Vector3(m_moveByX, 0, 0), "time", m_moveByTime, "space", Space.World, 
											  "easeType", iTween.EaseType.easeInOutCubic, "ignoretimescale", bRealtime));
		m_bTransitioning = true;
	}

	void Update()
	{		
		GameManager gameMgr = GameManager.Instance;

		// While a special mode is active the timer does not advance and no switch starts.
		if(SpecialModeBase.m_activeMode != null)
		{
			
		}
		else if (m_current >= 0 && m_current < m_bgTextures.Length && !m_bTransitioning && !gameMgr.GameOver)
		{
			m_timer += Time.deltaTime;
			if (m_timer > m_bgTextures[m_current].m_time)
			{
				SwitchToCurrent(false);
			}
		}
	}

	/// <summary>
	/// Serializable so Unity's inspector can fill in the array of entries.
	/// </summary>
	[Serializable]
	public class BGDef
	{
		public float m_time;
		public Texture2D m_texture;
	}
}
