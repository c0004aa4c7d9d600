/*
 * Copies m_progBarValue into the progress bar every frame, so inspector edits show at once.
 */
using UnityEngine;

public class UIProgBarTest : MonoBehaviour
{
	public UIProgressBar m_progBar;
	public float m_progBarValue;
	
	void Start ()
	{
	}
	
	void Update ()
	{
		m_progBar.Value = m_progBarValue;
	}
		
}
