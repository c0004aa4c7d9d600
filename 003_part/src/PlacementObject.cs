/*
 * Marks the object in the Scene view with a yellow sphere and three axis lines.
 */
using UnityEngine;

public class PlacementObject : MonoBehaviour 
{
	public float m_gizmoSize = 0.25f;
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		
		Gizmos.DrawSphere(transform.position, m_gizmoSize);
		// Each line runs from half the size on one side to half on the other, so 0.25 gives +0.125
		// to -0.125.
		Gizmos.DrawLine(transform.position - new Vector3(-m_gizmoSize/2, 0, 0), transform.position - new Vector3(m_gizmoSize/2, 0, 0));
		Gizmos.DrawLine(transform.position - new Vector3(0, -m_gizmoSize/2, 0), transform.position - new Vector3(0, m_gizmoSize/2, 0));
		Gizmos.DrawLine(transform.position - new Vector3(0, 0, -m_gizmoSize/2), transform.position - new Vector3(0, 0, m_gizmoSize/2));
	}
}
