/*
 * A MonoBehaviour, reached through the static Instance property, that turns store results from
 * JALVANEXStoreKit into static C# events for the game. Each public method checks its event for
 * subscribers before raising it, since raising an event with none would throw a
 * NullReferenceException. It also keeps the last product list indexed by product ID, plus a
 * currency symbol taken from that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Singleton class for handling JALVANEX store events.  Should 
// just add this to your first scene so it creates itself
// and then forget about it entirely.
public class JALVANEXStoreKitManager : MonoBehaviour
{
////////////////
// JALVANEXStoreKit Events

	public static event Action<bool> initializationFinishedEvent;			// success
	/// <summary>
	/// The bool is true only when purchaseSucceededSuspicious raised the event.
	/// </summary>
	public static event Action<string, JALVANEXStoreKit.ReceiptBase, bool> purchaseSucceededEvent; // productId, receipt, bSuspicious
	/// <summary>
	/// consumeCompleted always passes false for the bool.
	/// </summary>
	public static event Action<string, JALVANEXStoreKit.ReceiptBase, bool> consumeCompleteEvent; // productId, receipt, bSuspicious
    public static event Action<string, string> consumeFoundUnconsumedEvent; // productId, packageName
	public static event Action<string> purchaseCancelledEvent;		// error
	public static event Action<string> purchaseRefundedEvent;		// error
	public static event Action<string> purchaseFailedEvent;			// error
	public static event Action<JALVANEXStoreKit.ReceiptBase> purchaseRestoredEvent;	// restoreReceipt
	public static event Action<string> purchaseRestoreFailedEvent;	// error
	public static event Action<List<StoreKitProduct>> receivedProductListEvent;	// list
	public static event Action<string> receiveProductListFailedEvent;	// error

////////////////
// Members

	public  Dictionary<string, StoreKitProduct>	m_availableProducts;
    /// <summary>
    /// Starts as "$" in CreateInstance. It changes only when a received product list's first entry
    /// has a non-null currencySymbol.
    /// </summary>
    public String CurrencySymbol { get; private set; }

////////////////
// Singleton
	static JALVANEXStoreKitManager ms_instance;
    public static GameObject ms_internalManager = null;
	public static bool Exists()
	{
		return ms_instance != null;
	}
	
	/// <summary>
	/// Creates the manager on first access, so that first access decides whether Amazon's manager
	/// object is added.
	/// </summary>
	public static JALVANEXStoreKitManager Instance
	{
		get {
			if	(ms_instance == null)
			CreateInstance();
			return ms_instance;
		}
	}

	/// <summary>
	/// Each call builds a fresh manager object and replaces ms_instance, and both created objects
	/// survive scene loads. The second, unnamed object receives AmazonIAPManager only if
	/// JALVANEXStoreKit.m_bUseAmazon is already true.
	/// </summary>
	public static void CreateInstance()
	{
		GameObject obj = new GameObject("JALVANEXStoreKitManager");
		DontDestroyOnLoad(obj);
		ms_instance = obj.AddComponent<JALVANEXStoreKitManager>();
        ms_instance.CurrencySymbol = "$";

        GameObject managerObj = new GameObject();
        DontDestroyOnLoad(managerObj);
        if (JALVANEXStoreKit.m_bUseAmazon)
        {
            managerObj.AddComponent<AmazonIAPManager>();
        }
	}

////////////////
// Events

	// won't fire on iOS.
	public void initializationFinished(bool success)
	{
		if(initializationFinishedEvent != null)
			initializationFinishedEvent(success);
	}

	/// <summary>
	/// Raised when server validation gave neither a match nor an explicit rejection.
	/// </summary>
	public void purchaseSucceededSuspicious(string productId, JALVANEXStoreKit.ReceiptBase receipt)
	{
        if(purchaseSucceededEvent != null)
			purchaseSucceededEvent(productId, receipt, true);
	}

	public void purchaseSucceeded(string productId, JALVANEXStoreKit.ReceiptBase receipt)
	{
		if(purchaseSucceededEvent != null)
			purchaseSucceededEvent(productId, receipt, false);
	}

	public void consumeCompleted(string productId, JALVANEXStoreKit.ReceiptBase receipt)
	{
		if(consumeCompleteEvent != null)
			consumeCompleteEvent(productId, receipt, false);
	}

    public void consumeUnconsumedCompleted(string productId, string packageName)
    {
        if(consumeFoundUnconsumedEvent != null)
            consumeFoundUnconsumedEvent(productId, packageName);
    }

	public void purchaseCancelled(string productId)
	{
		if(purchaseCancelledEvent != null)
			purchaseCancelledEvent(productId);
	}

	public void purchaseRefunded(string productId)
	{
		if(purchaseRefundedEvent != null)
			purchaseRefundedEvent(productId);
	}

	/// <summary>
	/// Passes on whatever string the caller gives: error text from most callers, but a product ID
	/// from GPValidate's rejection path.
	/// </summary>
	public void purchaseFailed(string productId)
	{
		if(purchaseFailedEvent != null)
			purchaseFailedEvent(productId);
	}

    public void purchaseRestored(JALVANEXStoreKit.ReceiptBase restoreReceipt)
    {
        if(purchaseRestoredEvent != null)
            purchaseRestoredEvent(restoreReceipt);
    }

    public void purchaseRestoreFailed(string error)
    {
        if(purchaseRestoreFailedEvent != null)
            purchaseRestoreFailedEvent(error);
    }

	/// <summary>
	/// Replaces the whole dictionary on each call, and a product ID listed twice keeps its last
	/// entry. An empty list leaves an empty dictionary and the currency symbol unchanged.
	/// </summary>
	public void receivedProductList(List<StoreKitProduct> productList)
	{
		if(productList.Count > 0 && productList[0].currencySymbol != null)
		{
			CurrencySymbol = productList[0].currencySymbol;
		}

		m_availableProducts = new Dictionary<string, StoreKitProduct>();
		foreach(StoreKitProduct skp in productList)
		{
			m_availableProducts[skp.productIdentifier] = skp;
		}
		if(receivedProductListEvent != null)
			receivedProductListEvent(productList);
	}
    
	public void receiveProductListFailed(string error)
	{
        if(receiveProductListFailedEvent != null)
			receiveProductListFailedEvent(error);
	}
}
