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
			if ( www.text.StartsWith("GIF89a2") ) 
			{
				Debug.Log("No good: " + url);
				yield break;
			}
			
			// The texture of an earlier download is no longer shown, so it is freed.
			if ( RemoteTexture != null )
			{
				Destroy( RemoteTexture );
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
		// The renderer is kept, so later downloads and ResetTexture cover it; a texture that
		// already arrived is applied now.
		m_originalTex[ rend ] = rend.sharedMaterial.mainTexture;	
		m_interestedRenderers.Add(rend);
		if ( RemoteTexture != null )
		{
			rend.material.mainTexture = RemoteTexture;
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
