/*
 * Shows or hides its game object according to one A/B test value: the object stays visible only
 * while the value for m_ABValueID equals m_onValue and no forced hide is set. At Start it reads
 * the value from RRGABTestManager if the data is ready, or else from a copy cached in PlayerPrefs,
 * and then subscribes for later data until OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
public class RRGABTestComponent : MonoBehaviour
{
	public enum HideAction
	{
		Destroy,
		Scale0,
	}
	
	public string m_ABValueID;
	public string m_onValue;
	
	bool m_bForcedHidden = false;
	
	public HideAction m_hideAction;
	
	void Start()
	{
		string abValue;
		if ( AutoCreatedSingleton<RRGABTestManager>.Instance.IsTestDataReady)
		{
			abValue = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue(m_ABValueID);
			PlayerPrefs.SetString("ab_" + m_ABValueID, abValue);
		}
		else
		{
			abValue = PlayerPrefs.GetString("ab_" + m_ABValueID, string.Empty);
		}
		// An empty cached value, as on a first run, hides the object unless m_onValue is also
		// empty.
		UpdateHidden(abValue != m_onValue);
		
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForCategoryAB(ApplyABTestData);
	}
		
	void OnDestroy()
	{
		AutoCreatedSingleton<RRGABTestManager>.Instance.UnregisterForCategoryAB(ApplyABTestData);
	}
	
	/// <summary>
	/// Passing false only clears the flag, so an already hidden object stays hidden until new test
	/// data arrives.
	/// </summary>
	public void ForceHidden(bool bForced)
	{
		m_bForcedHidden = bForced;
		if (bForced)
		{
			UpdateHidden(true);
		}
	}
	
	void UpdateHidden(bool bHide)
	{
        if (m_bForcedHidden)
		    bHide = true;
		
		switch (m_hideAction)
		{
		case HideAction.Scale0:
			if (bHide)
			{
				transform.localScale = Vector3.zero;
			}
			else
			{
				transform.localScale = Vector3.one;
			}
			break;

        // Unknown enum values fall through to Destroy, and a destroyed object cannot be shown
        // again by a later matching value.
        default:
		case HideAction.Destroy:
			if (bHide)
			{
				Destroy(gameObject);
			}
			break;
		}
	}
	
	void ApplyABTestData( Dictionary<string, List<object>> in_data )
	{
		var abValue = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue(m_ABValueID);
		PlayerPrefs.SetString("ab_" + m_ABValueID, abValue);
		UpdateHidden(abValue != m_onValue);
	}
}
