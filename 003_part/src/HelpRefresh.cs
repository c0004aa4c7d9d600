/*
 * When OnPanelEnable is called, waits three frames, then scrolls the help list to 0.01 and
 * repositions its items.
 */
using UnityEngine;
using System.Collections;

public class HelpRefresh : MonoBehaviour
{
    public UIScrollList  m_helpScrolllist;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnPanelEnable()
    {
        StartCoroutine(RefreshScrollList());
    }
    public IEnumerator RefreshScrollList()
    {
        // Each yield return pauses the coroutine for one frame before the list is changed.
        yield return 1;
        yield return 1;
        yield return 1;
        m_helpScrolllist.ScrollListTo(0.01f);
        m_helpScrolllist.RepositionItems();
    }
}
