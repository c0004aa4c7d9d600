using UnityEngine;
using System.Collections.Generic;
using System.IO;


// Designer-tunable game constants
public class GameConfig : SingletonResource<GameConfig>
{
	// Base settings file (/data/SushiChop-settings.txt)
	public TextAsset m_baseSettings;

	// Difficulty progression for supported setups
	public TextAsset[] m_baiterSettings;

	// Data relevant for this session
	private XMLNode m_xmlData = null;

	// URL for master data
	public string m_url = "http://gamehost.example/service/sccfg.xml";
    public string m_shaurl = "http://gamehost.example/service/sccfg.sha";

	// Cached setups by game mode
	private Dictionary<string,XMLNode> m_baiterData = new Dictionary<string,XMLNode>();
	private Dictionary<string,GameManager.Difficulty[]> m_cachedProgressions = new Dictionary<string,GameManager.Difficulty[]>();
	
	public static bool IsIpad
	{
		// Build flags are derived at each access from bundle id/version or platform config tags;
		// several can be true at once.
		get { return( JALVANEXMiscTools.GetBundleIdentifier().Contains("HD")); }
	}

	public static bool IsDebug
	{
		get { return (JALVANEXMiscTools.GetBundleVersion().Contains("QA")); }
	}
	public static bool IsAmazon
	{
		// Compared by exact string, so any value other than "1" means false.
		get { return( JALVANEXCrossPlatformCfg.GetValue("azas") == "1" ); }
	}
	public static bool IsSamsung
	{
		get { return( JALVANEXCrossPlatformCfg.GetValue("disttag") == "sg"); }
	}
	public static bool IsMacStore
	{
		get { return( JALVANEXCrossPlatformCfg.GetValue("MacStore") == "1" ); }
	}
	public static bool IsThe9
	{
		get { return( JALVANEXMiscTools.GetBundleIdentifier().Contains("the9")); }
	}
	public static bool IsEntaz
	{
		get { return( JALVANEXMiscTools.GetBundleIdentifier().Contains("entaz")); }
	}
	public static bool IsBFG
	{
		get { return( JALVANEXCrossPlatformCfg.GetValue("disttag") == "pellara" ); }
	}
	public static bool IsLORVOZA
	{
		get { return( JALVANEXCrossPlatformCfg.GetValue("disttag") == "lorvoza" ); }
	}


	// Use this for initialization
	void Awake ()
	{
		LoadCached();
	}
	
	// Load from file and cache
	void LoadCached()
	{
		// Get the data from the base settings
		m_xmlData = Parse( m_baseSettings.text );

		// Cache baiter data
		foreach (TextAsset baiter in m_baiterSettings)
		{
            Debug.Log("baiter: " + baiter.name, "CFG");
			// Duplicate asset names overwrite earlier entries; a null parse result is stored too.
			m_baiterData[baiter.name] = Parse( baiter.text );
		}
	}

	// Garner usable XML data from file content
	XMLNode Parse( string data )
	{
		XMLParser parser = new XMLParser();
		XMLNode xmlDoc = parser.Parse(data);
		if(xmlDoc != null)
		{
			XMLNode node = xmlDoc.GetNode("data>0");
			if(node != null )
			{
				XMLNodeList progression = node.GetNodeList("progression");
				// A file with no progression entries is rejected as a whole, so a baiter file
				// without them maps to null in m_baiterData.
				if( progression == null || progression.GetCount() <= 0 )
				{
					return( null );	// Invalid!
				}

				// Log the data version
				string newVersion = node.GetValue("@version");
				Debug.Log("data version " + newVersion);
				return( node );
			}
		}

		// Invalid data, ignore
		return( null );
	}
	
	public string CheckForRatingURL()
	{
		// Settings
		XMLNode settings = m_xmlData.GetNode("settings>0");
		if( settings == null )
		{
			Debug.LogError("GAMECONFIG: settings missing");
            return( null );
		}
		// Check for updated rating string
		string ratingsURL = settings.GetValue("@ratingsurl");
		// An empty attribute is treated as absent and yields null.
		if( ratingsURL != null && ratingsURL != string.Empty ) return( ratingsURL );
		return( null );
	}

	// Apply cached data to the game manager
	public void GrabConfig(GameManager mgr)
	{
		if( m_xmlData == null )
		{
			Debug.LogError("GAMECONFIG: no xml available!!");
			return;
		}

		// Progression
		string dataParams;
		// The empty name requests the base progression, which is never cached.
		mgr.m_progression = GetProgression( string.Empty, out dataParams );
		
		// Settings
		XMLNode settings = m_xmlData.GetNode("settings>0");
		if( settings == null )
		{
			Debug.LogError("GAMECONFIG: settings missing");
			return;
		}
		// Chance of Special
		float.TryParse( settings.GetValue("@chanceOfSpecial"), out mgr.m_chanceOfSpecial );
		
		// Perfect Fish
		int.TryParse( settings.GetValue("@perfectFishScore"), out mgr.m_perfectFishScore );
		int.TryParse( settings.GetValue("@wastedSliceValue"), out mgr.m_wastedSliceValue );
		int.TryParse( settings.GetValue("@repeatLastProgression"), out mgr.m_repeatLastProgression );
		
		// Potential override
		if( mgr.m_ruleMgr != null && mgr.m_ruleMgr is Mode_SushiMaster )
		{
			// Only applied when the active rule manager is the SushiMaster mode.
			int.TryParse( settings.GetValue("@masterStartProgression"), out mgr.m_ruleMgr.m_startingProgression );
		}

		// Adjust the fish definitions
		XMLNodeList fishlist = m_xmlData.GetNodeList("fish");
		if( fishlist == null )
		{
			return;	// We are done here
		}	
		
		// Examine all fish defined
		for( int f=0; f<fishlist.GetCount(); f++ )
		{
			XMLNode fishNode = fishlist.GetElement(f);
			string fishName = fishNode.GetValue("@name");

			// Search through lists for a definition that matches
			bool bHit = false;
			foreach (GameManager.FishDefinition def in mgr.m_fish)
			{
				// Names are matched against prefab names; the first match wins, and the regular
				// list is searched before the specials.
				if( fishName == def.m_fishPrefab.name )
				{
					// Likelihood of appearing
					int.TryParse( fishNode.GetValue("@likelihood"), out def.m_likelihood );

					// Time of unlocking
					float.TryParse( fishNode.GetValue("@unlockedAtTime"), out def.m_unlockedAtTime );

					bHit = true;
					break;
				}
			}
			if( !bHit )
			{
				// Try the special list
				foreach (GameManager.FishDefinition def in mgr.m_specials)
				{
					if( fishName == def.m_fishPrefab.name )
					{
						// Likelihood of appearing
						int.TryParse( fishNode.GetValue("@likelihood"), out def.m_likelihood );
						
						// Time of unlocking
						float.TryParse( fishNode.GetValue("@unlockedAtTime"), out def.m_unlockedAtTime );
						
						bHit = true;
						break;
					}
				}
				
				if( !bHit )
				{
					// A configured fish with no matching prefab is only logged; loading continues.
					Debug.LogError("FISH CFG ERROR: " + fishName);
				}
			}
		}
	}

	// Get the master progression config
	public Mode_SushiMaster.OrderDifficulty[] GetMasterProgression()
	{
		if( m_xmlData == null )
		{
			return null;
		}
		
		XMLNodeList list = m_xmlData.GetNodeList("master");
		if( list == null )
		{
			return( null );
		}
		
		// Entry order follows the XML order; missing attributes parse as zero.
		Mode_SushiMaster.OrderDifficulty[] retval = new Mode_SushiMaster.OrderDifficulty[ list.GetCount() ];
		for( int i=0; i<list.GetCount(); i++ )
		{
			// Create a progression entry
			XMLNode node = list.GetElement(i);
			Mode_SushiMaster.OrderDifficulty diff = new Mode_SushiMaster.OrderDifficulty();
			
			float.TryParse( node.GetValue("@duration"), out diff.duration );
			int.TryParse( node.GetValue("@minOrders"), out diff.minOrders );
			int.TryParse( node.GetValue("@maxOrders"), out diff.maxOrders );
			
			retval[i] = diff;
		}
		return( retval );
	}

	// Get the progression defs
	public GameManager.Difficulty[] GetProgression( string baiter, out string dataParams )
	{
		dataParams = string.Empty;
		if( m_xmlData == null )
		{
			return null;
		}

		// An empty name selects the base settings; any other name selects a baiter file keyed by
		// its TextAsset name.
		if( baiter.Length > 0 )
		{
			// A baiter file without progression entries is stored as null and is read as unknown.
			if( m_baiterData.ContainsKey( baiter ) && m_baiterData[baiter] != null )
			{
				if( m_baiterData[baiter].ContainsKey("@params") )
				{
					dataParams = m_baiterData[baiter].GetValue("@params");
				}
				
				// Special case for baiters: look for cache
				if( m_cachedProgressions.ContainsKey(baiter) )
				{
					return( m_cachedProgressions[baiter] );
				}
			}
		}
		else
		{
			dataParams = m_xmlData.GetValue("@params");
		}

		// Lookup progression
		XMLNodeList list = null;
		if( baiter.Length > 0 )
		{
			if( m_baiterData.ContainsKey( baiter ) && m_baiterData[baiter] != null )
			{
				// An unknown baiter name leaves list null and the method returns null.
				list = m_baiterData[baiter].GetNodeList("progression");
			}
		}
		else
		{
			list = m_xmlData.GetNodeList("progression");
		}
		
		if( list == null )
		{
			return null;
		}

		// Build the list
		GameManager.Difficulty[] retval = new GameManager.Difficulty[ list.GetCount() ];
		for( int i=0; i<list.GetCount(); i++ )
		{
			// Create a progression entry
			XMLNode node = list.GetElement(i);
			GameManager.Difficulty diff = new GameManager.Difficulty();

			// Check for new wave marker
			if( node.ContainsKey("@newWave") )
			{
				diff.m_bNewWave = true;
			}

			// Special patch for fixed launch angles
			if( node.ContainsKey("@fixedOrientation") )
			{
				string str = node.GetValue("@fixedOrientation");
				string[] split = str.Split(',');
				if( split.Length == 3 )
				{
					for( int j=0; j<3; j++)
					{
						float val = 0f;
						float.TryParse( split[j], out val );
						diff.m_overrideOrientation[j] = val;
					}
					diff.m_bOverrideOrientation = true;
					// A fixed orientation also sets the angular override flag; with no @rotate the
					// override rates stay at their defaults.
					diff.m_bOverrideAngular = true;		// Stop the spin!
				}
				else
				{
					Debug.LogError("CONFIG ERROR: This line does not compute: " + str);
					// A malformed entry is skipped and its array slot stays null, so callers must
					// tolerate null elements.
					continue;
				}
			}

			// Special patch for fish rotation rates
			if( node.ContainsKey("@rotate") )
			{
				string str = node.GetValue("@rotate");
				string[] split = str.Split(',');
				if( split.Length == 3 )
				{
					for( int j=0; j<3; j++)
					{
						float val = 0f;
						float.TryParse( split[j], out val );
						diff.m_overrideAngular[j] = val;
					}
					// If @fixedOrientation was also given, the flag was already set; @rotate then
					// supplies the rates.
					diff.m_bOverrideAngular = true;
				}
				else
				{
					Debug.LogError("CONFIG ERROR: This line does not compute: " + str);
					continue;
				}
			}

			// Check for mode switch strings
			if( node.ContainsKey("@SwitchMode") )
			{
				diff.m_changeMode = node.GetValue("@SwitchMode");
			}
			else
			{
				diff.m_changeMode = string.Empty;
			}

			if( node.ContainsKey("@Launch") )
			{
				// LAUNCH ONE FISH ROUTINE
				string str = node.GetValue("@Launch");
				string[] split = str.Split(',');
				if( split.Length == 5 )
				{
					float.TryParse( split[0], out diff.m_duration );
					// A single-fish entry uses its duration as the launch delay, so exactly one
					// launch happens per step.
					diff.m_launchDelay = diff.m_duration;

					// Override the fish choices
					diff.m_overrideFish = split[1];

					// Fish direction and initial velocity
					float.TryParse( split[2], out diff.m_fishRangeMaxX );
					// Min and max are set equal so the random range collapses to one fixed value;
					// the same holds for angle and velocity below.
					diff.m_fishRangeMinX = diff.m_fishRangeMaxX;

					// Fish Trajectory
					float.TryParse( split[3], out diff.m_launchAngle0 );
					diff.m_launchAngle1 = diff.m_launchAngle0;
					float.TryParse( split[4], out diff.m_launchVelMin );
					diff.m_launchVelMax = diff.m_launchVelMin;

					// Supplimental
					diff.m_badFishChance = 0f;		// always need the fish
					diff.m_badFishMax = 0;
					diff.m_trayTime = -1f;			// Never spawn trays
					diff.m_maxFish = 1;				// only spawn 1
					diff.m_minFish = 1;	// 		"	"
					diff.m_launchCenterYRange = 0f;	// No random crap all over the place
					diff.m_launchCenterXRange = 0f;
				}
				else
				{
					Debug.LogError("CONFIG ERROR: This line does not compute: " + str);
					continue;
				}


				// Read after the Launch block so that an explicit trayTime overrides the -1
				// default set above.
				if( node.ContainsKey("@trayTime") )
				{
					float.TryParse( node.GetValue("@trayTime"), out diff.m_trayTime );
				}
			}
			else
			{
				// STANDARD CONFIG (legacy )
				// Duration
				float.TryParse( node.GetValue("@duration"), out diff.m_duration );
				
				// Bad fish spawn chance
				float.TryParse( node.GetValue("@badFishChance"), out diff.m_badFishChance );

				// Max of bad fish
				int.TryParse( node.GetValue("@badFishMax"), out diff.m_badFishMax );

				// Number of launched fish
				int.TryParse( node.GetValue("@maxFish"), out diff.m_maxFish );
				int.TryParse( node.GetValue("@minFish"), out diff.m_minFish );

				// Timer bonus for tray hit
				float.TryParse( node.GetValue("@trayTime"), out diff.m_trayTime );
				
				// X Speed of launcher
				float.TryParse( node.GetValue("@fishRangeMinX"), out diff.m_fishRangeMinX );
				float.TryParse( node.GetValue("@fishRangeMaxX"), out diff.m_fishRangeMaxX );
				
				// Min/Max velocity for fish
				float.TryParse( node.GetValue("@launchVelMin"), out diff.m_launchVelMin );
				float.TryParse( node.GetValue("@launchVelMax"), out diff.m_launchVelMax );
				
				// Delay between launches
				float.TryParse( node.GetValue("@launchDelay"), out diff.m_launchDelay );
				
				// Center range within these extrems
				float.TryParse( node.GetValue("@launchCenterYRange"), out diff.m_launchCenterYRange );
				float.TryParse( node.GetValue("@launchCenterXRange"), out diff.m_launchCenterXRange );

				// Angle on northern hemisphere for launching
				float.TryParse( node.GetValue("@launchAngle0"), out diff.m_launchAngle0 );
				float.TryParse( node.GetValue("@launchAngle1"), out diff.m_launchAngle1 );
			}
			
			retval[i] = diff;
		}
		
		if( baiter.Length > 0 )
		{
			// Save cache for next time
			m_cachedProgressions[baiter] = retval;
		}
		return( retval );
	}
	
	// File name for Documents directory
	public static string GetFN()
	{
		return (GetiPhoneDocumentsPath() + "/" + "sccfg.xml");
	}
	
	// Return the correct iPhone read/write directory.
	public static string GetiPhoneDocumentsPath()
	{
		// 1. Remove: Application.dataPath = /User/[USERNAME]/Library/Application Support/[UNITY IDENTIFIER]/Data
		string FilePath = UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.Length - 5);
		FilePath = FilePath.Substring(0, FilePath.LastIndexOf('/'));	//	Remove last folder

		// 2. Add onto path: "/Documents"
		return FilePath + "/Documents";
	}
}
