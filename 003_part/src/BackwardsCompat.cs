/*
 * Brings saved player data up to CURRENT_COMPAT. It reads the stored "ver" string and returns at
 * once if it matches. Otherwise it re-grants old purchases through ConvertToNewWay, which hands
 * out store items and turns off ads, then renames leaderboard keys, runs the achievements check,
 * and last writes and saves the new version.
 */
using UnityEngine;

public class BackwardsCompat 
{
	public const string CURRENT_COMPAT = "2.0.1";
	
	public static void CheckMigrate()
	{
		Debug.EnableChannel("BackCompat", true);
		
		string compat = JALVANEXPlayer.Instance.PlayerData["ver"].AsString();
		
		if (compat == BackwardsCompat.CURRENT_COMPAT)
		{
			// We're up to date
			return;
		}

		// String comparison: "1.5" sorts before "2.0.0" and takes this branch, while "2.0.0" fails
		// here but passes the next test against "2.0.1".
		if (compat.CompareTo("2.0.0") < 0)
		{
			// Convert from 1.x to 2.x IAP system
			
			Debug.Log("Detected 1.x version: " + compat, "BackCompat");
			
			// Enum values 1 to 5. In 1.x each purchase was a PlayerPrefs int named after the enum
			// member, and that key is deleted once converted.
			for (int i=1; i < 6; i++)
			{
				string name = ((IAPObject.eIAPID)i).ToString();
				
				if (PlayerPrefs.GetInt(name, 0) > 0)
				{
					ConvertToNewWay((IAPObject.eIAPID)i);
					PlayerPrefs.DeleteKey(name);
				}
			}
		}
		else if (compat.CompareTo(BackwardsCompat.CURRENT_COMPAT) < 0)
		{	
			// Conver from 2.0.0 -> 2.0.1 - switch between singular and fungible items being represented


			Debug.Log("Detected 2.0.0 version: " + compat, "BackCompat");
				
			for (int i=1; i < 6; i++)
			{
				string key = ((IAPObject.eIAPID)i).ToString();
				
				// In 2.0.0 the purchase was a true flag in PlayerExtra, which is zeroed before the
				// item is granted in its new form.
				if (JALVANEXPlayer.Instance.PlayerExtra[key].AsBool())
				{
					JALVANEXPlayer.Instance.PlayerExtra[key].SetValue(0);
					
					ConvertToNewWay((IAPObject.eIAPID)i);
				}
			}
		}

		// Any version that gets this far does this: the old key's int moves to the same key with
		// "_0" added, and the old key is dropped.
		if (JALVANEXPlayer.Instance.PlayerExtra.ContainsKey("lb_1109577"))
		{
			JALVANEXPlayer.Instance.PlayerExtra["lb_1109577_0"].SetValue(JALVANEXPlayer.Instance.PlayerExtra["lb_1109577"].AsInt());
			JALVANEXPlayer.Instance.PlayerExtra.DeleteKey("lb_1109577");
		}
		if (JALVANEXPlayer.Instance.PlayerExtra.ContainsKey("lb_1109567"))
		{
			JALVANEXPlayer.Instance.PlayerExtra["lb_1109567_0"].SetValue(JALVANEXPlayer.Instance.PlayerExtra["lb_1109567"].AsInt());
			JALVANEXPlayer.Instance.PlayerExtra.DeleteKey("lb_1109567");
		}

		JALVANEXAchievements.CheckBackwardsCompat();

		JALVANEXPlayer.Instance.PlayerData["ver"].SetValue(CURRENT_COMPAT);
		JALVANEXPlayer.Instance.SaveData();
	}
	
	public static void ConvertToNewWay(IAPObject.eIAPID iap)
	{
		if (iap == IAPObject.eIAPID.SushiChopMoreLives)
		{
			SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("ExtraLife").Give(10);

			AdManager.Instance.DisableAds();
		}
		else if (iap == IAPObject.eIAPID.SushiChopKnifePack1)
		{
			GiveKnifePack();

			AdManager.Instance.DisableAds();
		}
		else if (iap == IAPObject.eIAPID.SushiChopNoAds)
		{
			AdManager.Instance.DisableAds();			
		}
		else
		{
			// Any other id drops its nine-character prefix to form the store item id.
			string itemID = iap.ToString().Remove(0, "SushiChop".Length);
			JALVANEXStoreItem item = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem(itemID);
			if (item != null)
			{
				item.Give(1);

				AdManager.Instance.DisableAds();
			}
			else
			{
				// No store item matches, so the purchase is kept as a PlayerExtra flag under the
				// stripped id.
				Debug.LogError("ERR: restored item that we're not handling: " + iap);
				
				JALVANEXPlayer.Instance.PlayerExtra[itemID].SetValue(1);
			}
		}

		JALVANEXPlayer.Instance.SetDirty();
	}
	
	public static void GiveKnifePack()
	{
		SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("KnifeJade").Give(1);
		SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("KnifeShurikens").Give(1);
		SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("KnifeThrowing").Give(1);
		SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("KnifeTwin").Give(1);
	}
}
