/*
 * A product component that registers itself with IAPManager in Awake. Through SetOwned, it turns a
 * purchase into calls to BackwardsCompat.ConvertToNewWay, and a value pack grants several single
 * products at once.
 */
using UnityEngine;

public class IAPObject : MonoBehaviour 
{
	static public IAPObject.eIAPID[] ms_iapOrder = 
	{
		IAPObject.eIAPID.SushiChopValuePack1A,
		IAPObject.eIAPID.SushiChopValuePack1B,
		IAPObject.eIAPID.SushiChopValuePack1C,
		IAPObject.eIAPID.SushiChopKnifePack1,
		IAPObject.eIAPID.SushiChopFishPackA,
		IAPObject.eIAPID.SushiChopMoreLives,
		IAPObject.eIAPID.SushiChopKids,
		IAPObject.eIAPID.SushiChopNoAds
	};
        
	public enum eIAPID
	{
		None = 0,
		SushiChopNoAds,
		SushiChopKnifePack1,
		SushiChopFishPackA,
		SushiChopMoreLives,
		SushiChopKids,
		SushiChopValuePack1A,
		SushiChopValuePack1B,
		SushiChopValuePack1C,
	}
	
	public eIAPID m_IAPID;
	protected string m_IAP_Id;
	
	void Awake()
	{
		m_IAP_Id = m_IAPID.ToString();
		IAPManager.m_IAPs[m_IAP_Id] = this;
		// The lowercase key lets an id such as "sushichopknifepack1" resolve to the same object as
		// "SushiChopKnifePack1".
		IAPManager.m_IAPs[m_IAP_Id.ToLower()] = this;
	}
	// Use this for initialization
	void Start () 
	{
	
	}
	
	public void SetOwned()
	{
		if( m_IAPID == eIAPID.None )
		{
			//don't buy things that don't exist
		}
		else if( (int)m_IAPID >= (int)eIAPID.SushiChopValuePack1A )
		{
			BackwardsCompat.ConvertToNewWay(eIAPID.SushiChopKnifePack1);
			BackwardsCompat.ConvertToNewWay(eIAPID.SushiChopFishPackA);
			if( m_IAPID == eIAPID.SushiChopValuePack1A || m_IAPID == eIAPID.SushiChopValuePack1C )
			{
				BackwardsCompat.ConvertToNewWay(eIAPID.SushiChopMoreLives);
			}
			if( m_IAPID == eIAPID.SushiChopValuePack1B || m_IAPID == eIAPID.SushiChopValuePack1C )
			{
				BackwardsCompat.ConvertToNewWay(eIAPID.SushiChopKids);
			}
		}
		else
		{
			BackwardsCompat.ConvertToNewWay(m_IAPID);
		}
	}
}
