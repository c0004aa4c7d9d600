/*
 * Routes the Escape key, which is Android's back button, to the most recently enabled object:
 * enabling inserts its GameObject at the front of a shared static list, and disabling removes it.
 * Only the front entry reacts, either by tapping its assigned button or by asking its parent's
 * panel manager to dismiss or move back.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidBackButtonEnabler : MonoBehaviour 
{
	private static List<GameObject> ms_activeObjects = new List<GameObject>();
	
    public bool m_useDismiss;
    /// <summary>
    /// Shared by every instance; clearing it blocks panel navigation but not the button tap.
    /// </summary>
    public static bool backEnabled = true;
    public UIButton m_buttonToPress;

	void Start () 
	{
	}
	
	void Update ()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
        {
			// With two instances enabled, only the later-enabled one handles the press.
			if (ms_activeObjects.Count > 0 && ms_activeObjects[0] == this.gameObject)
			{
	            if (m_buttonToPress != null)
	            {
	                POINTER_INFO pointerInfo = new POINTER_INFO();
	                pointerInfo.evt = POINTER_INFO.INPUT_EVENT.TAP;
	                m_buttonToPress.OnInput(ref pointerInfo);
	            }
	            else if (transform != null && transform.parent != null)
	            {
	                UIPanelManager manager = transform.parent.GetComponent<UIPanelManager>();
	                // Navigation is skipped while the current panel is transitioning.
	                if (manager != null && !manager.CurrentPanel.IsTransitioning && backEnabled)
	                {
	                    if (m_useDismiss)
	                        manager.Dismiss();
	                    else
	                        manager.MoveBack();
	                }
	            }
			}
        }
	}

    public void OnEnable()
    {
		if ( ms_activeObjects.Contains( this.gameObject ) )
		{
			Debug.LogWarning("whoh");
			return;
		}
		
		// The duplicate check above keeps each GameObject in the list at most once.
		ms_activeObjects.Insert(0, this.gameObject);
    }

    public void OnDisable()
    {
		if (ms_activeObjects.Contains( this.gameObject ))
			ms_activeObjects.Remove(this.gameObject);
    }
}
