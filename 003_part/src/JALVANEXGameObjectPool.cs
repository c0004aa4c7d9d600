using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps instances of one prefab for reuse: a returned object is deactivated and handed out again
/// by the next spawn instead of being destroyed and instantiated anew.
/// </summary>
public class JALVANEXGameObjectPool : MonoBehaviour
{
	public GameObject m_prefab;

	// Returned instances, inactive, waiting for the next spawn.
	private Stack<GameObject> m_free = new Stack<GameObject>();

	public GameObject SpawnObject(Vector3 position, Quaternion rotation)
	{
		if (m_free.Count == 0)
		{
			return Instantiate(m_prefab, position, rotation) as GameObject;
		}

		GameObject go = m_free.Pop();
		go.transform.position = position;
		go.transform.rotation = rotation;
		// A reused object starts at the prefab's scale, as a new one would; it may have been
		// scaled away before it was returned.
		go.transform.localScale = m_prefab.transform.localScale;
		go.SetActiveRecursively(true);
		return go;
	}

	public void ReturnObject(GameObject go)
	{
		go.SetActiveRecursively(false);
		m_free.Push(go);
	}
}
