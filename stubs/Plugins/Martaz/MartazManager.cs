// Stand-in for the Martaz offer-wall and banner SDK of the Entaz build: calls are logged; no banner or offer shows, no reward is given.
using System;
using UnityEngine;

public class MartazManager : MonoBehaviour
{
	static MartazManager ms_instance;

	// (count, points per item); fires only through a test's RaiseGotReward call.
	public static event Action<int, int> GotRewardEvent;

	// The live component, or a new one made as the game's AutoCreatedSingleton makes it
	// (a hidden, kept object named "MartazManagerSingleton").
	public static MartazManager Instance
	{
		get
		{
			if ( ms_instance == null )
				ms_instance = (MartazManager)FindObjectOfType( typeof( MartazManager ) );
			if ( ms_instance == null )
			{
				GameObject go = new GameObject( "MartazManagerSingleton" );
				DontDestroyOnLoad( go );
				go.hideFlags = HideFlags.DontSave;
				ms_instance = go.AddComponent<MartazManager>();
			}
			return ms_instance;
		}
	}

	public static void RaiseGotReward( int count, int points )
	{
		if ( GotRewardEvent != null )
			GotRewardEvent( count, points );
	}

	public void Initialize( string key, bool debug )
	{
		UnityEngine.Debug.Log( "Martaz: Initialize " + key + " " + debug );
	}

	public void ShowBanner()
	{
		UnityEngine.Debug.Log( "Martaz: ShowBanner" );
	}

	public void HideBanner()
	{
		UnityEngine.Debug.Log( "Martaz: HideBanner" );
	}

	public void HidePromoteShop()
	{
		UnityEngine.Debug.Log( "Martaz: HidePromoteShop" );
	}

	public void ShowOffers()
	{
		UnityEngine.Debug.Log( "Martaz: ShowOffers" );
	}

	// The reward would come back through GotRewardEvent; none does here.
	public void CheckForReward()
	{
		UnityEngine.Debug.Log( "Martaz: CheckForReward" );
	}
}
