/*
 * Loads the serialized store items into a map keyed by object name, calling Init on each one in
 * Awake. Two sources can then overwrite upgrade costs at runtime: config XML arriving after
 * RegisterWithCfg, and A/B test data registered in Awake. XML only applies positive costs. A/B
 * data can also replace display names and level descriptions, but only in English. Entries naming
 * an item not in the map are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

//Singleton resources need to be created through the Editor methods found under the Resources menu.
//The field names here will need to match the names in the structure so that the XML push can serialize correctly.
public class JALVANEXStoreRegistry : SingletonResource<JALVANEXStoreRegistry>
{
	private Dictionary<string, JALVANEXStoreItem> m_storeItemMap = new Dictionary<string, JALVANEXStoreItem>();
	public JALVANEXStoreItem[] m_storeItems;
	private JALVANEXConfig m_cfg;

	void Awake()
	{
		foreach (JALVANEXStoreItem item in m_storeItems)
		{
			item.Init();
			// An item whose name repeats replaces the earlier one in the map; ValidateStoreItem
			// then warns on the replaced object.
			m_storeItemMap[item.name] = item;
		}
	
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForCategoryAB(ApplyABTestData);
	}

	public void RegisterWithCfg( JALVANEXConfig inCfg )
	{
		m_cfg = inCfg;
		inCfg.RegisterForUpdates( UseXMLData );
	}
	
	void OnDestroy()
	{
		if( m_cfg != null )
			m_cfg.UnregisterForUpdates( UseXMLData );
	}

	public JALVANEXStoreItem GetItem(string itemName)
	{
		if (m_storeItemMap.ContainsKey(itemName))
		{
			return m_storeItemMap[itemName];
		}
		return null;
	}

	private void UseXMLData(JALVANEXConfig cfg)
	{
		XMLNode root = cfg.GetData<XMLNode>();
		if (root == null)
		{
			return;
		}

		// Each item node carries @name plus attributes @upgcost0, @upgcost1 and so on, read only
		// up to the item's existing level count.
		XMLNode storeNode = root.GetNode("store>0");
		if (storeNode != null)
		{
			XMLNodeList items = storeNode.GetNodeList("item");
			if (items != null)
			{
				int count = items.GetCount();
				for (int i = 0; i < count; ++i)
				{
					XMLNode item = items.GetElement(i);
					string name = item.GetValue("@name");
					if (m_storeItemMap.ContainsKey(name))
					{
						JALVANEXStoreItem itemToUpdate = m_storeItemMap[name];
						for (int j = 0; j < itemToUpdate.m_upgradeLevels.Length; ++j)
						{
							string key = "@upgcost" + j;
							if (item.ContainsKey(key))
							{
								name = item.GetValue(key);
								int value;
								int.TryParse(name, out value);
								// A cost that fails to parse comes back as 0 and is skipped, so
								// the current cost stays.
								if( value > 0 )
								{
									itemToUpdate.m_upgradeLevels[j].cost = value;
								}
							}
						}
					}
				}
			}
		}
	}

	private void ApplyABTestData(Dictionary<string, List<object>> in_data)
	{
		if (in_data.ContainsKey("itm"))
		{
			List<object> items = in_data["itm"];
			foreach (SafeHashtable item in items)
			{
				string resource = item["uid"].ToString();
				if (resource != null &&
					resource.Length > 0)
				{
					// The second underscore-separated token is the item name, so "itm_magnet"
					// updates "magnet". A uid with no underscore is skipped.
					string[] parsedResource = resource.Split('_');
					if(parsedResource.Length > 1)
					{
						string itemId = parsedResource[1];
						if (m_storeItemMap.ContainsKey(itemId))
						{
							JALVANEXStoreItem itemToUpdate = m_storeItemMap[itemId];

							int i = 0;
							for (i = 0; i < itemToUpdate.m_upgradeLevels.Length; ++i)
							{
								string key = "cost" + i;
								if (item.ContainsKey(key))
								{
									// Here a cost that fails to parse is written as 0, since
									// TryParse sets its out value to 0 on failure.
									int.TryParse(item[key].ToString(), out itemToUpdate.m_upgradeLevels[i].cost);
								}
							}

							// Cost changes above apply in every language; these text replacements
							// apply only while English is the current language.
							if (Language.CurrentLanguage() == LanguageCode.EN)
							{
								if (item.ContainsKey("name"))
								{
									itemToUpdate.m_displayName.SetString(item["name"].ToString());
								}

								for (i = 0; i < itemToUpdate.m_upgradeLevels.Length; ++i)
								{
									string key = "desc" + i;
									if (item.ContainsKey(key))
									{
										itemToUpdate.m_upgradeLevels[i].desc.SetString(item[key].ToString());
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
