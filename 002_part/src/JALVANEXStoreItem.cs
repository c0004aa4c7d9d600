/*
 * Tracks a store item's purchase state for each player in PlayerExtra, under a key built from the
 * item's object name. For an upgrade item, the stored value is the number of levels bought and
 * indexes the next entry in m_upgradeLevels. For a consumable item, the stored value counts the
 * units held, and level 0 always sets the price. Buy checks the currency balance against that
 * cost, then deducts it, raises the stored value, logs analytics, marks the player dirty and fires
 * m_changedDelegate. Init must run before any method reads the key; the registry calls it in its
 * Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class JALVANEXStoreItem : MonoBehaviour
{
	public const string kItemPrefix = "itm";

	//Please note, if you change these values,
	//and you've already put the resources into:
	//Resources/Store/Items
	//you'll need to change the names there as well.
	//Never change the fields themselves in the editor,
	//change them here! If you do, you will break
	//the XML push functionality.
	public LocalizedString m_displayName;
	public LocalizedString m_fullyUpgradedText;
	public int m_currencyType = 0;
	public bool m_isConsumable = false;

	[Serializable]
	public class UpgradeInfo
	{
		public int cost;
		public LocalizedString desc;
	}

	public UpgradeInfo[] m_upgradeLevels;

	public Action m_changedDelegate;

	private string m_key;
	public string Key { get { return m_key; } }

	public JALVANEXStoreItem ValidateStoreItem()
	{
		JALVANEXStoreItem existing = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem( name );
		if( existing != this )
		{
			Debug.LogWarning( "Mysterious duplicate JALVANEXStoreItem detected: " + name );
		}
		return existing;
	}

	public void Init()
	{
		// The key is the prefix, an underscore and the object name, so an item named "magnet" gets
		// "itm_magnet". m_key stays null until this runs.
		m_key = kItemPrefix + "_" + name;
	}

	public string GetKey()
	{
		return m_key;
	}

	public bool IsFullyUpgraded()
	{
		return (GetNextLevelInfo() == null);
	}

	public bool CanAfford()
	{
		int playerVal = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_key].AsInt();
		int currVal = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(m_currencyType);

		// With three upgrade levels and a stored value of 3, nextLevel is out of range, so nothing
		// can be bought. A consumable always checks the cost at index 0.
		int nextLevel = m_isConsumable ? 0 : playerVal;
		if (	( nextLevel < m_upgradeLevels.Length )
			&&  	( currVal >= m_upgradeLevels[nextLevel].cost ))
		{   
			return true;
		}
		return false;
	}

	public bool Buy()
	{
		int playerVal = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_key].AsInt();
		int currVal = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(m_currencyType);
		int nextLevel = m_isConsumable ? 0 : playerVal;
		if (	( nextLevel < m_upgradeLevels.Length )
			&&  	( currVal >= m_upgradeLevels[nextLevel].cost ))
		{   
			// The stored value is raised before the cost is subtracted. The currency logged below
			// is the balance from before the purchase.
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_key].SetValue(playerVal + 1);
			Singleton<JALVANEXCurrency>.Instance.AddCurrency(m_currencyType, -m_upgradeLevels[nextLevel].cost);

			Dictionary<string, string> properties = new Dictionary<string, string>();
			properties["currency"] = currVal.ToString();
			JALVANEXAnalytics.LogBuyItem(m_key, properties, nextLevel, m_upgradeLevels[nextLevel].cost, m_currencyType);

			AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
			if (m_changedDelegate != null)
			{
				m_changedDelegate();
			}
            return true;
		}
        return false;
	}

    public void Give(int howmany)
    {
        int playerVal = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_key].AsInt();
        // Give adds units without charging currency and without firing m_changedDelegate.
        AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_key].SetValue(playerVal + howmany);
        AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
    }

	public int PurchasedLevel()
	{
		return (m_isConsumable ? 0 : AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_key].AsInt());
	}

    public int GetConsumableCount()
    {
        return (m_isConsumable ? AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra[m_key].AsInt() : 0);
    }

	public UpgradeInfo GetNextLevelInfo()
    {
		// A consumable always reports level 0, so it is fully upgraded only when it has no upgrade
		// levels.
		int index = PurchasedLevel();
		if (index < m_upgradeLevels.Length)
		{
			return m_upgradeLevels[index];
		}
		return null;
	}

	public int GetNextLevelCost()
	{
		int index = PurchasedLevel();
		if (index < m_upgradeLevels.Length)
		{
			return m_upgradeLevels[index].cost;
		}
		// 0 is returned both when no level is left and when the next level costs nothing.
		return 0;
	}
}
