using UnityEngine;
using System.Collections.Generic;
using BFSerializedObjects;

/// <summary>
/// Store entry that mirrors one JALVANEXStoreItem into text, status, progress bar and buy flow.
/// </summary>
public class UIRRGStoreItem : MonoBehaviour
{
	public JALVANEXStoreItem m_storeItem;

	// set these up to work for any store.
	public SpriteText m_title;
	public SpriteText m_desc;
	public SpriteText m_cost;
	public SpriteText m_status;
	public SpriteText m_quantity;

	public UIPanelManager m_popupPanelMgr;

	// Upgrade bar stuff
	public GameObject m_upgradeProgressLocked;	// Hider for the upgrade, just grows like a little locked bar, in order to mask the real upgrade bar
	public UIProgressBar m_upgradeProgress;

    public UIPanel m_confirmPanel;
    public PackedSprite m_currencyIcon;

    /// <summary>
    /// Values index m_statusStrings, so NumStates must stay last and equal the string count.
    /// </summary>
    public enum ePurchaseState
    {
        Normal,
        Purchased,
        Upgradable,
        Unavailable,
        FullUpgrade,
		Consumable,

        NumStates,
    }

	static LocalizedString[] m_statusStrings;
	/// <summary>
	/// Status text is only written once these strings, or a full set from SetStatusStrings, exist.
	/// </summary>
	public static void SetDefaultStatusStrings()
	{
		m_statusStrings = new LocalizedString[(int)ePurchaseState.NumStates];
		m_statusStrings[(int)ePurchaseState.Normal] = new LocalizedString("UNLOCK");
		m_statusStrings[(int)ePurchaseState.Purchased] = new LocalizedString("PURCHASED");
		m_statusStrings[(int)ePurchaseState.Upgradable] = new LocalizedString("UPGRADE");
		m_statusStrings[(int)ePurchaseState.Unavailable] = new LocalizedString("NOT AVAILABLE");
		m_statusStrings[(int)ePurchaseState.FullUpgrade] = new LocalizedString("FULLY UPGRADED");
		m_statusStrings[(int)ePurchaseState.Consumable] = new LocalizedString("SINGLE USE");
	}

	public static void SetStatusStrings(LocalizedString[] strings)
	{
		// A wrong-sized array is rejected and the previous strings are kept.
		if(strings.Length != (int)ePurchaseState.NumStates)
		{
			Debug.LogError("SetStatusStrings: incorrect number of strings sent");
			return;
		}

		m_statusStrings = strings;
	}

	void Awake()
	{
		// Replaced before Start subscribes to its change delegate, so both use the validated item.
		m_storeItem = m_storeItem.ValidateStoreItem();
	}

	void Start()
	{
		// refresh display whenever purchased state is changed
		// catches the case where the purchase occurs and this button has to refresh to indicate so
		m_storeItem.m_changedDelegate += RefreshValues;
		RefreshValues();
	}

	void OnEnable()
	{
		// because the SpriteText objects seem to need to be initialized first we need to do the update on enable...sad!
		RefreshValues();
	}

	public void RefreshValues()
	{
		// setup texts
		JALVANEXStoreItem.UpgradeInfo nextLevelInfo = m_storeItem.GetNextLevelInfo();

        if (m_title != null)
        {
            m_title.Text = m_storeItem.m_displayName;
        }

        if (m_desc != null)
        {
            // No next level means everything is bought, so the fully upgraded text is shown.
            if (nextLevelInfo != null)
                m_desc.Text = nextLevelInfo.desc;
            else
                m_desc.Text = m_storeItem.m_fullyUpgradedText;
        }

        if (m_cost != null)
        {
            if (nextLevelInfo != null)
                m_cost.Text = nextLevelInfo.cost.ToString();
            else
                m_cost.Text = string.Empty;
        }

        // calc purchased status
        int purchaseLevel = m_storeItem.PurchasedLevel();
        int numLevels = m_storeItem.m_upgradeLevels.Length;

        if (m_status != null && m_statusStrings != null && m_statusStrings.Length == (int)ePurchaseState.NumStates)
        {
			if(m_storeItem.m_isConsumable)
			{
				m_status.Text = m_statusStrings[(int)ePurchaseState.Consumable];

				if(m_quantity != null)
				{
					m_quantity.Text = m_storeItem.GetConsumableCount().ToString();
				}
			}
			else 
			{
	            // Every level owned; a single-level item reads as purchased rather than fully
	            // upgraded.
	            if (purchaseLevel >= numLevels)
	            {
	                if (numLevels <= 1)
	                {
	                    m_status.Text = m_statusStrings[(int)ePurchaseState.Purchased];
	                }
	                else
	                {
	                    m_status.Text = m_statusStrings[(int)ePurchaseState.FullUpgrade];
	                }

	                // clear out costs
	                if (m_cost != null)
	                {
	                    m_cost.gameObject.SetActiveRecursively(false);
	                }

	                // The icon is detached and removed from this object's UIListItemContainer
	                // before hiding it. The active check keeps this from running twice.
	                if (m_currencyIcon.gameObject.active)
	                {
                        m_currencyIcon.transform.parent = null;
                        var container = this.gameObject.GetComponent<UIListItemContainer>();
                        container.RemoveChild(m_currencyIcon.gameObject);
                        m_currencyIcon.gameObject.active = false;
	                }
	            }
	            else
	            {
	                if (numLevels <= 1)
	                {
	                    m_status.Text = m_statusStrings[(int)ePurchaseState.Normal];
	                }
	                else
	                {
	                    m_status.Text = m_statusStrings[(int)ePurchaseState.Upgradable];
	                }
	            }
			}

            if (m_upgradeProgressLocked != null)
            {
                // With the locked overlay present, an unbought item always reads as Normal,
                // overriding the consumable and upgrade text above.
                if (purchaseLevel == 0)
                {
                    m_status.Text = m_statusStrings[(int)ePurchaseState.Normal];
                }
            }
        }


        // setup upgrade bar.
        if (m_upgradeProgress != null)
        {
			// A single-level or consumable item has nothing to progress through.
			if(m_storeItem.m_isConsumable || m_storeItem.m_upgradeLevels.Length <= 1)
			{
				m_upgradeProgress.gameObject.SetActiveRecursively(false);
			}
			else
			{
				if (purchaseLevel == 0)
	            {
					m_upgradeProgress.Value = 0;
	            }
	            else if (numLevels >= 6)
	            {
					// very big bars should just start at the first notch
					m_upgradeProgress.Value = (float)(purchaseLevel - 1) / (numLevels - 1);
	            }
	            else
	            {
	                // Example: 4 levels at level 1 gives 0.25. The 6+ branch instead gives 0 at
	                // level 1, 0.4 at level 3 of 6 and 1 at level 6.
	                m_upgradeProgress.Value = (float)purchaseLevel / numLevels;
	            }

	            if (purchaseLevel >= 1 && m_upgradeProgressLocked != null)
	            {
	                // Once anything is bought, the locked overlay collapses to zero scale.
	                m_upgradeProgressLocked.transform.localScale = new Vector3(0, 0, 0);
	            }
			}
        }
	}

    public void OnConfirmBuy()
    {
        m_storeItem.Buy();
    }

	public void OnBuyButton ()
	{
		// Fully upgraded items have no next level, so the button does nothing.
		if (m_storeItem.GetNextLevelInfo() != null)
		{
			if (m_storeItem.CanAfford())
			{
                // With a confirm panel, buying waits for OnConfirmBuy. Without one, control falls
                // through to the direct Buy.
                if (m_confirmPanel != null && m_popupPanelMgr != null)
                {
                    m_popupPanelMgr.BringIn(m_confirmPanel);

                    //plugand play stupid solution
                    UIButton[] childButtons = m_confirmPanel.GetComponentsInChildren<UIButton>();
                    // The panel may be shared, so its buttons are pointed at this entry each time
                    // it opens.
                    foreach (var b in childButtons)
                    {
                        b.scriptWithMethodToInvoke = this;
                    }

                    Transform itemText = m_confirmPanel.transform.FindChild("itemText");
                    if (itemText != null)
                    {
                        SpriteText t = itemText.GetComponent<SpriteText>();
                        if (t != null)
                        {
                            t.Text = m_storeItem.m_displayName + "?";
                        }
                    }

                    return;// we don't want to skip the confirmation step
                }
			}
			else if (m_popupPanelMgr != null)
			{
				//notify user they can't afford this
				m_popupPanelMgr.BringIn("PopupPanel");

				// track how much currency exists, how much was asked for, and how much is missing
				int currencyAmount = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(0);
				int cost = m_storeItem.GetNextLevelCost();

				// Example: cost 500 with 320 held reports 180 needed.
				int delta = cost - currencyAmount;
				Dictionary<string,string> eventParams = new Dictionary<string, string>();
				eventParams["cost"] = cost.ToString();
				eventParams["needed"] = delta.ToString();
				eventParams["item"] = m_storeItem.name;
				JALVANEXAnalytics.LogEventWithParameters("Buy_NotEnoughPopup", eventParams, false, false );

				//STILL buy even if you cant afford
			}
      		
			m_storeItem.Buy();
		}
	}
}
