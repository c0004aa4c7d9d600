/*
 * Collects line segments from static calls and draws them each frame with Debug.DrawLine through a
 * hidden, unsaved helper object that is created on first use. Persistent lines stay until Clear;
 * temporary lines are drawn once and then dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugLines : MonoBehaviour
{
    struct LineData
    {
        public Vector3 m_start;
        public Vector3 m_end;
        public Color m_color;
    }

    private static int s_frame = -1;
    private static List<LineData> s_lines = new List<LineData>();
    private static List<LineData> s_templines = new List<LineData>();

    private static DebugLines Inst;

    private static void CheckExists()
    {
        if (Inst == null)
        {
            Inst = new GameObject("_DebugLines")
            {
                hideFlags = HideFlags.HideAndDontSave
            }.AddComponent<DebugLines>();
        }
    }

    public static void Line(Vector3 start, Vector3 end, Color color, bool temp)
    {
        CheckExists();
        // s_frame stays -1 until the helper's Start runs, so lines requested before then are
        // discarded, including those in the call that creates the helper.
        if (s_frame == -1)
            return;

        List<LineData> data = temp ? s_templines : s_lines;

        data.Add(new LineData()
        {
            m_start = start,
            m_end = end,
            m_color = color
        });

    }

    public static void Circle(Vector3 center, float radius, Color color, bool temp)
    {
        CheckExists();
        if (s_frame == -1)
            return;

        Vector3 s = center + new Vector3(radius, 0.0f, 0.0f);
        
        // Fifteen 24-degree steps trace the circle in the XZ plane; the last end point, at 360
        // degrees, meets the start on +X.
        for(int p=0;p<360;)
        {
            p += 24;
            float r = p * Mathf.Deg2Rad; //degrees to radians

            Vector3 e = center + new Vector3(Mathf.Cos(r), 0.0f, Mathf.Sin(r))*radius;
            Line(s, e, color, temp);
            s = e;
        }
    }

    public static void Clear()
    {
        s_lines.Clear();
        s_templines.Clear();
    }

    void Start()
    {
        s_frame = 0;
    }

    void Update()
    {
        if (s_frame != Time.frameCount)
        {
            for (int i = 0; i < s_lines.Count; i++)
            {
                Debug.DrawLine(s_lines[i].m_start, s_lines[i].m_end, s_lines[i].m_color);
            }
            for (int i = 0; i < s_templines.Count; i++)
            {
                Debug.DrawLine(s_templines[i].m_start, s_templines[i].m_end, s_templines[i].m_color);
            }
            // Only temporary lines are cleared after drawing, so persistent lines are redrawn
            // every frame.
            s_templines.Clear();

            s_frame = Time.frameCount;
        }
    }
	
}
