/*
 * Checks that the player profile survives a save and reload, that a hand-edited save loads as
 * empty, and that a broken save falls back to its backup. It also checks that currency changes
 * reach listeners and the profile, and that store purchases and remote cost overrides behave as
 * expected. Reload is the hinge of every test: it rebuilds the player singleton so that later
 * reads reflect what SaveData last wrote. Each test calls Reload before Wallet or RegisterStore.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The player profile, its currency and its store items, as the game's services join them.
public class ProfileTests : GameTest
{
	/// <summary>
	/// Path of profile "0" under the data folder; the tamper tests overwrite this file directly.
	/// </summary>
	string SaveFile { get { return Path.Combine( m_dataPath, "Progress", "0.data" ); } }

	/// <summary>
	/// StaticDestroy drops the current instance, so Instance builds a fresh one;
	/// SetLocalPlayer(null) then loads profile 0, so values come from the save rather than from
	/// memory.
	/// </summary>
	static JALVANEXPlayer Reload( )
	{
		JALVANEXPlayer.StaticDestroy( );
		JALVANEXPlayer.Instance.SetLocalPlayer( null );
		return JALVANEXPlayer.Instance;
	}

	static JALVANEXCurrency Wallet( )
	{
		// Only one currency is set up, "Coins", which the tests address both as index 0 and by
		// name.
		JALVANEXCurrency.SetupCurrencies( new string[] { "Coins" } );
		JALVANEXCurrency.CreateInstance( );
		return JALVANEXCurrency.Instance;
	}

	[Fact]
	public void ProfileIsSavedAndReadBackAsNumbers( )
	{
		JALVANEXPlayer player = Reload( );
		player.PlayerData["Coins"].SetValue( 250 );
		// The flag is stored as the number 1 and read back as true through AsBool.
		player.PlayerExtra["GFC"].SetValue( 1 );
		player.PlayerExtra["LTGameTime"].SetValue( 12.5f );
		player.SaveData( );

		player = Reload( );
		Assert.Equal( 0, player.PID );
		Assert.Equal( 250, player.PlayerData["Coins"].AsInt( ) );
		Assert.True( player.PlayerExtra["GFC"].AsBool( ) );
		Assert.Equal( 12.5f, player.PlayerExtra["LTGameTime"].AsFloat( ) );
	}

	[Fact]
	public void AProfileEditedByHandStartsEmpty( )
	{
		JALVANEXPlayer player = Reload( );
		player.PlayerData["Coins"].SetValue( 250 );
		player.SaveData( );
		byte[] bytes = File.ReadAllBytes( SaveFile );
		// The first ASCII "250" in the save becomes "950" at the same length, so only the content
		// changes; the expected 0 shows the whole profile is discarded rather than read as 950.
		int at = System.Text.Encoding.ASCII.GetString( bytes ).IndexOf( "250" );
		bytes[at] = (byte)'9';
		File.WriteAllBytes( SaveFile, bytes );

		Assert.Equal( 0, Reload( ).PlayerData["Coins"].AsInt( ) );
	}

	[Fact]
	public void ABrokenProfileFallsBackToItsBackup( )
	{
		JALVANEXPlayer player = Reload( );
		player.PlayerData["Coins"].SetValue( 100 );
		player.SaveData( );
		player.PlayerData["Coins"].SetValue( 250 );
		player.SaveData( );
		// Reloading here proves the current save holds 250, so the 100 expected after the
		// corruption can only come from the copy the first SaveData left behind.
		player.LoadPlayer( "0", null );
		Assert.Equal( 250, player.PlayerData["Coins"].AsInt( ) );		// the save, not its backup
		// Two bytes replace the entire save file.
		File.WriteAllBytes( SaveFile, new byte[] { 1, 0 } );

		Assert.Equal( 100, Reload( ).PlayerData["Coins"].AsInt( ) );
	}

	[Fact]
	public void CurrencyChangesReachTheDelegates( )
	{
		Reload( );
		JALVANEXCurrency wallet = Wallet( );
		int seen = -1;
		// The delegate receives the new total, not the change: 100 after adding 100, then 70 after
		// adding -30.
		wallet.AddChangeDelegate( 0, v => seen = v );
		wallet.AddCurrency( 0, 100 );
		Assert.Equal( 100, seen );
		wallet.AddCurrency( "Coins", -30 );
		Assert.Equal( 70, seen );
		Assert.Equal( 70, wallet.GetCurrencyAmount( 0 ) );
		// The balance is kept in the profile's PlayerData under the currency name.
		Assert.Equal( 70, JALVANEXPlayer.Instance.PlayerData["Coins"].AsInt( ) );
	}

	static JALVANEXStoreItem RegisterStore( )
	{
		// Registers a factory for the registry resource: one item, "magnet", with two upgrade
		// levels costing 100 and 200. The lookup expects Instance to be built from this factory.
		Engine.RegisterResource( "JALVANEXStoreRegistry", ( ) =>
		{
			GameObject registry = new GameObject( "JALVANEXStoreRegistry" );
			JALVANEXStoreItem item = new GameObject( "magnet" ).AddComponent<JALVANEXStoreItem>( );
			item.transform.parent = registry.transform;
			item.m_upgradeLevels = new JALVANEXStoreItem.UpgradeInfo[] {
				new JALVANEXStoreItem.UpgradeInfo { cost = 100, desc = new LocalizedString( "Stronger" ) },
				new JALVANEXStoreItem.UpgradeInfo { cost = 200, desc = new LocalizedString( "Strongest" ) } };
			registry.AddComponent<JALVANEXStoreRegistry>( ).m_storeItems = new JALVANEXStoreItem[] { item };
			return registry;
		} );
		return JALVANEXStoreRegistry.Instance.GetItem( "magnet" );
	}

	[Fact]
	public void AStoreItemIsBoughtWithCoinsOnlyWhenAffordable( )
	{
		Reload( );
		JALVANEXCurrency wallet = Wallet( );
		JALVANEXStoreItem magnet = RegisterStore( );
		wallet.AddCurrency( 0, 150 );

		// With 150 coins the level-0 upgrade costs 100, leaving 50, and the level is stored as
		// PlayerExtra "itm_magnet". The next level costs 200, which is more than 50, so the second
		// Buy fails and changes nothing.
		Assert.True( magnet.Buy( ) );
		Assert.Equal( 1, magnet.PurchasedLevel( ) );
		Assert.Equal( 50, wallet.GetCurrencyAmount( 0 ) );
		Assert.Equal( 1, JALVANEXPlayer.Instance.PlayerExtra["itm_magnet"].AsInt( ) );

		Assert.False( magnet.CanAfford( ) );
		Assert.False( magnet.Buy( ) );
		Assert.Equal( 1, magnet.PurchasedLevel( ) );
		Assert.Equal( 50, wallet.GetCurrencyAmount( 0 ) );
	}

	[Fact]
	public void TheRemoteConfigOverridesAStoreCost( )
	{
		Reload( );
		JALVANEXCurrency wallet = Wallet( );
		JALVANEXStoreItem magnet = RegisterStore( );
		JALVANEXConfigXML cfg = new GameObject( "cfg" ).AddComponent<JALVANEXConfigXML>( );
		JALVANEXStoreRegistry.Instance.RegisterWithCfg( cfg );
		// The config is read from a local file and applied on the next Engine.Step. upgcost0 sets
		// the next cost to 40, while upgcost1="0" leaves the array's 200 untouched.
		cfg.DownloadCfg( "file://" + WriteFile( "cfg.xml", "<data><store><item name=\"magnet\" upgcost0=\"40\" upgcost1=\"0\"/></store></data>" ) );
		Engine.Step( );

		Assert.Equal( 40, magnet.GetNextLevelCost( ) );
		Assert.Equal( 200, magnet.m_upgradeLevels[1].cost );
		// Exactly 40 coins is enough, so Buy charges the overridden cost.
		wallet.AddCurrency( 0, 40 );
		Assert.True( magnet.Buy( ) );
	}
}
