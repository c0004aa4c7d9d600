/*
 * Picks each A/B test value for the player and hands the results to listeners such as
 * RRGABTestComponent. Tests come from two sources. In a config XML, the player's seed picks one
 * segment for each test location. In a list of remote test items, each item is stored by ID and
 * grouped by category for the registered callbacks. The seed is kept in the player's extra data
 * under "ABGroup" and is regenerated when the configured seed level changes. IsTestDataReady
 * becomes true after ReceiveABTestData, or after UseXMLData when Swrve is off.
 */
using P31RestKit;
using System.Collections.Generic;
using System;
using UnityEngine;
/// <summary>
/// A missing key reads as an empty string instead of throwing; because the indexer is declared with
/// new, this only applies to calls made through a SafeHashtable reference.
/// </summary>
public class SafeHashtable : Dictionary<string, object>
{
	public new object this[string key]
	{
		get
		{
			if( ContainsKey( key ) )
			{
				return base[key];
			}
			return string.Empty;
		}
		set
		{
			base[key] = value;
		}
	}
}
public class RRGABTestManager : AutoCreatedSingleton<RRGABTestManager>
{
    struct TestInfo
    {
        public string testValue;
        public string testID;
    }
    /// <summary>
    /// Keyed by test location when filled from XML, and by test ID when filled from remote items
    /// without an underscore.
    /// </summary>
    Dictionary<string, TestInfo> m_activeTests = new Dictionary<string, TestInfo>();
    Dictionary<string, XMLNode> m_activeTestsData = new Dictionary<string, XMLNode>();

    public bool IsTestDataReady { get; private set; }
    /// <summary>
    /// numGroups must be positive, and UseXMLData only calls it with a count above zero; for
    /// example, seed 47 with 3 segments gives 47 % 3 = 2, the third segment.
    /// </summary>
    public int GetGroupID(int numGroups)
    {
        return AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["ABGroup"].AsInt() % numGroups;
    }
    public string GetTestValue(string location)
    {
        if (m_activeTests.ContainsKey(location))
        {
            return m_activeTests[location].testValue;
        }
        return string.Empty;
    }
    public XMLNode GetTestXMLData(string location)
    {
        if (m_activeTestsData.ContainsKey(location))
        {
            return m_activeTestsData[location];
        }
        return null;
    }
    public void UseXMLData(JALVANEXConfig cfg)
    {
		XMLNode abTestData = cfg.GetData<XMLNode>();
		if (abTestData == null)
			return;
        m_activeTests.Clear();
		XMLNode abData = abTestData.GetNode("ABTests>0");
		if(abData != null) {
			// If @seed is missing, the stored level is kept; if it cannot be parsed, TryParse
			// writes 0, which counts as a change whenever the stored level is not 0.
			int prevSeedLevel = PlayerPrefs.GetInt("ABSeedLevel", 0);
			int seedLevel = prevSeedLevel;
			string seedValue = abData.GetValue("@seed");
			if(seedValue != null) {
				int.TryParse(seedValue, out seedLevel);
			}
			
			//configured A/B test seed number has changed
			//reset player's seed
			if(prevSeedLevel != seedLevel) {
				PlayerPrefs.SetInt("ABSeedLevel", seedLevel);
				GenerateSeed();
				Debug.Log("ABTest new seed: " + AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["ABGroup"].AsInt(), "ABTest");
			}

			XMLNodeList tests = abData.GetNodeList("test");
			if(tests != null) {
				int numTests = tests.GetCount();
				if(numTests > 0) {
					for(int i = 0; i < numTests; i++) {
						XMLNode test = tests.GetElement(i);
						string location = test.GetValue("@location");
						string id = test.GetValue("@testID");
        				XMLNodeList segments = test.GetNodeList("segment");
						int numGroups = segments.GetCount();
						if(numGroups > 0) {
							int chosenGroup = GetGroupID(numGroups);
        					TestInfo testInfo;
        					testInfo.testID = id;
							// The whole segment node is kept so that GetTestXMLData callers can
							// read its other attributes, while its @value becomes the test value.
							m_activeTestsData[location] = segments.GetElement(chosenGroup);
							testInfo.testValue = m_activeTestsData[location].GetValue("@value");
							m_activeTests[location] = testInfo;
						}
					}
				}
			}
		}
		
        LogABTests();
		
		// With Swrve on, readiness waits for ReceiveABTestData instead.
		if(!AutoCreatedSingleton<JALVANEXAnalytics>.Instance.IsSwrveOn) {
			IsTestDataReady = true;
		}
	}
	
	/// <summary>
	/// Each value is logged as testID_testValue, so test "t1" with value "blue" gives "t1_blue".
	/// </summary>
	private void LogABTests()
	{
		if (m_activeTests != null && m_activeTests.Count > 0)
		{
			var testInfo = new Dictionary<string, string>();
			foreach (var test in m_activeTests)
			{
				// One entry a test location, so every active test is logged.
				testInfo[test.Key] = test.Value.testID + "_" + test.Value.testValue;
			}
			JALVANEXAnalytics.LogEventWithParameters("ABTest", testInfo, false, false);
		}
	}
	
	/// <summary>
	/// Rebuilt on every ReceiveABTestData call and keyed by the part of each uid before its first
	/// underscore.
	/// </summary>
	Dictionary<string, List<object>> m_categoryTestData = new Dictionary<string, List<object>>();
	Action<Dictionary<string, List<object>>> m_categoryDataDelegate;
	
	/// <summary>
	/// Because the seed comes from the current second, players who reseed in the same second get
	/// the same segment in every test.
	/// </summary>
	private void GenerateSeed() {
		//generate a seed for the client
		// 1 to 60: a stored 0 means no seed yet.
		int newSeed = DateTime.Now.Second + 1;
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["ABGroup"].SetValue(newSeed);
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
	}
	
	private void Start()
	{
		if(AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["ABGroup"].AsInt() == 0) {
			GenerateSeed();
		}
		Debug.Log("ABTest seed: " + AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["ABGroup"].AsInt(), "ABTest");
	}
	
	/// <summary>
	/// For example, uid "shop_red" goes to category "shop" only, while uid "banner" goes to
	/// "default" and is also stored as an active test whose value is its description.
	/// </summary>
	public void ReceiveABTestData(List<object> in_data)
	{
		m_categoryTestData.Clear();
		
		foreach(object dataObject in in_data)
		{
			Dictionary<string, object> testItem  = dataObject as Dictionary<string, object>;
			string testID = Convert.ToString(testItem["uid"]);
			if (testID != null && testID.Length > 0)
			{
				string testCategory;
				testCategory = "default";

				string[] parts = testID.Split('_');
				if (parts.Length > 1)
				{
					testCategory = parts[0];
				}
				else
				{
					TestInfo testInfo;
					testInfo.testID = testID;
					if (testItem.ContainsKey("description"))
					{
						testInfo.testValue = Convert.ToString(testItem["description"]);
					}
					else
					{
						testInfo.testValue = "invalid";						
					}
					m_activeTests[testInfo.testID] = testInfo;
				}

				if (!m_categoryTestData.ContainsKey(testCategory))
				{
					m_categoryTestData[testCategory] = new List<object>();
				}

				SafeHashtable kvp = new SafeHashtable();
				kvp["uid"] = testID;
				
				foreach (KeyValuePair<string, object> nvp in testItem)
				{
					var valueString = Convert.ToString(nvp.Value);
					// Values whose text starts with "#" are left out of the copied item.
					if (!valueString.StartsWith("#"))
					{
						kvp[nvp.Key] = valueString;
					}
				}
				
				//lets also have this data accessible in case that's useful
				m_categoryTestData[testCategory].Add(kvp);			
			}
			else
			{
				Debug.LogWarning("Invalid ABTest data encountered: " + testItem.ToString());
			}
		}

		// Readiness is set even when the list is empty, and listeners always receive the category
		// table.
		IsTestDataReady = true;
		if ( m_categoryDataDelegate != null )
		{
			m_categoryDataDelegate( m_categoryTestData );	
		}
	}
	
	/// <summary>
	/// A late subscriber is called at once when category data already exists, so it does not miss
	/// an earlier delivery.
	/// </summary>
	public void RegisterForCategoryAB( Action<Dictionary<string, List<object>> > newDelegate )
	{
		m_categoryDataDelegate += newDelegate;
		
		if (m_categoryTestData.Count > 0)
			newDelegate(m_categoryTestData);
	}
	
	public void UnregisterForCategoryAB( Action<Dictionary<string, List<object>> >oldDelegate )
	{
		m_categoryDataDelegate -= oldDelegate;
	}
}
