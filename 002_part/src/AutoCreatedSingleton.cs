/*
 * Lazily builds one component of type T on a new GameObject the first time Instance is read. The
 * object persists across scene loads and is kept out of saved scenes. Exists checks for the
 * component without creating it, and StaticDestroy releases it so that the next Instance read
 * builds a fresh one. In the editor, the object is destroyed immediately on quit.
 */
using UnityEngine;

public class AutoCreatedSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T ms_instance;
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
        if (ms_instance == null)
        {
            // For example, a T named RRGXBoxLiveBridge gives an object called
            // RRGXBoxLiveBridgeSingleton.
            string name = typeof(T).ToString() + "Singleton";
            
            GameObject go = new GameObject(name);
            DontDestroyOnLoad(go);
            go.hideFlags = HideFlags.DontSave;
            
            ms_instance = go.AddComponent<T>();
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
            // Destroy only takes effect at the end of the frame, but the reference is cleared at
            // once, so Exists is false straight away.
            Destroy(ms_instance.gameObject);
            ms_instance = null;
        }
    }
    
    public virtual void OnApplicationQuit()
    {
    	// In Unity 4.1.5, at least, destroying using Destroy(this.gameObject) doesn't work,
    	// giving an error on editor exit "DestroyObjectWithContext: Destroy called more than once."
    	if (Application.isEditor)
        {
            DestroyImmediate(this.gameObject);
        }
    }
}
