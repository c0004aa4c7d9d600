using UnityEngine;
using System.Collections;

public class WWWProcessor : MonoBehaviour 
{
	/// <summary>
	/// UniqueURL adds a time-based query parameter to each request. CachedResults stores a
	/// successful response under the final URL.
	/// </summary>
	public enum Behavior
	{
		Normal,
		UniqueURL,
		CachedResults,
	}
	
	public Behavior m_behavior;
	
	public static WWWProcessor CreateInstance()
	{
		GameObject go = new GameObject("WWWProcessor");
		return go.AddComponent<WWWProcessor>();
	}
	
	private string UniqifyURL ( string url )
	{
		//Add the unique param
		if (url.Contains("?"))
		{	
			// Uses "&" if the URL already has a query, else "?". The time hash changes between
			// calls, so repeated requests differ.
			url = url + "&rrgut=" + System.DateTime.Now.GetHashCode();
		}
		else
		{
			url = url + "?rrgut=" + System.DateTime.Now.GetHashCode();
		}
		
		return url;
	}
	
	public void GetURL ( string url, Hashtable headers, string data, System.Action<bool,string> callback, float timeOut=0 ) 
	{
		//This URL needs to be unique
		if ( m_behavior == Behavior.UniqueURL )
		{
			//Uniqify the url 
			url = UniqifyURL ( url );
		}
		else if ( m_behavior == Behavior.CachedResults )
		{
			//NOTE: Should this just be the warning? 
			m_behavior = Behavior.Normal;
		}  

		System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
		// The body is sent as UTF-8 bytes.
		var dataBytes = encoding.GetBytes(data);
		
		WWW www = new WWW(url, dataBytes, headers);
		StartCoroutine( Process ( www, callback, timeOut ) );
	}

	public void GetURL ( string url, WWWForm form,  System.Action<bool,string> callback, float timeOut=0 ) 
	{
		//This URL needs to be unique
		if ( m_behavior == Behavior.UniqueURL )
		{
			//Uniqify the url 
			url = UniqifyURL ( url );
		}
		else if ( m_behavior == Behavior.CachedResults )
		{
			//NOTE: Should this just be the warning? 
			m_behavior = Behavior.Normal;
		}
		
		WWW www = new WWW(url, form );
		StartCoroutine( Process ( www, callback, timeOut ) );
	}

	public void GetURL ( string url, System.Action<bool,string> callback, float timeOut=0  ) 
	{
		//This URL needs to be unique
		if ( m_behavior == Behavior.UniqueURL )
		{
			//Uniqify the url 
			url = UniqifyURL ( url );
		}				
		else if ( m_behavior == Behavior.CachedResults )
		{
			//NOTE: Should this just be the warning? 
		}
		WWW www = new WWW(url );
		StartCoroutine( Process ( www, callback, timeOut ) );
	}
	
	private IEnumerator Process ( WWW www, System.Action<bool,string> callback, float timeOut )
	{
		// Keeps the request alive across scene loads. The object destroys itself after the
		// callback on every path.
		DontDestroyOnLoad(gameObject);
		
		float startingTime = Time.realtimeSinceStartup;
		
		while ( www.isDone == false )
		{
			// A timeOut of zero or less waits without limit. Real time is used, so timeScale does
			// not stretch it.
			if ( timeOut > 0 )
			{
				float elapsed = Time.realtimeSinceStartup - startingTime;				
				if ( elapsed > timeOut )
				{
					Debug.LogError("WWWProcessor request timedOut: " + www.url);
					// On timeout the request is stopped and the callback gets false and "timed out".
					www.Dispose();
					callback.Invoke(false,"timed out");					
					Destroy(gameObject);
					yield break;
				}
			}
		    yield return 1;
		}		
		Debug.Log("WWWProc Finished: " + (Time.realtimeSinceStartup - startingTime) + " for url " + www.url, "system");
		
		//Did we get any error messages 
		if (string.IsNullOrEmpty(www.error))
		{			
			//Are we to handle the caching here? 
			if ( m_behavior == Behavior.CachedResults )
			{
				WWWCachedData.CacheData(www.url, www.text); 
			}
			
		    callback.Invoke(true, www.text);
		}
		else
		{
			Debug.LogError("WWWProcessor request failed: " + www.error + " / " + www.text + " / " + www.url);
			// On failure the callback gets the error text, not the response body.
			callback.Invoke(false,www.error);
		}
		
		//Destroy myself
		Destroy(gameObject);
	}
}
