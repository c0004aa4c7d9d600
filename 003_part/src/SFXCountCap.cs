/*
 * Caps how many sound effect objects play at once in each group and recycles finished instances.
 * Instances count themselves in ms_cappedSFX while enabled, and on disable they go back onto a
 * per-prefab stack in ms_sfxCache, which TrySpawnSFX pops before it instantiates a new one.
 * GetPermissionToPlay and ReleasePermission use the same counters for sounds that are not spawned
 * as objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SFXCountCap : MonoBehaviour {

    public enum eCapGroups {
        GUNSHOTS,
        SPLATS,
        VO,
        HOWMANY
    }
    
    protected static int[] ms_cappedSFX = new int[(int)eCapGroups.HOWMANY];

    static Dictionary<GameObject, Stack<GameObject>> ms_sfxCache = new Dictionary<GameObject, Stack<GameObject>>();
    /// <summary>
    /// Caps follow the enum order: GUNSHOTS and SPLATS 8, VO 1.
    /// </summary>
    static readonly int[] ms_caps = {8, 8, 1};

    public static GameObject TrySpawnSFX(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        SFXCountCap s = prefab.GetComponent<SFXCountCap>();
        if (s != null)
        {
            int i = (int)s.m_capGroup;
            // A group at its cap spawns no more; with a cap of 8, eight are allowed at once.
            if (ms_cappedSFX[i] >= ms_caps[i])
            {
                return null;
            }
        }

        GameObject go = null;

        if (ms_sfxCache.ContainsKey(prefab))
        {
            Stack<GameObject> stack = ms_sfxCache[prefab];
            // Cached entries that were destroyed compare equal to null in Unity and are skipped.
            while (stack.Count > 0 && go == null)
                go = stack.Pop();

            if (go != null)
            {
                // Reused objects are placed at pos and rot, as new instances are.
                go.transform.position = pos;
                go.transform.rotation = rot;
                go.SetActiveRecursively(true);
                return go;
            }
        }
        else
        {
            ms_sfxCache.Add(prefab, new Stack<GameObject>());
        }

        go = Instantiate(prefab, pos, rot) as GameObject;
        // The prefab is recorded so that OnDisable returns the instance to the right stack; this
        // requires the prefab to carry SFXCountCap.
        go.GetComponent<SFXCountCap>().m_myPrefab = prefab;

        return go;
    }

    GameObject m_myPrefab;

    public eCapGroups m_capGroup;

	// Use this for initialization
	void Start () {
        if (m_capGroup >= eCapGroups.HOWMANY)
        {
            Debug.LogError("ERR: invalid sfx cap capgroup set");
        }
	}

    void OnEnable()
    {
        ms_cappedSFX[(int)m_capGroup]++;
    }

    void OnDisable()
    {
        ms_cappedSFX[(int)m_capGroup]--;
        ms_sfxCache[m_myPrefab].Push(gameObject);
    }

    public static bool GetPermissionToPlay(eCapGroups capgroup)
    {
        if(!OptionsHandler.m_bSfxOn)
            return false;

        if (ms_cappedSFX[(int)capgroup] >= ms_caps[(int)capgroup])
        {
            return false;
        }

        // A granted permission counts like an enabled instance and must be matched by
        // ReleasePermission, which clamps the count at zero.
        ms_cappedSFX[(int)capgroup]++;
        return true;
    }

    public static void ReleasePermission(eCapGroups capgroup)
    {
        ms_cappedSFX[(int)capgroup]--;
        if (ms_cappedSFX[(int)capgroup] < 0)
            ms_cappedSFX[(int)capgroup] = 0;
    }

}
