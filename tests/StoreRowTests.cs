using UnityEngine;
using Xunit;

// A store row as the store menu lays it out: the item's texts and upgrade bar, its buy button, the
// confirm panel and the not-enough popup of the menu's popup panel manager.
public class StoreRowTests : GameTest
{
	UIPanelManager m_popups;
	UIButton m_buy, m_yes;
	SpriteText m_confirmText;
	GameObject m_locked;

	public StoreRowTests( )
	{
		JALVANEXPlayer.Instance.SetLocalPlayer( null );
		JALVANEXCurrency.SetupCurrencies( new string[] { "Coins" } );
		JALVANEXCurrency.CreateInstance( );
		UIRRGStoreItem.SetDefaultStatusStrings( );
		Engine.RegisterResource( "JALVANEXStoreRegistry", ( ) =>
		{
			GameObject registry = new GameObject( "JALVANEXStoreRegistry" );
			JALVANEXStoreItem item = new GameObject( "magnet" ).AddComponent<JALVANEXStoreItem>( );
			item.transform.parent = registry.transform;
			item.m_displayName = new LocalizedString( "Magnet" );
			item.m_fullyUpgradedText = new LocalizedString( "Maxed out" );
			item.m_upgradeLevels = new JALVANEXStoreItem.UpgradeInfo[] {
				new JALVANEXStoreItem.UpgradeInfo { cost = 100, desc = new LocalizedString( "Pulls coins" ) },
				new JALVANEXStoreItem.UpgradeInfo { cost = 200, desc = new LocalizedString( "Pulls harder" ) },
				new JALVANEXStoreItem.UpgradeInfo { cost = 400, desc = new LocalizedString( "Pulls everything" ) } };
			registry.AddComponent<JALVANEXStoreRegistry>( ).m_storeItems = new JALVANEXStoreItem[] { item };
			return registry;
		} );
	}

	static T Child<T>( Component parent, string name ) where T : Component
	{
		GameObject go = new GameObject( name );
		go.transform.parent = parent.transform;
		return go.AddComponent<T>( );
	}

	static void Tap( UIButton button )
	{
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		button.OnInput( ref ptr );
	}

	static int Coins { get { return JALVANEXCurrency.Instance.GetCurrencyAmount( 0 ); } }

	// The row points at the registry prefab's item, as a scene row does; the menu's popups hold the confirm panel.
	UIRRGStoreItem Row( )
	{
		JALVANEXStoreItem asset = ( (GameObject)Resources.Load( "JALVANEXStoreRegistry" ) ).GetComponent<JALVANEXStoreRegistry>( ).m_storeItems[0];
		UIRRGStoreItem row = null;
		Engine.Build( ( ) =>
		{
			m_popups = new GameObject( "Popups" ).AddComponent<UIPanelManager>( );
			UIPanel confirm = Child<UIPanel>( m_popups, "ConfirmPanel" );
			m_yes = Child<UIButton>( confirm, "Yes" );
			m_yes.methodToInvoke = "OnConfirmBuy";
			m_confirmText = Child<SpriteText>( confirm, "itemText" );
			Child<UIPanel>( m_popups, "PopupPanel" );

			row = new GameObject( "MagnetRow" ).AddComponent<UIRRGStoreItem>( );
			row.gameObject.AddComponent<UIListItemContainer>( );
			row.m_storeItem = asset;
			row.m_title = Child<SpriteText>( row, "title" );
			row.m_desc = Child<SpriteText>( row, "desc" );
			row.m_cost = Child<SpriteText>( row, "cost" );
			row.m_status = Child<SpriteText>( row, "status" );
			row.m_upgradeProgress = Child<UIProgressBar>( row, "bar" );
			row.m_upgradeProgressLocked = m_locked = new GameObject( "barLock" );
			m_locked.transform.parent = row.transform;
			row.m_currencyIcon = Child<PackedSprite>( row, "coin" );
			row.m_popupPanelMgr = m_popups;
			row.m_confirmPanel = confirm;
			m_buy = Child<UIButton>( row, "buy" );
			m_buy.scriptWithMethodToInvoke = row;
			m_buy.methodToInvoke = "OnBuyButton";
		} );
		Engine.Step( );
		return row;
	}

	static string[] Texts( UIRRGStoreItem row )
	{
		return new string[] { row.m_title.Text, row.m_desc.Text, row.m_cost.Text, row.m_status.Text };
	}

	[Fact]
	public void TheBuyButtonAsksForConfirmationThenUpgradesTheItemAndTheRow( )
	{
		JALVANEXCurrency.Instance.AddCurrency( 0, 350 );
		UIRRGStoreItem row = Row( );
		Assert.Same( JALVANEXStoreRegistry.Instance.GetItem( "magnet" ), row.m_storeItem );
		Assert.Equal( new string[] { "Magnet", "Pulls coins", "100", "UNLOCK" }, Texts( row ) );
		Assert.Equal( 0f, row.m_upgradeProgress.Value );

		Tap( m_buy );
		Assert.Equal( "ConfirmPanel", m_popups.CurrentPanel.name );
		Assert.Equal( "Magnet?", m_confirmText.Text );
		Assert.Equal( 350, Coins );
		Assert.Equal( 0, row.m_storeItem.PurchasedLevel( ) );

		Tap( m_yes );
		Assert.Equal( 1, JALVANEXPlayer.Instance.PlayerExtra["itm_magnet"].AsInt( ) );
		Assert.Equal( 250, Coins );
		Assert.Equal( new string[] { "Magnet", "Pulls harder", "200", "UPGRADE" }, Texts( row ) );
		Assert.Equal( 1f / 3f, row.m_upgradeProgress.Value, 4 );
		Assert.Equal( Vector3.zero, m_locked.transform.localScale );
	}

	[Fact]
	public void TooFewCoinsBringTheNotEnoughPopupAndAFullyUpgradedRowSellsNothing( )
	{
		JALVANEXCurrency.Instance.AddCurrency( 0, 50 );
		UIRRGStoreItem row = Row( );
		Tap( m_buy );
		Assert.Equal( "PopupPanel", m_popups.CurrentPanel.name );
		Assert.Equal( 50, Coins );
		Assert.Equal( 0, row.m_storeItem.PurchasedLevel( ) );
		Assert.Equal( new string[] { "Magnet", "Pulls coins", "100", "UNLOCK" }, Texts( row ) );

		JALVANEXCurrency.Instance.AddCurrency( 0, 650 );
		for ( int i = 0; i < 3; i++ )
		{
			Tap( m_buy );
			Tap( m_yes );
		}
		Assert.Equal( 0, Coins );
		Assert.Equal( 3, row.m_storeItem.PurchasedLevel( ) );
		Assert.Equal( new string[] { "Magnet", "Maxed out", "", "FULLY UPGRADED" }, Texts( row ) );
		Assert.False( row.m_cost.gameObject.activeSelf );
		Assert.Equal( 1f, row.m_upgradeProgress.Value );
		Assert.Null( row.m_currencyIcon.transform.parent );
		Assert.False( row.m_currencyIcon.gameObject.activeSelf );

		JALVANEXCurrency.Instance.AddCurrency( 0, 1000 );
		Tap( m_buy );
		Tap( m_yes );
		Assert.Equal( 1000, Coins );
		Assert.Equal( 3, row.m_storeItem.PurchasedLevel( ) );
		Assert.Empty( Engine.Exceptions );
	}
}
