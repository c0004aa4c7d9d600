using UnityEngine;
using System;

/// <summary>
/// The house banner ad, one persistent instance of the prefab Resources/JALVANEXBanner. It stays
/// hidden until an ad manager shows it. A click on the shown banner (its button calls
/// OnBannerClicked) raises ms_OnHandleAction with the banner's action tag; an empty tag is the
/// plain banner that sends the player to the store.
/// </summary>
public class JALVANEXBanner : SingletonResource<JALVANEXBanner>
{
	public static event Action<string> ms_OnHandleAction;

	public string m_actionTag = string.Empty;

	void Awake()
	{
		gameObject.active = false;
	}

	public static void ShowBanner(bool bShow)
	{
		Debug.Log("JALVANEXBanner: " + (bShow ? "show" : "hide"), "AD");
		Instance.gameObject.active = bShow;
	}

	void OnBannerClicked()
	{
		Debug.Log("JALVANEXBanner: clicked, action \"" + m_actionTag + "\"", "AD");
		if (ms_OnHandleAction != null)
		{
			ms_OnHandleAction(m_actionTag);
		}
	}
}
