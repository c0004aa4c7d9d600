/*
 * Sets a sprite text from an A/B test value and caches it in PlayerPrefs under "ab_" plus the id.
 * A later start can use the cached value before test data arrives, and the text updates again
 * whenever the manager delivers new data.
 */
using UnityEngine;
using System.Collections.Generic;

public class RRGABTestSpriteText : MonoBehaviour
{
	public string m_ABValueID;
	public SpriteText m_target;

	// Use this for initialization
	void Start () 
	{
		string newText;
		if(AutoCreatedSingleton<RRGABTestManager>.Instance.IsTestDataReady)
		{
			newText = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue(m_ABValueID);
			PlayerPrefs.SetString("ab_"+m_ABValueID, newText);
		}
		else
		{
			newText = PlayerPrefs.GetString("ab_"+m_ABValueID,string.Empty);
		}
		UpdateText(newText);
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForCategoryAB(ApplyABTestData);
	}

	void OnDestroy()
	{
		// Unregisters so the manager stops calling back into a destroyed component.
		AutoCreatedSingleton<RRGABTestManager>.Instance.UnregisterForCategoryAB(ApplyABTestData);
	}

	void UpdateText(string text)
	{
		// Null or empty values keep the current text, so an empty cache leaves the authored text.
		if(text != null && text != string.Empty)
		{
			m_target.Text = text;
		}
	}
	
	void ApplyABTestData(Dictionary<string, List<object> > in_data)
	{
		string newText;
		newText = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue(m_ABValueID);

		PlayerPrefs.SetString("ab_"+m_ABValueID, newText);
		UpdateText(newText);
	}
}
