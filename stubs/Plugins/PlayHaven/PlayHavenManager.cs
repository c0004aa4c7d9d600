// Stand-in for the PlayHaven SDK's manager component: each content request is logged and ends on the next frame with
// an error (nothing to show); only a test's Raise call gives a badge or a reward.
using UnityEngine;
using PlayHaven;

public class PlayHavenManager : MonoBehaviour
{
	static PlayHavenManager ms_instance;

	// The component on the instantiated prefab; null before it wakes and after it is destroyed.
	public static PlayHavenManager instance
	{
		get { return ms_instance; }
	}

	public event DismissHandler OnDismissContent;
	public event ErrorHandler OnErrorContentRequest;
	public event RewardTriggerHandler OnRewardGiven;

	string m_badge = string.Empty;
	int m_lastRequestId;

	// The notification badge text of the more-games placement; empty unless a test's RaiseBadge call sets it.
	public string Badge
	{
		get { return m_badge; }
	}

	// As the SDK's manager, it lives across scene loads.
	void Awake()
	{
		ms_instance = this;
		DontDestroyOnLoad( gameObject );
	}

	void OnDestroy()
	{
		if ( ReferenceEquals( ms_instance, this ) )
			ms_instance = null;
	}

	// Returns the request id of the started request.
	public int ContentRequest( string placement )
	{
		return ContentRequest( placement, false );
	}

	public int ContentRequest( string placement, bool showsOverlayImmediately )
	{
		UnityEngine.Debug.Log( "PlayHaven: ContentRequest " + placement );
		StartCoroutine( EndRequest( ++m_lastRequestId ) );
		return m_lastRequestId;
	}

	System.Collections.IEnumerator EndRequest( int requestId )
	{
		yield return null;
		if ( OnErrorContentRequest != null )
			OnErrorContentRequest( requestId, new Error { description = "no content to show" } );
	}

	public void ProductPurchaseResolutionRequest( PurchaseResolution resolution )
	{
		UnityEngine.Debug.Log( "PlayHaven: ProductPurchaseResolutionRequest " + resolution );
	}

	public void ProductPurchaseTrackingRequest( Purchase purchase, PurchaseResolution resolution )
	{
		UnityEngine.Debug.Log( "PlayHaven: ProductPurchaseTrackingRequest " + purchase.productIdentifier + " " + resolution );
	}

	public void DetectNetworkReachable()
	{
		UnityEngine.Debug.Log( "PlayHaven: DetectNetworkReachable" );
	}

	public void ShowCrossPromotionWidget()
	{
		UnityEngine.Debug.Log( "PlayHaven: ShowCrossPromotionWidget" );
	}

	public static void RaiseBadge( string badge )
	{
		if ( ms_instance != null )
			ms_instance.m_badge = badge;
	}

	public static void RaiseRewardGiven( int requestId, Reward reward )
	{
		if ( ms_instance != null && ms_instance.OnRewardGiven != null )
			ms_instance.OnRewardGiven( requestId, reward );
	}
}
