/*
 * Dismisses the parent's UIPanelManager forwards once m_time seconds of scaled time have passed
 * since Start or the latest enable.
 */
using UnityEngine;

public class MenuTimedClosePanel : MonoBehaviour
{
    public float m_time = 0.0f;
    float m_timer;

    void Start()
    {
        m_timer = m_time;
    }

    void OnEnable()
    {
        m_timer = m_time;
    }

    void Update()
    {
        m_timer -= Time.deltaTime;
        if ( m_timer <= 0.0f )
        {
            transform.parent.GetComponent<UIPanelManager>().Dismiss( UIPanelManager.MENU_DIRECTION.Forwards );
        }
    }
}
