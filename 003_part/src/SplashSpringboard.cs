/*
 * Boots the game from the splash scene. It initialises static game data and the Facebook wrapper,
 * restores saved display settings, then runs a coroutine that can show two logos before handing
 * off. Once the door controller exists, players who have seen the intro go straight to the main
 * menu and the rest get the intro scene. When an animation there reports done, the doors close,
 * the intro is marked seen and the main menu loads after the close completes.
 */
using UnityEngine;
using System.Collections;

public class SplashSpringboard : MonoBehaviour
{
	void Start ()
    {
        SushiChop_GameInfo.StaticInitialize();

        AutoCreatedSingleton<JALVANEXFacebook>.Instance.Init("YOUR_FACEBOOK_APP_ID");
        StartCoroutine(SpringOut());
        OptionsHandler.ReassertGfxSettings();
	}
	
	void Update()
    {
	}

    IEnumerator SpringOut()
    {
        if (GameConfig.IsLORVOZA)
        {
            GameObject logo = null;

            Object lorvozaLogo = Resources.Load("LORVOZALogoPrefab");
            logo = Instantiate(lorvozaLogo as GameObject) as GameObject;
            float timeStamp = Time.timeSinceLevelLoad;

            float elapsed = 0f;
            // Each logo stays up for as long as 2 seconds of level time, cut short by a "Slice"
            // press read after the yield.
            while (elapsed < 2f)
            {
                yield return 1;
                if (Input.GetButtonDown("Slice"))
                {
                    break;
                }
                elapsed = Time.timeSinceLevelLoad - timeStamp;
            }
            Destroy(logo);
            lorvozaLogo = null;

            Object jalvanexLogo = Resources.Load("JALVANEXLogoPrefab");
            logo = Instantiate(jalvanexLogo as GameObject) as GameObject;
            timeStamp = Time.timeSinceLevelLoad;

            elapsed = 0f;
            while (elapsed < 2f)
            {
                yield return 1;
                if (Input.GetButtonDown("Slice"))
                {
                    break;
                }
                elapsed = Time.timeSinceLevelLoad - timeStamp;
            }
            Destroy(logo);
            jalvanexLogo = null;
        }
        


        // The door controller may be created later, so the hand-off waits for it.
        while (MonoSingleton<ScreenDoorControl>.Instance == null)
        {
            yield return 1;
        }
        // wait for one more frame for safety
        yield return 1;
        
        if (PlayerPrefs.GetInt("SeenIntro", 0) > 0)
        {
            ToLoadMainMenu();
        }
        else
        {
            LoadIntro();
        }
    }
    
    public static void LoadIntro()
    {
        // Registered before the load; the static handler stays attached across the scene change.
        JALVANEXAnimDoneDelegate.m_globalOnDoneDelegate += OnIntroComplete;
        Application.LoadLevel("intro_scene");
    }

    public static void OnIntroComplete()
    {
        // The global done callback can fire for other animations and scenes, so it acts only in
        // the intro scene.
        if (Application.loadedLevelName == "intro_scene")
        {
            // this has nothing to do with mouse click; just a call to Anim Done when occurs
            // but this request happens multiple times
            ScreenDoorControl.Instance.m_completeDelegate += ToLoadMainMenu;
            // Close(false) brings in a gameplay tutorial page, and ToLoadMainMenu runs after that
            // panel's transition completes.
            ScreenDoorControl.Instance.Close(false);
            PlayerPrefs.SetInt("SeenIntro", 1);
            // Unregistered so that later done calls in the same scene do not close the doors
            // again.
            JALVANEXAnimDoneDelegate.m_globalOnDoneDelegate -= OnIntroComplete;
        }
    }

    private static void ToLoadMainMenu()
    {
        SushiChopCfg.Instance.LoadMainMenu(false);
    }
}
