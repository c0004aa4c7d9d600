/*
 * Keeps a WWWTexture on the same GameObject showing the signed-in player's gamer picture. It
 * downloads the picture when a profile arrives and resets the texture on sign-out. In the editor
 * it loads a fixed sample image at start.
 */
using UnityEngine;

public class RRGXBoxLiveProfilePic : MonoBehaviour 
{
	void Awake()
	{
		RRGXBoxLiveBridge.OnReceiveProfile += OnProfile;
		RRGXBoxLiveBridge.OnSignoutSuccess += OnSignOut;
	}
	
	/// <summary>
	/// Unsubscribing from the static delegates stops them from calling into a destroyed component.
	/// </summary>
	void OnDestroy()
	{
		RRGXBoxLiveBridge.OnReceiveProfile -= OnProfile;
		RRGXBoxLiveBridge.OnSignoutSuccess -= OnSignOut;
	}
	
	void Start()
	{
		if( Application.isEditor )
		{
			WWWTexture wwwTex = GetComponent<WWWTexture>();
            wwwTex.Download("http://image.part.xboxlive.com/global/t.fffe07d1/tile/0/20001");
		}
	}
	
    private void OnSignOut()
    {
        WWWTexture wwwTex = GetComponent<WWWTexture>();
        wwwTex.ResetTexture();

    }
	private void OnProfile()
	{
		WWWTexture wwwTex = GetComponent<WWWTexture>();
		wwwTex.Download( AutoCreatedSingleton<RRGXBoxLiveBridge>.Instance.Profile.GamerPictureUrl );
	}
}
