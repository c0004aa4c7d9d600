/*
 * Keeps a static registry of special modes, keyed by GameObject name and filled as each mode's
 * Awake runs, and tracks the one active mode. Callers pass a mode string of the form name or
 * name,arg,...; only the part before the first comma is looked up, and the whole split array, with
 * the name at index 0, goes to the instance's ActivateMode. Rules code checks m_activeMode for
 * progression and chop events, and DeactivateMode clears it and restores the normal background.
 */
using UnityEngine;
using System.Collections.Generic;


public class SpecialModeBase : MonoBehaviour
{
    protected static Dictionary<string,SpecialModeBase> ms_modes = new Dictionary<string,SpecialModeBase>();

    public Texture2D m_overrideBG;
    public static SpecialModeBase m_activeMode;

    /// <summary>
    /// Indexes the dictionary directly, so an unregistered name throws KeyNotFoundException.
    /// </summary>
    public static SpecialModeBase GetMode(string modename)
    {
        return ms_modes[modename];
    }

    public static bool IsModeValid( string modename )
    {
        string[] args = modename.Split(',');
        if (args.Length > 1)
            modename = args[0];

        if (ms_modes.ContainsKey( modename ))
        {
            return ms_modes[modename].IsStillValid();                
        }

        return false;
    }

    /// <summary>
    /// Returns false only for an unknown name. A registered mode whose own ActivateMode declines
    /// still returns true, just without the background override.
    /// </summary>
    public static bool ActivateMode( string modename )
    {
        string[] args = modename.Split(',');
        if (args.Length > 1)
            modename = args[0];

        if (ms_modes.ContainsKey( modename ))
        {
            if (ms_modes[modename].ActivateMode( args ))
            {
                Texture2D bg = ms_modes[modename].m_overrideBG;
                if (bg != null)
                {
                    MonoSingleton<BGManager>.Instance.OverrideSpecialDoors(bg);
                }
            }
        }
        else
        {
            Debug.LogError("Asked for invalid mode name: " +modename);
            return false;
        }

        return true;
    }

    // call base if overriding
    public void Awake()
    {
        // A later mode with the same GameObject name replaces the earlier entry.
        ms_modes[name] = this;
    }

    // return if we can start this mode, or if we should reroll
    public virtual bool IsStillValid()
    {
        return true;
    }

    // return success
    // call base if overriding
    public virtual bool ActivateMode( string[] args )
    {
        m_activeMode = this;

        return true;
    }

    // call base if overriding
    public void DeactivateMode()
    {
        // Clears the active slot no matter which mode is currently active.
        m_activeMode = null;

        // Return to normal background
        if (m_overrideBG != null)
        {
            MonoSingleton<BGManager>.Instance.SwitchToCurrent(true);
        }
    }

    // Any special modes that push progressions should implement this
    public virtual bool ReadyToPopProgression()
    {
        return true;
    }

    public virtual void PoppedProgression()
    {

    }

    public virtual void MainFishChopped( Fish baseFish )
    {}
    
    // Defaults to 'true'
    public virtual bool SingleShrimpOnly()
    {
        return true;
    }
}
