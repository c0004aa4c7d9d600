/*
 * Provides one persistent instance of a MonoBehaviour T, built from a prefab in Resources whose
 * path is T's type name. The first Instance read looks for T objects already loaded and reuses the
 * last one when there are several. Otherwise it loads the prefab, instantiates it, keeps it across
 * scene loads and takes its T component.
 */
using UnityEngine;
using System;

public class SingletonResource<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T ms_instance;
    
    private static GameObject m_resourcePrefab = null;
    public static T Instance
    {
        get
        {
            if (ms_instance == null)
            {
                CreateInstance();
            }
            
            return ms_instance;
        }
    }
    
    public static void CreateInstance()
    {
        if (ms_instance != null)
            return;
        
        // if it's already in memory
        UnityEngine.Object[] allObj = Resources.FindObjectsOfTypeAll(typeof(T));
        foreach(UnityEngine.Object obj in allObj)
        {
            Debug.Log(obj.name);
        }
        
        // More than one match logs an error, except in the editor when there are exactly two, and
        // the last match is used.
        if (allObj.Length > 1)
        {
            // ignore this error when in the editor as sometimes scripts are not properly cleaned up
            if (!Application.isEditor || allObj.Length > 2)
                Debug.LogError("BIG BAD ERROR: more than one instance of " + typeof(T).ToString() + " exists");
            
            ms_instance = allObj[allObj.Length-1] as T;
            return;
        }
        else if (allObj.Length == 1)
        {
            Debug.Log("resource already exists in memory");
            m_resourcePrefab = allObj[0] as GameObject;
        }
        
        // loading from disk
        Debug.Log("loading from disk");
        
        // The prefab path is typeof(T).ToString(), so a type inside a namespace needs that full
        // name as its Resources path.
        m_resourcePrefab = Resources.Load(typeof(T).ToString()) as GameObject;
        if (m_resourcePrefab == null)
        {
            Debug.LogError("BIG BAD ERROR: couldn't instantiate " + typeof(T).ToString());
            return;
        }
        
        GameObject newGO = Instantiate(m_resourcePrefab) as GameObject;
        if (newGO != null)
        {
            DontDestroyOnLoad(newGO);
            // If the instantiated object has no T component, ms_instance stays null and the next
            // Instance read instantiates another copy.
            ms_instance = newGO.GetComponent(typeof(T)) as T;
        }
    }
    
    public static bool Exists()
    {
        return ms_instance != null;
    }

    public static void StaticDestroy()
    {
        if (ms_instance != null)
        {
            Destroy(ms_instance.gameObject);
            ms_instance = null;
            m_resourcePrefab = null;
        }
    }
    
    void OnApplicationQuit()
    {
        if (Application.isEditor)
        {
            DestroyImmediate(this.gameObject);
        }
    }
}
