/*
 * Runs the weapon choice screen with game time held at zero. Weapon prefab i pairs with button i.
 * RefreshItems restores the selection saved under LastBlade, labels locked weapons and reapplies
 * the selection through OnUIButtonPressed. That method moves the highlight, shows either the
 * confirm or the buy button and fills the descriptions. OnConfirm saves and spawns the chosen
 * prefab, disables this component and brings in the playing HUD. OnBuy either buys with coins,
 * going through m_confirmPanel when one is set, or offers a coin pack for the shortfall whose
 * completed purchase buys the weapon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuWeaponSelect : MonoBehaviour, IUIButtonResponder
{
    /// <summary>
    /// Parallel to m_weaponButtons: the button id passed to OnUIButtonPressed indexes both arrays,
    /// so the button array needs at least as many entries as this one.
    /// </summary>
    public GameObject[] m_weaponPrefabs;
    public UIButton[] m_weaponButtons;
    public UIButton m_confirmButton;
    public UIButton m_buyButton;
    public UIPanelManager m_panelMgr;
    public SimpleSprite m_selectedSprite;
    public UIScrollList m_scrollList;
    public SpriteText m_itemCost;
    public SpriteText m_itemLabel;
    public SpriteText m_coinsAmount;
    private LocalizedString m_lockedString = new LocalizedString( "Locked" );

    public UIPanelManager m_popupPanelMgr;
    public SpriteText m_popupPanelMainText;
    /// <summary>
    /// Static so MenuLastChance can show the same coin-pack prompt.
    /// </summary>
    public static LocalizedString ms_coinsPackString = new LocalizedString( "Get the {0} coin pack for {1}?" );

    public SpriteText m_knifeDescLabel;
    public SpriteText m_knifeUpgradeStoreDescLabel;
    private LocalizedString m_knifeStoreUpgradeString = new LocalizedString( "Upgrade this weapon in the store!" );

    public CoinsUIManager m_coinsManager;
    
    public UIPanel m_confirmPanel;

    JALVANEXCurrencyIAPManager.IAPInfo m_itemToBuy;

    /// <summary>
    /// Set by OnBuy and read later by OnConfirmBuy and TargetPurchaseComplete.
    /// </summary>
    private WeaponBase m_weaponToBuy;

    bool bPresentHack = false;

    /// <summary>
    /// -1 means nothing is selected yet; only then does RefreshItems look up the saved weapon name.
    /// </summary>
    private int m_selectedIdx = -1;

    void Start()
    {
        m_confirmButton.gameObject.SetActiveRecursively( false );

        Time.timeScale = 0;

        m_buyButton.gameObject.SetActiveRecursively( false );

        m_knifeUpgradeStoreDescLabel.Text = string.Empty;
        m_knifeDescLabel.Text = string.Empty;
        
        RefreshItems();

        // RefreshItems may have set the index from the saved name, so this check comes after it.
        if ( m_selectedIdx >= 0 )
        {
            StartCoroutine( DelayedScroll() );
        }

        // When knives aren't allowed, the first prefab is chosen and confirmed straight away.
        if ( !GameManager.Instance.m_ruleMgr.IsKnivesAllowed )
        {
            m_selectedIdx = 0;
            OnConfirm();
        }
    }

    IEnumerator DelayedScroll()
    {
        // Each yield lets one frame pass before the list index is read and the list scrolled.
        yield return 1;
        yield return 1;

        int listIdx = m_weaponButtons[ m_selectedIdx ].transform.parent.GetComponent<UIListItemContainer>().Index;
        // Items among the last two are reached by scrolling to the end instead: with 10 items,
        // index 7 scrolls to the item and index 8 scrolls the list fully.
        if ( listIdx < m_scrollList.Count - 2 )
        {
            m_scrollList.ScrollToItem( listIdx, 0.1f );
        }
        else
        {
            m_scrollList.ScrollListTo( 1 );
        }

        m_scrollList.SetSelectedItem( listIdx );
    }

    void OnPanelEnable()
    {
        m_confirmButton.gameObject.SetActiveRecursively( false );
        m_buyButton.gameObject.SetActiveRecursively( false );
        RefreshItems();

        m_scrollList.RepositionItems();

        AdManager.ReassertHideBanner();
    }

    void Update()
    {
        // Set every frame, so time stays frozen as long as this component is enabled, even if
        // other code changes timeScale.
        Time.timeScale = 0;

        if ( Input.GetKeyDown( KeyCode.Escape ) )
        {
            HUDManager.Instance.QuitGame();
        }
    }

    /// <summary>
    /// After one frame, shows each locked weapon's ImageDim child and hides an unlocked one's,
    /// shrinking it to zero size. It then gives the scroll knob a real-time PulsateScale.
    /// </summary>
    public IEnumerator RefreshDimmedImages()
    {
        yield return 1;
            
        // Reload dimmed images
        for ( int i = 0; i < m_weaponPrefabs.Length; ++i )
        {
            WeaponBase weap = m_weaponPrefabs[ i ].GetComponent<WeaponBase>();
            GameObject dimmedSprite = m_weaponButtons[ i ].transform.parent.transform.Find( "ImageDim" ).gameObject;

            if ( weap.IsUnlocked() )
            {
                if ( dimmedSprite != null )
                {
                    PackedSprite dimSprite = dimmedSprite.GetComponent<PackedSprite>();
                    if ( dimSprite.width > 0 
                        || dimSprite.height > 0 )
                    {
                        dimSprite.width = 0.0f;
                        dimSprite.height = 0.0f;
                    }

                    dimmedSprite.active = false;
                }
            }
            else if ( dimmedSprite != null )
            {
                dimmedSprite.active = true;
            }
        }

        UIScrollKnob knob = m_scrollList.slider.GetComponentInChildren<UIScrollKnob>();
        if ( knob != null )
        {
            PulsateScale p = knob.GetComponent<PulsateScale>();
            // Added only when missing, so repeated refreshes don't stack pulsing components.
            if ( p == null )
            {
                p = knob.gameObject.AddComponent<PulsateScale>();
                p.m_bRealTime = true;
                p.m_scaleAmount = 0.07f;
            }
        }
    }

    void LateUpdate()
    {
        // Copying the selected button's clipping rect each frame keeps the highlight clipped along
        // with the button as the list scrolls.
        if ( m_selectedIdx >= 0 )
        {
            m_selectedSprite.transform.localPosition = new Vector3( 0, 0, 20 );

            if ( m_weaponButtons[ m_selectedIdx ].Clipped )
            {
                Rect3D clip = m_weaponButtons[ m_selectedIdx ].ClippingRect;

                m_selectedSprite.ClippingRect = clip;
            }
            else
            {
                m_selectedSprite.Clipped = false;
            }
        }
    }

    private void RefreshItems()
    {
        string lastBlade = string.Empty;
        if ( m_selectedIdx < 0 )
        {
            lastBlade = PlayerPrefs.GetString( "LastBlade", string.Empty );
        }

        for ( int i = 0; i < m_weaponPrefabs.Length; ++i )
        {
            WeaponBase weap = m_weaponPrefabs[ i ].GetComponent<WeaponBase>();
            // Matched by prefab name, the same name OnConfirm saves.
            if ( m_selectedIdx < 0 && weap.name == lastBlade )
            {
                m_selectedIdx = i;
            }
            SpriteText weapName = m_weaponButtons[ i ].transform.FindChild( "IAPName" ).GetComponent<SpriteText>();
            if ( weap.IsUnlocked() )
            {
                if ( weap.m_lockedByItem != null )
                {
                    // An unlocked weapon that has a locking item counts as bought for the
                    // achievement.
                    SushiChop_GameInfo.Achievement_BoughtKnife.SetValue( 1 );
                }
                weapName.Text = string.Empty;
            }
            else
            {
                weapName.Text = m_lockedString;
                // These shared labels are overwritten by each locked weapon in turn; the reapplied
                // selection below writes them again when the selected weapon is locked.
                m_itemCost.Text = weap.m_lockedByItem.GetNextLevelCost().ToString();
                m_itemLabel.Text = weap.m_lockedByItem.m_displayName;
            }
        }

        if ( m_selectedIdx >= 0 )
        {
            OnUIButtonPressed( m_selectedIdx );
        }

        StartCoroutine( RefreshDimmedImages() );
    }

    public void OnUIButtonPressed( int buttonID )
    {
        // Ids at or beyond the prefab count are ignored.
        if ( buttonID < m_weaponPrefabs.Length )
        {
            m_selectedIdx = buttonID;
            m_confirmButton.gameObject.SetActiveRecursively( true );
            m_selectedSprite.gameObject.active = true;
            m_selectedSprite.transform.parent = m_weaponButtons[ m_selectedIdx ].transform;
            m_selectedSprite.transform.localPosition = new Vector3( 0, 0, 20 );

            WeaponBase weap = m_weaponPrefabs[ m_selectedIdx ].GetComponent<WeaponBase>();
            // Unlocked weapons show confirm; locked ones show buy, with the cost and name of the
            // item that unlocks them.
            if ( weap.IsUnlocked() )
            {
                m_confirmButton.gameObject.SetActiveRecursively( true );
                m_buyButton.gameObject.SetActiveRecursively( false );
                StartCoroutine( RefreshDimmedImages() );
            }
            else
            {
                m_confirmButton.gameObject.SetActiveRecursively( false );
                m_buyButton.gameObject.SetActiveRecursively( true );
                m_itemCost.Text = weap.m_lockedByItem.GetNextLevelCost().ToString();
                m_itemLabel.Text = weap.m_lockedByItem.m_displayName;
                StartCoroutine( RefreshDimmedImages() );
            }
            if ( weap.m_lockedByItem != null )
            {
                // Only these two named weapons get the upgrade hint, and only while their item
                // isn't fully upgraded.
                if ( ( weap.name == "PowerBar" || weap.name == "BambooBlade" ) && !weap.m_lockedByItem.IsFullyUpgraded() )
                {
                    m_knifeUpgradeStoreDescLabel.Text = m_knifeStoreUpgradeString;
                }
                else
                {
                    m_knifeUpgradeStoreDescLabel.Text = string.Empty;
                }
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    // On the Windows player " tap" becomes " click", so "Double tap to dash" reads
                    // "Double click to dash".
                    m_knifeDescLabel.Text = weap.m_lockedByItem.m_upgradeLevels[ 0 ].desc.ToString().Replace(" tap", " click");
                }
                else
                {
                    m_knifeDescLabel.Text = weap.m_lockedByItem.m_upgradeLevels[ 0 ].desc;
                }
            }
            else
            {
                m_knifeUpgradeStoreDescLabel.Text = string.Empty;
                m_knifeDescLabel.Text = string.Empty;
            }

            // A clipped button is partly outside the list view, so the list scrolls to its
            // container over 0.5 s.
            if ( m_weaponButtons[ m_selectedIdx ].Clipped )
            {
                m_scrollList.ScrollToItem( m_weaponButtons[ m_selectedIdx ].transform.parent.GetComponent<UIListItemContainer>().Index, 0.5f );
            }
        }
    }

    private void OnConfirm()
    {
        // Bounds are checked because nothing may be selected yet.
        if ( m_selectedIdx >= 0 && m_selectedIdx < m_weaponPrefabs.Length )
        {
            // Saved by prefab name for RefreshItems to restore next time.
            PlayerPrefs.SetString( "LastBlade", m_weaponPrefabs[ m_selectedIdx ].name );
            GameObject.Instantiate( m_weaponPrefabs[ m_selectedIdx ] );
            // Disabling stops Update, so it no longer forces timeScale to zero.
            this.enabled = false;
            HUDManager.Instance.BringInPlayingHUD();
            AdManager.ReassertHideBanner();
        }
    }

    public void OnConfirmBuy()
    {
        // Buys the item, then refreshes so labels, buttons and dimming reflect the unlock.
        m_weaponToBuy.m_lockedByItem.Buy();
        RefreshItems();
    }
    
    private void OnBuy()
    {
        // Acts on the current selection, whose weapon needs a locking item here.
        WeaponBase weapItem = m_weaponPrefabs[ m_selectedIdx ].GetComponent<WeaponBase>();
        m_weaponToBuy = weapItem;
        if ( weapItem.m_lockedByItem.CanAfford() )
        {
            if ( m_confirmPanel != null )
            {
                m_popupPanelMgr.BringIn( m_confirmPanel );
                
                UIButton[] buttons = m_confirmPanel.GetComponentsInChildren<UIButton>();
                foreach ( UIButton button in buttons )
                {
                    // Every button on the confirm panel is pointed at this component, so their
                    // handlers resolve here.
                    button.scriptWithMethodToInvoke = this;
                }

                Transform itemText = m_confirmPanel.transform.FindChild( "itemText" );
                if ( itemText != null )
                {
                    SpriteText buyText = itemText.GetComponent<SpriteText>();
                    if ( buyText != null )
                    {
                        // A display name "Blade" shows as "Blade?".
                        buyText.Text = weapItem.m_lockedByItem.m_displayName + "?";
                    }
                }
            }
            else
            {
                OnConfirmBuy();
            }
        }
        else
        {
            // When the store isn't available, panel 1 is shown after a config download or, if none
            // is due, an IAP check. Otherwise panel 0 offers the closest pack for the shortfall: a
            // cost of 500 with 320 coins gives needed 180.
            if ( JALVANEXStoreKit.Instance.GetStatus() != JALVANEXStoreKit.Status.Available )
            {
                if ( !SushiChopCfg.Instance.m_xmlCfg.DownloadCfgIfTime() )
                    JALVANEXCurrencyIAPManager.Instance.CheckValidIAP();
                m_popupPanelMgr.BringIn(1);
            }
            else
            {
                m_popupPanelMgr.BringIn( 0 );

                int coins = JALVANEXCurrency.Instance.GetCurrencyAmount(0);
                int cost = weapItem.m_lockedByItem.GetNextLevelCost();

                int needed = cost - coins;
                m_itemToBuy = JALVANEXCurrencyIAPManager.Instance.GetClosest(0, needed);

                Dictionary<string, string> extraParams = new Dictionary<string, string>();
                extraParams[ "cost" ] = cost.ToString();
                extraParams[ "needed" ] = needed.ToString();
                extraParams[ "item" ] = weapItem.name;
                JALVANEXAnalytics.LogEventWithParameters("BuyWeap_NotEnoughPopup", extraParams);

                if ( m_popupPanelMainText != null )
                {
                    m_popupPanelMainText.Text = JALVANEXMiscTools.StringFormat
                        ( ms_coinsPackString, m_itemToBuy.currencyValue, m_itemToBuy.onSale ? m_itemToBuy.salePrice : m_itemToBuy.price );
                }
            }
        }
    }

    public void OnMoreCoinsPromptYes()
    {
        // Both outcome handlers remove both subscriptions, so a later coin purchase through the
        // shared manager doesn't buy the weapon again.
        m_coinsManager.m_purchaseCompleteDel += TargetPurchaseComplete;
        m_coinsManager.m_purchaseFailedDel += TargetPurchaseFail;
            
        m_coinsManager.OnBuyItem( m_itemToBuy.id );
    }

    private void TargetPurchaseFail()
    {
        m_coinsManager.m_purchaseCompleteDel -= TargetPurchaseComplete;
        m_coinsManager.m_purchaseFailedDel -= TargetPurchaseFail;
    }

    private void TargetPurchaseComplete()
    {
        m_coinsManager.m_purchaseCompleteDel -= TargetPurchaseComplete;
        m_coinsManager.m_purchaseFailedDel -= TargetPurchaseFail;

        // Buys the pending weapon, then refreshes the list as OnConfirmBuy does.
        m_weaponToBuy.m_lockedByItem.Buy();
        RefreshItems();

        // On BFG builds, popup 3 is shown and then closed by CloseBFGPopup, which a temporary
        // transition delegate on that panel starts.
        if ( GameConfig.IsBFG )
        {
            m_popupPanelMgr.BringIn( 3 );
            m_popupPanelMgr.CurrentPanel.AddTempTransitionDelegate( ( panel, transition ) => StartCoroutine( CloseBFGPopup() ) );
        }
    }

    private IEnumerator CloseBFGPopup()
    {
        // A real-time wait, so the two seconds pass even while timeScale is zero.
        yield return StartCoroutine( JALVANEXTime.WaitForRealtimeSeconds( 2.0f ) );
        m_popupPanelMgr.Dismiss();
    }
}
