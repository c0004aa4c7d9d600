/*
 * When the panel is enabled, each IAP button gets a coin animation frame from
 * m_buttonMatchingGraphic, and its SaleGroup child is shown or hidden from m_buttonSaleEnabled.
 */
using UnityEngine;

public class UIIAPButtonManager : MonoBehaviour
{
	public GameObject[] m_IAPButton;
    public int[] m_buttonMatchingGraphic = new int[4];
    public bool[] m_buttonSaleEnabled = new bool[4];
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}

	void OnPanelEnable()
	{
        if (m_IAPButton == null)
            return;
        int i = 0;
        // Both arrays are indexed by button position, so they need at least as many entries as
        // m_IAPButton (4 by default).
        foreach (GameObject curButton in m_IAPButton)
        {
            PackedSprite coinSprite = curButton.transform.FindChild("coinGraphic").GetComponent<PackedSprite>();
            coinSprite.PlayAnim("coinAnim", m_buttonMatchingGraphic[i]);
            if (m_buttonSaleEnabled[i])
            {
                curButton.transform.FindChild("SaleGroup").gameObject.SetActiveRecursively(true);
            }
            else
            {
                curButton.transform.FindChild("SaleGroup").gameObject.SetActiveRecursively(false);
            }
            i++;
        }
    }
}
