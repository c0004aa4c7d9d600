using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WWWTexture : MonoBehaviour
{
	public Texture2D RemoteTexture { get; protected set; }
	public string m_serverPath;
	public string m_getArgs;
	
	public bool m_bDownloadAtStart;
	
	/// <summary>
	/// Keeps each renderer's original shared texture so ResetTexture can restore it.
	/// </summary>
	private Dictionary< Renderer, Texture> m_originalTex = new Dictionary<Renderer, Texture>();
	public List<Renderer> m_interestedRenderers = new List<Renderer>();
		
	public virtual void Start ( )
	{
		//Grab our original tex
		if ( renderer != null )
		{
			// Start records the originals before the optional download can replace them.
			m_originalTex[ renderer ] = renderer.sharedMaterial.mainTexture;				
		}
		
		for ( int i = 0; i < m_interestedRenderers.Count; ++i )
		{
			m_originalTex[ m_interestedRenderers[i] ] = m_interestedRenderers[i].sharedMaterial.mainTexture;	
		}
		
		if ( m_bDownloadAtStart )
		{
			StartCoroutine(Download_Impl());
		}
	}
		
	public void Download( string url )
	{
		m_serverPath = url;
		Download();
	}
	
	public void Download( )
	{
		StartCoroutine(Download_Impl());
	}
	
	private IEnumerator Download_Impl ()
	{
		string url;
		if (m_getArgs != null && m_getArgs != string.Empty)
		{
			// m_getArgs holds the query without the leading "?".
			url = m_serverPath + "?"+m_getArgs;
		}
		else
		{
			url = m_serverPath; 
		}		
		WWW www = new WWW(url);
		yield return www;
	
		if (string.IsNullOrEmpty(www.error))
		{
			// A response starting with this text is dropped silently, with no error log and no
			// texture change.
			if ( www.text.Substring(0,7) == "GIF89a2") 
			{
				Debug.Log("No good: " + url);
				yield break;
			}
			
			RemoteTexture = www.texture;
			ApplyNewTexture();
		}	
		else
		{
			Debug.LogError("WWWTexture error: " + www.error);
		}
	}
	
	protected virtual void ApplyNewTexture ()
	{
		//Apply the texture 
		if ( renderer != null )
		{
			// Setting material gives each renderer its own instance, so objects sharing the
			// material keep their texture.
			renderer.material.mainTexture = RemoteTexture;
		}
		
		//Apply the new texture to the renders we have
		foreach ( Renderer rend in m_interestedRenderers )
		{
			rend.material.mainTexture = RemoteTexture;
		}
	}
	
	public void ApplyToRenderer ( Renderer rend )
	{
		// If the texture has not arrived yet, the renderer is queued and ApplyNewTexture covers it
		// later.
		m_originalTex[ rend ] = rend.sharedMaterial.mainTexture;	
		if ( RemoteTexture != null )
		{
			rend.material.mainTexture = RemoteTexture;
		}
		else
		{
			m_interestedRenderers.Add(rend);
		}
	}
	
	public virtual void ResetTexture ()
	{
		//Set our texture back 
		if ( renderer != null && m_originalTex.ContainsKey ( renderer ) )
		{
			renderer.material.mainTexture = m_originalTex[ renderer ];
		}
		
		foreach ( Renderer rend in m_interestedRenderers )
		{
			if ( m_originalTex.ContainsKey ( rend ) )
			{
				rend.material.mainTexture = m_originalTex[ rend ];
			}
		}
	}
}
