/*
 * Gates a UI button behind a store item. While the item's purchased level is zero or less,
 * RefreshLock takes over the button: it saves and clears the button's method name, routes clicks
 * to this object, greys the text and shows a lock icon. Once the item is owned, RefreshLock
 * restores all of these. While locked, OnUIButtonPressed either opens a coin popup for the item
 * named "Kids" or opens an IAP panel scrolled to one entry. OnMoreCoinsPromptYes buys the item
 * outright when affordable; otherwise it buys the chosen coin pack through the coins manager and
 * finishes the unlock in that manager's callbacks.
 */
using UnityEngine;

public class IAPLockedObject : MonoBehaviour, IUIButtonResponder
{
	public UIPanelManager m_iapPanelMgr;
	public string m_iapPanelName;
	public int m_iapItemIdx = 0;
	public UIScrollList m_scrollList;
	public GameObject m_lockIcon;
	public Color m_buttonTextOverrideColor = Color.grey;
	
	public JALVANEXStoreItem m_storeItem;
	public UIPanelManager m_popupPanelMgr = null;
	public SpriteText m_popupPanelMainText = null;
	
	
	public CoinsUIManager m_coinsManager = null;
	
	/// <summary>
	/// Coin pack picked in OnUIButtonPressed and bought later by OnMoreCoinsPromptYes.
	/// </summary>
	private JALVANEXCurrencyIAPManager.IAPInfo m_itemToBuy;
	
	/// <summary>
	/// Non-empty only after the button has been locked, so it also acts as the locked flag. This
	/// stops a second RefreshLock from caching the already-cleared empty method name.
	/// </summary>
	private string m_buttonFunctionCached = string.Empty;
	private UIButton m_button = null;
	/// <summary>
	/// Saved only when the button has a sprite text at lock time, and written back on unlock.
	/// </summary>
	private Color m_originalColor;
	
	private LocalizedString m_coinPackString = new LocalizedString("Get the {0} coin pack for {1}?");
	private LocalizedString m_buySushiKidsString = new LocalizedString("Unlock Sushi Kids mode for {0} coins? You have {1} coins");
	private LocalizedString m_lockedString = new LocalizedString("Locked");


	
	void Awake()
	{
		m_storeItem = m_storeItem.ValidateStoreItem();
	}
	
	void OnEnable()
	{
		RefreshLock();
	}
	
	public void RefreshLock()
	{
		// A locked object with no UIButton cannot show a purchase prompt, so the whole object is
		// deactivated instead.
		if (m_storeItem.PurchasedLevel() <= 0)
		{
			m_button = GetComponent<UIButton>();
			if (m_button != null)
			{
				if (m_buttonFunctionCached.Length == 0)
				{
					m_buttonFunctionCached = m_button.methodToInvoke;
					m_button.methodToInvoke = string.Empty;
					m_button.m_clickResponder = this;
					if (m_button.spriteText != null)
					{
						m_button.spriteText.Start();
						m_originalColor = m_button.spriteText.Color;
						m_button.spriteText.SetColor(m_buttonTextOverrideColor);
					}
					
					if (m_lockIcon != null)
					{
						m_lockIcon.renderer.enabled = true;
					}
				}
			}
			else
			{
				gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			if (m_buttonFunctionCached.Length > 0 && m_button != null)
			{
				if (m_button.spriteText != null)
				{
					m_button.spriteText.SetColor(m_originalColor);
				}
				m_button.methodToInvoke = m_buttonFunctionCached;
				m_button.m_clickResponder = null;
			}
			
			if (m_lockIcon != null)
			{
				m_lockIcon.renderer.enabled = false;
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
	
	/// <summary>
	/// Added as a temporary delegate on the IAP panel, so the scroll list moves to m_iapItemIdx
	/// only after the panel's transition finishes.
	/// </summary>
	void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition)
	{
		if (m_scrollList != null)
		{
			m_scrollList.ScrollToItem(m_iapItemIdx, 1.0f);
		}
	}

	#region UI Button delegate handlers
	
	public void OnUIButtonPressed(int buttonID)
	{
		// The "Kids" item has three cases. If affordable, a confirm popup shows the cost and
		// current coins. If the store kit is not Available, it falls back to the IAP panel.
		// Otherwise a popup offers the coin pack closest to the shortfall.
		if (m_storeItem.name == "Kids")
		{
			if (m_storeItem.CanAfford())
			{
				// fire off this panel now
				m_popupPanelMgr.BringIn(0);
				int curCoin = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(0);
				int storeCost = m_storeItem.GetNextLevelCost();
				
				JALVANEXAnalytics.LogEvent("BuySushiKids_HaveEnoughPopup");
				
				if (m_popupPanelMainText != null)
				{
					m_popupPanelMainText.Text = JALVANEXMiscTools.StringFormat(m_buySushiKidsString, storeCost, curCoin);
					
					SpriteText title = m_popupPanelMainText.transform.parent.transform.FindChild("titleText").GetComponent<SpriteText>();
					title.Text = JALVANEXMiscTools.StringFormat(m_lockedString);
				}
			}
			else if (AutoCreatedSingleton<JALVANEXStoreKit>.Instance.GetStatus() != JALVANEXStoreKit.Status.Available)
			{
				// fire off this panel now
				if (m_iapPanelMgr != null)
				{
					JALVANEXAnalytics.LogEvent("LockedObject_"+m_storeItem.name);
					
					m_iapPanelMgr.BringIn(m_iapPanelName);
					m_iapPanelMgr.CurrentPanel.AddTempTransitionDelegate(TransitionCompleteDelegate);
				}
			}
			else
			{
				// fire off this panel now
				m_popupPanelMgr.BringIn(0);
				int curCoin = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(0);
				int cost = m_storeItem.GetNextLevelCost();
				// For example, a cost of 500 with 320 coins gives 180, which is passed to
				// GetClosest for currency 0.
				int neededCoin = cost-curCoin;
				m_itemToBuy = AutoCreatedSingleton<JALVANEXCurrencyIAPManager>.Instance.
					GetClosest(0, neededCoin);
				
				JALVANEXAnalytics.LogEvent("BuySushiKids_NotEnoughPopup");
				
				if (m_popupPanelMainText != null)
				{
					m_popupPanelMainText.Text = JALVANEXMiscTools.StringFormat(m_coinPackString,
						m_itemToBuy.currencyValue,
						m_itemToBuy.onSale? m_itemToBuy.salePrice : m_itemToBuy.price);
				}
			}
			
		}
		else
		{
			if (m_iapPanelMgr != null)
			{
				JALVANEXAnalytics.LogEvent("LockedObject_"+m_storeItem.name);
				
				m_iapPanelMgr.BringIn(m_iapPanelName);
				m_iapPanelMgr.CurrentPanel.AddTempTransitionDelegate(TransitionCompleteDelegate);
			}
		}
	}
	
	/// <summary>
	/// The same popup serves both the affordable and the short cases, so affordability is checked
	/// again here.
	/// </summary>
	public void OnMoreCoinsPromptYes()
	{
		if (m_storeItem.CanAfford())
		{
			m_storeItem.Buy();
			m_popupPanelMgr.Dismiss();
			
			RefreshLock();
		}
		else
		{
			// Each callback removes both handlers, so only the first outcome is handled and
			// repeated attempts do not stack subscriptions.
			m_coinsManager.m_purchaseCompleteDel += TargetPurchaseComplete;
			m_coinsManager.m_purchaseFailedDel += TargetPurchaseFail;
			m_coinsManager.OnBuyItem(m_itemToBuy.id);
		}
	}

	void TargetPurchaseFail() {
		m_coinsManager.m_purchaseCompleteDel -= TargetPurchaseComplete;
		m_coinsManager.m_purchaseFailedDel -= TargetPurchaseFail;
	}
	
	void TargetPurchaseComplete() {
		m_coinsManager.m_purchaseCompleteDel -= TargetPurchaseComplete;
		m_coinsManager.m_purchaseFailedDel -= TargetPurchaseFail;
		
		// Spends the coins just gained, then RefreshLock unlocks the button.
		m_storeItem.Buy();
		RefreshLock();
	}
	
	#endregion
}
