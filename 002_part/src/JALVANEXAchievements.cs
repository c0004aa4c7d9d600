using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

#region JALVANEXAchievements
/// <summary>
/// A library that defines ALL the achievements in this game.
/// 	-   Achievement ID is currently defined by a stable hash of its name
/// 	-	Achievement values are kept on a per-player basis in the player's extra data
/// </summary>
public class JALVANEXAchievements
{
	//! The postfix to append. Originally this was used to differentiate between different apps powered by the same database
	public static string ms_GCPostFix = string.Empty;
	
	//! If true, data will be sent via OF (treat as a flag)
	public static bool	m_bUseOF = true;

	//! If true, data will be sent via amazon GameCircle (not available on iOS)
	public static bool	m_bUseGameCircle = false;

	//! List of defined achievements (each achievement definition is created globally by simply writing out the code to instantiate the object in the scope (so static))
	static List<AchievementDef> ms_achievementData = new List<AchievementDef>();


	/// <summary>
	/// Gets all achievements currently defined. This is for reporting purposes (so don't bother checking if they should be inited)
	/// </summary>
	public static List<AchievementDef> GetAchievements() 
	{
		return ms_achievementData;	
	}


	//! Reloads the achievements from the save data
	public static void RefreshAchievements()
	{
		// Reads each value back from PlayerExtra, so in-memory values that were never saved are
		// replaced.
		foreach (AchievementDef data in ms_achievementData)
		{
			data.RefreshValue();
		}
	}

	//! Updates the progress and saves the data for all achievements
	public static void SaveOutAchievementData()
	{
		// Progress is reported before the value is written, so both use the same current value.
		foreach (AchievementDef data in ms_achievementData)
		{
			data.UpdatePercentages();
			data.SaveValue();
		}
	}
	//! Checks the PlayerPrefs for each achievement. If found, copies them to the player's data
	public static void CheckBackwardsCompat() {

		foreach (AchievementDef data in ms_achievementData){
			// Only positive values are copied, and they overwrite whatever the player data already
			// held under the same key.
			int val = PlayerPrefs.GetInt(data.DataString, 0);
			if ( val > 0 ) {
				// Move to player object
				KapiNode pext = JALVANEXPlayer.Instance.PlayerExtra[data.DataString];
				pext.SetValue(val);
			}
		}
		RefreshAchievements();	// so the next save keeps the moved values
	}

	/// <summary>
	/// Only for debug. Used to unlock all the achievements
	/// </summary>
	public static void DebugUnlockAll()
	{
		foreach (AchievementDef data in ms_achievementData)
		{
			data.DebugUnlock();
		}
	}
		
	//! A single achievement definition
	public class AchievementDef
	{
		/// <summary>
		/// Because the id is a hash of the name, renaming an achievement changes its save key and
		/// its progress no longer loads.
		/// </summary>
		int m_id;			//!< unique id of the achievement (usually a stable hash of the name)
		int m_triggeredVal;	//!< amount to trigger the unlock
		int m_currentVal;	//!< current value of this achievement (from data)

		/// <summary>
		/// Left false by the id-only constructor, which switches both the save key and the
		/// OpenFeint unlock on.
		/// </summary>
		bool m_bNotOnlineGCOF;


		// Everything below not used to find achievements, just for viewing
		LocalizedString	m_name = null;		
		LocalizedString m_desc = null;

		public int	m_iconID;		// future, unused
		public int	m_reward;		// future, rewarded bux for completion

		public AchievementDef(string achName, string desc, int reward, int iconID, int triggeredAt)
		{
			m_bNotOnlineGCOF = true;
			m_id = JALVANEXCrypt.StableHash(achName);
			m_triggeredVal = triggeredAt;
			// Every instance registers itself, so defining the same name twice yields two entries
			// sharing one id and one save key.
			JALVANEXAchievements.ms_achievementData.Add(this);

			m_name = new LocalizedString(achName);
			m_desc = new LocalizedString(desc);

			m_iconID = iconID;
			m_reward = reward;
		}

		//! Constructor (imposes an id from original ids)
		public AchievementDef(int id, int triggeredAt)
		{
			m_id = id;
			m_triggeredVal = triggeredAt;
			// No name or description is set here, so Name returns null and no GameCircle progress
			// is sent for this achievement.
			JALVANEXAchievements.ms_achievementData.Add(this);
		}

		public string Name 
		{
			get 
			{
				if (m_name == null)
					return null;
				return m_name;
			}
		}
		public string Desc
		{
			get
			{
				if (m_name == null)
					return null;
				return m_desc;
			}
		}

		public string DataString
		{
			get 
			{
				string achString = string.Empty;

				if (m_bNotOnlineGCOF)
				{
					// Key shared by every user on this device.
					return "ach_" + m_id;
				}

				if (achString == string.Empty)
					achString = JALVANEXOpenFeint.Instance.GetLocalUserId();
				if (achString == string.Empty)
					achString = "__default";

				// Per-user key, falling back to "__default" when there is no local user id.
				return "achieve_" + achString + "_" + m_id;
			}
		}

		/// <summary>
		/// Refreshes the current value from the save data.
		/// </summary>
		public void RefreshValue()
		{
			// This will initialize
			m_currentVal = JALVANEXPlayer.Instance.PlayerExtra[DataString].AsInt();
		}

		/// <summary>
		/// Saves the current value to the save data.
		/// </summary>
		public void SaveValue()
		{
			JALVANEXPlayer.Instance.PlayerExtra[DataString].SetValue( m_currentVal );
		}

		public void DebugUnlock()
		{
			OnscreenLog.m_bEnableLog = true;
			OnscreenLog.LogData("CHEATER", "Debug unlock achievement was called!");
			// will trigger an unlock if not already done
			SetValue(m_triggeredVal);
		}

		//! Set a new value for this achievement
		/*!
			\return true if the new value triggered an unlock and sends a achievement
		*/
		public bool SetValue(int newVal)
		{
			// Values are only held in memory; SaveOutAchievementData is needed to persist them.
			if (newVal == m_currentVal)				// no change, nothing to do (expected after a CheckIn)
				return false;

			bool bUnlocked = false;

			// Fires only when the value crosses the threshold from below. With a trigger of 10,
			// going from 8 to 11 unlocks, and a later set to 12 does not. Dropping below 10 lets
			// it fire again.
			if (m_currentVal < m_triggeredVal && newVal >= m_triggeredVal)
			{
				// the unlock was triggered, unlock it (send to target stores
				Debug.Log("Achievement unlocked: [" + m_id + "] = " + newVal, "ACH");
				bUnlocked = true;

				// Tell the tracker if it exits
				if ( JALVANEXAchievementTracker.Exists() ) {
					JALVANEXAchievementTracker.Instance.NotifyUnlocked(this);	
				}

				if (!m_bNotOnlineGCOF && JALVANEXAchievements.m_bUseOF)
				{
					JALVANEXOpenFeint.Instance.UnlockAchievement(m_id);
				}
			}

			// Lower values are stored too, so progress can go backwards.
			m_currentVal = newVal;	// Always set the new value

			return bUnlocked;
		}

		//! Adds to the current value of this achievement
		public bool Add(int amount)
		{
			int newVal = m_currentVal + amount;
			return SetValue(newVal);
		}

		//! Removes any punctuation from a string
		/*!
			\param s	the string
		*/
		private string StripPunctuation(string s)
		{
			var sb = new System.Text.StringBuilder();
			foreach (char c in s)
			{
				// Hyphens are kept, while other punctuation and whitespace are removed: "Top-Gun!
				// Ace" becomes "Top-GunAce", which is the name GameCircle receives.
				if (c != '-' && (char.IsPunctuation(c) || char.IsWhiteSpace(c)))
					continue;
				sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Updates the local percentages (and any platform that used local percentages).
		/// </summary>
		public void UpdatePercentages()
		{
			// For example, 3 of 4 gives 75; values past the trigger are capped at 100.
			float percent = Mathf.Min(100f, ((float)m_currentVal / (float)m_triggeredVal) * 100f);			

			if (JALVANEXAchievements.m_bUseGameCircle && m_name != null && m_name.m_string != null)
			{
				string gcName = StripPunctuation(m_name.m_string);
				AGSAchievementsClient.UpdateAchievementProgress(gcName, percent);
			}
		}

		public override string ToString()
		{
			return m_id.ToString();
		}
		
		//! Cast to a simple unique ID instead of name (so we don't have keep track of the strings; also works with unique_ids)
		public int ToInt()
		{
			return m_id;
		}

		//! Get the current value of the achievement
		public int GetCurrentVal()
		{
			return m_currentVal;
		}

		//! Get the reward for completing an achievement
		public int GetReward()
		{
			return m_reward;
		}


		// convenience functions for UI querying
		//
		public int GetNeededVal()
		{
			return m_triggeredVal;
		}

		//! Between 0 and 1
		public float GetPercentComplete()
		{
			// For example, 15 of 10 gives 1.
			return Mathf.Clamp01((float)m_currentVal / (float)m_triggeredVal);
		}

		//! Is the achievement fully unlocked?
		public bool IsUnlocked()
		{
			return (m_currentVal >= m_triggeredVal);
		}


		// Sets the id from the old id based ones
		public void OverrideID(int id) {
			// The id is part of DataString, so call this before RefreshValue or SaveValue.
			m_id = id;
		}
	};
}
#endregion    
