/*
 * Chooses which remote config file to download and which main menu and HUD to load. Awake passes
 * the service URL to the DLC manager, and Start downloads one config file picked from build flags,
 * with the first match winning. The load methods read an A/B test value and load that DLC through
 * GetDLC, whose callbacks instantiate the bundle's main asset or fall back to the plain scene.
 */
using UnityEngine;
using System.Collections;

public class SushiChopCfg : SingletonResource<SushiChopCfg> 
{
	public JALVANEXConfigXML m_xmlCfg;
	public string m_serviceURL = "http://svc.game-config.example";

	void Awake()
	{
		RRGDLCManager.Instance.m_serviceURL = m_serviceURL;
	}

	void Start()
	{
		if (GameConfig.IsAmazon)
		{
			m_xmlCfg.DownloadCfg(m_serviceURL + "/cfg.3.0az.xml");
		}
		else if (GameConfig.IsEntaz)
		{
			m_xmlCfg.DownloadCfg("http://alt.game-config.example/cfg.3.0entaz.xml");
		}
		else if (JALVANEXCrossPlatformCfg.GetValue("premium") == "5")
		{
			m_xmlCfg.DownloadCfg("http://alt.game-config.example/cfg.3.0p.xml");
		}
		else
		{
			m_xmlCfg.DownloadCfg(m_serviceURL + "/cfg.3.0a.xml");
		}
	}
	
	void MainMenuDLCDone(AssetBundle b)
	{
		if (b != null && b.mainAsset != null)
		{
			Instantiate(b.mainAsset);
		}
		else
		{
			Debug.LogError("Err: MainMenu dlc failed");
			JALVANEXAnalytics.LogEvent("MainMenuDLCFail");
			Application.LoadLevel("MainMenu");
		}
	}
	
	IEnumerator DLCMainMenu(string dlcName, int version)
	{
		// The base scene finishes loading before the DLC is requested.
		yield return Application.LoadLevelAsync("MainMenu_Base");
		
		RRGDLCManager.Instance.GetDLC(dlcName, version, MainMenuDLCDone);
	}
	
	public void LoadMainMenu(bool bAsync)
	{
		string testValue = RRGABTestManager.Instance.GetTestValue("MainMenu");
		// Empty or "." means no test, and so does a value that does not split into exactly two
		// parts. For example, "menuB|3" gives DLC "menuB" and version 3, and a version that fails
		// to parse stays 0.
		if (!string.IsNullOrEmpty(testValue) && testValue != ".")
		{
			string[] split = testValue.Split('|');
			
			if (split.Length == 2)
			{
				int version;
				int.TryParse(split[1], out version);
				
				// A false result falls through to the plain MainMenu scene.
				if (RRGDLCManager.Instance.DLCCachedOrStart(split[0], version))
				{
					if (bAsync)
					{
						StartCoroutine(DLCMainMenu(split[0], version));
					}
					else
					{
						Application.LoadLevel("MainMenu_Base");
						RRGDLCManager.Instance.GetDLC(split[0], version, MainMenuDLCDone);
					}
					return;
				}
			}
		}
		
		if (bAsync)
		{
			Application.LoadLevelAsync("MainMenu");
		}
		else
		{
			Application.LoadLevel("MainMenu");
		}
	}
	void HUDDLCDone(AssetBundle b)
	{
		if (b != null && b.mainAsset != null)
		{
			Instantiate(b.mainAsset);
		}
		else
		{
			Debug.LogError("Err: HUD dlc failed");
			JALVANEXAnalytics.LogEvent("HUDDLCFail");
			Application.LoadLevelAdditiveAsync("HUD");
		}
	}
	
	public void LoadHUD()
	{
		string testValue = RRGABTestManager.Instance.GetTestValue("HUD");
		if (!string.IsNullOrEmpty(testValue) && testValue != ".")
		{
			string[] split = testValue.Split('|');
			
			if (split.Length == 2)
			{
				int version;
				int.TryParse(split[1], out version);
				
				if (RRGDLCManager.Instance.DLCCachedOrStart(split[0], version))
				{
					// Unlike the menu, no base scene is loaded here, and on failure HUDDLCDone
					// adds the plain HUD scene instead.
					RRGDLCManager.Instance.GetDLC(split[0], version, HUDDLCDone);
				
					return;
				}
			}
		}
		
		Application.LoadLevelAdditiveAsync("HUD");
	}
}
