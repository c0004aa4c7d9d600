// Stand-in for the Swrve SDK's component (analytics sessions and A/B resources): calls are logged; no session
// reaches a server, and the user's A/B resources arrive only through a test's RaiseUserResources call.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwrveComponent : MonoBehaviour
{
	static SwrveComponent ms_session;

	// The user's resources: a list of Dictionary<string, object>, each with its "uid" and attributes.
	public event Action<List<object>> UserResourcesReceived;

	// A session is on from Init until this component is destroyed.
	public bool IsSessionStarted
	{
		get { return ReferenceEquals( ms_session, this ); }
	}

	public void Init( int appId, string apiKey )
	{
		UnityEngine.Debug.Log( "Swrve: Init " + appId + " " + apiKey );
		ms_session = this;
	}

	void OnDestroy()
	{
		if ( ReferenceEquals( ms_session, this ) )
			ms_session = null;
	}

	public static void RaiseUserResources( List<object> resources )
	{
		if ( ms_session != null && ms_session.UserResourcesReceived != null )
			ms_session.UserResourcesReceived( resources );
	}
}
