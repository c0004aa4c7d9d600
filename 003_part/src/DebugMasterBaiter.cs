/*
 * Loads the Splash level at Start and stays across scene loads as a debug overlay whose toggle
 * opens a panel for overriding SpecialMode_MasterBaiter. Its settings are boxed values in a
 * string-keyed dictionary, created when the panel first opens. They are handed to
 * SpecialMode_MasterBaiter.m_debugSettings while the override is checked, and that field is set to
 * null when it is not.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugMasterBaiter : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);

        Application.LoadLevel("Splash");
    }

    void Update()
    {
    }

    private bool bShowingUI = false;
    private Dictionary<string, System.Object> m_debugSettings;
    void OnGUI()
    {
        // Scales the GUI so a layout 480 units wide fills the screen width; at 960 pixels wide
        // everything is drawn at twice its size.
        float s = Screen.width / 480.0f;
        Matrix4x4 mtx = Matrix4x4.Scale(new Vector3(s, s, s));
        GUI.matrix = mtx;
        
        if (GUILayout.Button(bShowingUI ? "-" : "+"))
        {
            bShowingUI = !bShowingUI;
        }

        if (bShowingUI)
        {
            if (m_debugSettings == null)
            {
                m_debugSettings = new Dictionary<string, object>();
                // Each value must keep the boxed type set here, because the reads below unbox to
                // bool or int.
                m_debugSettings["bOverrideBaiter"] = false;
                m_debugSettings["fishSelected"] = 0;
                m_debugSettings["overrideLevel"] = 1;
                m_debugSettings["ForceOnProgression"] = -1;
            }

            GUILayout.Label("Test Master Baiter");

            m_debugSettings["bOverrideBaiter"] = GUILayout.Toggle(
                (bool)m_debugSettings["bOverrideBaiter"], "Override Master Baiter");

            if ((bool)m_debugSettings["bOverrideBaiter"])
            {
                m_debugSettings["fishSelected"] = GUILayout.SelectionGrid(
                    (int)m_debugSettings["fishSelected"], SpecialMode_MasterBaiter.fishtypes, 2);

                GUILayout.BeginHorizontal();
                int lvl = (int)m_debugSettings["overrideLevel"];
                GUILayout.Label("fish level: " + lvl);
                // The slider's float is truncated, so level 3 is reached only with the handle at
                // the far end.
                m_debugSettings["overrideLevel"] = (int)GUILayout.HorizontalSlider(lvl, 1, 3);
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("Force baiter on progression #:");
                string f = GUILayout.TextField(((int)m_debugSettings["ForceOnProgression"]).ToString());
                int r;
                // Text that does not parse leaves r at 0, and 0 is stored.
                int.TryParse(f, out r);
                m_debugSettings["ForceOnProgression"] = r;
                GUILayout.EndHorizontal();

                SpecialMode_MasterBaiter.m_debugSettings = m_debugSettings;
            }
            else
            {
                SpecialMode_MasterBaiter.m_debugSettings = null;
            }
        }
    }


}
