using UnityEngine;

/*
 * If you have already purchased an item, move some items out of view so you wont' see them in the tutorial
 */
public class DestroyIfPurchased : MonoBehaviour
{
    public JALVANEXStoreItem m_item;

    public SpriteText m_text;

    void Awake()
    {
        // Level 0 means the item was never bought.
        if (m_item.PurchasedLevel() > 0)
        {
            // The text is moved out of view instead of being destroyed, so it stays in place.
            m_text.transform.localPosition = new Vector3(0, 1000, 0);
        }
    }
}
