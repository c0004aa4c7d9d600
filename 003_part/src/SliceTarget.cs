/*
 * Marks where a slice lands: LandingPos is this object's position raised by m_topY.
 */
using UnityEngine;

public class SliceTarget : MonoBehaviour
{
	public float m_topY;

	public Vector3 LandingPos
	{
		get
		{
			Vector3 ret = transform.position;
			ret.y += m_topY;

			return ret;
		}
	}

	void Start ()
	{

	}
	
	void Update ()
	{

	}
}
