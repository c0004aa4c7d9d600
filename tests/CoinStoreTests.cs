using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Web;
using UnityEngine;
using Xunit;

// Coin packs bought with real money: the store kit over the Google Play and Amazon stand-ins, the
// receipt check against a verify server on this machine, and the pack list from config and A/B data.
public class CoinStoreTests : GameTest
{
	const string kPack = "sushichop_0_1000";
	/// <summary>
	/// The store kit gets this key at 501 and the verify server uses it at 555 and 557, so both
	/// sides compute matching checksums.
	/// </summary>
	const string kKey = "YOUR_STORE_SERVER_KEY";
	/// <summary>
	/// Sent as the "resp" query value; its productId is kPack.
	/// </summary>
	const string kJson = "{\"orderId\":\"1299.1371\",\"packageName\":\"com.quameren.game\",\"productId\":\"sushichop_0_1000\",\"purchaseState\":0}";
	/// <summary>
	/// Sent as "sig"; 583 checks that its '+', '/' and '=' characters come through URL escaping
	/// unchanged.
	/// </summary>
	const string kSig = "dGhlIHNpZ25hdHVyZQ+/x==";
	readonly List<string> m_events = new List<string>( );
	LocalServer m_server;
	string m_reply;		// what the verify server answers: "good" (when the hash holds), other text, or null (silence)

	public CoinStoreTests( )
	{
		JALVANEXStoreKit.m_jalvanexKey = kKey;
		JALVANEXPlayer.Instance.SetLocalPlayer( null );
		JALVANEXCurrency.SetupCurrencies( new string[] { "Coins" } );
		JALVANEXCurrency.CreateInstance( );
		JALVANEXCurrencyIAPManager.Instance.InitIAPList( );
		// The 5,000 pack has a sale price and iconValue 1, which 692 to 694 check.
		WriteFile( "cfg.3.0a.xml", "<data><data/><currency>"
			+ "<item id=\"sushichop_0_1000\" price=\"$0.99\" desc=\"1,000\"/>"
			+ "<item id=\"sushichop_0_5000\" price=\"$3.99\" salePrice=\"$2.99\" desc=\"5,000\" coinBonus=\"+25%\" iconValue=\"1\"/>"
			+ "<item id=\"sushichop_0_12000\" price=\"$7.99\" desc=\"12,000\" iconValue=\"2\"/>"
			+ "</currency></data>" );
		Engine.RegisterResource( "SushiChopCfg", ( ) =>
		{
			GameObject go = new GameObject( "SushiChopCfg" );
			SushiChopCfg cfg = go.AddComponent<SushiChopCfg>( );
			cfg.m_xmlCfg = go.AddComponent<JALVANEXConfigXML>( );
			cfg.m_serviceURL = "file://" + m_dataPath;
			return go;
		} );
		// In tests that open the shop, "init True" is always event 0, so purchase results are read
		// from index 1 on.
		JALVANEXStoreKitManager.initializationFinishedEvent += ok => m_events.Add( "init " + ok );
		JALVANEXStoreKitManager.purchaseSucceededEvent += ( id, receipt, suspicious ) => m_events.Add( ( suspicious ? "suspicious " : "bought " ) + id );
		JALVANEXStoreKitManager.purchaseFailedEvent += error => m_events.Add( "failed " + error );
		JALVANEXStoreKitManager.purchaseCancelledEvent += error => m_events.Add( "cancelled " + error );
		JALVANEXStoreKitManager.purchaseRefundedEvent += id => m_events.Add( "refunded " + id );
		JALVANEXStoreKitManager.consumeCompleteEvent += ( id, receipt, suspicious ) => m_events.Add( "consumed " + id );
		JALVANEXStoreKitManager.consumeFoundUnconsumedEvent += ( id, package ) => m_events.Add( "unconsumed " + id );
	}

	/// <summary>
	/// Engine state is static and shared between tests, so Amazon mode, reachability and the verify
	/// host mapping are reset here.
	/// </summary>
	public override void Dispose( )
	{
		JALVANEXStoreKit.m_bUseAmazon = false;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		WWW.Hosts.Remove( "iapv.verify.example" );
		// Null when the test never started a verify server.
		if ( m_server != null )
			m_server.Dispose( );
		base.Dispose( );
	}

	// The coins menu as the game opens it: it starts the store kit and takes the packs from the downloaded config.
	CoinsUIManager Shop( )
	{
		CoinsUIManager shop = new GameObject( "CoinsUI" ).AddComponent<CoinsUIManager>( );
		// Fails the test if billing or the downloaded packs are not ready within 2 s of game time.
		Assert.True( Engine.RunUntil( ( ) => JALVANEXStoreKit.Instance.GetStatus( ) == JALVANEXStoreKit.Status.Available
			&& JALVANEXCurrencyIAPManager.Instance.m_idToInfo.ContainsKey( kPack ), 2f ) );
		return shop;
	}

	// The release build's verify host, pointed at a server that answers as the real one would.
	void VerifyServer( )
	{
		// With m_reply "good" and a hash equal to SHASum(resp + sig + uid + key), it answers
		// SHASum(uid + "good" + sig + key) followed by " ok". A wrong hash gets "invalid hash",
		// and any other m_reply is returned unchanged.
		m_server = new LocalServer( ( req, body ) =>
		{
			NameValueCollection q = HttpUtility.ParseQueryString( req.Url.Query );
			if ( m_reply != "good" )
				return m_reply;
			if ( q["hash"] != JALVANEXCrypt.SHASum( q["resp"] + q["sig"] + q["uid"] + kKey ) )
				return "invalid hash";
			return JALVANEXCrypt.SHASum( q["uid"] + "good" + q["sig"] + kKey ) + " ok";
		} );
		// Authority is the local server's "host:port"; WWW puts it in place of the host and keeps
		// the scheme, path and query.
		WWW.Hosts["iapv.verify.example"] = new Uri( m_server.Url ).Authority;
	}

	/// <summary>
	/// Reports a Google Play purchase in two steps: first the purchase itself, then its receipt,
	/// both with kSig as the signature.
	/// </summary>
	void GooglePlayPays( string id, string json )
	{
		GoogleIABManager.RaisePurchaseSucceeded( new GooglePurchase { productId = id, originalJson = json, signature = kSig } );
		GoogleIABManager.RaisePurchaseCompleteAwaitingVerification( json, kSig );
	}

	[Fact]
	public void AGooglePlayPurchaseTheVerifyServerConfirmsBuysThePack( )
	{
		Shop( );
		VerifyServer( );
		m_reply = "good";
		GooglePlayPays( kPack, kJson );
		Assert.True( Engine.RunUntil( ( ) => m_events.Count > 1, 2f ) );
		Assert.Equal( "bought " + kPack, m_events[1] );
		Assert.Equal( 1000, Coins );
		// Requests hold only the path and query, so a dummy scheme and host are added before the
		// query can be parsed.
		NameValueCollection q = HttpUtility.ParseQueryString( new Uri( "http://x" + m_server.Requests[0] ).Query );
		Assert.StartsWith( "/gp/verify_", m_server.Requests[0] );
		Assert.Equal( JALVANEXMiscTools.GetUniqueID( ), q["uid"] );
		// The same concatenation order (resp, sig, uid, key) that the server checks at 555.
		Assert.Equal( JALVANEXCrypt.SHASum( kJson + kSig + q["uid"] + kKey ), q["hash"] );
		Assert.Equal( kJson, q["resp"] );
		Assert.Equal( kSig, q["sig"] );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void ABuyIsRefusedBeforeBillingIsUpAndWhileOffline( )
	{
		// Only one frame runs before the first buy, so billing is not yet available and the buy is
		// refused at once.
		CoinsUIManager shop = new GameObject( "CoinsUI" ).AddComponent<CoinsUIManager>( );
		int refused = 0;
		shop.m_purchaseFailedDel = ( ) => refused++;
		Engine.Step( );
		shop.OnBuyItem( kPack );
		Assert.Equal( 1, refused );
		// Each refusal also opens an alert, which the test closes with OK.
		Assert.True( EtceteraAndroidManager.Answer( "OK" ) );

		Assert.True( Engine.RunUntil( ( ) => JALVANEXStoreKit.Instance.CanMakePayments( ), 1f ) );
		// Billing is now up; only the lost connection refuses this second buy.
		Application.internetReachability = NetworkReachability.NotReachable;
		shop.OnBuyItem( kPack );
		Engine.Run( 0.5f );
		Assert.Equal( 2, refused );
		Assert.True( EtceteraAndroidManager.Answer( "OK" ) );
		Assert.Equal( new string[] { "init True" }, m_events );	// neither request reached the store
	}

	[Fact]
	public void ARefusedReceiptFailsAndAnUncheckedOneBuysAsSuspicious( )
	{
		Shop( );
		VerifyServer( );
		m_reply = "invalid receipt";
		JALVANEXStoreKit.Instance.RestorePurchases( );	// a restore asked for just before skips no check
		GooglePlayPays( kPack, kJson );
		Assert.True( Engine.RunUntil( ( ) => m_events.Count > 1, 2f ) );
		Assert.Equal( "failed " + kPack, m_events[1] );
		// One request only: the refused receipt is not retried.
		Assert.Single( m_server.Requests );
		Assert.Equal( 0, Coins );

		// An answer that is not the checksum for this uid, signature and key is no proof either way.
		m_reply = JALVANEXCrypt.SHASum( JALVANEXMiscTools.GetUniqueID( ) + "good" + kSig + "OTHER_KEY" );
		GooglePlayPays( kPack, kJson );
		Assert.True( Engine.RunUntil( ( ) => m_events.Count > 2, 2f ) );
		// The purchase is still delivered, but flagged as suspicious, and the balance rises to
		// 1000.
		Assert.Equal( "suspicious " + kPack, m_events[2] );
		Assert.Equal( 1000, Coins );

		// A server that never answers: the game gives up after its 7 s on the game clock.
		m_reply = null;
		// Each frame now waits only 0.05 s for the silent server, so seven seconds of game time
		// pass quickly.
		Engine.NetworkWait = 0.05f;
		GooglePlayPays( kPack, kJson );
		// No result by 6.8 s but one by 7.3 s, which brackets the 7 s timeout.
		Assert.False( Engine.RunUntil( ( ) => m_events.Count > 3, 6.8f ) );
		Assert.True( Engine.RunUntil( ( ) => m_events.Count > 3, 0.5f ) );
		Assert.Equal( "suspicious " + kPack, m_events[3] );
		Assert.Equal( 2000, Coins );
	}

	[Fact]
	public void AnUnconsumedPurchaseIsVerifiedAgainBeforeDeliveryAndARefundTakesTheCoinsBack( )
	{
		Shop( );
		// With 6000 coins, the refund of the 5,000 pack leaves 1000 (6000 − 5000), as 649 checks.
		JALVANEXCurrency.Instance.AddCurrency( 0, 6000 );
		VerifyServer( );
		m_reply = "invalid receipt";
		List<GooglePurchase> owned = new List<GooglePurchase> {
			new GooglePurchase { productId = kPack, originalJson = kJson, signature = kSig, packageName = "com.quameren.game", purchaseState = GooglePurchase.GooglePurchaseState.Purchased },
			new GooglePurchase { productId = "sushichop_0_5000", purchaseState = GooglePurchase.GooglePurchaseState.Refunded } };
		// The refund is handled during this call; the owned pack is sent to the server and checked
		// later.
		GoogleIABManager.RaiseQueryInventorySucceeded( owned, new List<GoogleSkuInfo>( ) );
		Assert.Equal( "refunded sushichop_0_5000", m_events[1] );
		Assert.Equal( 1000, Coins );
		Assert.True( Engine.RunUntil( ( ) => m_server.Requests.Count > 0, 1f ) );
		Engine.Run( 0.5f );		// refused by the server: nothing delivered
		Assert.Equal( 2, m_events.Count );
		Assert.Equal( 1000, Coins );

		m_reply = "good";
		// Only the owned pack is reported again, so nothing is refunded twice: 1000 + 1000 = 2000
		// coins.
		GoogleIABManager.RaiseQueryInventorySucceeded( owned.GetRange( 0, 1 ), new List<GoogleSkuInfo>( ) );
		Assert.True( Engine.RunUntil( ( ) => m_events.Count > 3, 2f ) );
		Assert.Equal( new string[] { "bought " + kPack, "unconsumed " + kPack }, m_events.GetRange( 2, 2 ).ToArray( ) );
		Assert.Equal( 2000, Coins );
		// The second request carries the same hash as a fresh purchase would.
		Assert.Contains( "&hash=" + JALVANEXCrypt.SHASum( kJson + kSig + JALVANEXMiscTools.GetUniqueID( ) + kKey ), m_server.Requests[1] );
	}

	[Fact]
	public void OnAmazonAPurchaseRequestIsCancelledAndAReceiptBuysThePack( )
	{
		// Set before Shop() so the store kit starts on Amazon and creates one AmazonIAPManager.
		JALVANEXStoreKit.m_bUseAmazon = true;
		CoinsUIManager shop = Shop( );
		Assert.Single( UnityEngine.Object.FindObjectsOfType<AmazonIAPManager>( ) );
		Assert.Equal( new string[] { "init True" }, m_events );

		shop.OnBuyItem( kPack );
		Assert.True( Engine.RunUntil( ( ) => m_events.Count > 1, 1f ) );
		// On Amazon, a buy request ends as cancelled with "FAILED", and no coins are given.
		Assert.Equal( "cancelled FAILED", m_events[1] );
		Assert.Equal( 0, Coins );

		// A receipt raised directly is bought and consumed at once; no verify server is asked.
		AmazonIAPManager.RaisePurchaseSuccessful( new AmazonReceipt { sku = kPack } );
		Assert.Contains( "bought " + kPack, m_events );
		Assert.Contains( "consumed " + kPack, m_events );
		Assert.Equal( 1000, Coins );
		Assert.Empty( Engine.Exceptions );
	}

	[Fact]
	public void PacksComeFromConfigThenABDataAndTheClosestCoversAShortfall( )
	{
		JALVANEXCurrencyIAPManager iap = JALVANEXCurrencyIAPManager.Instance;
		Assert.Null( iap.GetClosest( 0, 1000 ) );		// no pack known yet
		Shop( );
		List<JALVANEXCurrencyIAPManager.IAPInfo> packs = iap.m_iaps[0];
		Assert.Equal( new string[] { kPack, "sushichop_0_5000", "sushichop_0_12000" }, packs.ConvertAll( p => p.id ).ToArray( ) );
		// The config's price shows as "Unavailable"; the sale price $2.99 survives only in
		// internalUSDPrice (693).
		Assert.Equal( "Unavailable", packs[0].price );
		Assert.True( packs[1].onSale );
		Assert.Equal( new string[] { "$3.99", "Unavailable", "$2.99" }, new string[] { packs[1].price, packs[1].salePrice, packs[1].internalUSDPrice } );
		Assert.Equal( JALVANEXCurrencyIAPManager.IAPInfo.iconValue.Medium, packs[1].m_iconSizeValue );
		// For 3000 the 5,000 pack is picked, for exactly 1000 the 1,000 pack, and for 20000, more
		// than any pack gives, the largest one.
		Assert.Equal( "sushichop_0_5000", iap.GetClosest( 0, 3000 ).id );
		Assert.Equal( kPack, iap.GetClosest( 0, 1000 ).id );
		Assert.Equal( "sushichop_0_12000", iap.GetClosest( 0, 20000 ).id );

		// A/B data replaces the config list, and packs are ordered by spot: the 2,000 pack at spot
		// 0 comes first.
		RRGABTestManager.Instance.ReceiveABTestData( new List<object> {
			new Dictionary<string, object> { { "uid", "IAP_big" }, { "iap_id", "sushichop_0_40000" }, { "spot", "1" }, { "currencyType", "0" },
				{ "price", "$19.99" }, { "description", "40,000" }, { "coinBonus", "+50%" }, { "salePrice", " " }, { "iconValue", "3" } },
			new Dictionary<string, object> { { "uid", "IAP_small" }, { "iap_id", "sushichop_0_2000" }, { "spot", "0" }, { "currencyType", "0" },
				{ "price", "$1.99" }, { "description", "2,000" }, { "coinBonus", "" }, { "salePrice", "$0.99" }, { "iconValue", "" } } } );
		Assert.True( Engine.RunUntil( ( ) => JALVANEXStoreKit.Instance.GetStatus( ) == JALVANEXStoreKit.Status.Available, 1f ) );
		packs = iap.m_iaps[0];
		Assert.Equal( new string[] { "sushichop_0_2000", "sushichop_0_40000" }, packs.ConvertAll( p => p.id ).ToArray( ) );
		Assert.Equal( new string[] { "$1.99", "Unavailable", "$0.99" }, new string[] { packs[0].price, packs[0].salePrice, packs[0].internalUSDPrice } );
		// A blank sale price (" ") leaves the pack not on sale.
		Assert.False( packs[1].onSale );
		Assert.Equal( "Unavailable", packs[1].price );
		Assert.Equal( "40,000", packs[1].desc );
		// The 2,000 pack falls short of 3000, so the 40,000 pack covers it; for 90000, more than
		// any pack gives, it is also the largest.
		Assert.Equal( "sushichop_0_40000", iap.GetClosest( 0, 3000 ).id );
		Assert.Equal( "sushichop_0_40000", iap.GetClosest( 0, 90000 ).id );

		// Spot 0 holds a pack of a currency the game lacks: the coin list is the pack at spot 1 alone.
		RRGABTestManager.Instance.ReceiveABTestData( new List<object> {
			new Dictionary<string, object> { { "uid", "IAP_gems" }, { "iap_id", "sushichop_1_50" }, { "spot", "0" }, { "currencyType", "1" },
				{ "price", "$0.99" }, { "description", "50" }, { "coinBonus", "" }, { "salePrice", "" }, { "iconValue", "0" } },
			new Dictionary<string, object> { { "uid", "IAP_big" }, { "iap_id", "sushichop_0_40000" }, { "spot", "1" }, { "currencyType", "0" },
				{ "price", "$19.99" }, { "description", "40,000" }, { "coinBonus", "+50%" }, { "salePrice", "" }, { "iconValue", "3" } } } );
		Assert.Equal( "sushichop_0_40000", iap.GetClosest( 0, 3000 ).id );
		Assert.Equal( new string[] { "sushichop_0_40000" }, iap.m_iaps[0].ConvertAll( p => p.id ).ToArray( ) );
		Assert.Empty( Engine.Exceptions );
	}
}
