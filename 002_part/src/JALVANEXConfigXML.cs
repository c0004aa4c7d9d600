using UnityEngine;
using System.Collections;

/// <summary>
/// Remote config as an XML document whose element is "data"; GetData&lt;XMLNode&gt; gives that
/// element. A download is due again when the last one failed or is m_refreshSeconds old.
/// </summary>
public class JALVANEXConfigXML : JALVANEXConfig
{
	public float m_refreshSeconds = 600f;

	private string m_url;
	private bool m_bDownloading = false;
	private bool m_bHaveData = false;
	private float m_lastDownloadTime;

	public void DownloadCfg( string url )
	{
		m_url = url;
		StartCoroutine( Download( url ) );
	}

	public override bool DownloadCfgIfTime( )
	{
		if ( m_url == null || m_bDownloading )
			return false;
		if ( m_bHaveData && Time.realtimeSinceStartup - m_lastDownloadTime < m_refreshSeconds )
			return false;
		DownloadCfg( m_url );
		return true;
	}

	private IEnumerator Download( string url )
	{
		m_bDownloading = true;
		WWW www = new WWW( url );
		yield return www;
		m_bDownloading = false;
		m_lastDownloadTime = Time.realtimeSinceStartup;

		if ( !string.IsNullOrEmpty( www.error ) )
		{
			Debug.LogWarning( "Config download failed: " + www.error + " " + url );
			yield break;
		}
		XMLNode doc = new XMLParser( ).Parse( www.text );
		XMLNode data = doc != null ? doc.GetNode( "data>0" ) : null;
		if ( data == null )
		{
			Debug.LogWarning( "Config is not valid: " + url );
			yield break;
		}
		Debug.Log( "Config downloaded: " + url, "CFG" );
		m_bHaveData = true;
		SetData( data );
	}
}
