using UnityEngine;

public class ConstantRotate : MonoBehaviour {

    public float m_rotateRate;
    float m_rotation;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // The angle grows without bound, in degrees per second around local Z.
        m_rotation += Time.deltaTime * m_rotateRate;
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_rotation);
	}
}
