/*
 * Shows tutorial pages in a panel, drawing on two lists treated as one sequence with gameplay
 * pages first and master pages after. The door controller calls ChangeTutorial or
 * ChangeMasterTutorial to set the page shown while the doors are closed, and ShowMenuTutorial to
 * let the player browse with next, previous and back buttons. Paging dismisses the panel and swaps
 * the content when the dismissal ends, then Update brings the panel back in. Back or Escape asks
 * the doors to open.
 */
using UnityEngine;

public class Tutorials : MonoBehaviour
{
    [System.Serializable]
    public class TutorialDef
    {
        public LocalizedString text;
        public Texture2D image;
    }
    /// <summary>
    /// Example of the combined index: with 3 gameplay and 2 master pages, index 4 is
    /// m_masterTutorials[1].
    /// </summary>
    public TutorialDef[] m_tutorials;
    public TutorialDef[] m_masterTutorials;

    public SpriteText m_tutText;
    public SpriteText m_tutTextShadow;
    public SimpleSprite m_imageSprite;
    public UIButton m_nextButton;
    public UIButton m_prevButton;
    public UIButton m_backButton;
    public UIPanelManager m_panel;

    private int m_tutIdx = 0;

    // 0 nothing, 1 only next transition is up, 2 prev transition is up
    private int m_waitingTransition = 0;
    /// <summary>
    /// Stops repeated Back presses from requesting more door openings until ShowMenuTutorial resets
    /// it.
    /// </summary>
    private bool m_bClosing = false;

    public bool TutorialShowing
    {
        get
        {
            return (m_panel.CurrentPanel != null);
        }
    }
    
    void Start ()
    {
        m_nextButton.Hide(true);
        m_prevButton.Hide(true);
        m_backButton.Hide(true);

        // Registers itself so ScreenDoorControl can call it while closing and check
        // TutorialShowing.
        ScreenDoorControl.Instance.m_tutorial = this;
	}

    public void ShowMenuTutorial()
    {
        m_tutIdx = 0;
        SetupTutorial(0);
        m_panel.BringIn(0);
        m_backButton.Hide(false);
        m_nextButton.Hide(false);
        m_prevButton.Hide(true);
        m_bClosing = false;
    }
    
    public void Update()
    {
        // State 2 means the dismissal has finished and new content is set. The panel is brought in
        // once, the state moves to 3 so this does not repeat, and it returns to 0 when that
        // transition completes.
        if (m_waitingTransition == 2 && m_panel.CurrentPanel == null)
        {
            m_panel.BringIn(0);
            m_panel.CurrentPanel.AddTempTransitionDelegate(FullTransitionCompleteDelegate);
            m_waitingTransition++;
        }
        else if (m_panel.CurrentPanel != null && Input.GetKeyUp(KeyCode.Escape))
        {
            OnTutorialBack();
        }
    }

    void FullTransitionCompleteDelegate(UIPanelBase panel, EZTransition transition)
    {
        m_waitingTransition = 0;
    }

    void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition)
    {
        SetupTutorial(m_tutIdx);
        m_waitingTransition = 2;
    }

    void OnTutorialNext()
    {
        // don't put up next before done with last transition
        if (m_panel.CurrentPanel == null || m_waitingTransition > 0)
        {
            // Ignores clicks while a page change is under way or the panel is gone.
            return;
        }
        int totalCount = m_tutorials.Length + m_masterTutorials.Length;
        // Next is hidden on the last page, e.g. with 5 pages moving from 3 to 4 hides it, so
        // clicking never reaches the wrap.
        m_tutIdx = (m_tutIdx + 1) % totalCount;
        if (m_tutIdx >= totalCount - 1)
        {
            m_nextButton.Hide(true);
        }
        m_prevButton.Hide(false);
        m_waitingTransition = 1;
        m_panel.CurrentPanel.AddTempTransitionDelegate(TransitionCompleteDelegate);
        m_panel.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
    }

    void OnTutorialPrev()
    {
        // don't put up next before done with last transition
        if (m_panel.CurrentPanel == null || m_waitingTransition > 0)
        {
            return;
        }
        // Prev is hidden at index 0, so the buttons never take the index below zero.
        m_tutIdx = m_tutIdx - 1;
        if (m_tutIdx == 0)
        {
            m_prevButton.Hide(true);
        }
        m_nextButton.Hide(false);
        m_waitingTransition = 1;
        m_panel.CurrentPanel.AddTempTransitionDelegate(TransitionCompleteDelegate);
        m_panel.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
    }

    void OnTutorialBack()
    {
        if (m_bClosing)
        {
            return;
        }
        m_backButton.Hide(true);
        m_nextButton.Hide(true);
        m_prevButton.Hide(true);
        // Opening the doors dismisses this panel through ScreenDoorControl.
        ScreenDoorControl.Instance.Open();
        m_bClosing = true;
    }

    void SetupTutorial(int idx)
    {
        TutorialDef[] tutList = null;
        // Indexes at or past the gameplay count are shifted into the master list.
        if (idx >= m_tutorials.Length)
        {
            idx -= m_tutorials.Length;
            tutList = m_masterTutorials;
        }
        else
        {
            tutList = m_tutorials;
        }

        m_tutText.Text = tutList[idx].text.ToString();
        if (m_tutTextShadow != null)
        {
            m_tutTextShadow.Text = m_tutText.Text;
        }
        m_imageSprite.renderer.material.mainTexture = tutList[idx].image;
    }

    public void ChangeMasterTutorial()
    {
        // Shows master pages in order using a saved counter. Once all have been shown,
        // Random.Range's exclusive upper bound gives 0 to Length, and Length switches to a
        // gameplay page instead, e.g. 4 master pages make that a 1-in-5 chance.
        int lastTut = PlayerPrefs.GetInt("SC_LastMasterTutorial", 0);
        if (lastTut < m_masterTutorials.Length)
        {
            PlayerPrefs.SetInt("SC_LastMasterTutorial", lastTut + 1);
        }
        else
        {
            lastTut = Random.Range(0, m_masterTutorials.Length + 1);
            // % chance to change a master tut to a gameplay tut for diversity
            if (lastTut == m_masterTutorials.Length)
            {
                ChangeTutorial();
                return;
            }
        }

        SetupTutorial(m_tutorials.Length + lastTut);
    }

    // entirely random switch every X minutes
    public void ChangeTutorial()
    {
        // Same scheme for gameplay pages: first in saved order, then a random page from 0 to
        // Length - 1.
        int lastTut = PlayerPrefs.GetInt("SC_LastTutorial", 0);
        if (lastTut < m_tutorials.Length)
        {
            PlayerPrefs.SetInt("SC_LastTutorial", lastTut + 1);
        }
        else
        {
            lastTut = Random.Range(0, m_tutorials.Length);
        }

        SetupTutorial(lastTut);
    }
}
