/*
 * Shows currency amount 0 in a SpriteText, and LateUpdate rewrites it only when the amount
 * changes.
 */
using UnityEngine;

public class UICurrencyToText : MonoBehaviour
{
	public SpriteText m_textElement;
    public bool m_isMainHud = false;
    
    int m_lastValue=0;
   	void Start () 
    {
        SetText();
	}

	void Awake () 
    {
        SetText();
	}    

	private void SetText()
	{
		m_lastValue = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(0);
		m_textElement.Text = m_lastValue.ToString();
        if (m_isMainHud)
        {
            Vector3 tempPosition = m_textElement.transform.localPosition;
            float tempLength = m_textElement.Text.Length;
            // On the main HUD the text moves left 6 units per extra digit. For example, "250" has
            // length 3, so x = 93 - 12 = 81.
            tempPosition = new Vector3(93 - (6 * (tempLength - 1)), tempPosition.y, tempPosition.z);
            m_textElement.transform.localPosition = tempPosition;
        }        
    }
    public void LateUpdate() 
	{ 
		int temp = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(0);
		if ( m_lastValue != temp )
		{
			SetText();
		}
	}
}
