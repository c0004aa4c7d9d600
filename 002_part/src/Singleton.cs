/*
 * Holds one plain, non-Unity object of type T. Instance stays null until CreateInstance is called,
 * and each call replaces the previous object.
 */
using UnityEngine;

public class Singleton<T> where T : class, new()
{
    private static T ms_instance;
    
    public static void CreateInstance()
    {
        ms_instance = new T();
    }
    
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
        ms_instance = null;
    }
}
