/*
 * Relays point and featured-app callbacks to static events, so listeners subscribe without holding
 * a reference to the manager. The first Instance read creates two GameObjects that survive scene
 * loads: one holds this manager and one holds a TapjoyAndroidManager. Each callback method raises
 * its matching event only when at least one listener is attached, and does nothing otherwise.
 */
using UnityEngine;
using System;
using System.Collections;

public class JALVANEXTapjoyManager : MonoBehaviour
{
    private static JALVANEXTapjoyManager ms_instance;
    public static GameObject ms_internalManager = null;

    public static event Action<int> tapPointsReceivedEvent;
    public static event Action receiveTapPointsFailedEvent;
    public static event Action<int> tapPointsSpentEvent;
    public static event Action spendTapPointsFailedEvent;
    public static event Action<Hashtable> featuredAppDidLoadEvent;
    public static JALVANEXTapjoyManager Instance
    {
        get
        {
            if (ms_instance == null)
            {
                // Both objects are created together, and only while ms_instance is null, so there
                // is one of each per manager.
                GameObject obj = new GameObject();
                DontDestroyOnLoad(obj);
                ms_instance = obj.AddComponent<JALVANEXTapjoyManager>();

                obj = new GameObject();
                DontDestroyOnLoad(obj);
                obj.AddComponent<TapjoyAndroidManager>();
            }
            return ms_instance;
        }
    }

    public void tapPointsReceived(int points)
    {
        if (tapPointsReceivedEvent != null)
        {
            tapPointsReceivedEvent(points);
        }
    }

    public void receiveTapPointsFailed()
    {
        if (receiveTapPointsFailedEvent != null)
        {
            receiveTapPointsFailedEvent();
        }
    }

    /// <summary>
    /// The value given is passed through unchanged as the remaining balance, not the amount spent.
    /// </summary>
    public void tapPointsSpent(int remainingTapPoints)
    {
        if (tapPointsSpentEvent != null)
        {
            tapPointsSpentEvent(remainingTapPoints);
        }
    }

    public void spentTapPointsFailed()
    {
        if (spendTapPointsFailedEvent != null)
        {
            spendTapPointsFailedEvent();
        }
    }

    public void featuredAppDidLoad(Hashtable info)
    {
        if (featuredAppDidLoadEvent != null)
        {
            featuredAppDidLoadEvent(info);
        }
    }


}
