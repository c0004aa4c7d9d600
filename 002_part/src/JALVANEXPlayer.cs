using UnityEngine;
using System.Collections.Generic;

public class JALVANEXPlayer : AutoCreatedSingleton<JALVANEXPlayer> {
	
	// -------------------------------------------------------------------------
	// Event delegate types used by this component
	
	public delegate object MergeFunc(object oldData, object newData);
	
	// -------------------------------------------------------------------------
	// Events this component ISSUES
	
	/// <summary>
	/// Called whenever the current player data is replaced with a different set.  e.g.
	/// - Player logs out
	/// - Player logs in
	/// - Player selects a new profile
	/// </summary>
	public System.Action OnPlayerChanged;
	
	// -------------------------------------------------------------------------
	// Events SUBSCRIBED TO
	
	/// <summary>
	/// Called when a local player becomes registered to a server profile.
	/// </summary>
	public System.Action OnPlayerTakenOver;
	
	private bool m_bDontNotifyChange = false;
	
	private const string kapiApiBase = "sushichop";
	private const string sgkey = "SAVE_CHECK_SALT_PLACEHOLDER";
	
	private KapiNode m_playerData;
	/// <summary>
	/// Player data tree.  A KapiNode heirarchy that stores basic data about
	/// the player (the top 'player' section of the triggered data)
	/// </summary>
	public KapiNode PlayerData {
		get{ return m_playerData;}
		private set{
			m_playerData = value;
			m_playerExtra = null;
			if(OnPlayerChanged != null && !m_bDontNotifyChange){
				OnPlayerChanged();
			}
		}
	}
	
	private KapiNode m_playerExtra = null;
	/// <summary>
	/// Extra storage for player.  Equivalent to PlayerData["extra"]
	/// </summary>
	public KapiNode PlayerExtra {
		get{
			// PlayerData's setter resets m_playerExtra, so the cache is rebuilt for each new
			// profile.
			if(m_playerExtra == null && PlayerData != null){
				if(PlayerData["extra"] == null)
					PlayerData["extra"].SetValue(new Dictionary<string, KapiNode>());
				m_playerExtra = PlayerData["extra"];
			}
			return m_playerExtra;
		}
	}
	
	public KapiNode PlayerAuthData = null;
	
	/// <summary>
	/// Set to true to skip push updates to the backend server
	/// </summary>
	public bool m_bDontDoUpdates = false;
	
	/// <summary>
	/// Have we done the initial auth yet?...
	/// </summary>
	public bool bAttemptedAuth = false;
	
	private bool dataDirty = false;
	private const int dataFramesTillUpdate = 150;
	private int dataFramesCountdown = 0;
	
	private bool m_bUpdateInProgress = false;
	
	private static float m_longitude = 0;
	private static float m_latitude = 0;
	
	public static void SetLocation(float lat, float lng){
		m_latitude = lat;
		m_longitude = lng;
		// Location is stored in the profile only for a non-negative id; the static fields are kept
		// regardless and sent on auth.
		if(AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["id"].AsLong() >= 0){
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["latitude"].SetValue(lat);
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["longitude"].SetValue(lng);
		}
	}
	
	/// <summary>
	/// Get the location of the current player.  Will fail gracefully (giving 0, 0 back)
	/// if no location has been set
	/// </summary>
	public static void GetLocation(out float lat, out float lng){
		lng = m_longitude;
		lat = m_latitude;
	}
	
	/// <summary>
	/// Delegate to use when custom merging progress data.
	/// a function of the form
	/// 
	/// object SampleData(object oldData, object newData){
	/// 
	/// }
	/// 
	/// </summary>
	public event MergeFunc m_mergeOnLoadFunc;
	
	private void OnXBLogOut()
	{
		SetLocalPlayer(null);
	}
	
	// component lifecycle -------------------------------------------------
	
	// Called on component creation/activation
	protected void Awake(){
		Token = string.Empty;
		m_playerData = EmptyData();
	}
	
	/// <summary>
	/// Load the specified player profile.
	/// </summary>
	public void LoadPlayer(string id, System.Action OnLoadComplete){
		LoadData(id, false, OnLoadComplete);	
	}
	
	public void LoadLastPlayer(){
		string playerToLoad = "0";
		
		Debug.Log("Loading last player " + playerToLoad, "JALVANEXPlayer");
		LoadData( playerToLoad, false, () => {
			// LoadData always assigns a non-null tree, so this empty branch is reached only if
			// PlayerData is cleared elsewhere.
			if(PlayerData == null){ //empty progress
				Debug.Log("Empty progress set", "JALVANEXPlayer");
				PlayerData = EmptyData();
				PlayerData["id"].SetValue(-1);
			}
			else{ //loaded data
				Debug.Log("Loaded progress set", "JALVANEXPlayer");
				JALVANEXAchievements.RefreshAchievements();
			}
		});
	}
	
	/// <summary>
	/// Returns the player to the local, unauthenticated player.
	/// </summary>
	public void SetLocalPlayer(System.Action OnLoadComplete){
		LoadData( "0", false, () => {
			// A fresh local profile loads with no id (PID -1), so it is given id 0 and saved to
			// create "0.data".
			if(PID < 0){
				PlayerData["id"].SetValue(0);
				SaveData();
			}
			JALVANEXAchievements.RefreshAchievements();
			if(OnLoadComplete != null) OnLoadComplete();
		});
	}
	
	public long PID{
		get{
			if(PlayerData == null || !PlayerData.ContainsKey("id"))
				return -1;
			
			return PlayerData["id"].AsLong();
		}
	}
	
	public void SetDirty(){
		if(PID < 0){
			return;
		}
		dataDirty = true;
	}
	
	private float m_timerInternetBack = 0;
	
	private void LateUpdate(){
		
		if(Application.internetReachability == NetworkReachability.NotReachable){
			// Holds the timer at 5 seconds while offline and counts it down once a connection
			// returns.
			m_timerInternetBack = 5;
		}
		else if(m_timerInternetBack > 0){
			m_timerInternetBack -= Time.deltaTime;
		}
		
		if(dataDirty){
			SaveData();
			dataDirty = false;
		}
	}
	
	public string Token{ get; private set; }
	
	/// <summary>
	/// This method triggers a KapiTransaction that deletes the current local player and starts up progress for a new player.
	/// </summary>
	public void Clear(){
		SaveData();
		// Saves first so the outgoing profile is kept on disk before being replaced by an empty
		// one with id -1.
		PlayerData = EmptyData();
		Token = string.Empty;
		PlayerData["id"].SetValue(-1);
		PlayerPrefs.SetString("lastPlayer", "-1");
	}
	
	public KapiTransaction CreateNewKapiTransaction()
	{
		return gameObject.AddComponent<KapiTransaction>();
	}
	
	public bool AuthInProgress { get; private set; }

	/// <summary>
	/// This method triggers a KapiTransaction that authenticates the player on the JALVANEX servers and gets a 'player'
	/// object if the account exists already.
	/// </summary>
	/// <param name='type'>
	/// Type. 'fb' for Facebook, 'phone' for Phone number, 'fingerprint' for device uuid
	/// </param>
	/// <param name='id'>
	/// Player identifier.  Facebook ID, phone #, or device uuid...
	/// </param>
	/// <param name='name'>
	/// Display name.  Used by the server.
	/// </param>
	public void AuthTransaction(string type, long id, string name){
		AuthTransaction(type, id.ToString(), name);
	}
	
	/// <summary>
	/// This method triggers a KapiTransaction that authenticates the player on the JALVANEX servers and gets a 'player'
	/// object if the account exists already.
	/// </summary>
	/// <param name='type'>
	/// Type. 'fb' for Facebook, 'phone' for Phone number, 'fingerprint' for device uuid
	/// </param>
	/// <param name='id'>
	/// Player identifier.  Facebook ID, phone #, or device uuid...
	/// </param>
	/// <param name='name'>
	/// Display name.  Used by the server.
	/// </param>
	public void AuthTransaction(string type, string id, string name){
		// Only one auth request runs at a time; AuthResponse and AuthFailure clear the flag.
		if(AuthInProgress)
			return;
		
		AuthInProgress = true;
        
        KapiTransaction trans = gameObject.AddComponent<KapiTransaction>();
		trans.CallbackSuccess = AuthResponse;  
		trans.CallbackFailure = AuthFailure;

			trans.Method = kapiApiBase+".auth.authenticate";
		if(name.Length == 0){
			Debug.LogError("Missing name in auth: " + PlayerData["name"].AsString());
			name = PlayerData["name"].AsString();
			if(name.Length == 0){
				name = "Player";
			}
		}
		// Names over 32 characters are cut to 32 before sending.
		if(name.Length > 32){
			name = name.Substring(0,32);
		}
		
		trans.SetParameter("name",name);
		trans.SetParameter("type",type);
		trans.SetParameter("playerId",id);
		trans.SetParameter("extra",1);
		trans.SetParameter("platform", 1);
		if(m_latitude != 0 || m_longitude != 0){
			trans.SetParameter("latitude",m_latitude + string.Empty);
			trans.SetParameter("longitude",m_longitude + string.Empty);
		}
		if(Token.Length > 0){
			trans.SetParameter("token",Token);
		}

		
		trans.Call();
	}

	/// <summary>
	/// This method processes the result of a KapiTransaction call.
	/// </summary>
	public void AuthResponse(KapiTransaction trans){
		KapiNode res = trans.ResponseData;
		
		//if the token isn't authenticating the player ID anymore, blow it away
		if(PID != 0 && PID != res["player"]["id"].AsLong()){
			Clear();
		}
		
		Token = res["token"].AsString();
		
		// Guarantees "extra" is a dictionary; marking it clean keeps this normalisation from being
		// uploaded as a change.
		if(!(res["player"]["extra"].Value is Dictionary<string, KapiNode>)){
			res["player"]["extra"].SetValue(new Dictionary<string, KapiNode>());
			res["player"]["extra"].Dirty = false;
		}
		
		// A local-only player (id 0) is being linked: the server id is written into the current
		// data, then the file saved under that id is loaded and merged against the local snapshot
		// before re-running AuthResponse.
		if(PID == 0){
			KapiNode tempPlayer;
			// Keeps a reference to the local tree, because LoadData replaces PlayerData.
			tempPlayer = PlayerData;
			PlayerData["id"].SetValue(res["player"]["id"].AsLong());
			LoadData(res["player"]["id"].AsString(), false, () => {
				if(MergeData(tempPlayer)){
					Debug.Log("Asked if want to override local data with online data");
				}
				// After LoadData, PID equals the server id, so this second pass takes the branch
				// below rather than recursing again.
				AuthResponse(trans);
			});
			return;
		}
		else{
			if(PID == res["player"]["id"].AsLong()){
				if(MergeData(res["player"])){
					Debug.Log("Server progress overwriting current progress");
				}
			}
			else{
				PlayerData = res["player"];
			}
		}
		SaveData();
		PlayerPrefs.SetString("lastPlayer", PID.ToString());
		PlayerPrefs.Save();
		PlayerAuthData = res;
		
		AuthInProgress = false;
		bAttemptedAuth = true;
	}
	
	/// <summary>
	/// Processes the failure case of a KapiTransaction returning without an exception (doesn't catch network type failures)
	/// </summary>
	public void AuthFailure(KapiTransaction trans){
		AuthInProgress = false;
		bAttemptedAuth = true;
	}

	// kapi post piece...
	private Dictionary<string,string> m_UpdateValues = new Dictionary<string, string>();
	private Dictionary<string,string> m_UpdateExtraValues = new Dictionary<string, string>();

	/// <summary>
	/// This method starts a KapiTransaction call to upload the entire player profile to the JALVANEX servers.
	/// </summary>
	public void UpdateTransaction(){
		if(m_bUpdateInProgress){
			return;
		}
		//dirty profile main data
		foreach(KeyValuePair<string, KapiNode> entry in PlayerData.AsDictionary()){
			if(entry.Value.Dirty)
				m_UpdateValues[entry.Key] = entry.Value.AsString();
		}
		//push multi-line extra data into kapi
		string extraTransformVals = string.Empty;
		foreach(KeyValuePair<string, KapiNode> entry in PlayerData["extra"].AsDictionary()){
			if(entry.Value.Dirty){
				m_UpdateExtraValues[entry.Key] = entry.Value.AsString();
				extraTransformVals += entry.Key + "=" + entry.Value.AsString() + ";";
			}
		}
		// Extras are flattened to "key=value;" pairs; a key or value that itself holds '=' or ';'
		// cannot be told apart.
		m_UpdateValues["extra"] = extraTransformVals;

		m_bUpdateInProgress = true;
		KapiTransaction trans = gameObject.AddComponent<KapiTransaction>();
			trans.Method = kapiApiBase+".player.updatePlayer";
		trans.CallbackSuccess = UpdateResponse;
		trans.CallbackFailure = UpdateFailure;
		trans.SetParameters(m_UpdateValues);
		trans.SetParameter("token",Token);           
		trans.Call ();		
	}
	
	private void UpdateResponse(KapiTransaction trans){
		KapiNode res = trans.ResponseData;
		Debug.Log("update success, old timestamp " + PlayerData["updated"].AsLong() + "  new timestamp: " + res["player"]["updated"].AsLong());
		PlayerData["updated"].SetValue(res["player"]["updated"].AsLong());
		PlayerData["updated"].Dirty = false;
		
		foreach(KeyValuePair<string, KapiNode> entry in PlayerData.AsDictionary()){
			// A field is marked clean only if its value still matches what was sent; fields
			// changed during the request stay dirty for the next upload.
			if(entry.Key != "extra" && entry.Value.Dirty && 
				m_UpdateValues.ContainsKey(entry.Key) && m_UpdateValues[entry.Key] == entry.Value.ToString())
				entry.Value.Dirty = false;
		}
		foreach(KeyValuePair<string, KapiNode> entry in PlayerData["extra"].AsDictionary()){
			if(entry.Value.Dirty && 
				m_UpdateExtraValues.ContainsKey(entry.Key) && m_UpdateExtraValues[entry.Key] == entry.Value.ToString())
				entry.Value.Dirty = false;
		}
		
		m_UpdateValues.Clear();
		m_UpdateExtraValues.Clear();
		m_bUpdateInProgress = false;
		SaveData();
	}
	
	private void UpdateFailure(KapiTransaction trans){
		Debug.LogWarning("Failed update player.  TODO: do something smarter here.");
		m_bUpdateInProgress = false;
		if(Application.internetReachability == NetworkReachability.NotReachable){
			JALVANEXAnalytics.LogEvent("database_update_fail_noinet");
		}
		else{
			JALVANEXAnalytics.LogEvent("database_update_fail");
		}
	}
	
	public LocalizedString m_serverOverwriteTitle = new LocalizedString("Online player profile appears newer.");
	public LocalizedString m_serverOverwriteText = new LocalizedString("Do you want to replace your local profile with the online one?\nLocal: {0}.\nOnline: {1}");
	public LocalizedString m_serverOverwriteYes = new LocalizedString("YES");
	public LocalizedString m_serverOverwriteNo = new LocalizedString("NO");

	private bool CompareIncomingDataForOverwrite(KapiNode data)
	{
		foreach(KeyValuePair<string, KapiNode> entry in PlayerData["extra"].AsDictionary()){
			// Compares both directions so a key present on only one side counts as a mismatch.
			if(entry.Value.AsString() != data["extra"][entry.Key].AsString()){
				Debug.LogWarning("Mismatch in compare, key: " + entry.Key + " 1: " + entry.Value.AsString() + " 2: " + data["extra"][entry.Key].AsString());
				return true;
			}
		}
		foreach(KeyValuePair<string, KapiNode> entry in data["extra"].AsDictionary()){
			if(entry.Value.AsString() != PlayerData["extra"][entry.Key].AsString()){
				Debug.LogWarning("Mismatch in compare, key: " + entry.Key + " 2: " + entry.Value.AsString() + " 1: " + PlayerData["extra"][entry.Key].AsString());
				return true;
			}
		}
		Debug.Log("*** extra matched up. no need to offer overwrite");
		//if we get here, then need to replace the timestamp... seriously...
		long incomingTimestamp = data["updated"].AsLong();
		Debug.Log("*** updating to new timestamp: " + incomingTimestamp);
		PlayerData["updated"].SetValue(incomingTimestamp);
		PlayerData["updated"].Dirty = false;
		return false;
	}

	/// <summary>
	/// Merges server and local data.  Checks modified timestamps.  Returns true if a differing set is found (but does not merge in that case,
	/// the caller must handle data management in that case).
	/// </summary>
	public bool MergeData(KapiNode data){
		bool bMerged = false;
		bool bAskOverwrite = false;
		if(data != null){
			// Differing timestamps always set bAskOverwrite, so the "!bAskOverwrite" test below
			// never passes and the extras comparison always runs.
			if(PlayerData["updated"].AsLong() != data["updated"].AsLong()){
				// Only a newer server timestamp counts as a merge; an older one still returns
				// false and keeps local data.
				bMerged = PlayerData["updated"].AsLong() < data["updated"].AsLong();
				bAskOverwrite = true;
			}
			
			if(bMerged){
				if(!bAskOverwrite || CompareIncomingDataForOverwrite(data)){
					// Server data is only staged here; outside the editor,
					// OverwriteDataWithPending must be called to apply it.
					m_pendingServerData = data;
					if(Application.isEditor){
						Debug.LogWarning("Editor: overwrite data");
						OverwriteDataWithPending();
					}
				}
			}
			// The display name is taken from the incoming data in every case, even when progress
			// is not replaced.
			PlayerData["name"].SetValue(data["name"].AsString());
		
		}
		return bMerged;
	}
	
	private KapiNode m_pendingServerData = null;
	private void OverwriteDataWithPending(){
		Debug.Log("** OVERWRITING PROGRESS");
		if(m_pendingServerData == null){
			Debug.LogError("*** ERROR: tried to overwrite with pending, but pending server data is null?!?!");
			return;
		}
		PlayerData = m_pendingServerData;
		JALVANEXAchievements.RefreshAchievements();
		m_pendingServerData = null;
	}

	public void CheckData(){
		if(PID < 0)
			return;
		
		// KapiNode.bIsKapiDirty is a global flag; the per-field scan runs only when it is set,
		// then it is reset after the local save.
		if(!dataDirty && KapiNode.bIsKapiDirty){
			foreach(KeyValuePair<string, KapiNode> entry in PlayerData.AsDictionary()){
				if("extra" != entry.Key && entry.Value.Dirty)
					dataDirty = true;
			}
			foreach(KeyValuePair<string, KapiNode> entry in PlayerData["extra"].AsDictionary()){
				if(entry.Value.Dirty)
					dataDirty = true;
			}
		}
		
		if(KapiNode.bIsKapiDirty)
		{
			SaveData();
			KapiNode.bIsKapiDirty = false;
		}
			
		// Uploads are throttled: after one upload, dataFramesTillUpdate (150) CheckData calls must
		// pass before the next while data remains dirty.
		if(dataDirty && !m_bUpdateInProgress){
			if(dataFramesCountdown <= 0){
				if(Token.Length > 0 && !m_bDontDoUpdates){
					UpdateTransaction();
				}
				dataFramesCountdown = dataFramesTillUpdate;
				dataDirty = false;
			}
			else{
				dataFramesCountdown--;
			}
		}
	}
	
	/// <summary>
	/// Writes the current player data to disk.  The player profile will be written to
	/// [path to user data]/Progress/[player id].data
	/// </summary>
	public void SaveData(){
		// Negative ids mark "no player", so nothing is written for them; SetDirty and CheckData
		// follow the same rule.
		if(PID < 0)
			return;
		Debug.Log("Saving Data... ");
		string savedataDir = Application.persistentDataPath + "/Progress";
		string savedataDest = savedataDir + "/" + PID + ".data";
		string savedataBackupDest = savedataDest + ".backup";

		try{
			JALVANEXAchievements.SaveOutAchievementData();
			// The current file is moved to ".backup" before writing, so a failed write can be
			// rolled back in the catch below and LoadData can retry from the backup.
			if(System.IO.File.Exists(savedataDest)){
				if(System.IO.File.Exists(savedataBackupDest)){
					System.IO.File.Delete(savedataBackupDest);
				}
				System.IO.File.Move(savedataDest, savedataBackupDest);
			}
			
			string sgkeycheck = sgkey;
			
			System.IO.Directory.CreateDirectory(savedataDir);
			using(System.IO.BinaryWriter file = new System.IO.BinaryWriter(System.IO.File.OpenWrite(savedataDest)))
			{
				// The leading count excludes "extra", which the loop below skips; this assumes
				// "extra" is always present, as EmptyData ensures.
				uint curCount = (uint)PlayerData.AsDictionary().Count - 1;
				file.Write(curCount);
				foreach(KeyValuePair<string, KapiNode> kv in PlayerData.AsDictionary()){
					if(kv.Key == "extra"){
						continue;
					}
					if(kv.Value == null){
						Debug.LogWarning("WARN: key " + kv.Key + " is null");
						file.Write(kv.Key);
						file.Write(string.Empty);
						// A null main entry is written and checked as an empty value, as LoadData
						// reads it back.
						file.Write(0);
						sgkeycheck += kv.Key + "0";
					}
					else{
						string key = kv.Key;
						string val = kv.Value.AsString();
						file.Write(key);
						file.Write(val);
						file.Write(kv.Value.Dirty ? 1 : 0);
						// The check string is the salt followed by key, value and flag for every
						// entry in file order; LoadData rebuilds it the same way and compares the
						// SHA sums.
						sgkeycheck += key + val + (kv.Value.Dirty ? "1" : "0");
					}
				}
				curCount = (uint)PlayerData["extra"].AsDictionary().Count;
				file.Write(curCount);
				
				foreach(KeyValuePair<string, KapiNode> kv in PlayerData["extra"].AsDictionary()){
					if(kv.Value == null){
						Debug.LogWarning("WARN: extras key " + kv.Key + " is null");
						file.Write(kv.Key);
						file.Write(string.Empty);
						file.Write(0);
						sgkeycheck += kv.Key + "0";
					}
					else{
						string key = kv.Key;
						string val = kv.Value.AsString();
						file.Write(key);
						file.Write(val);
						// Writes a 4-byte int, which LoadData reads back with ReadInt32; the 1/0
						// digit added to the check string must match the int LoadData appends when
						// recomputing.
						file.Write(kv.Value.Dirty ? 1 : 0);
						sgkeycheck += key + val + (kv.Value.Dirty ? "1" : "0");
					}
				}
				string authkey = JALVANEXCrypt.SHASum(sgkeycheck);
				file.Write(authkey);
			}
		}
		catch{
			Debug.LogError("Failed to save player update to local save " + savedataDest);
			// Rollback: remove the partial file and restore the backup so the last good save
			// survives.
			try{
				if(System.IO.File.Exists(savedataDest)){
					System.IO.File.Delete(savedataDest);
				}
				if(System.IO.File.Exists(savedataBackupDest)){
					System.IO.File.Move(savedataBackupDest, savedataDest);
				}
			}
			catch{
				Debug.LogError("Failure restoring previous save.  Data loss likely :(");
			}
		}
	}
	
	private void SaveComplete(int result){
		AutoCreatedSingleton<JALVANEXMetroBridge>.Instance.ShowStatusRing(false);
	}
	
	
	/// <summary>
	/// Load the specified player from disk.  If the player doesn't exist, a new empty player
	/// will be returned
	/// </summary>
	private void LoadData(string pid, bool bUseBackup, System.Action OnLoadComplete){
		KapiNode curData = EmptyData();
		string savedataDir = Application.persistentDataPath + "/Progress";
		string savedataDest = savedataDir + "/" + pid + ".data";
		string savedataBackupDest = savedataDest + ".backup";
		if(bUseBackup){
			Debug.Log("Trying backup file");
			
			if(System.IO.File.Exists(savedataBackupDest)){
				// Overwrites the main file with the backup, so a later save keeps the restored
				// copy as the baseline.
				System.IO.File.Copy(savedataBackupDest, savedataDest, true);
			}
		}
		
		Debug.Log("Loading data for id " + pid);
		
		try{
			using(System.IO.BinaryReader file = new System.IO.BinaryReader(System.IO.File.OpenRead(savedataDest)))
			{
				string sgkeycheck = sgkey;
				uint numEntries = file.ReadUInt32();
				for(uint i = 0; i < numEntries; i++){
					string key = file.ReadString();
					string val = file.ReadString();
					int dirtyFlag = file.ReadInt32();
					
					curData[key].SetValue(val);
					curData[key].Dirty = dirtyFlag == 1;
					sgkeycheck += key + val + dirtyFlag;
				}
				//load extras...
				numEntries = file.ReadUInt32();
				for(uint i = 0; i < numEntries; i++){
					string key = file.ReadString();
					string val = file.ReadString();
					int dirtyFlag = file.ReadInt32();
					
					curData["extra"][key].SetValue(val);
					curData["extra"][key].Dirty = dirtyFlag == 1;
					sgkeycheck += key + val + dirtyFlag;
				}
				string authkey = file.ReadString();
				string hokey = JALVANEXCrypt.SHASum(sgkeycheck);
				// A hash mismatch yields an empty profile without retrying the backup; only an
				// exception (missing or truncated file) triggers the backup retry.
				if(hokey != authkey){
					Debug.LogError("validity check failed on saved game");
					curData = EmptyData();
					
				}
			}
		}
		catch{
			Debug.LogError("Failed to load " + savedataDest);
			curData = EmptyData();
			// Retries once with the backup; the recursive call passes true, so this cannot loop.
			if(!bUseBackup){
				LoadData(pid, true, OnLoadComplete);
				return;
			}
			
			
		}
		
		// Assigning through the property clears the cached extra node and raises OnPlayerChanged.
		PlayerData = curData;
		if(OnLoadComplete != null) OnLoadComplete();
	}
	
	/// <summary>
	/// Deletes the player file for the given player ID.
	/// </summary>
	public static void DeleteData(long pid, bool bBackupToo){
		string savedataDir = Application.persistentDataPath + "/Progress";
		string savedataDest = savedataDir + "/" + pid + ".data";
		string savedataBackupDest = savedataDest + ".backup";
		
		Debug.Log("Deleting data for id " + pid);
		
		try{
			if(System.IO.File.Exists(savedataDest)){
				System.IO.File.Delete(savedataDest);
			}
			if(bBackupToo && System.IO.File.Exists(savedataBackupDest)){
				System.IO.File.Delete(savedataBackupDest);
			}
		}
		catch{
			Debug.LogError("Failed to remove data for id " + pid);
		}
	}
	
	
	/// <summary>
	/// Returns a barebones profile object (with dirty marked as false for all defined vars)
	/// </summary>
	private KapiNode EmptyData(){
		KapiNode ret = new KapiNode();
		ret.SetValue(new Dictionary<string, KapiNode>());
		ret["extra"].SetValue(new Dictionary<string, KapiNode>());
		ret["extra"].Dirty = false;
		return ret;
	}
	
	private Dictionary<string, string> ParseDataLine(string line, string delim1, string delim2){
		Dictionary<string, string> ret = new Dictionary<string, string>();
		string[] pairData = line.Split(delim1.ToCharArray());
		foreach(string part in pairData){
			string[] keyVal = part.Split(delim2.ToCharArray());
			if(keyVal.Length == 2){
				ret[keyVal[0]] = keyVal[1];
			}
		}
		return ret;
	}
}
