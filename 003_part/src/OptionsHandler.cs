/*
 * Holds the audio and display options. Music and sound flags live in static fields, are saved to
 * PlayerPrefs and are announced through two static callbacks. Resolution and quality are cycled on
 * buttons and committed by OnApplyRes. Start loads the saved flags, fires both callbacks and fills
 * the button labels from the current screen and quality, while ReassertGfxSettings replays the
 * saved window mode and resolution at launch. Toggle buttons use state 0 for on and 1 for off.
 */
using UnityEngine;
using System.Collections;

public class OptionsHandler : MonoSingleton<OptionsHandler>
{
    public UIStateToggleBtn m_musicToggle;
    public UIStateToggleBtn m_sfxToggle;

    // video is weird on mac/ipad; button lets you flip res and then click apply
    public UIButton m_resButton;
    public UIButton m_qualityButton;
    public UIStateToggleBtn m_fullscreenToggle;

    public delegate void SettingChanged();
    /// <summary>
    /// The delegate passes no value, so listeners read m_bMusicOn or m_bSfxOn themselves after each
    /// change.
    /// </summary>
    public static SettingChanged sMusicSettingChanged;
    public static SettingChanged sSfxSettingChanged;
    
    public LocalizedString m_MusicOnString = new LocalizedString("Music On");
    public LocalizedString m_MusicOffString = new LocalizedString("Music Off");

    public LocalizedString m_SoundOnString = new LocalizedString("Sound On");
    public LocalizedString m_SoundOffString = new LocalizedString("Sound Off");

    public LocalizedString m_ToggleFSString = new LocalizedString("Switch to Fullscreen");
    public LocalizedString m_ToggleWinString = new LocalizedString("Switch to Windowed Mode");

    /// <summary>
    /// True when outside music was found playing; it forces game music off without overwriting the
    /// saved "music" preference.
    /// </summary>
    private bool m_bUserMusicOn;
    
    /// <summary>
    /// m_currRes and m_currQuality index Screen.resolutions and QualitySettings.names; the Next
    /// buttons move them and OnApplyRes applies them.
    /// </summary>
    private Resolution[] m_resolutions;
    private int m_currRes;
    private int m_currQuality;

    /// <summary>
    /// Static so other classes and the static setters can read the flags without an instance; both
    /// start true until Start loads the saved values.
    /// </summary>
    public static bool m_bMusicOn = true;
    public static bool m_bSfxOn = true;

    private bool IsUserMusicPlaying()
    {
        return false;
    }
    
    /// <summary>
    /// Static so it can run before any options instance exists. The window mode is restored first
    /// because SetResolution takes it as its third argument.
    /// </summary>
    public static void ReassertGfxSettings()
    {
        // The window mode and resolution saved by OnToggleFS and OnApplyRes, when there are any.
        if (PlayerPrefs.HasKey("FS"))
        {
            Screen.fullScreen = PlayerPrefs.GetInt("FS") > 0;
        }
        if (PlayerPrefs.HasKey("ResX"))
        {
            // ResY is read without its own check; OnApplyRes writes ResX and ResY together.
            Screen.SetResolution(PlayerPrefs.GetInt("ResX"), PlayerPrefs.GetInt("ResY"), Screen.fullScreen);
        }
    }

    // Use this for initialization
    void Start ()
    {
        Debug.Log("*** Checking if iphone music is playing");
        m_bUserMusicOn = IsUserMusicPlaying();
        if (m_bUserMusicOn)
        {
            m_bMusicOn = false;
        }
        else
        {
            // A default of 1 means music is on when no preference has been saved.
            m_bMusicOn = PlayerPrefs.GetInt("music", 1) > 0 ? true : false;
        }
        m_bSfxOn = PlayerPrefs.GetInt("sfx", 1) > 0 ? true : false;

        // Fired so that listeners registered before Start pick up the loaded values.
        if (sMusicSettingChanged != null)
        {
            sMusicSettingChanged();
        }
        if (sSfxSettingChanged != null)
        {
            sSfxSettingChanged();
        }

        m_resolutions = Screen.resolutions;
        if (m_resButton != null)
        {
            m_resButton.Text = Screen.width + "x" + Screen.height;
        }
        // Looks for the list entry that matches the current display resolution; with no match
        // m_currRes stays 0.
        for (int a=0; a < m_resolutions.Length; a++)
        {
            if (m_resolutions[a].height == Screen.currentResolution.height)
            {
                if (m_resolutions[a].width == Screen.currentResolution.width)
                {
                    m_currRes = a;
                    break;
                }
            }
        }
        if (m_fullscreenToggle != null)
        {
            if (!Screen.fullScreen)
            {
                m_fullscreenToggle.Text = m_ToggleFSString;
            }
            else
            {
                m_fullscreenToggle.Text = m_ToggleWinString;
            }
        }

        m_currQuality = QualitySettings.GetQualityLevel();
        if (m_qualityButton != null)
        {
            m_qualityButton.Text = QualitySettings.names[m_currQuality];
        }
	}
    
    public void OnToggleFS()
    {
        // The label names the mode the next press switches to, so it is set from the state before
        // the flip.
        if (Screen.fullScreen)
        {
            m_fullscreenToggle.Text = m_ToggleFSString;
        }
        else
        {
            m_fullscreenToggle.Text = m_ToggleWinString;
        }
        bool bFS = !Screen.fullScreen;
        Screen.fullScreen = bFS;

        // The mode change may take effect frames later. WaitFS polls each frame and locks the
        // cursor and saves "FS" only once Screen.fullScreen reports the new value.
        StartCoroutine(WaitFS(bFS));
    }

    IEnumerator WaitFS(bool bFS)
    {
        while (Screen.fullScreen != bFS)
        {
            yield return 1;
        }
        JALVANEXMiscTools.LockCursorIfFullscreen(Screen.fullScreen);
        PlayerPrefs.SetInt("FS", Screen.fullScreen ? 1 : 0);
    }

    public void OnNextRes()
    {
        // Wraps after the last entry, e.g. with 5 resolutions index 4 goes to 0; nothing is
        // applied until OnApplyRes.
        m_currRes = (m_currRes + 1) % m_resolutions.Length;
        m_resButton.Text = m_resolutions[m_currRes].width + "x" + m_resolutions[m_currRes].height;
    }

    public void OnNextQuality()
    {
        m_currQuality = (m_currQuality + 1) % QualitySettings.names.Length;
        m_qualityButton.Text = QualitySettings.names[m_currQuality];
    }

    /// <summary>
    /// Commits the chosen quality and resolution and saves them with the window mode, which
    /// ReassertGfxSettings reads back at the next launch.
    /// </summary>
    public void OnApplyRes()
    {
        QualitySettings.SetQualityLevel(m_currQuality);
        Screen.SetResolution(m_resolutions[m_currRes].width, m_resolutions[m_currRes].height, Screen.fullScreen);
        PlayerPrefs.SetInt("ResX", m_resolutions[m_currRes].width);
        PlayerPrefs.SetInt("ResY", m_resolutions[m_currRes].height);
        PlayerPrefs.SetInt("FS", Screen.fullScreen ? 1 : 0);
    }

    public void OnOptionsEnabled()
    {
        // The flags can change through the static setters, so the toggles are synced to them here
        // before the panel is seen.
        m_musicToggle.SetToggleState(m_bMusicOn ? 0 : 1);
        m_sfxToggle.SetToggleState(m_bSfxOn ? 0 : 1);
        ToggleText();
    }

    void OnApplicationPause(bool bPause)
    {
        Debug.Log("** resumed " + bPause);
        
        // unity docs say this is reliable; http://docs.unity3d.com/Documentation/ScriptReference/MonoBehaviour.OnApplicationPause.html
        if (!bPause)
        {
            // Acts only when the outside-music state differs from the last check, so an unchanged
            // resume leaves the toggle alone.
            bool bIpodMusicOn = IsUserMusicPlaying();
            if (m_bUserMusicOn != bIpodMusicOn)
            {
                m_bUserMusicOn = bIpodMusicOn;
                // turn off game music
                if (m_bUserMusicOn)
                {
                    m_bMusicOn = false;
                }
                else
                {
                    m_bMusicOn = PlayerPrefs.GetInt("music", 1) > 0 ? true : false;
                }
                m_musicToggle.SetToggleState(m_bMusicOn ? 0 : 1);
                ToggleText();
                if (sMusicSettingChanged != null)
                {
                    sMusicSettingChanged();
                }
            }
        }
    }
    
	// Called internally
    void OnMusicToggle()
    {
        // State 0 is on; SetMusic then sets the flag again, saves it and notifies.
        m_bMusicOn = (m_musicToggle.StateNum == 0) ? true : false;
        ToggleText();
        Debug.Log("music: " + m_bMusicOn + " / " + m_musicToggle.StateNum);
        SetMusic(m_bMusicOn);
    }
    /// <summary>
    /// Static entry point that saves and notifies without touching the toggle or its label.
    /// </summary>
    public static void SetMusic(bool bValue)
    {
        m_bMusicOn = bValue;
        PlayerPrefs.SetInt("music", m_bMusicOn ? 1 : 0);
        
        if (sMusicSettingChanged != null)
        {
            sMusicSettingChanged();
        }
    }
    void OnSfxToggle()
    {
        m_bSfxOn = (m_sfxToggle.StateNum == 0) ? true : false;
        ToggleText();
        SetSfx(m_bSfxOn);
    }
    public static void SetSfx(bool bValue)
    {
        m_bSfxOn = bValue;
        PlayerPrefs.SetInt("sfx", m_bSfxOn ? 1 : 0);

        if (sSfxSettingChanged != null)
        {
            sSfxSettingChanged();
        }
    }

    public void ToggleText()
    {
        if (m_musicToggle != null && m_sfxToggle != null)
        {
            // Expects each toggle to have a child named "control_text" that carries a SpriteText.
            SpriteText sm = m_musicToggle.transform.Find("control_text").GetComponent<SpriteText>();
            SpriteText ss = m_sfxToggle.transform.Find("control_text").GetComponent<SpriteText>();
                        
            sm.Text = m_bMusicOn ? m_MusicOnString : m_MusicOffString;
            ss.Text = m_bSfxOn ? m_SoundOnString : m_SoundOffString;
        }
    }
}
