using UnityEngine;

/// <summary>
/// Put on an animated object whose clip ends with the animation event AnimDone: each time it
/// fires, m_globalOnDoneDelegate is called. Several objects, or a looping clip, call it more than
/// once, so listeners remove themselves when they are done.
/// </summary>
public class JALVANEXAnimDoneDelegate : MonoBehaviour
{
	public delegate void OnDoneDelegate();

	public static OnDoneDelegate m_globalOnDoneDelegate;

	// Animation event at the end of the clip.
	void AnimDone()
	{
		if (m_globalOnDoneDelegate != null)
		{
			m_globalOnDoneDelegate();
		}
	}
}
