/*
 * Builds the menu-side scenes and prefabs in code and registers each under a name with Engine,
 * mapped to a builder that creates objects through Build's helpers and then sets their inspector
 * fields by hand. MainMenu builds a tree of panel managers with BootScenes.Panels and hangs
 * buttons on the panels; each button's scriptWithMethodToInvoke and methodToInvoke name the
 * component and method a press calls. Build.Fill runs last, so it only fills fields that are still
 * empty. Several helpers here are public and PlayScenes reuses them for the round's HUD. MainMenu
 * looks up store items by name through the store registry's Instance, so that Instance must exist
 * when the scene is built.
 */
using System;
using UnityEngine;

/// <summary>
/// The screens around play: the splash that starts the game, its logos, the intro, and the main
/// menu with its panels (store, coins store, leaderboards, achievements, options, how to play).
/// </summary>
public static class MenuScenes
{
	/// <summary>
	/// "MainMenu" runs MainMenuBase before MainMenu, so the full menu and the bare "MainMenu_Base"
	/// scene stand on the same camera and UIManager.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene( "Splash", ( ) => Build.Add<SplashSpringboard>( "Splash" ) );
		// Each logo prefab is registered under its resource path and is a bare SimpleSprite
		// object.
		Build.Prefab( "LORVOZALogoPrefab", ( ) => Build.Add<SimpleSprite>( "LORVOZALogo" ).gameObject );
		Build.Prefab( "JALVANEXLogoPrefab", ( ) => Build.Add<SimpleSprite>( "JALVANEXLogo" ).gameObject );
		Engine.RegisterScene( "intro_scene", Intro );
		Engine.RegisterScene( "MainMenu", ( ) => { MainMenuBase( ); MainMenu( ); } );
		Engine.RegisterScene( "MainMenu_Base", MainMenuBase );
	}

	// The intro: its controller, and the director whose clip ends with the AnimDone event.
	static void Intro()
	{
		Build.Add<IntroController>( "IntroController" );
		GameObject director = Build.Obj( "IntroDirector" );
		director.AddComponent<JALVANEXAnimDoneDelegate>( );
		AnimationClip clip = new AnimationClip { name = "Intro", length = 6f };
		// The only event sits at clip.length, 6 seconds, so AnimDone is sent when the clip reaches
		// its end, to the components on the director, where the AnimDone delegate was added.
		clip.events = new AnimationEvent[] { new AnimationEvent { functionName = "AnimDone", time = clip.length } };
		Animation anim = director.AddComponent<Animation>( );
		anim.clip = clip;
		anim.Play( );	// as playAutomatically does
	}

	// What the menu stands on, with or without the menu itself (a downloaded menu comes as a prefab).
	static void MainMenuBase()
	{
		// The orthographic camera sits at z -10 and looks down +z, so UI built near z 0 lies in
		// front of it; UIManager goes on the same object.
		Camera cam = Build.Add<Camera>( "UICamera" );
		cam.orthographic = true;
		cam.transform.position = new Vector3( 0f, 0f, -10f );
		cam.gameObject.AddComponent<UIManager>( );
	}

	static void MainMenu()
	{
		Transform root = Build.Obj( "MainMenu" ).transform;
		// Panel indices follow the argument order, from MainMenuPanel 0 to Credits 5.
		UIPanelManager menus = BootScenes.Panels( "MenuPanels", root, "MainMenuPanel", "IAPPanel", "LeaderboardPanel", "Achievements", "Options", "Credits" );
		menus.initialPanel = BootScenes.Panel( menus, "MainMenuPanel" );
		// The store's manager is created inside the IAPPanel object, so its four panels,
		// StorePanel 0 to IAPInProgress 3, sit under the menu's store panel.
		UIPanelManager store = BootScenes.Panels( "StorePanels", BootScenes.Panel( menus, "IAPPanel" ).transform, "StorePanel", "MoreCoinsPanel", "NoIAPPanel", "IAPInProgress" );

		// The options and the music live beside the panels, so the saved settings apply at once.
		OptionsHandler options = Options( root, BootScenes.Panel( menus, "Options" ).transform );
		// Options has already put the music and sound toggles on this panel; the fullscreen toggle
		// and the resolution and quality buttons are added here. Each repeated Panel call finds
		// the same "Options" child again by name.
		options.m_fullscreenToggle = Toggle( "Fullscreen", BootScenes.Panel( menus, "Options" ).transform, options, "OnToggleFS" );
		Button( "ApplyRes", BootScenes.Panel( menus, "Options" ).transform, options, "OnApplyRes" );
		options.m_resButton = Button( "Resolution", BootScenes.Panel( menus, "Options" ).transform, options, "OnNextRes" );
		options.m_qualityButton = Button( "Quality", BootScenes.Panel( menus, "Options" ).transform, options, "OnNextQuality" );
		MusicControl music = Build.Add<MusicControl>( "Music", root );
		music.gameObject.AddComponent<AudioSource>( );
		// The menu has two 90-second tracks, where the play scene has three 3-second ones.
		music.m_music = new AudioClip[] { new AudioClip( "Track1", 90f ), new AudioClip( "Track2", 90f ) };
		music.m_endMusic = new AudioClip( "EndMusic", 10f );
		Build.Add<SFXOnOff>( "MenuAmbience", root ).gameObject.AddComponent<AudioSource>( ).clip = new AudioClip( "Ambience", 5f );

		// Every manager the control needs is assigned before the closing Build.Fill( control ).
		// Fill only sets fields that are still null, so these stay as set.
		MainMenuControl control = Build.Add<MainMenuControl>( "MainMenuControl", root );
		control.m_menuPanelMgr = menus;
		control.m_storePanelMgr = store;
		control.m_optionsHandler = options;
		control.m_leaderboardControl = Leaderboards( BootScenes.Panel( menus, "LeaderboardPanel" ).transform, control );
		control.m_leaderboardControl.m_playerTitles = Titles( "Titles", root );	// started with the menu, before the board first shows
		control.m_IAPManager = Restore( root, store );
		control.m_coinsManager = Coins( root, BootScenes.Panel( store, "MoreCoinsPanel" ).transform );
		Transform main = BootScenes.Panel( menus, "MainMenuPanel" ).transform;
		Build.Add<UICurrencyToText>( "CoinCount", main ).m_textElement = Build.Add<SpriteText>( "CoinText", main );
		Build.Add<SpriteText>( "News", Build.Obj( "NewsBar", main ).transform ).gameObject.AddComponent<MenuNewsTicker>( );
		// Each mode gets a button named "Play" plus the mode, bound to "OnPlay" plus the mode; for
		// example, PlaySushiKids calls OnPlaySushiKids. Kids below finds that button by this exact
		// name, so this loop must run first.
		foreach ( string play in new string[] { "SushiChop", "SushiMaster", "SushiZen", "SushiKids" } )
			Button( "Play" + play, main, control, "OnPlay" + play );
		Transform storePanel = BootScenes.Panel( store, "StorePanel" ).transform;
		store.initialPanel = storePanel.GetComponent<UIPanel>( );
		UIScrollList storeList = StoreRows( storePanel );
		// If no child is named "PlaySushiKids", main.Find returns null and .gameObject throws. The
		// Kids popup manager is its own root-level manager with one panel.
		Kids( main.Find( "PlaySushiKids" ).gameObject, menus, BootScenes.Panels( "KidsPopups", root, "KidsPopup" ), control.m_coinsManager, storeList );
		Button( "Store", main, control, "OnVisitStore" );
		Button( "GetCoins", main, control, "OnGetMoreCoinsFromMM" );
		Button( "Leaderboards", main, control, "OnLeaderboardsScreen" );
		Button( "Achievements", main, control, "OnAchievements" );
		Button( "Options", main, control, "OnOptions" );
		Button( "HowToPlay", main, control, "OnTutorial" );
		Button( "Credits", main, control, "OnCredits" );
		Button( "Intro", main, control, "OnPlayIntro" );
		Button( "HeyZap", main, control, "OnHeyZap" );
		Button( "HeyZapBoard", main, control, "OnHeyZapLeaderboard" );
		Button( "GameCircle", main, control, "OnGameCircle" );
		Button( "OpenFeint", main, control, "OnOpenFeintDash" );
		// The button is built inline, and an empty child named "New" under it is kept in
		// m_skillzIsNew.
		control.m_skillzIsNew = Build.Obj( "New", Button( "Skillz", main, control, "OnSkillz" ).transform );
		// The button is built with no target. Its target is then set to the handler added on the
		// button's own object, so a press calls OnOtherGames on that handler.
		UIButton moreGames = Button( "MoreGames", main, null, "OnOtherGames" );
		moreGames.scriptWithMethodToInvoke = moreGames.gameObject.AddComponent<PlayHavenMoreGamesHandler>( );	// it removes its button when the config hides more games
		DestroyIfPurchased fishPack = Build.Add<DestroyIfPurchased>( "FishPackOffer", main );
		// The offer is tied to the FishPackA item, which is looked up by name while the scene is
		// built.
		fishPack.m_item = JALVANEXStoreRegistry.Instance.GetItem( "FishPackA" );
		fishPack.m_text = Build.Add<SpriteText>( "FishPackText", fishPack.transform );

		Button( "GetMoreCoins", storePanel, control, "OnGetMoreCoins" );
		// Restore calls OnRestorePurchases on the IAPManager that Restore built above, not on the
		// menu control.
		Button( "Restore", storePanel, control.m_IAPManager, "OnRestorePurchases" );
		// Each Back button calls MoveBack on the manager that owns its panel. The IAPPanel's Back
		// steps back in the menu manager, while the coins and no-store panels step back in the
		// store manager nested inside it.
		BackKey( Button( "Back", BootScenes.Panel( menus, "IAPPanel" ).transform, menus, "MoveBack" ) );
		BackKey( Button( "Back", BootScenes.Panel( store, "MoreCoinsPanel" ).transform, store, "MoveBack" ) );
		BackKey( Button( "Back", BootScenes.Panel( store, "NoIAPPanel" ).transform, store, "MoveBack" ) );
		// The same pattern serves three more menu panels. The leaderboard panel's Back, built in
		// Leaderboards, calls the control instead and gets no back-key enabler.
		foreach ( string panel in new string[] { "Achievements", "Options", "Credits" } )
			BackKey( Button( "Back", BootScenes.Panel( menus, panel ).transform, menus, "MoveBack" ) );

		UIAchievementList achievements = Build.Add<UIAchievementList>( "AchievementList", BootScenes.Panel( menus, "Achievements" ).transform );
		achievements.m_scrollList = Build.Add<UIScrollList>( "List", achievements.transform );
		// The row prefab is built with a null parent inside Engine.Asset, so it is a root object
		// of its own and not a child of the list.
		achievements.m_achievementPrefab = Engine.Asset( ( ) => AchievementRow( "AchievementItem", null ) );
		achievements.m_greyColor = Color.grey;
		achievements.m_headlineColor = Color.yellow;
		achievements.m_textColor = Color.white;

		MenuJALVANEXGames games = Build.Add<MenuJALVANEXGames>( "OtherGames", root );
		games.m_list = Build.Add<UIScrollList>( "GamesList", BootScenes.Panel( menus, "Credits" ).transform );
		games.m_list.scriptWithMethodToInvoke = games;
		// These two fields make the list call SelectedItem on the games component when an item is
		// picked.
		games.m_list.methodToInvoke = "SelectedItem";
		games.m_listItemPrefab = Engine.Asset( ( ) =>
		{
			UIListItem item = Build.Add<UIListItem>( "GameItem" );
			WWWTexture image = Build.Add<WWWTexture>( "Image", item.transform );
			// Each game entry's image downloads at start, and a MeshRenderer with a shader-less
			// material shows it.
			image.m_bDownloadAtStart = true;
			image.gameObject.AddComponent<MeshRenderer>( ).sharedMaterial = new Material( (Shader)null ) { name = "GameImage" };
			return item.gameObject;
		} );
		// Fill only sets null fields, so running it after all the explicit wiring keeps every
		// assignment above.
		Build.Fill( games );
		Build.Fill( options );
		Build.Fill( control );
	}

	/// <summary>A button that calls target's method when pressed.</summary>
	public static UIButton Button( string name, Transform parent, MonoBehaviour target, string method )
	{
		return Button<UIButton>( name, parent, target, method );
	}

	public static T Button<T>( string name, Transform parent, MonoBehaviour target, string method ) where T : UIButton
	{
		// The button's text is a SpriteText child named "Label". target may be null, as for
		// MoreGames, where the caller sets it afterwards.
		T b = Build.Add<T>( name, parent );
		b.spriteText = Build.Add<SpriteText>( "Label", b.transform );
		b.scriptWithMethodToInvoke = target;
		b.methodToInvoke = method;
		return b;
	}

	// The back key presses the panel's Back button.
	static void BackKey( UIButton back )
	{
		// The enabler goes on the button's parent, the panel object, so the button must already be
		// parented to its panel.
		back.transform.parent.gameObject.AddComponent<AndroidBackButtonEnabler>( ).m_buttonToPress = back;
	}

	// What the store sells: weapons, powerup upgrades and consumables.
	static readonly string[] ms_storeItems = { "KnifeJade", "KnifeShurikens", "KnifeThrowing", "KnifeTwin", "BambooBlade", "Freeze", "TrayClear",
		"RoundAdv", "ScoreMultiplier", "CoinTrail", "ExpandTray", "StartRound5", "StartRound10", "ExtraLife" };

	// The store's list, filled with a row per item when its panel shows; the rows share a confirm panel and the not-enough popup.
	static UIScrollList StoreRows( Transform panel )
	{
		UIAddItemsToScrollList rows = Build.Add<UIAddItemsToScrollList>( "StoreItems", panel );
		rows.m_cfgItem = "StoreOrder";
		rows.m_scrollList = Build.Add<UIScrollList>( "StoreList", panel );
		// The popups are numbered ConfirmPanel 0 and PopupPanel 1. Every store row shares this one
		// manager and confirm panel.
		UIPanelManager popups = BootScenes.Panels( "StorePopups", panel, "ConfirmPanel", "PopupPanel" );
		UIPanel confirm = BootScenes.Panel( popups, "ConfirmPanel" );
		Build.Add<SpriteText>( "itemText", confirm.transform );
		PlayScenes.ChangePanel( "Yes", confirm.transform, popups, null, null, "OnConfirmBuy" );
		// No and OK get no panel and no method, so they only dismiss the popup that is shown.
		PlayScenes.ChangePanel( "No", confirm.transform, popups, null, null, null );
		Transform notEnough = BootScenes.Panel( popups, "PopupPanel" ).transform;
		Build.Add<SpriteText>( "Text", notEnough ).Text = "Not enough coins";
		PlayScenes.ChangePanel( "OK", notEnough, popups, null, null, null );
		// One row is built per name in ms_storeItems, in that order, for 14 rows. Each row is
		// named after its item and looks the item up by that same name; all 14 names are among the
		// items BootScenes registers.
		rows.sceneItems = Array.ConvertAll( ms_storeItems, item =>
		{
			UIRRGStoreItem row = Build.Add<UIRRGStoreItem>( item, rows.transform );
			row.gameObject.AddComponent<UIListItemContainer>( );
			row.m_storeItem = JALVANEXStoreRegistry.Instance.GetItem( item );
			row.m_title = Build.Add<SpriteText>( "title", row.transform );
			row.m_desc = Build.Add<SpriteText>( "desc", row.transform );
			row.m_cost = Build.Add<SpriteText>( "cost", row.transform );
			row.m_status = Build.Add<SpriteText>( "status", row.transform );
			row.m_quantity = Build.Add<SpriteText>( "quantity", row.transform );
			row.m_upgradeProgress = Build.Add<UIProgressBar>( "bar", row.transform );
			row.m_upgradeProgressLocked = Build.Obj( "barLock", row.transform );
			row.m_currencyIcon = Build.Add<PackedSprite>( "coin", row.transform );
			row.m_popupPanelMgr = popups;
			row.m_confirmPanel = confirm;
			// Buy calls OnBuyButton on the row itself; the row shares its popups and confirm panel
			// with every other row.
			Button( "Buy", row.transform, row, "OnBuyButton" );
			return row.gameObject;
		} );
		// The scroll list is returned, not the row builder, for the Kids lock to use.
		return rows.m_scrollList;
	}

	/// <summary>The music and sound options: the handler, and its toggles on the panel.</summary>
	public static OptionsHandler Options( Transform parent, Transform panel )
	{
		// This helper is public because the HUD's pause panel builds the same music and sound
		// toggles through it.
		OptionsHandler options = Build.Add<OptionsHandler>( "OptionsHandler", parent );
		options.m_musicToggle = Toggle( "MusicToggle", panel, options, "OnMusicToggle" );
		options.m_sfxToggle = Toggle( "SfxToggle", panel, options, "OnSfxToggle" );
		return options;
	}

	static UIStateToggleBtn Toggle( string name, Transform panel, MonoBehaviour target, string method )
	{
		UIStateToggleBtn t = Build.Add<UIStateToggleBtn>( name, panel );
		// A toggle's label is a child named "control_text", unlike the buttons' "Label", and no
		// field holds it.
		Build.Add<SpriteText>( "control_text", t.transform );
		t.scriptWithMethodToInvoke = target;
		t.methodToInvoke = method;
		return t;
	}

	/// <summary>A row of a list of achievements: its texts, icon and progress bar.</summary>
	public static GameObject AchievementRow( string name, Transform parent )
	{
		// With a null parent the row is a root object, which is how both achievement prefabs are
		// built inside Engine.Asset. With a parent it is a child, as the HUD's NextAchievement row
		// is.
		Transform row = Build.Obj( name, parent ).transform;
		foreach ( string text in new string[] { "nameText", "descText", "valueText", "pointText" } )
			Build.Add<SpriteText>( text, row );
		Build.Add<PackedSprite>( "iconImage", row );
		Build.Add<UIProgressBar>( "progBar", row );
		return row.gameObject;
	}

	// The player's titles from the titles table.
	public static LeaderBoardPlayerTitles Titles( string name, Transform parent )
	{
		// Fill runs first, so m_titlesParsed already holds a filled-in object when the next line
		// sets its m_data; in the other order that line would read a null field.
		LeaderBoardPlayerTitles titles = Build.Fill( Build.Add<LeaderBoardPlayerTitles>( name, parent ) );
		titles.m_titlesParsed.m_data = Build.Text( "PlayerTitles" );
		return titles;
	}

	// A row of a board: its name, score and rank.
	public static GameObject BoardRow()
	{
		GameObject row = Build.Obj( "BoardRow" );
		// Name, Score and Rank are children of the UIWaveyText object, not of the row.
		UIWaveyText text = Build.Add<UIWaveyText>( "Text", row.transform );
		foreach ( string label in new string[] { "Name", "Score", "Rank" } )
			Build.Add<SpriteText>( label, text.transform );
		return row;
	}

	// The main menu's board: the rows of the local board, the title, the way back.
	static LeaderboardControl Leaderboards( Transform panel, MainMenuControl control )
	{
		LeaderboardControl lb = Build.Add<LeaderboardControl>( "LeaderboardControl", panel );
		// This board is never passed to Fill, so its end-of-game arrays are set to empty arrays by
		// hand.
		lb.m_isMainMenu = true;
		lb.m_leaderBoardList = Build.Add<UIScrollList>( "Board", lb.transform );
		lb.m_leaderboardPlayerItem = Engine.Asset( BoardRow );
		lb.m_newItemsBadge = Build.Add<PackedSprite>( "NewItemsBadge", lb.transform );
		lb.m_newItemsText = Build.Add<SpriteText>( "NewItemsText", lb.m_newItemsBadge.transform );
		lb.m_EOGNoLeaderboardsAvailableLabel = Build.Add<SpriteText>( "NoBoards", lb.transform );
		lb.m_SwitchLeaderboardButton = Button( "SwitchFilter", lb.transform, lb, "SwitchLeaderboardFilter" );
		lb.m_switchLeaderboardTypeButton = Button( "SwitchMode", lb.transform, lb, "SwitchLeaderboardType" );
		lb.m_bubblesSoundFX = lb.gameObject.AddComponent<AudioSource>( );
		lb.m_EOGFish = new GameObject[0];
		lb.m_EOGPlants = new GameObject[0];
		Button( "Back", panel, control, "OnGoBackFromLeaderboards" );
		return lb;
	}

	// The manager behind the store's restore button, with the legacy purchases it knows.
	static IAPManager Restore( Transform root, UIPanelManager store )
	{
		// One IAPObject child is built per id in IAPObject.ms_iapOrder, in that order and named by
		// the enum value's ToString.
		IAPManager iap = Build.Add<IAPManager>( "IAPManager", root );
		iap.m_panelMgr = store;
		foreach ( IAPObject.eIAPID id in IAPObject.ms_iapOrder )
			Build.Add<IAPObject>( id.ToString( ), iap.transform ).m_IAPID = id;
		return iap;
	}

	// The coin packs' buttons: amount, bonus, price, sale prices and the coin picture.
	static CoinsUIManager Coins( Transform root, Transform panel )
	{
		CoinsUIManager coins = Build.Add<CoinsUIManager>( "CoinsUIManager", root );
		coins.m_IAPButtonManager = Build.Add<UIIAPButtonManager>( "IAPButtons", panel );
		// There are four coin-pack buttons, Pack0 to Pack3.
		coins.m_buttons = new UIButton[4];
		for ( int i = 0; i < coins.m_buttons.Length; i++ )
		{
			UIButton b = Build.Add<UIButton>( "Pack" + i, coins.m_IAPButtonManager.transform );
			// A label with a slash goes under a SaleGroup child and takes the part after the slash
			// as its name. For "SaleGroup/oldPrice", IndexOf gives 9 and the name is "oldPrice".
			// For "PriceLabel", IndexOf gives -1, Substring(0) keeps the whole name, and the label
			// goes on the button itself.
			foreach ( string label in new string[] { "AmountLabel", "BonusCoinLabel", "PriceLabel", "SaleGroup/oldPrice", "SaleGroup/salePrice" } )
				Build.Add<SpriteText>( label.Substring( label.IndexOf( '/' ) + 1 ), label.Contains( "/" ) ? Child( b.transform, "SaleGroup" ) : b.transform );
			Build.Add<PackedSprite>( "coinGraphic", b.transform );
			coins.m_buttons[i] = b;
		}
		// The button manager holds the game objects of the same four buttons, in the same order.
		coins.m_IAPButtonManager.m_IAPButton = Array.ConvertAll( coins.m_buttons, b => b.gameObject );
		Button( "FreeCoins", panel, coins, "GetFreeCurrency" );
		return Build.Fill( coins );
	}

	static Transform Child( Transform parent, string name )
	{
		// Find-or-create, so the second sale label reuses the SaleGroup the first one made instead
		// of adding another.
		Transform t = parent.Find( name );
		return t != null ? t : Build.Obj( name, parent ).transform;
	}

	// Sushi Kids is locked by its store item: bought with coins, or the coin pack offered.
	static void Kids( GameObject button, UIPanelManager menus, UIPanelManager popups, CoinsUIManager coins, UIScrollList storeList )
	{
		// The lock goes on the existing PlaySushiKids button, with a Lock sprite under it as the
		// icon.
		IAPLockedObject kids = button.AddComponent<IAPLockedObject>( );
		kids.m_storeItem = JALVANEXStoreRegistry.Instance.GetItem( "Kids" );
		kids.m_iapPanelMgr = menus;
		// The IAP panel is named by string, so the name must match the panel that
		// BootScenes.Panels created in the menu manager.
		kids.m_iapPanelName = "IAPPanel";
		kids.m_popupPanelMgr = popups;
		Transform popup = BootScenes.Panel( popups, "KidsPopup" ).transform;
		kids.m_popupPanelMainText = Build.Add<SpriteText>( "mainText", popup );
		Build.Add<SpriteText>( "titleText", popup );
		// Yes calls OnMoreCoinsPromptYes on the lock; No only dismisses the popup.
		Button( "Yes", popup, kids, "OnMoreCoinsPromptYes" );
		PlayScenes.ChangePanel( "No", popup, popups, null, null, null );
		kids.m_coinsManager = coins;
		kids.m_lockIcon = Build.Add<PackedSprite>( "Lock", button.transform ).gameObject;
		kids.m_scrollList = storeList;
	}
}
