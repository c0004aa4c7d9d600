using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Downloadable content: asset bundles fetched by name and version from the service URL and kept
/// for the rest of the session. A download that fails, or that yields no bundle, is forgotten, so
/// the next request starts it again.
/// </summary>
public class RRGDLCManager : AutoCreatedSingleton<RRGDLCManager>
{
	public string m_serviceURL;

	class DLC
	{
		public int m_version;
		public WWW m_www;
		public AssetBundle m_bundle;
		public bool m_bDone;
	}

	// Downloads under way or finished, by bundle name.
	private Dictionary<string, DLC> m_dlcs = new Dictionary<string, DLC>();

	/// <summary>
	/// True when this version is cached or already coming; otherwise starts its download and is
	/// true, unless there is no network.
	/// </summary>
	public bool DLCCachedOrStart(string name, int version)
	{
		if (Find(name, version) != null)
		{
			return true;
		}
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}
		StartDownload(name, version);
		return true;
	}

	/// <summary>
	/// Hands the bundle to onDone, downloading it first if need be; null when it cannot be had. The
	/// answer comes on a later frame, after any level load the caller has just asked for.
	/// </summary>
	public void GetDLC(string name, int version, Action<AssetBundle> onDone)
	{
		DLC dlc = Find(name, version);
		if (dlc == null)
		{
			dlc = StartDownload(name, version);
		}
		StartCoroutine(WaitForDLC(dlc, onDone));
	}

	private DLC Find(string name, int version)
	{
		DLC dlc;
		if (m_dlcs.TryGetValue(name, out dlc) && dlc.m_version == version)
		{
			return dlc;
		}
		return null;
	}

	private DLC StartDownload(string name, int version)
	{
		DLC dlc = new DLC();
		dlc.m_version = version;
		dlc.m_www = new WWW(m_serviceURL + "/dlc/" + name + "." + version + ".unity3d");
		m_dlcs[name] = dlc;
		StartCoroutine(Download(name, dlc));
		return dlc;
	}

	private IEnumerator Download(string name, DLC dlc)
	{
		yield return dlc.m_www;

		if (string.IsNullOrEmpty(dlc.m_www.error))
		{
			dlc.m_bundle = dlc.m_www.assetBundle;
		}
		if (dlc.m_bundle == null)
		{
			Debug.LogWarning("DLC " + name + " v" + dlc.m_version + " failed: " + (string.IsNullOrEmpty(dlc.m_www.error) ? "no asset bundle" : dlc.m_www.error) + " / " + dlc.m_www.url);
			if (Find(name, dlc.m_version) == dlc)
			{
				m_dlcs.Remove(name);
			}
		}
		dlc.m_bDone = true;
	}

	private IEnumerator WaitForDLC(DLC dlc, Action<AssetBundle> onDone)
	{
		do
		{
			yield return null;
		}
		while (!dlc.m_bDone);

		onDone(dlc.m_bundle);
	}
}
