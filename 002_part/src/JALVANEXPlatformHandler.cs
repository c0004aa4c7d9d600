/*
 * Decides in Awake whether its GameObject stays, and destroys it through KillMe at the first
 * failed test. Destroy filters run first, and any match removes the object. A non-empty keep list
 * then needs at least one match. A surviving object stays on a device whose manufacturer is
 * "Amazon" if m_Amazon is set, and on any other manufacturer if m_Android is set; this includes
 * the editor, which reports "Editor".
 */
using UnityEngine;

public class JALVANEXPlatformHandler : MonoBehaviour 
{
    [System.Serializable]
    public class Filter
    {
        public string m_key;
        public string m_value;
    }    
    
    public Filter [] m_destroyFilters;
    public Filter [] m_keepFilters;
    //exclusively Android or Amazon
    
    public bool m_iOS = true;
    public bool m_Android = true;
    public bool m_Amazon = true;
    public bool m_Desktop = true;
    public bool m_MetroX86 = true;
    public bool m_MetroARM = true;
    public bool m_WP8 = true;
    public bool m_browser = true;
    public bool m_Flash = true;

    bool CheckCriteria(Filter f)
    {
        // The value "!^" matches any non-empty config value instead of an exact string.
        if(f.m_value=="!^")
            return JALVANEXCrossPlatformCfg.GetValue(f.m_key) != string.Empty;
        return JALVANEXCrossPlatformCfg.GetValue(f.m_key) == f.m_value;
    }
    
    public void Awake()
    {
        if(m_destroyFilters!=null)
        {
            foreach(Filter f in m_destroyFilters)
            {
                if(CheckCriteria(f))
                {
                    KillMe();
                    return;
                }
            }
        }
        
        if(m_keepFilters!=null && m_keepFilters.Length > 0)
        {
            bool bHasMatch = false;
            foreach(Filter f in m_keepFilters)
            {
                if(CheckCriteria(f))
                {
                    bHasMatch = true;
                    break;
                }
            }
            if(!bHasMatch)
            {
                KillMe();
                return;
            }
        }
        
        string manufacturer = JALVANEXMiscTools.GetManufacturer();
        bool bIsAmazon = manufacturer == "Amazon";

        if(m_Amazon && bIsAmazon)
            return;
        if(m_Android && !bIsAmazon)
            return;

        KillMe();
        return;
    }
    
    /// <summary>
    /// Virtual, so a subclass can replace destroying the whole GameObject.
    /// </summary>
    protected virtual void KillMe()
    {
        Destroy(gameObject);
    }
}
