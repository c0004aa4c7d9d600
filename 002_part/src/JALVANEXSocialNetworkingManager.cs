/*
 * Lazily creates one persistent instance of this component the first time Instance is read, and at
 * that moment also adds a persistent object holding a FacebookAndroidManager.
 */
using UnityEngine;
public class JALVANEXSocialNetworkingManager : MonoBehaviour
{
	public static GameObject ms_internalManager = null;
	
	private static JALVANEXSocialNetworkingManager ms_instance;
	public static JALVANEXSocialNetworkingManager Instance
	{
		get
		{
			if (ms_instance == null)
			{
				GameObject gameObject = new GameObject("JALVANEXSocialNetworkingManager");
				// Keeps the object across scene loads so the cached instance stays valid.
				DontDestroyOnLoad(gameObject);
				ms_instance = gameObject.AddComponent<JALVANEXSocialNetworkingManager>();
				
				//Create the facebook manager for Android
				GameObject facebookManager = new GameObject();
			    DontDestroyOnLoad(facebookManager);
			    facebookManager.AddComponent<FacebookAndroidManager>();
			}
			return ms_instance;
		}
	}
}
