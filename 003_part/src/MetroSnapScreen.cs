/*
 * Reacts to a window snap change passed as a Vector3, with x and y as the pixel width and height
 * and z as the snap mode, and handles it one frame later in a coroutine. The overlay in child 0 is
 * shown only while snapped. Game time pauses on entering that mode and resumes on leaving it. Each
 * mode sets whether the app runs in the background, and Filled letterboxes the view. The resulting
 * rectangle goes to every camera before screen placements and background resizers are refreshed.
 */
using System.Collections;
using UnityEngine;

public class MetroSnapScreen : SingletonResource<MetroSnapScreen>
{
    /// <summary>
    /// Remembers whether the last change was Snapped, so Pause and UnPause run once per entry and
    /// exit instead of on every repeated notice.
    /// </summary>
    private bool m_bWasSnapped;  
 
    // show normal game
    private void Start()
    {
        transform.GetChild(0).gameObject.SetActive(false);
    }

    // show snapped popup
    private void OnSnapChanged(Vector3 snapSettings)
    {
        StartCoroutine(DelaySnapChanged(snapSettings));
    }
    IEnumerator DelaySnapChanged(Vector3 snapSettings)
    {
        yield return 0;

        // z carries the mode as a float, so it is rounded before the cast to the enum.
        int snapType = Mathf.RoundToInt(snapSettings.z);
        JALVANEXMetroBridge.eSnapMode mode = (JALVANEXMetroBridge.eSnapMode)snapType;
        
        int left = 0;
        int top = 0;
        int w = Mathf.RoundToInt(snapSettings.x);
        int h = Mathf.RoundToInt(snapSettings.y);

        transform.GetChild(0).gameObject.SetActive(mode == JALVANEXMetroBridge.eSnapMode.Snapped);
        // in/out of snapmode
        if (mode == JALVANEXMetroBridge.eSnapMode.Snapped)
        {
            if (!m_bWasSnapped) JALVANEXTime.Pause();
            m_bWasSnapped = true;
        }
        else if (m_bWasSnapped)
        {
            m_bWasSnapped = false;
            JALVANEXTime.UnPause();
        }

        switch (mode)
        {
            case JALVANEXMetroBridge.eSnapMode.Full:   // full screen
            case JALVANEXMetroBridge.eSnapMode.Portrait:   // fillscreen
                Application.runInBackground = false;
                break;
            case JALVANEXMetroBridge.eSnapMode.Snapped:  // snapped
                Application.runInBackground = true;
                break;
            case JALVANEXMetroBridge.eSnapMode.Filled:   // filled (16:9 to fit screen) letterboxed
                Application.runInBackground = false;
                int screenWidth = w; 
                int screenHeight = h;
                float aspectratio = (float)screenWidth / (float)screenHeight;
                // Wider than 16:9 keeps the full height and centres a 16:9 width, e.g. 2560x1080
                // gives w 1920 and left (2560-1920)/2 = 320.
                if (aspectratio > 1.7777778f) 
                {
                    h = screenHeight;
                    w = h*16/9;
                    top = 0;
                    left = (screenWidth - w) / 2;
                }
                else if (aspectratio < 1.3333334f) 
                {
                    // Narrower than 4:3 keeps the full width and centres a 4:3 height, e.g.
                    // 1024x1024 gives h 768 and top 128; between the two ratios the whole area is
                    // used.
                    w = screenWidth;
                    h = w*3/4;
                    left = 0;
                    top = (screenHeight - h) / 2;
                }
                break;
            default:
                Debug.LogError("INVALID SNAP MODE RECEIVED: " + snapType);
                break;
        }

        // Every mode reaches here, including an unknown one; modes other than Filled get the rect
        // (0, 0, w, h) from the passed size.
        Camera[] cams = Camera.allCameras;
        for (int i = 0; i < cams.Length; i++)
        {
            cams[i].pixelRect = new Rect(left, top, w, h);
        }
        // Placements and resizers are re-run after the camera rects change, so they work from the
        // new viewport.
        EZScreenPlacement[] placements = FindObjectsOfType(typeof(EZScreenPlacement)) as EZScreenPlacement[];
        foreach (EZScreenPlacement p in placements)
        {
            if (p != null)
            {
                p.SetCamera();
            }
        }
        UIResizeBG[] resizers = FindObjectsOfType(typeof(UIResizeBG)) as UIResizeBG[];
        foreach (UIResizeBG r in resizers)
        {
            if (r != null)
            {
                r.Awake();
            }
        }
    }
}
