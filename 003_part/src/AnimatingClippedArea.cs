/*
 * Clips a set of sprites, texts and progress bars to the rectangle of a hidden clipping sprite,
 * and animates a scroll that opens between two end pieces found by name on the grandparent. Update
 * watches the clipping sprite's position and scale and rebuilds the clip rectangle when they
 * change, so tweens that move or scale it keep the clipped items in step. For a timer scroll,
 * OnEnable resets the end pieces, shrinks the scroll by the tray timer in SetScale, then tweens
 * the end pieces and this object's x scale. OnDisable restores the values SetScale scaled.
 */
using UnityEngine;

public class AnimatingClippedArea : MonoBehaviour
{

	
	public GameObject[] m_itemsToClip;
	public PackedSprite m_clippingSprite;
	private Vector3 m_cachedPos;
	private Vector3 m_cachedScale;
	private Rect3D m_clipRect;
	public float m_animationSpeed;
	public float m_scrollScaleAmount;
	private float m_cachedScaleAmount;
	public Transform m_targetPos;
	public Transform m_startingPos;
	public bool m_isTimerScroll;
	private float m_scaleModifier;
	public float m_currentTrayTimer;
	public bool m_isActive;	
	public UIProgressBar m_progBar;
	public Vector3 m_offsetScrollBarValue;
	public float m_scrollBarDiff;
	private float m_originalScrollBarDiff;
	private float m_originalUIBarWidth = 40;
	private bool m_timerScrollAnimating = false;
	
	void awake () {
		
	}
	
	void Start () {
		
		// The clipping sprite only supplies the rectangle, so both the component and its renderer
		// are turned off to keep it from drawing over the clipped items.
		m_clippingSprite.enabled = false;
		m_clippingSprite.renderer.enabled = false;		
		// Caching the transform here lets Update call UpdateClipping only after the sprite has
		// moved or been rescaled.
		m_cachedPos = m_clippingSprite.transform.position;
		m_cachedScale = m_clippingSprite.transform.localScale;
		// OnEnable, which runs before Start, has already opened and scaled an active timer scroll.
		if(m_isTimerScroll && !m_isActive)
		{
			if(m_currentTrayTimer == 0.0f)
			{
				m_currentTrayTimer = 12.0f;
			}
			SetScale();
		}
		m_offsetScrollBarValue = Vector3.zero;
	}
	
	void Update () {
		
		if(m_cachedPos != m_clippingSprite.transform.position || (m_cachedScale != m_clippingSprite.transform.localScale) && this.gameObject.active)
		{
			m_cachedPos = m_clippingSprite.transform.position;
			m_cachedScale = m_clippingSprite.transform.localScale;
			UpdateClipping();
		}
	}
	
	/// <summary>
	/// Rebuilds the clip rectangle at once instead of waiting for Update to notice a transform
	/// change.
	/// </summary>
	void OnPanelEnable()
	{
		UpdateClipping();
	}
	
	void OnEnable()
	{		
		// The animating flag keeps a second enable from restarting the opening. Setting m_isActive
		// stops Start from running SetScale a second time.
		if(m_isTimerScroll && !m_timerScrollAnimating)
		{
			
			if(m_currentTrayTimer == 0.0f)
			{
				m_currentTrayTimer = 12.0f;
			}
			OpenTimerScroll();
			m_isActive = true;
		}
	}
	
	/// <summary>
	/// Shrinks the scroll in proportion to the tray timer but gives back a third of the lost width.
	/// For example, timer 6 gives 6/12 = 0.5, plus (1 - 0.5)/3 ≈ 0.167, so the modifier is ≈ 0.667,
	/// and a scale amount of 3 becomes 2. Timer 12 gives a modifier of 1 and no change. A zero
	/// timer counts as 12.
	/// </summary>
	void SetScale()
	{		
		if(m_currentTrayTimer == 0.0f)
		{
			m_currentTrayTimer = 12.0f;
		}
		
		// The originals are saved here so OnDisable can put them back. The scaled results go into
		// the same fields, so each call starts from the inspector values only when a disable ran
		// in between.
		m_originalScrollBarDiff = m_scrollBarDiff;
		if(m_progBar != null)
		{
			m_originalUIBarWidth = m_progBar.width;
		}
		
		m_cachedScaleAmount = m_scrollScaleAmount;
		m_scaleModifier = m_currentTrayTimer/12.0f;
		float amount = (1-m_scaleModifier)/3;
		m_scaleModifier = m_scaleModifier + amount;
		m_scrollScaleAmount = m_scaleModifier*m_scrollScaleAmount;
		foreach(GameObject  item in m_itemsToClip)
		{
			// Only the child named scroll_back is stretched; the other clipped items keep their
			// scale.
			if(item.name == "scroll_back")
			{
				item.transform.localScale= new Vector3(m_scrollScaleAmount,1.0f,1.0f);	
			}
		}
		//offset the offset scroller which is the bar on the scroll background
		m_scrollBarDiff = m_scrollBarDiff*m_scaleModifier;
		if(m_progBar != null)
		{
			m_progBar.width = m_progBar.width*m_scaleModifier;
		}
		// The offset starts at zero from Start or OnDisable and grows by the scaled bar
		// difference.
		m_offsetScrollBarValue = new Vector3(m_offsetScrollBarValue.x + m_scrollBarDiff, 0.0f, 0.0f);
		
		// Find returns null when the grandparent has no child with this name, and reading
		// .gameObject then throws.
		GameObject rightScroll = transform.parent.transform.parent.Find("scroll_right").gameObject;
		GameObject leftScroll = transform.parent.transform.parent.Find("scroll_left").gameObject;
		
		// The targets sit outside the end pieces by the offset, right to the right and left to the
		// left; OpenTimerScroll tweens the end pieces to them.
		m_targetPos.position = rightScroll.transform.position + m_offsetScrollBarValue;
		m_startingPos.position = leftScroll.transform.position - m_offsetScrollBarValue;
		
	}
	
	void OnDisable()
	{
		// Only SetScale writes m_cachedScaleAmount, so a zero value means the scroll was never
		// scaled and the current amount stays.
		if(m_cachedScaleAmount != 0.0f)
		{
			m_scrollScaleAmount = m_cachedScaleAmount;
		}
		m_isActive = false;
		if(m_progBar != null && m_isTimerScroll)
		{
			m_progBar.width = m_originalUIBarWidth;
		}	
		m_offsetScrollBarValue = Vector3.zero;
		m_scrollBarDiff = m_originalScrollBarDiff;
		m_timerScrollAnimating = false;
	}
	
	/// <summary>
	/// Moves the parent object, not this one, to the target over m_animationSpeed seconds. Ignoring
	/// timescale lets it run while time is paused.
	/// </summary>
	public void ScrollAnimationDown()
	{		
		UpdateClipping();
		GameObject go = transform.parent.gameObject;
		iTween.MoveTo(go, new SafeDictionary<string, object> {
			{"time", m_animationSpeed},
				{"easetype", iTween.EaseType.linear},
				{"ignoretimescale", true},
				{"position", m_targetPos.position}
		});
	}
	
	/// <summary>
	/// Same as ScrollAnimationDown, but returns the parent to the starting position.
	/// </summary>
	public void ScrollAnimationUp()
	{
		UpdateClipping();
		GameObject go = transform.parent.gameObject;
		iTween.MoveTo(go, new SafeDictionary<string, object> {
			{"time", m_animationSpeed},
				{"easetype", iTween.EaseType.linear},
				{"ignoretimescale", true},
				{"position", m_startingPos.position}
		});
	}
	
	public void UpdateClipping()
	{
		if(m_clippingSprite != null && this.gameObject.active)
		{
			// Vertices 0, 3 and 1 of the clipping sprite give the three corners passed to Rect3D.
			// The rectangle is then moved into world space with this object's matrix.
			Vector3[] verticies = m_clippingSprite.GetVertices();
			m_clipRect = new Rect3D(verticies[0], verticies[3], verticies[1]);
			m_clipRect.MultFast(transform.localToWorldMatrix);
			foreach(GameObject item in m_itemsToClip)
			{
				
				PackedSprite packSprite = item.GetComponent<PackedSprite>();
				if(packSprite != null)
				{
					packSprite.ClippingRect = m_clipRect;
				}
				SpriteText txtSprite = item.GetComponent<SpriteText>();
				if(txtSprite != null)
				{
					txtSprite.ClippingRect = m_clipRect;
				}
				UIProgressBar progressBar = item.GetComponent<UIProgressBar>();
				if(progressBar != null)
				{
					// Inactive progress bars are skipped and keep their old clip rectangle until a
					// call runs while they are active.
					if(progressBar.gameObject.active)
					{
						progressBar.ClippingRect = m_clipRect;
					}
				}			
			}
		}
	}
	
	/// <summary>
	/// Gives every opening the same closed layout: the end pieces at local x of 0.4 and -0.4, and
	/// the clipping sprite at unit scale, then reclips.
	/// </summary>
	public void ResetScrolls()
	{
		GameObject rightScroll = transform.parent.transform.parent.Find("scroll_right").gameObject;
		GameObject leftScroll = transform.parent.transform.parent.Find("scroll_left").gameObject;
		
		m_clippingSprite.transform.localScale = Vector3.one;
		
		rightScroll.transform.localPosition = new Vector3(0.4f,rightScroll.transform.localPosition.y,rightScroll.transform.localPosition.z);
		leftScroll.transform.localPosition = new Vector3(-0.4f,leftScroll.transform.localPosition.y,leftScroll.transform.localPosition.z);
		
		UpdateClipping();
	}
	
	public void OpenTimerScroll()
	{
		// Resetting first means SetScale's target positions are measured from the closed end
		// pieces.
		ResetScrolls();
		if(m_isTimerScroll)
		{
			SetScale();
		}
		
		GameObject rightScroll = transform.parent.transform.parent.Find("scroll_right").gameObject;
		GameObject leftScroll = transform.parent.transform.parent.Find("scroll_left").gameObject;
		
		iTween.MoveTo(rightScroll, new SafeDictionary<string, object> {
			{"time", m_animationSpeed},
				{"easetype", iTween.EaseType.linear},
				{"ignoretimescale", true},
				{"position", m_targetPos.position},
				{"oncomplete","FinishedTimerScroll"},
				{"oncompletetarget", this.gameObject}
		});
		// Cleared by the right cap's completion callback, or on disable, which loses that callback;
		// it stops OnEnable from restarting an opening that is still running.
		m_timerScrollAnimating = true;
		
		iTween.MoveTo(leftScroll, new SafeDictionary<string, object> {
			{"time", m_animationSpeed},
				{"easetype", iTween.EaseType.linear},
				{"ignoretimescale", true},
				{"position", m_startingPos.position}
		});
		
		// The x scale tweens with the same duration and easing as the end pieces, so the clipped
		// area widens as they separate.
		iTween.ScaleTo(this.gameObject, new SafeDictionary<string, object> {
			{"time", m_animationSpeed},
				{"easetype", iTween.EaseType.linear},
				{"ignoretimescale", true},
				{"x", m_scrollScaleAmount}
		});
	}
	
	/// <summary>
	/// Runs as the oncomplete target of the right end piece's tween.
	/// </summary>
	public void FinishedTimerScroll()
	{
		m_timerScrollAnimating = false;
	}
}
