/*
 * Chooses which scene-placed sceneItems appear in a scroll list, and in what order. The order can
 * come from the m_defaultOrder string at Awake, from XML config updates, or from A/B test data.
 * Each source rewrites m_items and sets m_bChanged. OnPanelEnable rebuilds the list only when
 * m_bChanged is set and m_bDisable is not: it hides every scene item, then activates and adds only
 * the chosen ones. Both callbacks are registered in Awake, and OnDestroy unregisters them only
 * from singletons that still exist.
 */
using UnityEngine;

public class UIAddItemsToScrollList : MonoBehaviour 
{
	public GameObject[]	sceneItems;
	
	public string		m_defaultOrder;
	public string		m_cfgItem;
	public UIScrollList m_scrollList;
	public bool			m_bDisable;
	private GameObject[] m_items;
	private bool		m_bChanged;

	void Awake()
	{
		// A missing or empty order string falls back to all sceneItems in scene order.
		if ( m_defaultOrder == null || m_defaultOrder.Length == 0 || !FillWithString( m_defaultOrder ) )
		{
			m_items = sceneItems;
		}
		m_bChanged = true;
		SingletonResource<SushiChopCfg>.Instance.m_xmlCfg.RegisterForUpdates( UseXMLData );
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForCategoryAB( ApplyABTestData );
		
	}

	void OnDestroy()
	{
		if ( SingletonResource<SushiChopCfg>.Exists() )
		{
			SingletonResource<SushiChopCfg>.Instance.m_xmlCfg.UnregisterForUpdates( UseXMLData );
		}
		if ( AutoCreatedSingleton<RRGABTestManager>.Exists() )
		{
			AutoCreatedSingleton<RRGABTestManager>.Instance.UnregisterForCategoryAB( ApplyABTestData );
		}
	}

	void OnPanelEnable()
	{
		if ( m_bChanged && !m_bDisable )
		{
			// Every scene item is hidden first, so any item left out of m_items stays hidden.
			for ( int ii = 0; ii < this.sceneItems.Length; ii++ )
			{
				if ( this.sceneItems[ii] != null )
				{
					this.sceneItems[ii].SetActive( false );
				}
			}
			m_scrollList.ClearList(false);
			
			for ( int ii = 0; ii < this.m_items.Length; ii++ )
			{
				if ( this.m_items[ii] != null )
				{
					this.m_items[ii].SetActive( true );
					m_scrollList.AddItem(this.m_items[ii]);
				}
			}
			m_bChanged = false;
		}
	}

	bool FillWithString( string cfgstring )
	{
		// Tokens are indexes into sceneItems. For "2|x|5" with 3 scene items, m_items becomes
		// [sceneItems[2], sceneItems[0], null], because the unparsable "x" becomes 0 and 5 is out
		// of range. OnPanelEnable skips null slots.
		string[] items = cfgstring.Split( '|' );
		int itemCount = items.Length;
		m_bChanged = true;
		if ( itemCount > 0 )
		{
			m_items = new GameObject[itemCount];
			for ( int ii = 0; ii < itemCount; ii++ )
			{
				int index;
				int.TryParse( items[ii], out index );
				if ( index < sceneItems.Length )
				{
					m_items[ii] = sceneItems[index];
				}
			}
			return true;
		}
		return false;
	}

	void UseXMLData( JALVANEXConfig cfg )
	{
		XMLNode data = cfg.GetData<XMLNode>();
		if ( data == null )
			return;
		
		// Uses the first node named by m_cfgItem; items are matched to scene objects by name, empty
		// scene slots skipped, and unmatched names leave null slots.
		XMLNode stuff = data.GetNode(m_cfgItem+">0");

		if ( stuff != null )
		{
			XMLNodeList items = stuff.GetNodeList("item");
			if ( items != null )
			{
				// A node list with no items keeps the previous m_items but still forces a rebuild.
				int	itemCount = items.GetCount();
				m_bChanged = true;
				if ( itemCount > 0 )
				{
					m_items = new GameObject[itemCount];
					for ( int ii = 0; ii < itemCount; ii++ )
					{
						string name = items.GetElement(ii).GetValue("@itemName");
						foreach( GameObject go in sceneItems )
						{
							if ( go != null && name == go.name )
							{
								m_items[ii] = go;
								break;
							}
						}
					}
				}
			}
		}
	}


	void ApplyABTestData(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<object> > in_data)
	{

	    // Only the "default" category is read. The first entry whose uid starts with m_cfgItem
	    // supplies its description as a '|' order string, and the search stops there.
	    if (in_data.ContainsKey("default"))
	    {
	       System.Collections.Generic.List<object> data = in_data["default"];
			if ( data != null )
			{
				foreach (object dict_object in data)
				{
					SafeHashtable newHashItem = dict_object as SafeHashtable;
					if ( newHashItem["uid"].ToString().StartsWith( m_cfgItem ) )
					{
						if ( !FillWithString( newHashItem["description"].ToString() ) )
						{
							m_items = sceneItems;
						}
						return;
					}
                
				}
			}
	    }
	}
}
