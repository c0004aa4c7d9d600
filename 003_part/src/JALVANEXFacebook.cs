using UnityEngine;
using System;

/// <summary>
/// Facebook sign-in and posting. The Facebook service is not in this program: calls are logged, no
/// sign-in succeeds, and nothing is posted, so every result handed back is false.
/// </summary>
public class JALVANEXFacebook : AutoCreatedSingleton<JALVANEXFacebook>
{
	public void Init(string appId)
	{
		Debug.Log("Facebook: init " + appId);
	}

	public bool IsLoggedIn()
	{
		return false;
	}

	public void LoginWithRequestedPermissions(Action<bool> onDone, string[] permissions)
	{
		Debug.Log("Facebook: login asking for " + string.Join(", ", permissions) + ": no sign-in service");
		onDone(false);
	}

	public void PostMessageWithLinkAndLinkToImage(Action<bool> onDone, string message, string link, string linkName, string imageUrl, string caption)
	{
		Debug.Log("Facebook: post \"" + message + "\" with " + linkName + " " + link + ": not signed in");
		onDone(false);
	}
}
