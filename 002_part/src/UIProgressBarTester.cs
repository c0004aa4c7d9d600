/*
 * Pushes an inspector-editable value into a progress bar every frame.
 */
using UnityEngine;

public class UIProgressBarTester : MonoBehaviour {

    public float value;
    public UIProgressBar m_progressBar;
  
	void Start () {
       
	}
	
	void Update () {
        // m_progressBar must be assigned before the first Update.
        m_progressBar.Value = value;
	}
}
