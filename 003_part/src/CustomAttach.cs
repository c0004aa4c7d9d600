/*
 * Keeps this object at the offset from m_object that it had at Awake, following only the axes
 * whose flags are set and holding the other axes where they are.
 */
using UnityEngine;

public class CustomAttach : MonoBehaviour {
    public Transform m_object;

    public bool m_bFollowX = true;
    public bool m_bFollowY = true;
    public bool m_bFollowZ = true;

    Vector3 m_startOffset;
	// Use this for initialization
	void Awake() {
        m_startOffset = transform.position - m_object.transform.position;
	}
	
	// Update is called once per frame
	void LateUpdate () {
        Vector3 v = m_object.transform.position + m_startOffset;
        Vector3 t = transform.position;

        if (!m_bFollowX)
            v.x = t.x;
        
        if (!m_bFollowY)
            v.y = t.y;
        
        if (!m_bFollowZ)
            v.z = t.z;

        transform.position = v;
	}
}
