/*
 * Slides a back button, and an optional second button, into view after a panel transition.
 * OnPanelEnable first snaps both buttons to the start position (250, -85). It then registers
 * TransitionCompleteDelegate on a panel that will finish a transition, or, for a store panel
 * already marked as in store, tweens the buttons at once. The Android back button is disabled
 * while the buttons move. TweenFinished, reached through iTween's oncomplete, turns back handling
 * on again and clears m_isAlreadyInStore.
 */
using UnityEngine;

public class UIPanelEnableElements : MonoBehaviour
{
	public GameObject m_backButton;
	public GameObject m_2ndButton;
	public UIPanelManager m_panelMgr;
    public bool m_isStorePanel = false;
	
	/// <summary>
	/// Nothing here sets this to true. When it is true, the store panel tweens the buttons at once
	/// instead of waiting for a transition, and TweenFinished clears it.
	/// </summary>
	[HideInInspector] public bool m_isAlreadyInStore = false;

	void Start () 
	{
	
	}

	void Update () 
	{
	}

	public void OnPanelEnable()
	{
		//move those buttons to their start position
		if ( m_backButton != null ) {
			m_backButton.transform.localPosition = new Vector3( 250, -85, m_backButton.transform.localPosition.z );
		}
		if ( m_2ndButton != null ) {
			m_2ndButton.transform.localPosition = new Vector3( 250, -85, m_2ndButton.transform.localPosition.z );
		}
		
        if (!m_isStorePanel)
        {
            // If this manager's panel is still moving, the delegate waits on it. Otherwise it
            // waits on the current panel of the UIPanelManager two levels above m_panelMgr, which
            // must exist.
            if (m_panelMgr.CurrentPanel.IsTransitioning)
		    {
			    //the transition is still going, add a delegate to wait for it
			    m_panelMgr.CurrentPanel.AddTempTransitionDelegate(this.TransitionCompleteDelegate);
		    }
		    else
		    {
		    	UIPanelManager tempPanelMgr  = m_panelMgr.transform.parent.parent.GetComponent<UIPanelManager>();
			    tempPanelMgr.CurrentPanel.AddTempTransitionDelegate(this.TransitionCompleteDelegate);
		    }
        }
        //this is for the store panel
		if (m_isStorePanel)
		{
			if (m_isAlreadyInStore==false)
			{
        		m_panelMgr.CurrentPanel.AddTempTransitionDelegate(this.TransitionCompleteDelegate);
			}
			else
			{
				BringInButtonsImmediately();
			}
        }
	}
	
	/// <summary>
	/// With a second button, the back button goes to x -41.7 and the second to x 46.5; without one,
	/// the back button goes to x 0. The back tween ends at 0.05 + 0.4 = 0.45 s and the second at
	/// 0.2 + 0.4 = 0.6 s. The oncomplete callback is therefore put on whichever tween ends last.
	/// </summary>
	public void TransitionCompleteDelegate( UIPanelBase panelBase, EZTransition eztransition )
	{
		//deal with the buttons
		if ( m_backButton != null ) 
		{
			m_backButton.transform.localPosition = new Vector3( 250, -85, m_backButton.transform.localPosition.z );
			
			SafeDictionary<string,object> backButtonTweenArgs = new SafeDictionary<string, object>();
			SafeDictionary<string,object> secondButtonTweenArgs = new SafeDictionary<string, object>();
			
			backButtonTweenArgs.Add( "time", 0.4f );
			backButtonTweenArgs.Add( "easetype", iTween.EaseType.easeInOutCubic );

			// Unity's bool conversion here is false for a null or destroyed object.
			if (m_2ndButton)
			{
				backButtonTweenArgs.Add( "x", -41.7f );
			}
			else
			{
				backButtonTweenArgs.Add( "x", 0f );				
			}
			backButtonTweenArgs.Add( "delay", 0.05f );
			
			if ( m_2ndButton != null ) 
			{
				m_2ndButton.transform.localPosition = new Vector3( 250, -85, m_2ndButton.transform.localPosition.z );
				secondButtonTweenArgs.Add( "time", 0.4f );
				secondButtonTweenArgs.Add( "easetype", iTween.EaseType.easeInOutCubic );
				secondButtonTweenArgs.Add( "x", 46.5f );
				secondButtonTweenArgs.Add( "delay", 0.2f );
				secondButtonTweenArgs.Add( "oncomplete", "TweenFinished" );
				secondButtonTweenArgs.Add( "oncompletetarget", this.gameObject );
			}
			else
			{
				backButtonTweenArgs.Add( "oncomplete", "TweenFinished" );
				backButtonTweenArgs.Add( "oncompletetarget", this.gameObject );
			}
			iTween.MoveTo( m_backButton, backButtonTweenArgs );
			if ( m_2ndButton != null ) 
			{
				iTween.MoveTo( m_2ndButton, secondButtonTweenArgs );
			}
		}
		// When m_backButton is null no tween runs, so nothing in this class sets backEnabled back
		// to true.
		AndroidBackButtonEnabler.backEnabled = false;
	}
	
	/// <summary>
	/// Same tweens as TransitionCompleteDelegate, called directly with delays of 0.1 s and 0.3 s
	/// instead of 0.05 s and 0.2 s.
	/// </summary>
	public void BringInButtonsImmediately()
	{
		//deal with the buttons
		if ( m_backButton != null ) 
		{
			m_backButton.transform.localPosition = new Vector3( 250, -85, m_backButton.transform.localPosition.z );
			
			SafeDictionary<string,object> backButtonTweenArgs = new SafeDictionary<string, object>();
			SafeDictionary<string,object> secondButtonTweenArgs = new SafeDictionary<string, object>();
			
			backButtonTweenArgs.Add( "time", 0.4f );
			backButtonTweenArgs.Add( "easetype", iTween.EaseType.easeInOutCubic );

			if (m_2ndButton)
			{
				backButtonTweenArgs.Add( "x", -41.7f );
			}
			else
			{
				backButtonTweenArgs.Add( "x", 0f );				
			}
			backButtonTweenArgs.Add( "delay", 0.1f );
			
			if ( m_2ndButton != null ) 
			{
				m_2ndButton.transform.localPosition = new Vector3( 250, -85, m_2ndButton.transform.localPosition.z );
				secondButtonTweenArgs.Add( "time", 0.4f );
				secondButtonTweenArgs.Add( "easetype", iTween.EaseType.easeInOutCubic );
				secondButtonTweenArgs.Add( "x", 46.5f );
				secondButtonTweenArgs.Add( "delay", 0.3f );
				secondButtonTweenArgs.Add( "oncomplete", "TweenFinished" );
				secondButtonTweenArgs.Add( "oncompletetarget", this.gameObject );
			}
			else
			{
				backButtonTweenArgs.Add( "oncomplete", "TweenFinished" );
				backButtonTweenArgs.Add( "oncompletetarget", this.gameObject );
			}
			iTween.MoveTo( m_backButton, backButtonTweenArgs );
			if ( m_2ndButton != null ) 
			{
				iTween.MoveTo( m_2ndButton, secondButtonTweenArgs );
			}
		}
		AndroidBackButtonEnabler.backEnabled = false;
	}
	
	/// <summary>
	/// iTween calls this by name on this.gameObject through oncomplete, so renaming it stops the
	/// callback.
	/// </summary>
	public void TweenFinished()
	{
		AndroidBackButtonEnabler.backEnabled = true;
		m_isAlreadyInStore = false;		
	}
}
