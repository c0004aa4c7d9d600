using UnityEngine;

/// <summary>
/// Handle for one store offer by ID; every query looks it up again in the latest offer list.
/// </summary>
public class JALVANEXXboxLiveOffer 
{
	private string m_guid;
	public JALVANEXXboxLiveOffer( string Guid )
	{
		m_guid = Guid;
	}
	
	///<summary>
	/// Whether offer is available to purchase or not
	///</summary>
	public bool IsPurchased()
	{
		RRGXBoxLiveBridge.Offer o = AutoCreatedSingleton<RRGXBoxLiveBridge>.Instance.FindOffer( m_guid );
		if(o != null)
		{
			// Any nonzero purchase count counts as owned; an unknown or not yet loaded offer reads
			// as not purchased.
			return o.numPurchased != 0;
		}
		return false;
	}
	
	public RRGXBoxLiveBridge.Offer GetOfferInfo()
	{
		return AutoCreatedSingleton<RRGXBoxLiveBridge>.Instance.FindOffer( m_guid );
	}
	
	///<summary>
	/// Triggers a purchase by system (not thread blocking)
	///</summary>
	public void Purchase()
	{
		AutoCreatedSingleton<RRGXBoxLiveBridge>.Instance.BuyOffer(m_guid);
	}
}
