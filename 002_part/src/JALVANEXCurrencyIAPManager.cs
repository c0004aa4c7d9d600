using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// JALVANEXCurrencyIAPManager has two jobs.  1) Track valid currency IAPs 2) Validate user purchases to ensure proper delivery of currency
/// </summary>
public class JALVANEXCurrencyIAPManager : AutoCreatedSingleton<JALVANEXCurrencyIAPManager>
{
	//list of IAPs divided into arrays along currency type lines.
	//Each list will correspond to one currency type, and so can be read in as such
	public List<IAPInfo>[] m_iaps = null;
	/// <summary>
	/// Appended to every id read from data; the result is the key in m_idToInfo and the id sent to
	/// the store.
	/// </summary>
	public string m_iapPostFix = string.Empty;

	//Validation for the IAP product IDs listed above
	public Dictionary<string, IAPInfo> m_idToInfo = new Dictionary<string, IAPInfo>();

	/// <summary>
	/// Shown in place of a price for any known product that the store's product list does not
	/// return.
	/// </summary>
	LocalizedString m_iapUnavailableString = new LocalizedString("Unavailable");

	//--general manager code---------------------
	protected void Awake()
	{
		JALVANEXStoreKitManager.purchaseSucceededEvent += JALVANEXStoreKitManager_purchaseSucceededEvent;
		JALVANEXStoreKitManager.consumeCompleteEvent += JALVANEXStoreKitManager_consumeComplete;
		// ProductListReceived removes one subscription each time it runs, so every product request
		// adds it again before asking the store.
		JALVANEXStoreKitManager.receivedProductListEvent += ProductListReceived;
	}

	/// <summary>
	/// Only ids in m_idToInfo are consumed, aliases included; other purchases are left to their own
	/// handlers.
	/// </summary>
	private void JALVANEXStoreKitManager_purchaseSucceededEvent (string productIdentifier, JALVANEXStoreKit.ReceiptBase receipt, bool bSuspicious)
	{
		//first, if this is a currency product:
		if( m_idToInfo.ContainsKey( productIdentifier ) )
		{
			//give it a consume command
			AutoCreatedSingleton<JALVANEXStoreKit>.Instance.ConsumeProduct( productIdentifier, receipt );
		}
	}

	private void JALVANEXStoreKitManager_consumeComplete (string productIdentifier, JALVANEXStoreKit.ReceiptBase receipt, bool bSuspicious)
	{
		//nothing yet
	}

	/// <summary>
	/// Sets up IAP datastructures for use later.
	/// </summary>
	public void InitIAPList()
	{
		//fill in currency IAP information from language databases
		if (m_iaps == null)
		{
			// The index into m_iaps is the currency type, so there is one list per type. Runs only
			// once; later calls keep the existing lists.
			int numCurrencyTypes = Singleton<JALVANEXCurrency>.Instance.GetNumCurrencyTypes();
			m_iaps = new List<IAPInfo>[numCurrencyTypes];
			for (int i = 0; i < numCurrencyTypes; i++)
			{
				m_iaps[i] = new List<IAPInfo>();
			}
		}
	}

    /// <summary>
    /// Clears internal structures and data from IAP system.
    /// </summary>
    public void Clear()
    {
		// Requires InitIAPList to have run first. m_idToInfo is not cleared, so ids from earlier
		// fills stay known for consuming and price updates.
		for( int i = 0; i < m_iaps.Length; ++i )
			m_iaps[i].Clear();
    }

	/// <summary>
	/// Fills IAP data structures from a passed array list.  ARRAY LISTS ARE adaptable to REST API. IF XMLDATA IS USED, DITCH ARRAY LIST.
	/// </summary>
	/// <param name="iaps">List of IAP data objects.</param>
	public void FillArrayListProducts( List<object> iaps )
	{
		// Clearing happens before the empty check, so an empty list leaves every currency list
		// empty and sends no store request.
		Clear();
		
		int iapCount = iaps.Count;
		if (iapCount == 0)
		{
			return;
		}

		// Filled by each entry's spot, not by loop order, so spots must be unique and within 0 to
		// iapCount-1.
		string[] productIDs = new string[iapCount];

		//adjust IAP info based on each entry
		foreach( SafeHashtable entry in iaps )
		{
			//id
			string iapID = entry["iap_id"].ToString();
			Debug.Log("IAP: " + iapID, "Swrve");
			IAPInfo info = new IAPInfo(iapID);
			// The constructor has already parsed the raw id, so the postfix never shifts the last
			// two underscore tokens.
			info.id = info.id + m_iapPostFix;

			//spot
			int spot;
			// A spot that fails to parse becomes 0. The currencyType field then overrides the type
			// parsed from the id, and a failed parse there also gives 0.
			int.TryParse(entry["spot"].ToString(), out spot);

			//currency type
			int.TryParse(entry["currencyType"].ToString(), out info.currencyType);

			productIDs[spot] = info.id;

			//price
			info.price = entry["price"].ToString();

			//desc
			info.desc = entry["description"].ToString();

			//title
			info.title = string.Empty;

			//bonus
			info.coinBonus = entry["coinBonus"].ToString();

			//-------------------------
			//sale price
			info.salePrice = entry["salePrice"].ToString().Trim();
			
			//set on sale and cost strings
			info.onSale = ( info.salePrice != null ) && ( info.salePrice.Length > 0 );

			//override assignments later once atlantis has responded back
			info.internalUSDPrice = info.onSale ? info.salePrice : info.price;

			//--
			//Icon size value (for clipped images)
			string val = entry["iconValue"].ToString();
			if (val != null)
			{
				int ival;
				// A failed parse gives 0, which is Small.
				int.TryParse(val, out ival);
				info.m_iconSizeValue = (IAPInfo.iconValue)ival;
			}
			
			// An entry with an out-of-range type is logged and left out of the lists and the id
			// map, but its id is still sent to the store.
			if( info.currencyType < m_iaps.Length )
			{
				List<IAPInfo> relIAPArray = m_iaps[info.currencyType];
				// Pads with nulls so index spot exists. For example, spot 3 in an empty list adds
				// three nulls and then the entry at index 3; the nulls are dropped after the loop.
				while( relIAPArray.Count <= spot )
					relIAPArray.Add( null );
				relIAPArray[spot] = info;
				m_idToInfo[info.id] = info;
			}
			else
			{
				Debug.LogError("Invalid currency type specified: " + iapID );
			}
		}
		for( int i = 0; i < m_iaps.Length; ++i )
			m_iaps[i].RemoveAll( p => p == null );

		JALVANEXStoreKitManager.receivedProductListEvent += ProductListReceived;
		AutoCreatedSingleton<JALVANEXStoreKit>.Instance.CheckProductList(productIDs);
	}

    /// <summary>
    /// Fills IAP data structures from a passed XML node. XML DATA IS STURDIER FOR GENERAL USE.
    /// </summary>
    /// <param name="iaps">List of IAP data objects.</param>
    public void FillXMLProducts(XMLNodeList iaps)
    {
        Clear();
    	
        int iapCount = iaps.GetCount();
        if (iapCount == 0)
        {
            return;
        }

        // One extra slot for a fixed id. It is sent without the postfix and is never added to
        // m_idToInfo.
        string[] productIDs = new string[iapCount + 1];

        //DOESN'T APPLY USD CODE BECAUSE IT CAN'T BE VALIDATED - ALWAYS HAVE THE LARGEST ENTRY BE RETURNED, FOR MIX-AND-MATCH TRADES
        productIDs[iapCount] = "sushichop_0_60000";
        
        //adjust IAP info based on this XML setup
        for (int i = 0; i < iapCount; i++)
        {
            //id
            XMLNode entry = iaps.GetElement( i );
            // Unlike the array path, the currency type here comes only from the id, and list order
            // follows XML order.
            string iapID = entry.GetValue( "@id" );
            IAPInfo info = new IAPInfo( iapID );
            info.id = info.id + m_iapPostFix;

            productIDs[i] = info.id;

            //price
            info.price = entry.GetValue( "@price" );
            
            //desc
            info.desc = entry.GetValue( "@desc" );
            
            //title
            info.title = string.Empty;

            //bonus
            info.coinBonus = entry.GetValue( "@coinBonus" );
            
            //-------------------------
            //sale price
            info.salePrice = entry.GetValue( "@salePrice" );
            
            //set on sale and cost strings
            info.onSale = ( info.salePrice != null ) && ( info.salePrice.Length > 0 );

            //override assignments later once atlantis has responded back
            info.internalUSDPrice = info.onSale ? info.salePrice : info.price;

            //--
            //Icon size value (for clipped images)
            string val = entry.GetValue("@iconValue");
            if (val != null)
            {
                int ival;
                int.TryParse(val, out ival);
                // A failed parse gives 0, which is Small.
                info.m_iconSizeValue = (IAPInfo.iconValue)ival;
            }
            
            if (info.currencyType < m_iaps.Length)
            {
                List<IAPInfo> relIAPArray = m_iaps[info.currencyType];
                relIAPArray.Add(info);
                m_idToInfo[info.id] = info;
            }
            else
            {
                Debug.LogError("Invalid currency type specified: " + iapID);
            }
        }

        JALVANEXStoreKitManager.receivedProductListEvent += ProductListReceived;
        AutoCreatedSingleton<JALVANEXStoreKit>.Instance.CheckProductList(productIDs);
    }

	//stick with a convention!
	public string GetProductIDPrefix( string productId )
	{
		// Text before the first underscore: "sushichop_0_60000" gives "sushichop".
		string[] components = productId.Split( new char[] { '_' } );
		if( ( components != null ) && ( components.Length > 0 ) )
			return( components[0] );
		return( productId );
	}

	/// <summary>
	/// Gives an alias to an "id" converted from this convention "sushichop_0_60000" to this: "amz_starterpack" for example.
	/// Used only for some non-standard ID messes like Amazon and www.
	/// </summary>
	public void GiveAlias( string alias, string productId )
	{
		// The first mapping of an alias wins. The alias shares the same IAPInfo, so price updates
		// reach both keys.
		if( !m_idToInfo.ContainsKey( alias ) && m_idToInfo.ContainsKey( productId ) )
		{
			m_idToInfo[ alias ] = m_idToInfo[ productId ];
		}
	}

	/// <summary>
	/// Verification of a few IAPs by itself, for anyone to trigger... so buying trades will function
	/// </summary>
	public void CheckValidIAP()
	{
		// Only asks the store when its status is NotAvailable. An aliased product's id appears
		// once per key.
		if( AutoCreatedSingleton<JALVANEXStoreKit>.Instance.GetStatus() == JALVANEXStoreKit.Status.NotAvailable )
		{
			string[] productIDs = new string[m_idToInfo.Count];
			int i = 0;
			foreach (KeyValuePair<string,IAPInfo> p in m_idToInfo)
			{
				productIDs[i] = p.Value.id;
				i++;
			}
			
			JALVANEXStoreKitManager.receivedProductListEvent += ProductListReceived;
			AutoCreatedSingleton<JALVANEXStoreKit>.Instance.CheckProductList( productIDs );
		}
	}

	private void ProductListReceived(List<StoreKitProduct> products)
	{
		JALVANEXStoreKitManager.receivedProductListEvent -= ProductListReceived;

        // Every known price is reset first, so anything the store omits reads as unavailable. Only
        // the field that is shown is changed: salePrice when on sale, price otherwise.
        // internalUSDPrice keeps the data value.
        foreach (KeyValuePair<string, IAPInfo> p in m_idToInfo)
        {
            if (p.Value.onSale)
            {
                p.Value.salePrice = ((string)m_iapUnavailableString);
            }
            else
            {
                p.Value.price = ((string)m_iapUnavailableString);
            }
        }
		foreach (StoreKitProduct p in products)
		{
			// Store ids must match keys exactly, postfix and aliases included.
			if( m_idToInfo.ContainsKey( p.productIdentifier ) )
			{
				IAPInfo info = m_idToInfo[p.productIdentifier];
				if (info.onSale)
				{
					info.salePrice = p.formattedPrice;
				}
				else
				{
					info.price = p.formattedPrice;
				}
			}
			else
			{
				string non_matches = string.Empty;
				foreach( KeyValuePair<string, IAPInfo> pair in m_idToInfo )
				{
					non_matches += pair.Value.id + ", ";
				}
				Debug.LogError( "Could not find " + p.productIdentifier + " in product map of known ids: " + non_matches );
			}
		}
	}

    /// <summary>
    /// Returns the closest non-over IAP to the number currency specified.
    /// </summary>
    /// <param name="currencyType"></param>
    /// <param name="numNeeded"></param>
    /// <returns></returns>
    public IAPInfo GetClosest(int currencyType, int numNeeded)
    {
        // Picks the smallest currencyValue at or above numNeeded, and the first one on ties. With
        // values 100, 500 and 1200, a need of 450 gives 500. A need of 2000 gives the last entry
        // in the list, 1200. An empty list gives null.
        int index = 0;
        int closest = 0;
        int bestDelta = -1;

        if (currencyType < m_iaps.Length)
        {
            for (index = 0; index < m_iaps[currencyType].Count; ++index)
            {
                IAPInfo inf = m_iaps[currencyType][index];
                if (inf.currencyValue >= numNeeded)
                {
                    int delta = Mathf.Abs(inf.currencyValue - numNeeded);
                    if ((bestDelta < 0) || (delta < bestDelta))
                    {
                        bestDelta = delta;
                        closest = index;
                    }
                }
            }

            if (bestDelta < 0 && m_iaps[currencyType].Count > 0) //then we never found one that was big enough
                return (m_iaps[currencyType][m_iaps[currencyType].Count - 1]);

            if (closest < m_iaps[currencyType].Count)
                return (m_iaps[currencyType][closest]);
        }
        return null;
    }

    //Represents a single in game currency packet
    public class IAPInfo
    {
        public string id;
        public string title;
        public string desc;
        public string price;
        public string salePrice;
        public string coinBonus;
        public string internalUSDPrice;
        public int currencyType = 0;
        public int currencyValue = 0;

        public enum iconValue
        {
            Small = 0,
            Medium,
            Large,
            Huge
        };
        public iconValue m_iconSizeValue;
        
        public bool onSale;

        /// <summary>
        /// Ids need at least three underscore tokens: "sushichop_0_60000" gives type 0 and value
        /// 60000. Shorter ids are logged and leave id null and both values 0.
        /// </summary>
        public IAPInfo( string inID )
        {
            string[] tokens = inID.Split(new char[] { '_' });
            if (tokens.Length < 3)
            {
                Debug.LogError( "INVALID currency IAP name encountered: " + inID );
            }
            else
            {
                id = inID;
                
                int val;
                int.TryParse(tokens[tokens.Length - 1], out val);
                currencyValue = val;
                
                int.TryParse(tokens[tokens.Length - 2], out val);
                currencyType = val;
            }
        }
    }
}
