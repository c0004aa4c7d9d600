/*
 * Forwards point requests to the TapjoyAndroid plugin and relays its point events to
 * JALVANEXTapjoyManager. Awake subscribes the handlers and touches the manager's Instance. Init
 * starts the plugin and fetches the balance, and losing focus schedules another balance fetch one
 * frame later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class JALVANEXTapjoy : AutoCreatedSingleton<JALVANEXTapjoy>
{
	/// <summary>
	/// Set true by Init once the plugin has been started.
	/// </summary>
	public static bool ms_isAvailable = false;

	public void Awake()
	{
		Debug.Log("JALVANEXTapJoy:Awake", "JALVANEXTapJoy");
		InitializeDelegates();

		JALVANEXTapjoyManager tjm = JALVANEXTapjoyManager.Instance;
		tjm.ToString();
	}

	void OnApplicationFocus(bool hasFocus)
	{
		Debug.Log("JALVANEXTapjoy Focus: "+hasFocus, "JALVANEXTapJoy");
		if(hasFocus)
		{
		}	
		else
		{
			// Gotta slip a frame or you get a java exception in the unity jni wrapper
			StartCoroutine(DelayedGetPoints());
		}
	}

	System.Collections.IEnumerator DelayedGetPoints()
	{
		yield return 1;
		JALVANEXTapjoy.Instance.GetTapPoints();
	}

	/// <summary>
	/// The balance request right after init answers through getUpdatePoints or
	/// getUpdatePointsFailed.
	/// </summary>
	public void Init(string applicationId, string secretKey, bool shouldInitVideo)
	{
		TapjoyAndroid.init( applicationId, secretKey );
		TapjoyAndroid.getTapPoints();

		ms_isAvailable = true;
	}

	public void Shutdown()
	{
	}

	public void SetVideoCacheCount(int count)
	{
	}

	public void GetTapPoints()
	{
		TapjoyAndroid.getTapPoints();
	}

	public void GetFeaturedApp()
	{		
	}

	public void ShowFeaturedApp()
	{		
	}

	public void ShowOffers()
	{
        Debug.LogError("WTF: asking for tapjoy offer");
		TapjoyAndroid.showOffers();
	}

	/// <summary>
	/// The result comes back as getSpendPointsResponse or getSpendPointsResponseFailed.
	/// </summary>
	public void SpendTapPoints(int points)
	{
		TapjoyAndroid.spendTapPoints(points);
	}


	void InitializeDelegates()
	{
		// Android
		TapjoyAndroidManager.getUpdatePointsEvent += getUpdatePoints;
		TapjoyAndroidManager.getUpdatePointsFailedEvent += getUpdatePointsFailed;
		TapjoyAndroidManager.getSpendPointsResponseEvent += getSpendPointsResponse;
		TapjoyAndroidManager.getSpendPointsResponseFailedEvent += getSpendPointsResponseFailed;

	}

	/// <summary>
	/// Mirrors InitializeDelegates handler for handler; removing a handler that is not subscribed
	/// has no effect.
	/// </summary>
	void DestroyDelegates()
	{
		// Android
		TapjoyAndroidManager.getUpdatePointsEvent -= getUpdatePoints;
		TapjoyAndroidManager.getUpdatePointsFailedEvent -= getUpdatePointsFailed;
		TapjoyAndroidManager.getSpendPointsResponseEvent -= getSpendPointsResponse;
		TapjoyAndroidManager.getSpendPointsResponseFailedEvent -= getSpendPointsResponseFailed;

	}

	void getUpdatePoints(int totalPoints)
	{
		JALVANEXTapjoyManager.Instance.tapPointsReceived( totalPoints );
	}

	void getUpdatePointsFailed(string s)
	{
		JALVANEXTapjoyManager.Instance.receiveTapPointsFailed();
	}

	void getSpendPointsResponse(string totalPoints)
	{
		// The spend response arrives as text and is parsed to an int before reaching the manager,
		// while the update event already supplies an int.
		JALVANEXTapjoyManager.Instance.tapPointsSpent( int.Parse( totalPoints ) );
	}

	void getSpendPointsResponseFailed(string s)
	{
		JALVANEXTapjoyManager.Instance.spentTapPointsFailed();
	}

	void featuredAppDidLoad(Hashtable info)
	{
		JALVANEXTapjoyManager.Instance.featuredAppDidLoad(info);
	}
}
