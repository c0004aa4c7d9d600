/*
 * Wraps three in-app purchase backends behind one status machine: Google Play billing by default,
 * Amazon when m_bUseAmazon is set, and PellaRaManager when GameConfig.IsBFG is true. Callers run
 * Init, then CheckProductList, and may purchase only once the status reaches Available. Each
 * backend reports through plugin events subscribed once in Awake, and their outcomes are forwarded
 * to JALVANEXStoreKitManager, which raises the game-facing events. Google purchases are checked by
 * a remote server. Its reply is matched against a hash built from a unique ID and m_jalvanexKey,
 * so Google's success path runs through GPValidate's reply handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class JALVANEXStoreKit : AutoCreatedSingleton<JALVANEXStoreKit>
{
////////////////
// Types

	public enum Status
	{
		/// <summary>
		/// Init moves Uninitialized to Initializing. A billing-supported or SDK-available event, a
		/// successful inventory query, a non-empty PellaRa product list, or the editor/FakeIAP
		/// shortcut moves it to Available. Failures move it to NotAvailable, and Shutdown returns
		/// it to Uninitialized.
		/// </summary>
		Uninitialized,
		Initializing,
		/// <summary>
		/// Set while a Google inventory query is in flight. In this state CheckProductList drops
		/// further requests and PurchaseProduct refuses, until the query result sets Available or
		/// NotAvailable.
		/// </summary>
		GetProducts,
		Available,
		NotAvailable
	}

    //receipt for app store results
    public class ReceiptBase
    {
        public ReceiptBase() {}

        /// <summary>
        /// The base receipt saves a map whose only entry is receipt = "INVALID". It is the receipt
        /// for purchases that arrive with no store data, such as PellaRa purchases or Google
        /// purchases with validation skipped.
        /// </summary>
        public virtual KapiNode SerializeForSave()
        {
            KapiNode node = new KapiNode();
            node.SetValue(new Dictionary<string,KapiNode>());
            node["receipt"].SetValue("INVALID");
            return node;
        }

        public virtual void SerializeFromObject(KapiNode o)
        {}

        /// <summary>
        /// Always rebuilds a ReceiptGooglePlay, whatever subclass wrote the node. A node lacking
        /// the sig or the sign key, such as the base receipt's map, yields a receipt with both
        /// fields null.
        /// </summary>
        public static ReceiptBase CreateFromObject(KapiNode o)
        {
            ReceiptBase b = new ReceiptGooglePlay();
            b.SerializeFromObject(o);
            return b;
        }

        public override string ToString()
        {
            return "invalid base";
        }

        /// <summary>
        /// Both accessors return empty strings unless a subclass overrides them, so consumers can
        /// read them from any receipt without type checks.
        /// </summary>
        public virtual string Receipt { get { return string.Empty; } }
        public virtual string Signature { get { return string.Empty; } }
    }

    public class ReceiptGooglePlay : ReceiptBase
    {
        public string receipt;
        public string sig;

        public ReceiptGooglePlay() {}
        /// <summary>
        /// The first argument is stored as the signature and the second as the signed purchase
        /// data. Callers in this class pass (signature, originalJson) in that order.
        /// </summary>
        public ReceiptGooglePlay(string inSig, string inSign)
        {
            receipt = inSign;
            sig = inSig;
        }

        /// <summary>
        /// Saves the signature under sig and the signed data under sign, the two keys
        /// SerializeFromObject requires.
        /// </summary>
        public override KapiNode SerializeForSave()
        {
            KapiNode node = new KapiNode();
            node.SetValue(new Dictionary<string,KapiNode>());
            node["sig"].SetValue(sig);
            node["sign"].SetValue(receipt);
            return node;
        }

        public override void SerializeFromObject(KapiNode rec)
        {
            // Leaves both fields unchanged unless the node is non-null and has both keys, so a
            // partial node never loads half a receipt.
            if(rec != null &&
                rec.ContainsKey("sig") &&
                rec.ContainsKey("sign"))
            {
                sig = rec["sig"].AsString();
                receipt = rec["sign"].AsString();
            }
        }

        public override string ToString()
        {
            return "sig:"+sig+"  sign:"+receipt;
        }

        public override string Receipt { get { return receipt; } }
        public override string Signature { get { return sig; } }
    }

    public class ReceiptiOS : ReceiptBase
    {
        public string receipt;

        public ReceiptiOS() {}
        public ReceiptiOS(string inReceipt)
        {
            receipt = inReceipt;
        }

        public override KapiNode SerializeForSave()
        {
            // Saved as a bare string node rather than a map, which SerializeFromObject reads back
            // with AsString.
            return new KapiNode(receipt);
        }

        public override void SerializeFromObject(KapiNode o)
        {
            receipt = o.AsString();
        }

        public override string ToString()
        {
            return receipt;
        }

        public override string Receipt { get { return receipt; } }
    }

    /// <summary>
    /// Carries no data. Receipt and Signature fall back to the base class's empty strings, and
    /// saving writes the base INVALID marker.
    /// </summary>
    public class ReceiptAmazon : ReceiptBase
    {
        public ReceiptAmazon() {}
    }

////////////////
// Members
    private const float SUSPICIOUS_THRESHOLD = 2.0f;
    private const int VALIDATION_RETRIES = 5;

    private Status m_status;
    private int m_validateRetriesLeft;
    public bool m_bLastPurchaseSuspicious;
    /// <summary>
    /// Product IDs from the last CheckProductList call, kept so RecheckProductList can repeat the
    /// query after a failed purchase. It is null when CheckProductList was given null.
    /// </summary>
    private string[] m_cachedIAPList = null;

    /// <summary>
    /// Set true only by the Amazon branch of RestorePurchases. While it is true, Google signed data
    /// is stored in m_restoreReceipt instead of being validated, and GPPurchaseSucceededEvent
    /// grants without a signature check.
    /// </summary>
    private bool m_bIsRestoring = false;

    /// <summary>
    /// Read at call time by Init, Shutdown, PurchaseProduct and others, and by
    /// JALVANEXStoreKitManager.CreateInstance to decide whether to add AmazonIAPManager. It
    /// therefore has to be set before the first Awake or manager access.
    /// </summary>
    public static bool m_bUseAmazon = false;
    public static string m_samsungKey;
    private float m_purchaseStartTime;

////////////////
// Init Stuff

    private bool m_bAwake;
    /// <summary>
    /// When false, GPPurchaseSucceededEvent grants Google purchases at once with an empty
    /// ReceiptBase, and the signed-data event is ignored.
    /// </summary>
    private bool m_bValidateReceipts = true;
    private string m_validatingReceipt = string.Empty;
    /// <summary>
    /// Product ID of the Google purchase awaiting server validation. GPPurchaseSucceededEvent sets
    /// it, PurchaseProduct clears it, and GPValidate's reply handler takes and clears it.
    /// </summary>
    private string m_validatingProductID = string.Empty;
	/// <summary>
	/// Appended to both the request hash and the expected reply checksum in GPValidate, so a reply
	/// only passes if the server built it with the same value.
	/// </summary>
	public static string m_jalvanexKey = "INVALID";
	/// <summary>
	/// Selects the verification script name and the product parameter in GPValidate's URL.
	/// </summary>
	public static string m_jalvanexVerifyTag = "INVALID";

////////////////
// Restores

    public bool IsRestoring { get { return m_bIsRestoring; } }

////////////////
// Generic Getters

	public Status GetStatus()
	{
		return m_status;
	}

	/// <summary>
	/// Guarded by m_bAwake because Init calls Awake itself when Unity has not yet done so. Running
	/// it twice would subscribe every plugin handler twice and create another manager object.
	/// </summary>
	protected void Awake()
	{
		if(m_bAwake)
		{
			return;
		}
		InitializeDelegates();
		JALVANEXStoreKitManager.CreateInstance();
		m_bAwake = true;
	}

    /// <summary>
    /// Only the first call after construction or Shutdown proceeds. The status stays Initializing
    /// until a backend event arrives: GPBillingSupportedEvent or AzonSdkAvailableEvent set
    /// Available, and their failure counterparts set NotAvailable. The PellaRa path sends nothing
    /// here and waits for CheckProductList.
    /// </summary>
    public void Init(string publicKey)
    {
		if(m_status != Status.Uninitialized)
		{
			Debug.LogWarning("Init already called!", "IAP");
			return;
		}

		if(JALVANEXMiscTools.IsQABuild())
		{
			Debug.EnableChannel("IAP", true);
		}

		if(m_bAwake == false)
			Awake();

		m_status = Status.Initializing;

		if(m_bUseAmazon)
		{
			AmazonIAP.initiateItemDataRequest( new string[] { "sushichop_0_1000" } );
		}
		else if(!GameConfig.IsBFG)	// the native storefront starts with the game
		{
			GoogleIAB.init(publicKey);
		}
    }
	
	/// <summary>
	/// Coroutine that waits 5 seconds of scaled game time, then queries with a null list, which
	/// also clears m_cachedIAPList.
	/// </summary>
	private IEnumerator GetProductsMetro()
	{
		yield return new WaitForSeconds(5.0f);
		CheckProductList(null);
	}

	/// <summary>
	/// Routes by backend. Editor builds and the FakeIAP config value "1" mark the store Available
	/// with no query, and the PellaRa path asks PellaRaManager. Everything else, Amazon included,
	/// takes the Google inventory path below.
	/// </summary>
	public void CheckProductList(string[] iaps)
	{
		m_cachedIAPList = iaps;
		if(Application.isEditor || JALVANEXCrossPlatformCfg.GetValue("FakeIAP") == "1")
			m_status = Status.Available;
		else if(GameConfig.IsBFG)
			PellaRaManager.Instance.GetProducts();
		else
		{
			// A query already in flight absorbs repeated calls; the new list is cached but not
			// queried.
			if(m_status == Status.GetProducts)
				return;
			else if(m_status == Status.Available)
			{
				m_status = Status.GetProducts;
				GoogleIAB.queryInventory(iaps);
			}
			else
			{
				// Before billing is confirmed, the query waits for the billing-supported event.
				// GPBillingSupportedEvent was subscribed earlier in Awake, so it runs first and
				// sets Available; this handler then moves to GetProducts and queries.
				Debug.Log("Waiting for service check to complete.", "IAP");
				GoogleIABManager.billingSupportedEvent += () =>
                {
                    Debug.Log("Service Check completed..", "IAP");
                    m_status = Status.GetProducts;
                    GoogleIAB.queryInventory(iaps);
                };
			}
		}
	}

	/// <summary>
	/// Repeats the last query with the cached list. It is called after a failed Google purchase to
	/// refresh the status and pick up pending purchases.
	/// </summary>
	public void RecheckProductList()
	{
		CheckProductList(m_cachedIAPList);
	}

    /// <summary>
    /// Unbinds the Google billing service unless Amazon is in use, then resets to Uninitialized so
    /// Init can run again. Plugin handlers stay subscribed, and the m_bAwake guard keeps Awake from
    /// adding them a second time.
    /// </summary>
    public void Shutdown()
	{
        Debug.Log("JALVANEXStoreKit:Shutdown()", "IAP");
		if(m_status == Status.Uninitialized)
		{
			Debug.LogWarning("Init wasn't called", "IAP");
			return;
		}
        
		if(!m_bUseAmazon)
        GoogleIAB.unbindService();
		m_status = Status.Uninitialized;
   }

    /// <summary>
    /// Returns false during GetProducts, so purchases pause while a recheck runs.
    /// </summary>
    public bool CanMakePayments()
    {
        return (m_status == Status.Available);
    }

    /// <summary>
    /// Refusals are reported synchronously through purchaseFailed, so purchaseFailedEvent can fire
    /// before this call returns. Amazon takes precedence over the PellaRa path, which takes
    /// precedence over Google.
    /// </summary>
    public void PurchaseProduct(string productIdentifier)
    {
        Debug.Log("JALVANEXStoreKit:PurchaseProduct( "+productIdentifier+" )", "IAP");
		if(m_status == Status.Uninitialized)
		{
			Debug.LogWarning("not initialized!", "IAP");
			purchaseFailed("IAP Not Initialized!");
			return;
		}
		if(m_status != Status.Available)
		{
			Debug.LogError("not available! m_Status = "+m_status.ToString());
			purchaseFailed("Invalid m_Status ("+m_status.ToString()+").");
			return;
		}

		m_purchaseStartTime = JALVANEXTime.realtimeSinceStartup;
		// The Google call's second argument is a random integer as text. Random.Range with int
		// arguments excludes its maximum, so int.MaxValue itself is never sent.
		if(m_bUseAmazon)
			AmazonIAP.initiatePurchaseRequest(productIdentifier);
		else if(GameConfig.IsBFG)
			PellaRaManager.Instance.MakePurchase(productIdentifier);
		else
			GoogleIAB.purchaseProduct(productIdentifier, UnityEngine.Random.Range(int.MinValue, int.MaxValue).ToString());
        // GPPurchaseSucceededEvent fills this again when the store reports the purchase.
        m_validatingProductID = string.Empty;
   }

	/// <summary>
	/// On Google, completion arrives later through the consume-succeeded event, with a receipt
	/// rebuilt from the store's purchase. On Amazon nothing goes to the store, and completion is
	/// reported at once with the caller's receipt.
	/// </summary>
	public void ConsumeProduct(string sku, ReceiptBase receipt)
	{
		if(m_bUseAmazon == false)
		{
			GoogleIAB.consumeProduct(sku);
		}
		else{
			JALVANEXStoreKitManager.Instance.consumeCompleted(sku, receipt);
		}
	}

    /// <summary>
    /// With a handler present, Amazon always passes, a ReceiptGooglePlay is checked by GPValidate,
    /// and any other receipt type, null included, fails.
    /// </summary>
    public void RevalidateReceipt(object receipt, Action<bool> OnResult)
    {
        if(OnResult == null)
        {
            Debug.LogError("Not allowed to call revalidate receipt w/out a result handler passed in");
            return;
        }

        if(m_bUseAmazon)
        {
            OnResult(true);
            return;
        }

        var gp = receipt as ReceiptGooglePlay;
        if(gp != null)
        {
            GPValidate(gp.receipt, gp.sig, OnResult);
            return;
        }

        //we didn't have a reciept we expected to validate! ugh
        OnResult(false);
    }

    private void ValidateReceipt(string receipt, Action<bool> OnResult = null)
    {
    }

    /// <summary>
    /// Ignored while an Amazon restore runs. Only the Amazon path sets m_bIsRestoring, and its
    /// update events clear it. The other two paths answer through Invoke by method name, so
    /// renaming BFGRestoreFinished or GPRestoreFailed silently stops those answers.
    /// </summary>
    public void RestorePurchases()
	{
        if(IsRestoring)
            return;

        if(m_bUseAmazon)
		{
			m_bIsRestoring = true;
			AmazonIAP.initiatePurchaseUpdatesRequest();
			return;
		}

        if(GameConfig.IsBFG)
		{
			PellaRaManager.Instance.RestorePurchases();
			Invoke("BFGRestoreFinished", 0f);	// its receipts come back as purchases; the restore itself does not block
			return;
		}

        Debug.LogError("RESTORE DOES NOT WORK THIS WAY ANY MORE ON GOOGLE PLAY");
        Invoke("GPRestoreFailed", 0f);	// answered as the stores answer, after the caller has set up
    }

    void BFGRestoreFinished()
    {
        JALVANEXStoreKitManager.Instance.purchaseRestored(null);
    }

    void GPRestoreFailed()
    {
        transactionRestoreFailedEvent("Restore is not supported on Google Play");
    }

	/// <summary>
	/// Subscribes handlers for all three backends regardless of which one is active. It is called
	/// once, from Awake, and nothing here removes the handlers.
	/// </summary>
	private void InitializeDelegates()
	{
        GoogleIABManager.billingNotSupportedEvent += GPBillingNotSupportedEvent;
        GoogleIABManager.billingSupportedEvent += GPBillingSupportedEvent;
        GoogleIABManager.purchaseSucceededEvent += GPPurchaseSucceededEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseSignatureVerifiedEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.queryInventoryFailedEvent += GoogleIABManager_queryInventoryFailedEvent;
        GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += GoogleIABManager_consumePurchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += GoogleIABManager_consumePurchaseSucceededEvent;

		// Check amazon.
		
        AmazonIAPManager.itemDataRequestFailedEvent += AzitemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent += AzitemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent += AzpurchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent += AzpurchaseSuccessfulEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent += AzpurchaseUpdatesRequestFailedEvent;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += AzpurchaseUpdatesRequestSuccessfulEvent;
        AmazonIAPManager.onSdkAvailableEvent += AzonSdkAvailableEvent;
        AmazonIAPManager.onGetUserIdResponseEvent += AzonGetUserIdResponseEvent;

        PellaRaManager.purchaseCompleteDelegate += purchaseSuccessfulGeneric;
        PellaRaManager.purchaseFailedDelegate += purchaseFailed;
        PellaRaManager.productListReceivedDelegate += productListReceived;
        PellaRaManager.productListFailedDelegate += productListRequestFailed;
	}

    /// <summary>
    /// Builds the receipt with the signature first and originalJson second, matching the
    /// ReceiptGooglePlay constructor.
    /// </summary>
    void GoogleIABManager_consumePurchaseSucceededEvent(GooglePurchase obj)
    {
        Debug.Log("Consume Purchase Complete " + obj.ToString(), "IAP");

		JALVANEXStoreKitManager.Instance.consumeCompleted(obj.productId, new ReceiptGooglePlay(obj.signature, obj.originalJson));
    }

    void GoogleIABManager_consumePurchaseFailedEvent(string obj)
    {
        Debug.LogError("Consume Purchase Failed?! " + obj);
    }

    /// <summary>
    /// Publishes the catalog first, setting Available before notifying so listeners can start
    /// purchases at once. It then handles purchases the store still holds.
    /// </summary>
    void GoogleIABManager_queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo)
    {
        List<StoreKitProduct> products = new List<StoreKitProduct>();
        foreach (var sku in skuInfo)
        {
            Debug.Log("Found skus: " + sku.ToString(), "IAP");
            var product = new StoreKitProduct();
            product.title = sku.title;
            product.currencyCode = sku.priceCurrencyCode;
            product.description = sku.description;
            product.price = sku.price;
            // The Google SKU supplies one price string, used for both price and formattedPrice.
            product.formattedPrice = sku.price;
            product.productIdentifier = sku.productId;
            // ignore icon url, and subscription period???
            products.Add(product);
        }
        m_status = Status.Available; 
        JALVANEXStoreKitManager.Instance.receivedProductList(products);

        foreach (var purchase in purchases)
        {
            Debug.Log("Have pending or durable purchase: " + purchase.productId + " " + purchase.purchaseState, "IAP");
            switch (purchase.purchaseState)
            {
                case GooglePurchase.GooglePurchaseState.Purchased:
                    var PID = purchase.productId;       // have to do this since purchase goes away in the validate step
                    var json = purchase.originalJson;
                    var sig = purchase.signature;
                    var pkgName = purchase.packageName;
                    // An unconsumed purchase is granted only when the callback hears true. A
                    // server rejection is dropped without a report, but GPValidate answers true on
                    // transport failures and unrecognised replies, so those are granted too.
                    GPValidate(purchase.originalJson, purchase.signature,
                                                         (bool bSuccess) =>
                    {
                        if (bSuccess)
                        {
                            JALVANEXStoreKitManager.Instance.purchaseSucceeded(PID, new ReceiptGooglePlay(sig, json));
                            JALVANEXStoreKitManager.Instance.consumeUnconsumedCompleted(PID, pkgName);
                            JALVANEXAnalytics.LogEvent("Store.UnconsumedIAB", false, false);
                        }
                    }
                    );
                    break;
                case GooglePurchase.GooglePurchaseState.Refunded:
                    JALVANEXStoreKitManager.Instance.purchaseRefunded(purchase.productId);
                    break;
                case GooglePurchase.GooglePurchaseState.Canceled:
                    //nothing to do
                    break;
            }
        }
    }

    /// <summary>
    /// A failed inventory query marks the store NotAvailable. Purchases are refused until a later
    /// query succeeds or Shutdown and Init run again.
    /// </summary>
    void GoogleIABManager_queryInventoryFailedEvent(string err)
    {
        m_status = Status.NotAvailable;
        JALVANEXStoreKitManager.Instance.receiveProductListFailed(err);
    }


	private void DestroyDelegates()
	{
	}

////////////////
// Callbacks

	private void purchaseSuccessfulGeneric(string productId)
	{
		// PellaRa purchases carry no receipt data, so the base receipt with empty Receipt and
		// Signature is sent.
		JALVANEXStoreKitManager.Instance.purchaseSucceeded(productId, new ReceiptBase());
	}

	private void purchaseCancelled(string error)
	{
		Debug.Log("purchase cancelled with error: "+error, "IAP");
		JALVANEXStoreKitManager.Instance.purchaseCancelled(error);
	}

	/// <summary>
	/// Also used by PurchaseProduct for local refusals and by PellaRaManager's failure delegate.
	/// </summary>
	private void purchaseFailed(string error)
	{
		Debug.Log("purchase failed with error: "+error, "IAP");
		JALVANEXStoreKitManager.Instance.purchaseFailed(error);
	}

	private void productListReceived(List<StoreKitProduct> productList)
	{
		OnscreenLog.Log("total productsReceived: "+productList.Count);
		Debug.Log("total productsReceived: "+productList.Count, "IAP");

		// An empty catalog counts as a failure, leaving the store NotAvailable rather than
		// Available with nothing to buy.
		if(productList.Count == 0)
		{
            productListRequestFailed("no products");
            return;
		}

		m_status = Status.Available;
		JALVANEXStoreKitManager.Instance.receivedProductList(productList);
	}

	private void productListRequestFailed(string error)
	{
		Debug.Log("productListRequestFailed: "+(error != null ? error : "(null)"), "IAP");
        m_status = Status.NotAvailable;
		JALVANEXStoreKitManager.Instance.receiveProductListFailed(error);
	}

	private void GPBillingSupportedEvent()
	{
		Debug.Log("billingSupportedEvent ", "IAP");

		m_status = Status.Available;
		JALVANEXStoreKitManager.Instance.initializationFinished(true);
	}

	private void GPBillingNotSupportedEvent(string obj)
	{
		Debug.LogError("billing not supported");
		m_status = Status.NotAvailable;
		JALVANEXStoreKitManager.Instance.initializationFinished(false);
	}

	/// <summary>
	/// With validation on and no restore in progress, nothing is granted here. The ID is only
	/// stored for GPValidate, which reads it when the server replies, so that reply carries the
	/// product ID only if this event ran before the signed-data event.
	/// </summary>
	private void GPPurchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log("purchaseSucceededEvent "+purchase.productId , "IAP");

        if(m_bValidateReceipts == false || m_bIsRestoring)	// skip signature check
        {
            JALVANEXStoreKitManager.Instance.purchaseSucceeded(purchase.productId, new ReceiptBase());
        }
        else
        {
            m_validatingProductID = purchase.productId;     // remember this in case we recieve signed response
        }
	}

	private void purchaseSignatureVerifiedEvent(string signedData, string signature)
	{
		Debug.Log("purchaseSignatureVerifiedEvent "+signedData, "IAP");
		Debug.Log("purchaseSigVer "+signature, "IAP");

		if(m_bValidateReceipts)
		{
            if(m_bIsRestoring)   // don't validate over the network only save the response for restore() to grab
            {
                Debug.Log("isRestoring, save receipt", "IAP");
                m_restoreReceipt = new ReceiptGooglePlay(signature, signedData);
            }
            else
            {
			    // Without a callback, GPValidate itself raises success, failure or suspicious
			    // success on the manager.
			    GPValidate(signedData, signature, null);     // this will call purchase succeeded via validate throw
            }
		}
	}


	/// <summary>
	/// Sends the signed purchase data to the verification server and decides by the reply's prefix.
	/// A reply starting with the expected checksum passes, and one starting with "invalid" fails. A
	/// transport failure or any other reply counts as a pass for a callback, and as a suspicious
	/// success without one.
	/// </summary>
	private void GPValidate(string signedData, string signature, Action<bool> OnResult)
	{
		GameObject iapvalidater = new GameObject("iapvalidator");
		var ivp = iapvalidater.AddComponent<WWWProcessor>();
        ivp.m_behavior = WWWProcessor.Behavior.UniqueURL;
		string unique = JALVANEXMiscTools.GetUniqueID();
		// Example: with signedData "A", signature "B", unique ID "U" and key "K", the request hash
		// is the SHASum of "ABUK". The accepted reply must then start with the SHASum of
		// "UgoodBK".
		string hash = JALVANEXCrypt.SHASum(signedData+signature+unique+m_jalvanexKey);
		string encSigna = WWW.EscapeURL(signature);

		string url;
		// QA builds use the development verification host; both hosts get the same path and
		// parameters.
		if(JALVANEXMiscTools.IsQABuild())
		{
			url = "http://iapvdev.verify.example/gp/verify_"+m_jalvanexVerifyTag+".php?";
		}
		else{
			url = "http://iapv.verify.example/gp/verify_"+m_jalvanexVerifyTag+".php?";
		}
		url += "rrgprod=com.quameren."+m_jalvanexVerifyTag;
		url += "&uid=" + JALVANEXMiscTools.GetUniqueID();
		url += "&hash=" + hash;
        url += "&resp=" + signedData;
        url += "&sig=" + encSigna;

        ivp.GetURL(url,
			(bool bSuccess, string text) =>
			{
				string error = string.Empty;
				var parms = new Dictionary<string, string>();
                var productID = m_validatingProductID;      // cache this so if we fail and retry we don't hand off a cleared value
                m_validatingProductID = string.Empty;
				Debug.Log("Validation URL: "+url, "IAP");
				Debug.Log("Validation response: "+bSuccess+" / "+text, "IAP");
				if(bSuccess)
				{
					string checkSum = JALVANEXCrypt.SHASum(unique+"good"+signature+m_jalvanexKey);
					// Only the prefix is compared; any text after the checksum is ignored.
					if(text.StartsWith(checkSum))
					{
                        if(OnResult != null)
                        {
                            OnResult(true);
                        }
                        else
                        {
                            JALVANEXStoreKitManager.Instance.purchaseSucceeded(productID, new ReceiptGooglePlay(signature, signedData));
                        }
						return;
					}
                    else if(text.StartsWith("invalid"))
                    {
                        // An explicit rejection is the only outcome that fails a purchase. Without
                        // a callback it is logged to analytics as iab_validate_failed and raised
                        // as purchaseFailed with the product ID.
                        if(OnResult != null)
                        {
                            OnResult(false);
                        }
                        else
                        {
                            Debug.LogWarning("validation response check fail", "IAP");
                            error = "Validation failed = "+text;
						
                            parms = new Dictionary<string, string>();
                            parms.Add("signedData", signedData);
                            parms.Add("signature", signature);
                            parms.Add("error", error);
                            JALVANEXAnalytics.LogEventWithParameters("iab_validate_failed", parms, false, false);

                            JALVANEXStoreKitManager.Instance.purchaseFailed(productID);
                        }
                        return;
					}
				}
                // Reached on a transport failure or an unrecognised reply. A callback hears true,
                // so RevalidateReceipt and unconsumed-purchase recovery pass. Without a callback
                // the purchase is granted but flagged suspicious, after logging iab_validate_err.
                if(OnResult != null)
                {
                    OnResult(true);
                }
                else
                {
				    error = "Validation failed = "+text;
				
                    parms = new Dictionary<string, string>();
                    parms.Add("signedData", signedData);
                    parms.Add("signature", signature);
                    parms.Add("error", error);
                    JALVANEXAnalytics.LogEventWithParameters("iab_validate_err", parms, false, false);

                    JALVANEXStoreKitManager.Instance.purchaseSucceededSuspicious(productID, new ReceiptGooglePlay(signature, signedData));
                }
			}
   			, 7.0f
        ); 
    }

	private void purchaseCancelledEvent(string str)
	{
		Debug.Log("purchaseCancelledEvent "+str, "IAP");
		JALVANEXStoreKitManager.Instance.purchaseCancelled(str);
	}

	private void purchaseRefundedEvent(string str)
	{
		Debug.Log("purchaseRefundedEvent "+str, "IAP");
		JALVANEXStoreKitManager.Instance.purchaseRefunded(str);
	}

	/// <summary>
	/// Google failures also run RecheckProductList, which moves an Available store to GetProducts
	/// and re-queries. CanMakePayments stays false until the inventory result arrives.
	/// </summary>
	private void purchaseFailedEvent(string error)
	{
		Debug.Log("purchaseFailedEvent "+error, "IAP");
		JALVANEXStoreKitManager.Instance.purchaseFailed(error);
        if(m_bUseAmazon == false)
            RecheckProductList();
	}

    ReceiptGooglePlay m_restoreReceipt;
    /// <summary>
    /// Hands the receipt saved by purchaseSignatureVerifiedEvent to listeners, then clears it and
    /// ends the restore.
    /// </summary>
    void transactionsRestoredEvent()
    {
        Debug.Log("transactionsRestoredEvent "+m_restoreReceipt.sig, "IAP");
        JALVANEXStoreKitManager.Instance.purchaseRestored(m_restoreReceipt);
        m_restoreReceipt = null;
        m_bIsRestoring = false;
    }

    /// <summary>
    /// Ends a restore with an error; GPRestoreFailed also lands here.
    /// </summary>
    void transactionRestoreFailedEvent(string error)
    {
		Debug.Log("transactionRestoreFailedEvent "+error, "IAP");
		JALVANEXStoreKitManager.Instance.purchaseRestoreFailed(error);
        m_bIsRestoring = false;
    }

	/// <summary>
	/// On Amazon, a failed item data request is treated as failed initialization.
	/// </summary>
	private void AzitemDataRequestFailedEvent()
	{
		Debug.Log("itemDataRequestFailedEvent", "IAP");
		m_status = Status.NotAvailable;
		JALVANEXStoreKitManager.Instance.initializationFinished(false);
	}

	private void AzitemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		Debug.Log("itemDataRequestFinishedEvent. unavailable skus: "+unavailableSkus.Count+", avaiable items: "+availableItems.Count, "IAP");
	}

	/// <summary>
	/// Amazon purchase failures reach listeners as cancellations, not through purchaseFailed.
	/// </summary>
	private void AzpurchaseFailedEvent(string error)
	{
		Debug.Log("purchaseFailedEvent" , "IAP");
		JALVANEXStoreKitManager.Instance.purchaseCancelled(error);
	}

	/// <summary>
	/// The Amazon receipt's contents are not kept; only its SKU is passed on, with an empty
	/// ReceiptAmazon.
	/// </summary>
	private void AzpurchaseSuccessfulEvent(AmazonReceipt receipt)
	{
		Debug.Log("purchaseSuccessfulEvent: " + receipt, "IAP");
		
        JALVANEXStoreKitManager.Instance.purchaseSucceeded(receipt.sku, new ReceiptAmazon());
    }

	private void AzpurchaseUpdatesRequestFailedEvent()
	{
		Debug.Log("purchaseUpdatesRequestFailedEvent" , "IAP");
		JALVANEXStoreKitManager.Instance.purchaseRestoreFailed("Failed");
        m_bIsRestoring = false;
	}

	/// <summary>
	/// Each receipt returned by the update request is re-reported as a purchase success, then the
	/// restore ends with a null receipt. Revoked SKUs are only counted in the log.
	/// </summary>
	private void AzpurchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts)
	{
		Debug.Log("purchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count, "IAP" );

		foreach( AmazonReceipt receipt in receipts )
		{
			Debug.Log( receipt.ToString() , "IAP");
			JALVANEXStoreKitManager.Instance.purchaseSucceeded(receipt.sku, new ReceiptAmazon());
		}
		JALVANEXStoreKitManager.Instance.purchaseRestored(null);
        m_bIsRestoring = false;
	}

	/// <summary>
	/// This event is what brings Init's Amazon path to Available.
	/// </summary>
	private void AzonSdkAvailableEvent(bool isTestMode)
	{
		Debug.Log("onSdkAvailableEvent. isTestMode: " + isTestMode, "IAP");

		m_status = Status.Available;
		JALVANEXStoreKitManager.Instance.initializationFinished(true);
	}

	private void AzonGetUserIdResponseEvent(string userId)
	{
		Debug.Log("onGetUserIdResponseEvent: " + userId, "IAP");
	}
}
