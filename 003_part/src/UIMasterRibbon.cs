using UnityEngine;
using System.Collections;

public class UIMasterRibbon : MonoBehaviour 
{
	void Awake()
	{
	}
	
	/// <summary>
	/// Waits two frames before the first check so the ribbon state is set after startup.
	/// </summary>
	IEnumerator Start()
	{
		yield return 1;
		yield return 1;
		OnPanelEnable();
	}
	
	/// <summary>
	/// The ribbon and all its children are shown only once the Sushi All Star achievement is
	/// unlocked.
	/// </summary>
	void OnPanelEnable()
	{
		if (SushiChop_GameInfo.Achievement_SushiAllStar.IsUnlocked()) 
		{
            gameObject.SetActiveRecursively(true);
		}
		else
		{
			//uncheck the checkmark
			transform.Find("ribbonSprite").gameObject.SetActiveRecursively(false);
			//make sure all the kids are turned off
			gameObject.SetActiveRecursively(false);
		}
	}
}
