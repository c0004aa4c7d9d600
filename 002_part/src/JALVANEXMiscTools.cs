/*
 * Static helpers for path names, string formatting, app identity and device facts, mostly backed
 * by Android Java calls through Unity's AndroidJavaClass and AndroidJavaObject. The bundle ID and
 * version are fetched once and kept in static strings. In the editor they come from PlayerPrefs
 * with built-in defaults, and SetVersionString can fix the version before any lookup. GetUniqueID
 * picks the first usable of several device IDs and falls back to a generated ID kept in
 * PlayerPrefs.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public class JALVANEXMiscTools
{
    static string ms_bundleID = null;
    static string ms_verString = string.Empty;

    /// <summary>
    /// Filled on the first GetAndroidID call and reused afterwards.
    /// </summary>
    private static AndroidJavaObject m_jalvanexFacade;

    /// <summary>
    /// Example: "a/b/file.png" and "file.png" give "file"; a name with no dot, as in "a.b/file",
    /// is given whole.
    /// </summary>
    public static string FNExtractBaseName(string path)
    {
        int start = path.LastIndexOf('/');
        if(start < 0)
            start = 0;
        else
            start++;
        // Example: for "dir/.hidden", start and end are both 4, so the result is an empty string.
        int end = path.LastIndexOf('.');
        if(end < start)
            end = path.Length;
        return path.Substring(start, end - start);
    }

    public static string StringFormat(string baseStr, params System.Object [] args)
    {
        return System.String.Format(baseStr, args);
    }
    
    public static void SetVersionString(string inver)
    {
        ms_verString = inver;
    }
    
    /// <summary>
    /// Only a non-empty ID is cached, so an empty result is looked up again on the next call.
    /// </summary>
    public static string GetBundleIdentifier() 
    {
        if(ms_bundleID!=null && ms_bundleID.Length > 0)
            return ms_bundleID;
        if(Application.isEditor) 
            ms_bundleID = PlayerPrefs.GetString("__JALVANEXCrossPlat_bundle", "Editor");
        else
            GetPackageInfo();
    
        return ms_bundleID;
    }
    
    public static string GetBundleVersion() 
    {
        if(ms_verString!=null && ms_verString.Length > 0)
            return ms_verString;

        // The editor default contains "QA", so IsQABuild is true in the editor unless the stored
        // version says otherwise.
        if(Application.isEditor) 
            ms_verString = PlayerPrefs.GetString("__JALVANEXCrossPlat_version", "0.0_QA");
        else
            GetPackageInfo();
        return ms_verString;
    }
    
    public static bool IsQABuild()
    {
        return GetBundleVersion().Contains("QA");
    }

    public static string GetUniqueID()
    {
        if(Application.isEditor)
        {
            string id = PlayerPrefs.GetString("_debugUID", string.Empty);
            if(id != string.Empty)
                return id;
            else
                return "Editor_"+GetInternalID();
        }

        // Tries the Android ID first, then Unity's device identifier unless it is empty or "0",
        // and then the generated internal ID.
        string sA = GetAndroidID();
        //there's a bug in some Samsung devices continuing to return the same ID after an app is uninstalled/removed. (Google on it)
        // check to see if it's the "blacklisted"/suspect Android ID, if so, skip it
        if(sA == null || sA.Length == 0 || sA == "9774d56d682e549c")
        {
            string uid = SystemInfo.deviceUniqueIdentifier;
            if(uid == null || uid.Length == 0 || uid == "0")
            {                    
                //if it returns null, it's not supported, just genearate a unique GUID and store so it's persistent across sessions.                
                return GetInternalID();
            }
            else
                return uid;
        }
        else
            return sA;
    }
    
    static string GetInternalID()
    {
        string id = PlayerPrefs.GetString("__intID", string.Empty);
        if(id.Length==0)
        {
            // Joins two numbers as text; for example, a hash of -12345 and a random 678 give
            // "-12345678". The result is stored so later calls return the same ID.
            id = DateTime.Now.GetHashCode().ToString()+UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            PlayerPrefs.SetString("__intID", id);
        }
        return id;
    }
    
    /// <summary>
    /// Fills the bundle cache, and the version cache unless a version is already set, in one
    /// Android call.
    /// </summary>
    static void GetPackageInfo()
    {
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var actObj = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        string package = actObj.Call<string>("getPackageName");
        AndroidJavaObject packageManager = actObj.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", package, 0);

        // A version already set through SetVersionString is kept, while the bundle ID is always
        // replaced.
        if(ms_verString==null || ms_verString.Length == 0)
            ms_verString = packageInfo.Get<string>("versionName");
        ms_bundleID = packageInfo.Get<string>("packageName");
        packageInfo.Dispose();
        packageManager.Dispose();
        actObj.Dispose();
        unityPlayerClass.Dispose();
    }

    static string GetAndroidID()
    {
        if (m_jalvanexFacade == null)
        {
            using (AndroidJavaClass facadeClass = new AndroidJavaClass("com.quameren.unity3d.JALVANEXFacade"))
            {
                m_jalvanexFacade = facadeClass.CallStatic<AndroidJavaObject>("instance");
            }
        }
        // Each call asks the cached facade object for the ID again; only the facade itself is
        // kept.
        return m_jalvanexFacade.Call<string>("GetAndroidID");
    }
    
    public static void StartupCookieSyncManager()
    {
        if (Application.isEditor)
        {
            return;
        }
                
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var actObj = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass jcs = new AndroidJavaClass("android.webkit.CookieSyncManager");
        // The object returned by createInstance is disposed at once; only the call's side effect
        // is needed here.
        jcs.CallStatic<AndroidJavaObject>("createInstance", actObj).Dispose();
        jcs.Dispose();
        actObj.Dispose();
        playerClass.Dispose();
    }
    
    public static string GetManufacturer()
    {
        if (Application.isEditor)
        {
            return "Editor";
        }

        AndroidJavaClass androidBuild = new AndroidJavaClass("android.os.Build");
        string manufacturer = androidBuild.GetStatic<string>("MANUFACTURER");
        
        return manufacturer;
    }
    
    /// <summary>
    /// Returns the first interface whose physical address prints as a non-empty string, or null if
    /// there is none.
    /// </summary>
    public string GetMacAddress()
    {
        string strRet = string.Empty;
        System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
        foreach(System.Net.NetworkInformation.NetworkInterface nic in nics)
        {
            System.Net.NetworkInformation.PhysicalAddress mad = nic.GetPhysicalAddress();
            if(mad.ToString() != string.Empty)
                return mad.ToString();
        }
        return null;
    }

    public static void LockCursorIfFullscreen(bool isFullscreen)
    {
        
    }

}
