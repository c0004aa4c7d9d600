/*
 * Sizes a background during Awake. A main background repositions and scales four door-half
 * children from the serialized scale and x positions. Any other background is stretched on x by
 * the screen aspect relative to 960x640. Both coroutines do all their work before their first
 * yield, so the layout is finished when Awake returns.
 */
using UnityEngine;
using System.Collections;

public class UIResizeBG : MonoBehaviour 
{
	public GameObject m_particlePlacement;
	public GameObject m_particleObj1;
	public GameObject m_particleObj2;
	
	public bool m_isMainBG;
	
	public bool m_overrridePanelResForPC;
	
	public float m_mainBGScale;
	public float m_leftPos;
	public float m_rightPos;
	
	public void Awake()
	{
		if (m_isMainBG==true)
		{
			StartCoroutine(ResizeMainBGDoors());
		}
		else
		{
			StartCoroutine(ResizeBGToScreen());			
		}       
		
		if (m_overrridePanelResForPC && m_isMainBG)
		{
			// The PC override runs the door layout of the main background, the one with door
			// halves.
			StartCoroutine(ResizeMainBGDoors());
		}
	}
	
	void Start () 
	{
	}

	void Update () 
	{
	}
	
	public IEnumerator ResizeBGToScreen()
	{
		// For a 1136x640 screen, 1.775 / 1.5 gives x scale 1.18. A 1024x768 screen gives 0.89,
		// which is clamped to 1, so the background never shrinks.
		float standardRatio = (960f / 640f);
		float currentRatio = (float)Screen.width / (float)Screen.height;
		float aspectDelta = currentRatio / standardRatio;
		
		transform.localScale = new Vector3 (Mathf.Clamp(aspectDelta,1,100),1,1);
		
		// Only the placement object is checked, so both particle objects must be set whenever it
		// is.
		if (m_particlePlacement != null)
		{
			m_particleObj1.transform.position = m_particlePlacement.transform.position;
			m_particleObj2.transform.position = m_particlePlacement.transform.position;
		}
		yield return null;
    }
	
	public IEnumerator ResizeMainBGDoors()
	{
		// All four children must exist under these exact names, or .gameObject throws.
		GameObject left1 = transform.Find("BG1_Left").gameObject;
		GameObject left2 = transform.Find("BG2_Left").gameObject;
		GameObject right1 = transform.Find("BG1_Right").gameObject;
		GameObject right2 = transform.Find("BG2_Right").gameObject;
		
		SetDoorSizeAndScale(left1,true);
		SetDoorSizeAndScale(left2,true);
		SetDoorSizeAndScale(right1,false);
		SetDoorSizeAndScale(right2,false);
		
		yield return null;
    }

	public void SetDoorSizeAndScale(GameObject bgObject, bool isLeftSide)
	{
		// The override overwrites the serialized fields, so the fixed values stay for every later
		// call.
		if (m_overrridePanelResForPC)
		{
			m_mainBGScale = 1.26f;
			m_leftPos = -2.988935f;
			m_rightPos = 8.957424f;
		}
		
		bgObject.transform.localScale = new Vector3(m_mainBGScale,1,1);
		if (isLeftSide)
		{
			bgObject.transform.localPosition = new Vector3(m_leftPos,bgObject.transform.localPosition.y,bgObject.transform.localPosition.z);
		}
		else
		{
			bgObject.transform.localPosition = new Vector3(m_rightPos,bgObject.transform.localPosition.y,bgObject.transform.localPosition.z);
		}        					
	}
}
