/*
 * Registers the first component of type T to run Awake as the shared instance and destroys the
 * GameObject of any later duplicate. Instance never creates anything; it is null until such an
 * object has awoken. OnDestroy and StaticDestroy both clear the reference.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Subclasses that override Awake must call base.Awake, or the instance is never registered.
    /// </summary>
    protected virtual void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this as T;
        }
        else
        {
            Debug.LogError("Multiple singletons: " + typeof(T).ToString() + " " + this.name +
                ".  Destroying \"" + this.gameObject.name + "\", not \"" + ms_instance.name + "\"");
            Destroy(this.gameObject);
        }
    }
    
    private static T ms_instance;
    public static T Instance
    {
        get
        {
            return ms_instance;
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
        }
    }
    
    /// <summary>
    /// Only the kept instance clears the reference; a destroyed duplicate leaves it.
    /// </summary>
    private void OnDestroy()
    {
        if (ms_instance == this)
            ms_instance = null;
    }
}
