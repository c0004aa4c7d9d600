/*
 * Wraps the PellaRa plugin for in-app purchases as a singleton component. Initialize stores the
 * public key, subscribes the private handlers and starts the plugin coroutine. Purchases and
 * restores then run from the plugin result to VerifyReceipt and on to OnVerifyResult, which
 * reports each verified SKU through purchaseCompleteDelegate. Product lists become StoreKitProduct
 * objects for productListReceivedDelegate. In the editor the plugin is never initialized and the
 * request methods return early.
 */
using UnityEngine;

using System;
using PellaRa;

using System.Collections.Generic;


public class PellaRaManager : AutoCreatedSingleton<PellaRaManager>
{
	private string m_pubKey;
	/// <summary>
	/// Set by MakePurchase and RestorePurchases. Cleared on a failed purchase or after any verify
	/// result. While it is set, OnApplicationQuit cancels quitting.
	/// </summary>
	private bool m_bTransactionInProgress = false;

	/// <summary>
	/// Static callbacks filled in by callers. Each is null-checked before use, so an unset one just
	/// drops the result.
	/// </summary>
	public static Action<string> purchaseCompleteDelegate;
	public static Action<string> purchaseFailedDelegate;
	public static Action<List<StoreKitProduct>> productListReceivedDelegate;
	public static Action<string> productListFailedDelegate;

	public PellaRaManager( )
	{
	}

	void Awake( )
	{
		Debug.EnableChannel( "BFG", true );
	}

	/// <summary>
	/// Must run before purchases or restores, because m_pubKey is passed to every VerifyReceipt
	/// call. A failed plugin Initialize logs an error and subscribes no handlers.
	/// </summary>
	public void Initialize( string pubKey )
	{
		m_pubKey = pubKey;

		if ( Application.isEditor )
			return;

		if ( PellaRaPlugin.Instance.Initialize( ) )
		{
			PellaRaPlugin.Instance.GetVirtualGoodsEventHandler += OnReceiveVirtualGoods;
			PellaRaPlugin.Instance.GetNotificationsEventHandler += OnReceiveNotifications;
			PellaRaPlugin.Instance.PurchaseVirtualGoodEventHandler += OnPurchaseResult;
			PellaRaPlugin.Instance.VerifyReceiptEventHandler += OnVerifyResult;
			PellaRaPlugin.Instance.RestorePurchasesEventHandler += OnRestoreResult;
			// The plugin's coroutine runs on this component, so it lives only as long as the
			// component.
			StartCoroutine( PellaRaPlugin.Instance.PellaRaPluginCoroutine( ) );
			// The reply arrives in OnReceiveNotifications, which only logs it.
			PellaRaPlugin.Instance.GetNotifications( );
		}
		else
		{
			Debug.LogError( "Failed to initialize pellara plugin" );
		}
	}

	void OnDestroy( )
	{
		PellaRaPlugin.Instance.StopCoroutine( );
		PellaRaPlugin.Instance.Dispose( );
	}

	public void GetProducts( )
	{
		OnscreenLog.Log( "BFG: GetVirtualGoods" );
		if ( Application.isEditor )
			return;

		PellaRaPlugin.Instance.GetVirtualGoods( );
	}

	public void MakePurchase( string sku )
	{
		if ( Application.isEditor )
			return;
		m_bTransactionInProgress = true;
		// Input is blocked here and unblocked in OnPurchaseResult, whatever the outcome.
		UIManager.BlockAllBut( null, true );
		PellaRaPlugin.Instance.PurchaseVirtualGood( sku );
	}

	private void OnPurchaseResult( System.Object thing, PurchaseVirtualGoodEventArgs info )
	{
		OnscreenLog.Log( "BFG purchase result: " + info.igpStatus );
		OnscreenLog.Log( "WTF is this: " + thing.ToString( ) );
		OnscreenLog.Log( "Purchase result: " + info.purchaseResult.ToString( ) );

		UIManager.BlockAllBut( null, false );

		// Let PellaRa verify the receipt.
		if ( info.purchaseResult == PurchaseResult.PurchaseCompleted )
		{
			// The transaction flag stays set until OnVerifyResult clears it.
			PellaRaPlugin.Instance.VerifyReceipt( info.purchaseReceipt.receiptData, m_pubKey );
		}
		else
		{
			m_bTransactionInProgress = false;
			if ( purchaseFailedDelegate != null )
				purchaseFailedDelegate( info.igpStatus.ToString( ) );
		}
	}

	private void OnVerifyResult( System.Object thing, VerifyReceiptEventArgs info )
	{
		OnscreenLog.Log( "BFG verify result: " + info.igpStatus );
		OnscreenLog.Log( "WTF is this: " + thing.ToString( ) );
		// Each receipt SKU is reported separately. A failed verify clears the flag without calling
		// any delegate.
		if ( info.igpStatus == IgpStatus.Success && info.purchaseReceipts != null )
		{
			foreach ( var receipt in info.purchaseReceipts )
			{
				OnscreenLog.Log( "VERIFIED: " + receipt.sku + ", " + receipt.transactionDate );

				if ( purchaseCompleteDelegate != null )
					purchaseCompleteDelegate.Invoke( receipt.sku );
			}
		}
		m_bTransactionInProgress = false;
	}

	public void RestorePurchases( )
	{
		if ( Application.isEditor )
			return;

		// Unlike MakePurchase, a restore does not block the UI.
		m_bTransactionInProgress = true;
		PellaRaPlugin.Instance.RestorePurchases( VirtualGoodType.NonConsumable );
	}

	private void OnRestoreResult( System.Object thing, RestorePurchasesEventArgs info )
	{
		Debug.Log( "BFG recv goods: " + info.igpStatus, "BFG" );
		Debug.Log( "WTF is this: " + thing.ToString( ), "BFG" );
		Debug.Log( "Restoring receipt: " + info.restoreReceipt.receiptData );
		// Restored receipts go through the same verify path, so restored SKUs reach
		// purchaseCompleteDelegate just like new purchases.
		PellaRaPlugin.Instance.VerifyReceipt( info.restoreReceipt.receiptData, m_pubKey );
	}

	// Get available virtual goods from PellaRa.
	private void OnReceiveVirtualGoods( System.Object thing, GetVirtualGoodsEventArgs info )
	{
		Debug.Log( "BFG recv goods: " + info.igpStatus, "BFG" );
		Debug.Log( "WTF is this: " + thing.ToString( ), "BFG" );
		OnscreenLog.Log( "BFG recv goods: " + info.igpStatus );
		OnscreenLog.Log( "WTF is this: " + thing.ToString( ) );
		if ( info.igpStatus == IgpStatus.Success )
		{
			List<StoreKitProduct> pl = new List<StoreKitProduct>( );
			// A null goods list becomes an empty one, so a successful call still hands the
			// delegate an empty list.
			foreach ( var v in info.virtualGoods ?? new List<Product>( ) )
			{
				Debug.Log( v.sku + " , " + v.shortDescription + ", " + v.formattedPrice, "BFG" );
				OnscreenLog.Log( v.sku + " , " + v.shortDescription + ", " + v.formattedPrice );
				// The numeric price is turned into a string. The display form comes from
				// formattedPrice.
				StoreKitProduct skp = new StoreKitProduct { productIdentifier = v.sku, title = v.title, description = v.shortDescription,
					price = v.price.ToString( ), formattedPrice = v.formattedPrice, currencyCode = v.currencyCode };
				pl.Add( skp );
			}
			if ( productListReceivedDelegate != null )
				productListReceivedDelegate( pl );
		}
		else if ( productListFailedDelegate != null )
			productListFailedDelegate( info.igpStatus.ToString( ) );
	}

	// Receive notifications
	private void OnReceiveNotifications( System.Object thing, GetNotificationsEventArgs notifications )
	{
		Debug.Log( "BFG recv notify: " + notifications.igpStatus, "BFG" );
		OnscreenLog.Log( "BFG recv notify: " + notifications.igpStatus );
		if ( notifications.notifications != null )
		{
			foreach ( var notif in notifications.notifications )
			{
				Debug.Log( notif.type.ToString( ) + " - " + notif.payload, "BFG" );
				OnscreenLog.Log( notif.type.ToString( ) + " - " + notif.payload );
			}
		}
	}

	void OnApplicationQuit( )
	{
		if ( m_bTransactionInProgress )
		{
			// Cancels only while a purchase or restore is waiting for its result.
			Application.CancelQuit( );
		}
	}
}
