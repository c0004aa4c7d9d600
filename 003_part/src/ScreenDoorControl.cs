/*
 * Drives two door objects that cover the screen between scenes. They start closed; opening slides
 * them apart by m_moveByX and closing returns them to the positions saved in Start. Closing sets
 * the time scale to 0 and blocks UI input, and every tween ignores the time scale so it still
 * runs. Open and OpenDelayed only set fields, and Update turns them into an actual open after any
 * delay and once the tutorial panel has been up for m_tutorialMinTime. A one-shot completion
 * delegate runs when a transition finishes.
 */
using UnityEngine;

public class ScreenDoorControl : MonoSingleton<ScreenDoorControl>
{
    public AudioClip m_doorSfx;
    public GameObject m_doorLeft;
    public GameObject m_doorRight;
    public UIPanelManager m_tutorialPanelMgr;
    // so there can be a delay noticing time isn't 0 in facebook ad stuff?
    public float m_tutorialMinTime = 1.25f;

    
    public float m_moveByX = 2.5f;
    public float m_moveByTime = 1f;

    public delegate void DoorCompleteDelegate();
    /// <summary>
    /// Called once and then cleared at the end of a transition, so handlers must be added again for
    /// each close or open.
    /// </summary>
    public DoorCompleteDelegate m_completeDelegate;

    public Tutorials m_tutorial;   // so we can call after door transition
    /// <summary>
    /// Runs after the doors finish opening and is then cleared.
    /// </summary>
    private DoorCompleteDelegate m_tutorialMenuDoneDelegate;

    /// <summary>
    /// Captured in Start while the doors are closed; every close moves back to these positions.
    /// </summary>
    private Vector3 m_doorLeftPos;
    private Vector3 m_doorRightPos;

    public bool IsClosed { get ; private set; }

    protected override void Awake()
    {
        // A non-null instance before base.Awake means another door object registered first; the
        // error is logged and base.Awake runs regardless.
        if (MonoSingleton<ScreenDoorControl>.Instance != null)
        {
            Debug.LogError("SCREENDOOR: one already exists, trying to make another?!");
        }
        base.Awake();
    }
    
    void Start ()
    {
        // Keeps the doors across level loads so they can cover the scene change.
        DontDestroyOnLoad(gameObject);
        m_doorLeftPos = m_doorLeft.transform.position;
        m_doorRightPos = m_doorRight.transform.position;
    }

    // so it can get delay seconds at app start and open itself after again one INSTANT
    float m_openDelay = 0f;

    // so open doesn't momentarily happen if requested while tutorial is on
    bool m_bOpenRequested = false;
    float m_lastRealTime = 0f;
    float m_tutorialStartTime;

    void Update()
    {
        MobileDeviceUtil.CheckOrientation();

        // for facebook stuff, time can either be sped over by enough frames
        // or stuttered by time being 0 leaving this stuck, so use fixedupdate and eliminate spikes
        float timeSinceLast = JALVANEXTime.realtimeSinceStartup - m_lastRealTime;
        // Caps each frame's step at 1/60 s, so a 0.5 s spike counts as about 0.0167 s and a 1 s
        // delay needs at least 60 frames.
        float timeToUse = Mathf.Min(timeSinceLast, 0.016666668f);   // 60fps
        m_lastRealTime = JALVANEXTime.realtimeSinceStartup;

        if (m_openDelay > 0)
        {
            // When the countdown crosses zero the open is flagged; a delay of zero or less never
            // triggers it here.
            m_openDelay -= timeToUse;
            if (m_openDelay <= 0)
            {
                m_bOpenRequested = true;
            }
        }

        if (m_bOpenRequested)
        {
            // I added 1.25s min, time, everything else was random guessing.
            if (m_tutorial.TutorialShowing && JALVANEXTime.realtimeSinceStartup - m_tutorialStartTime < m_tutorialMinTime)
            {
                // The request stays set, so this check repeats each frame until the tutorial has
                // been up long enough or has gone.
                return;
            }
            OpenImpl();            
        }
    }

    void iTweenOnComplete()
    {
        UIManager.BlockAllBut(null, false);
        
        if (m_completeDelegate != null)
        {
            // The delegate is copied and cleared before it is called, so a handler can register a
            // new completion for the next transition without losing it.
            DoorCompleteDelegate a = m_completeDelegate;
            m_completeDelegate = null;
            a();
        }
    }

    void OpenOnComplete()
    {
        IsClosed = false;
        iTweenOnComplete();

        // show tutorial menus
        if (m_tutorialMenuDoneDelegate != null)
        {
            // Fires after the general completion, once the doors are fully open.
            m_tutorialMenuDoneDelegate();
        }
        m_tutorialMenuDoneDelegate = null;
    }
    
    public void OpenDelayed(float delay)
    {
        m_openDelay = delay;
    }

    public void Open()
    {
        m_bOpenRequested = true;
    }
    
    // call at earliest possible for seamless
    private void OpenImpl()
    {
        // Clears the request first so Update opens only once. The time scale goes back to 1 and
        // the tutorial panel is dismissed as the doors part.
        AdManager.NotifyLoadingScreenDone();
        
        m_bOpenRequested = false;
        Time.timeScale = 1.0f;
        m_tutorialPanelMgr.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
        if (OptionsHandler.m_bSfxOn)
        {
            audio.PlayOneShot(m_doorSfx);
        }
        // Only the left door's tween has a completion callback, so OpenOnComplete runs once per
        // open.
        iTween.MoveBy(m_doorLeft, iTween.Hash("amount", new Vector3(m_moveByX, 0.0f, 0.0f),
            "time", m_moveByTime, "space", Space.World,
            "ignoretimescale", true, "easeType", iTween.EaseType.easeInOutCubic,
            "oncomplete", "OpenOnComplete", "oncompletetarget", gameObject));
        iTween.MoveBy(m_doorRight, iTween.Hash("amount", new Vector3(-m_moveByX, 0.0f, 0.0f),
            "time", m_moveByTime, "space", Space.World,
            "ignoretimescale", true, "easeType", iTween.EaseType.easeInOutCubic));
    }

    /// <summary>
    /// Hooked onto the tutorial panel's transition, so after Close the completion delegate waits
    /// until that panel has come in.
    /// </summary>
    public void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition)
    {
        iTweenOnComplete();
    }

    void iTweenCloseOnComplete()
    {
        UIManager.BlockAllBut(null, false);
        
        m_tutorialPanelMgr.BringIn("tutorial");
        m_tutorialPanelMgr.CurrentPanel.AddTempTransitionDelegate(TransitionCompleteDelegate);
        // Starts the clock that Update uses for the tutorial minimum-time check.
        m_tutorialStartTime = JALVANEXTime.realtimeSinceStartup;
        
        if (Application.loadedLevelName != "Splash")
        {
            AdManager.NotifyLoadingScreen();
        }
    }

    void ShowTutorialMenusDelegate()
    {
        m_tutorial.ShowMenuTutorial();
        m_tutorialStartTime = JALVANEXTime.realtimeSinceStartup;
        m_completeDelegate -= ShowTutorialMenusDelegate;
    }

    // dismiss with notification
    public void CloseWithTutorialMenu(DoorCompleteDelegate MenuDoneDelegate)
    {        
        // The tutorial pages come up once the doors have closed; the callback runs when the doors
        // open again after the player leaves the tutorial.
        m_completeDelegate += ShowTutorialMenusDelegate;
        // The ShowTutorialMenusDelegate added above runs from iTweenOnComplete when
        // CloseNoTutorial's tween finishes.
        m_tutorialMenuDoneDelegate = MenuDoneDelegate;
        CloseNoTutorial();
    }

    // dismiss only
    public void CloseNoTutorial()
    {
        // No tutorial page is brought in here; the completion delegate runs as soon as the doors
        // have closed.
        Time.timeScale = 0;
        UIManager.BlockAllBut(null, true);
        
        IsClosed = true;
        if (OptionsHandler.m_bSfxOn)
        {
            audio.PlayOneShot(m_doorSfx);
        }
        iTween.MoveTo(m_doorLeft, iTween.Hash("position", m_doorLeftPos,
            "time", m_moveByTime, "space", Space.World,
            "ignoretimescale", true, "easeType", iTween.EaseType.easeInOutCubic,
            "oncomplete", "iTweenOnComplete", "oncompletetarget", gameObject));
        iTween.MoveTo(m_doorRight, iTween.Hash("position", m_doorRightPos,
            "time", m_moveByTime, "space", Space.World,
            "ignoretimescale", true, "easeType", iTween.EaseType.easeInOutCubic));
    }

    public void Close(bool bMaster)
    {
        Time.timeScale = 0;
        UIManager.BlockAllBut(null, true);
        
        IsClosed = true;

        // Picks master or gameplay tutorial content before the doors close; iTweenCloseOnComplete
        // then brings in the panel.
        if (bMaster)
        {
            m_tutorial.ChangeMasterTutorial();
        }
        else
        {
            m_tutorial.ChangeTutorial();
        }
        
        if (OptionsHandler.m_bSfxOn)
        {
            audio.PlayOneShot(m_doorSfx);
        }
        iTween.MoveTo(m_doorLeft, iTween.Hash("position", m_doorLeftPos,
            "time", m_moveByTime, "space", Space.World,
            "ignoretimescale", true, "easeType", iTween.EaseType.easeInOutCubic,
            "oncomplete", "iTweenCloseOnComplete", "oncompletetarget", gameObject));
        iTween.MoveTo(m_doorRight, iTween.Hash("position", m_doorRightPos,
            "time", m_moveByTime, "space", Space.World,
            "ignoretimescale", true, "easeType", iTween.EaseType.easeInOutCubic));
    }

    // used for forgot to open door at startup case
    public void CloseImmediate()
    {
        // Snaps the doors shut with no tween, sound, input block or completion callback.
        Time.timeScale = 0;
        IsClosed = true;
        m_doorLeft.transform.position = m_doorLeftPos;
        m_doorRight.transform.position = m_doorRightPos;
    }
}
