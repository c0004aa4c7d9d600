/*
 * Wraps Facebook login and posting so each result reaches the onDone callback passed with its
 * request. Plugin events are subscribed in Awake and removed in OnDestroy. Only one pending
 * callback is kept per kind. A second login or post started before the first answers replaces the
 * earlier onDone, which is then never called.
 */
using UnityEngine;
using System;

/// <summary>
/// Facebook sign-in and posting through the Facebook plugin. Each call's result comes back from the
/// plugin's events and is handed to its onDone.
/// </summary>
public class JALVANEXFacebook : AutoCreatedSingleton<JALVANEXFacebook>
{
	private Action<bool> m_onLogin;
	private Action<bool> m_onPost;

	void Awake()
	{
		FacebookAndroidManager.loginSucceededEvent += LoginSucceeded;
		FacebookAndroidManager.loginFailedEvent += LoginFailed;
		FacebookAndroidManager.postSucceededEvent += PostSucceeded;
		FacebookAndroidManager.postFailedEvent += PostFailed;
	}

	void OnDestroy()
	{
		FacebookAndroidManager.loginSucceededEvent -= LoginSucceeded;
		FacebookAndroidManager.loginFailedEvent -= LoginFailed;
		FacebookAndroidManager.postSucceededEvent -= PostSucceeded;
		FacebookAndroidManager.postFailedEvent -= PostFailed;
	}

	public void Init(string appId)
	{
		FacebookAndroid.init(appId);
	}

	public bool IsLoggedIn()
	{
		return FacebookAndroid.isSessionValid();
	}

	public void LoginWithRequestedPermissions(Action<bool> onDone, string[] permissions)
	{
		m_onLogin = onDone;
		FacebookAndroid.loginWithRequestedPermissions(permissions);
	}

	public void PostMessageWithLinkAndLinkToImage(Action<bool> onDone, string message, string link, string linkName, string imageUrl, string caption)
	{
		m_onPost = onDone;
		FacebookAndroid.postMessageWithLinkAndLinkToImage(message, link, linkName, imageUrl, caption);
	}

	void LoginSucceeded() { Done(ref m_onLogin, true); }
	void LoginFailed(string error) { Debug.Log("Facebook login failed: " + error); Done(ref m_onLogin, false); }
	void PostSucceeded() { Done(ref m_onPost, true); }
	void PostFailed(string error) { Debug.Log("Facebook post failed: " + error); Done(ref m_onPost, false); }

	// Hands a result to the caller waiting for it, once.
	private static void Done(ref Action<bool> onDone, bool result)
	{
		// The field is cleared before the call. A callback that starts a new request can then
		// store its own onDone without having it wiped afterward. A repeated plugin event finds
		// null and does nothing.
		Action<bool> del = onDone;
		onDone = null;
		if (del != null)
		{
			del(result);
		}
	}
}
