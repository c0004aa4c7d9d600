using UnityEngine;
using System;

/// <summary>
/// Downloadable remote config. Listeners are called each time new data arrives, and at once when
/// they register after data is already here.
/// </summary>
public class JALVANEXConfig : MonoBehaviour
{
	private object m_data;
	private Action<JALVANEXConfig> m_updateDelegate;

	public T GetData<T>( )
	{
		return m_data is T ? (T)m_data : default( T );
	}

	public void RegisterForUpdates( Action<JALVANEXConfig> listener )
	{
		m_updateDelegate += listener;
		if ( m_data != null )
			listener( this );
	}

	public void UnregisterForUpdates( Action<JALVANEXConfig> listener )
	{
		m_updateDelegate -= listener;
	}

	protected void SetData( object data )
	{
		m_data = data;
		if ( m_updateDelegate != null )
			m_updateDelegate( this );
	}

	/// <summary>
	/// Starts a download when one is due; true when it did.
	/// </summary>
	public virtual bool DownloadCfgIfTime( )
	{
		return false;
	}
}
