// Stand-in for the Facebook Android plugin's event manager: the game adds it to an object; its events carry the
// plugin's answers (here only failures: no sign-in succeeds, nothing is posted).
using System;
using UnityEngine;

public class FacebookAndroidManager : MonoBehaviour
{
	public static event Action loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action postSucceededEvent;
	public static event Action<string> postFailedEvent;

	internal static void Failed( bool post, string error )
	{
		Action<string> failed = post ? postFailedEvent : loginFailedEvent;
		if ( failed != null )
			failed( error );
	}
}
