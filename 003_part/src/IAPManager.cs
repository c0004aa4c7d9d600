/*
 * Tracks which in-app products the player owns and reacts to store events. IAPObject components
 * register themselves in the static m_IAPs map by id. A successful purchase strips any iPad
 * suffix, looks the id up, and lets the matching IAPObject grant its contents. It then fires
 * m_purchaseCompleteDel and marks the player data dirty. A restore pushes a progress panel and
 * sets m_bRestoring until the store reports that the restore finished or failed, which pops the
 * panel again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IAPManager : MonoBehaviour
{
	public static IAPManager Instance { get; private set; }
	
	public delegate void PurchaseCompletedDelegate();
	/// <summary>
	/// Optional callbacks, each run only when non-null. The complete one runs after a recognised
	/// purchase. The failed one runs after a failed restore, or after a failure or cancel reported
	/// during a restore.
	/// </summary>
	public PurchaseCompletedDelegate m_purchaseCompleteDel;
	public PurchaseCompletedDelegate m_purchaseFailedDel;
	
	private bool m_bRestoring;

	public Dictionary<IAPObject.eIAPID, int> m_iapToIndex = new Dictionary<IAPObject.eIAPID, int>();
	
	//localization
	public LocalizedString m_restoreFinishedString = new LocalizedString("Restoring your old purchases complete");
	public LocalizedString m_okString = new LocalizedString("OK");
	public LocalizedString m_restoreFailedString = new LocalizedString("Restoring your previous purchases failed");
	public LocalizedString m_restoreFailedMsgString = new LocalizedString("Please try again later");
	public LocalizedString m_canceledString = new LocalizedString("Purchase Canceled");
	public LocalizedString m_canceledMsgString = new LocalizedString("The transaction was cancelled");
	public LocalizedString m_purchaseFailedString = new LocalizedString("Purchase failed");
	public LocalizedString m_purchaseFailedMsgString = new LocalizedString(".  Please try again");

	private bool m_bWaitingForProducts;
	private bool m_bProductError;

	/// <summary>
	/// Reads ownership from the player record under the id exactly as given; an unregistered id
	/// logs a warning and counts as not owned.
	/// </summary>
	static public bool IsPurchased( string id )
	{
		if( m_IAPs.ContainsKey(id) )
		{
			return JALVANEXPlayer.Instance.PlayerExtra[id].AsBool();
		}
		else
		{
			Debug.LogWarning("trying to use invalid product id!!! " + id);
			return false;
		}
	}

	/// <summary>
	/// Grants the product through its IAPObject and returns true; an unregistered id warns and
	/// returns false, which purchaseSuccessful uses to skip its callback and dirty flag.
	/// </summary>
	static public bool SetPurchased( string id )
	{
		if( m_IAPs.ContainsKey(id) ) 
		{
			Debug.Log("set purchased: " + id + " " + m_IAPs[id].m_IAPID,"IAP");
			if(m_IAPs[id] != null)
			{
				m_IAPs[id].SetOwned();
			}
			return true;
		}
		else
		{
			Debug.LogWarning("trying to use invalid product id!!!");
			return false;
		}
	}

	/// <summary>
	/// Writes 0 under the product's enum name, so either registered spelling of an id clears the
	/// same entry.
	/// </summary>
	static public void UnPurchase( string id )
	{
		if( m_IAPs.ContainsKey(id) )
		{
			Debug.Log("unset purchased: " + id + " " + m_IAPs[id].m_IAPID,"IAP");
			JALVANEXPlayer.Instance.PlayerExtra[m_IAPs[id].m_IAPID.ToString()].SetValue(0);
		}
		else
		{
			Debug.LogWarning("trying to use invalid product id!!!");
		}
	}
	
	static public string ToHDVersion( string id )
	{
		if( GameConfig.IsIpad )
		{
			return id + "_HD";
		}
		return id;
	}
	
	/// <summary>
	/// Inverse of ToHDVersion, on iPad only: it cuts at the last "_HD", so "pack_HD" gives "pack".
	/// Because idx must be above 0, an id without the suffix, or one starting with "_HD", comes
	/// back unchanged.
	/// </summary>
	static public string FromHDVersion( string id )
	{
		if( GameConfig.IsIpad )
		{
			int idx = id.LastIndexOf("_HD");
			if(idx > 0)
			{
				return id.Substring(0, idx);
			}
		}
		return id;
	}
	
	public UIPanelManager m_panelMgr;

	/// <summary>
	/// Static, so IAPObject.Awake can register products whether or not an IAPManager instance
	/// exists yet; each product is stored under its enum name and its lowercase form.
	/// </summary>
	static public Dictionary<string, IAPObject> m_IAPs = new Dictionary<string, IAPObject>();
	
	private JALVANEXStoreKitManager m_storekitMgr;
    static private List<StoreKitProduct> m_lastProductList;

	// Use this for initialization
	void Start () 
	{
		Instance = this;
		
		Debug.Log("Starting up StoreKit");
		// Listen to all purchase events
		JALVANEXStoreKitManager.purchaseSucceededEvent += purchaseSuccessful;
		JALVANEXStoreKitManager.purchaseCancelledEvent += purchaseCancelled;
		JALVANEXStoreKitManager.purchaseFailedEvent += purchaseFailed;
		JALVANEXStoreKitManager.purchaseRestoredEvent += restoreTransactionsFinished;
		JALVANEXStoreKitManager.purchaseRestoreFailedEvent += restoreTransactionsFailed;

		// Initialize the manager with our public key
		if (!JALVANEXStoreKit.Instance.CanMakePayments())
		{
			JALVANEXStoreKit.Instance.Init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
			m_storekitMgr = JALVANEXStoreKitManager.Instance;
			m_storekitMgr.enabled = true;
		}
	}

	// Remove the StoreKit events when this object is destroyed
	void OnDestroy() 
	{
		JALVANEXStoreKitManager.purchaseSucceededEvent -= purchaseSuccessful;
		JALVANEXStoreKitManager.purchaseCancelledEvent -= purchaseCancelled;
		JALVANEXStoreKitManager.purchaseFailedEvent -= purchaseFailed;
		JALVANEXStoreKitManager.purchaseRestoredEvent -= restoreTransactionsFinished;
		JALVANEXStoreKitManager.purchaseRestoreFailedEvent -= restoreTransactionsFailed;
	}

	/// <summary>
	/// Shows the in-progress panel before asking the store to restore; restoreTransactionsFinished
	/// and restoreTransactionsFailed later pop it with MoveBack.
	/// </summary>
	void OnRestorePurchases()
	{
		if( m_panelMgr != null )
		{
			m_panelMgr.BringIn("IAPInProgress", UIPanelManager.MENU_DIRECTION.Forwards);
		}
		JALVANEXStoreKit.Instance.RestorePurchases();
		m_bRestoring = true;
		if(Application.isEditor)
		{
			StartCoroutine( FakeRestore() );
		}
	}

	IEnumerator FakeRestore()
	{
		yield return StartCoroutine( FakeTransaction(ToHDVersion("sushichopknifepack1")) );
		restoreTransactionsFinished(null);
	}

	IEnumerator FakeTransaction(string iap)
	{
		Debug.Log("WAITING");
		float startTime = JALVANEXTime.realtimeSinceStartup;
		// Uses real time, so the one-second wait still ends when Time.timeScale is 0.
		while( JALVANEXTime.realtimeSinceStartup - startTime < 1.0f )
		{
			yield return 1;
		}
		Debug.Log("DONE");
		purchaseSuccessful(ToHDVersion(iap), null, true);
	}

	void receiptValidationSuccessful() 
	{
		Debug.Log( "receipt validation successful" );
	}

	void receiptValidationFailed( string error ) 
	{
		Debug.Log( "receipt validation failed with error: " + error );
	}

	void receiptValidationRawResponseReceived( string response ) 
	{
		Debug.Log( "receipt validation raw response: " + response );
	}
	
	
	void purchaseFailed(string error)
	{
		// Analytics, the alert and the failure callback all run only while a restore is in
		// progress.
		if( !m_bRestoring ) return;
		
		JALVANEXAnalytics.LogEvent("IAP_Failed", false, false);
		
		Debug.Log("purchase failed with error: " + error);
		
		// The localized follow-up starts with a period, so it reads as a second sentence after the
		// store's error text.
		JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton( m_purchaseFailedString, error + (string)m_purchaseFailedMsgString, m_okString );
		
		if( m_purchaseFailedDel != null )
		{
			m_purchaseFailedDel();
		}
	}
	
	void purchaseCancelled(string error)
	{
		// Every cancel is counted in analytics before the restore check, while the alert and
		// failure callback run only during a restore.
		JALVANEXAnalytics.LogEvent("IAP_Cancelled", false, false);
		if( !m_bRestoring ) return;
		
		Debug.Log("purchase cancelled with error: " + error);
		
		JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton( m_canceledString, m_canceledMsgString, m_okString );
		
		if( m_purchaseFailedDel != null )
		{
			m_purchaseFailedDel();
		}
	}
	
	void purchaseSuccessful(string productIdentifier, JALVANEXStoreKit.ReceiptBase receipt, bool bSuspicious)
	{
		Debug.Log("purchased product: " + productIdentifier);
		
		// The suffix is removed first because products are registered under their plain names; the
		// receipt and bSuspicious are not inspected.
		if(SetPurchased(FromHDVersion(productIdentifier)))
		{
			if( m_purchaseCompleteDel != null )
			{
				m_purchaseCompleteDel();
			}
			
			JALVANEXPlayer.Instance.SetDirty();
		}
	}
	
	void restoreTransactionsFailed(string error)
	{
		Debug.Log("restoreTransactionsFailed: " + error);
		JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton( m_restoreFailedString, m_restoreFailedMsgString,m_okString );
		// Clearing the flag ends the window in which purchase failures and cancels raise alerts.
		m_bRestoring = false;
		if( m_panelMgr != null )
		{
			m_panelMgr.MoveBack();
		}
		
		if( m_purchaseFailedDel != null )
		{
			m_purchaseFailedDel();
		}
	}
	
	void restoreTransactionsFinished(JALVANEXStoreKit.ReceiptBase restoreReceipt)
	{
		Debug.Log("restoreTransactionsFinished");
		JALVANEXEtcetera.Instance.ShowAlertWithTitleMessageOneButton( m_restoreFinishedString, string.Empty, m_okString );
		m_bRestoring = false;
		if( m_panelMgr != null )
		{
			m_panelMgr.MoveBack();
		}
	}
}
