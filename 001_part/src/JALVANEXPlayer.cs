using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

/// <summary>
/// Singleton that owns the current player's progress node and keeps it on disk as
/// "&lt;PID&gt;.data" with a ".data.backup" copy of the previous save.
/// </summary>
public class JALVANEXPlayer : AutoCreatedSingleton<JALVANEXPlayer> {

	// Production values:
	private const string kapiApiBase = "gunpowder";
	private const string sgkey = "SAVE_CHECKSUM_SALT_PLACEHOLDER";
	

	private const int dataFramesTillUpdate = 150; // 300=approx 2 minutes
	private bool m_bDontNotifyChange = false;
	public Action OnPlayerChanged;
	public Action OnPlayerTakenOver;

	public delegate object MergeFunc(object oldData, object newData);
	public event MergeFunc m_mergeOnLoadFunc;
	KapiNode m_playerData = null;
	KapiNode m_playerExtra = null;
	public KapiNode PlayerAuthData;

	public KapiNode PlayerData {
		get { return m_playerData; }
		private set {
			m_playerData = value;
			m_playerExtra = null;
			if( OnPlayerChanged != null && !m_bDontNotifyChange)
				OnPlayerChanged();
		}
	}

	public KapiNode PlayerExtra {
		get {
			// Created lazily and cached; the PlayerData setter resets the cache so it never points
			// into a replaced profile.
			if(m_playerExtra == null && PlayerData != null ) {
				if(PlayerData["extra"] == null)
					PlayerData["extra"].SetValue(new Dictionary<string, KapiNode>());
				m_playerExtra = PlayerData["extra"];
			}
			return m_playerExtra;
		}
	}

	public string PID { 
		get { 
			// Empty PID means no active profile; SaveData and SetDirty then do nothing, so nothing
			// is written without an ID.
			if(PlayerData == null || !PlayerData.ContainsKey("id"))
				return string.Empty;
			return PlayerData["id"].AsString();
		}
	}

	public string Token { get; private set; }

	//data verification and authorization in progress
	public bool AuthInProgress { get; private set; }

	// guarded by unity time/frame count
	bool dataDirty = false;
	int dataFramesCountdown = 0;

	private Dictionary<string, string> m_UpdateValues = new Dictionary<string, string> ();
	private Dictionary<string, string> m_UpdateExtraValues = new Dictionary<string, string>();
	private bool m_bUpdateInProgress = false;

	private static float m_longitude = 0.0f;
	private static float m_latitude = 0.0f;
	private float m_timerInternetBack = 0.0f;

	public bool m_bDontDoUpdates = false;
	public bool bAttemptedAuth = false;
	private KapiNode m_pendingServerData = null;
	public LocalizedString m_serverOverwriteTitle = new LocalizedString ("Online player profile appears newer.");
	public LocalizedString m_serverOverwriteText = new LocalizedString ("Do you want to replace your local profile with the online one?\nLocal: {0}.\nOnline: {1}");
	public LocalizedString m_serverOverwriteYes = new LocalizedString ("YES");
	public LocalizedString m_serverOverwriteNo = new LocalizedString("NO");

	public static void SetLocation(float lat, float lng)
	{
		m_latitude = lat;
		m_longitude = lng;
		if (AutoCreatedSingleton<JALVANEXPlayer>.Instance.PID != string.Empty) 
		{
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["latitude"].SetValue(lat);
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["longitude"].SetValue(lng);
		}
	}

	public static void GetLocation(out float lat, out float lng)
	{
		lng = m_longitude;
		lat = m_latitude;
	}

	private void OnXBLogOut()
	{
		SetLocalPlayer ();
	}

	private void OnXBLogIn( string gamerTag, string hashedXUID )
	{
		// Odd things can happen here, just.  see L-125262
		if (hashedXUID == null)
		{
			return;
		}

		// When XBox logs in, we load progress out of cloud.  The menus are are pretty jarring - reads:
		// CheatMenu HOMECENTER: PUSH Message queued:   in 1 out 1 [paused false] [canEnqueue: false]
		// CheatMenu HOMECENTER: PUSHED Message:   in 1 out 2 [Paused false] [canEnqueue: false]
		// CheatMenu HOMECENTER: PUSH Message queued:   in 1 out 2 [paused false] [canEnqueue: false]
		// CheatMenu HOMECENTER: POP The root of the stack.  Abort unroll. [IsExitAnimationFinished() == true]:   in 1 out 1 [3]
		//
		// It is a *really* hard to diagnose bug, so we'll make the menu transition be relatively invisible, and only show an
		// undimmed screen in the highlighted cas
		m_bDontNotifyChange = true;	// freakin annoying
		KapiNode oldData = PlayerData;
		JALVANEXMetroBridge._bMetroBlockUI ++;

		// Loading by the sign-in ID: if the loaded profile's ID differs (no file, or bad data),
		// the previous profile is restored and re-keyed to this ID, so local progress carries over
		// to the signed-in account.
		LoadPlayer (hashedXUID, delegate() {
			if (PID != hashedXUID) {
				PlayerData = oldData;
				TakeOverPlayer (hashedXUID, true);
			}
			else {
				if( OnPlayerChanged != null )
					OnPlayerChanged();
			}
			m_bDontNotifyChange = false;
			JALVANEXMetroBridge._bMetroBlockUI --;
			JALVANEXAchievements.RefreshAchievements();
		});
		// The local "0" profile files are removed once the signed-in profile owns the data.
		// LoadPlayer has already run synchronously by this point.
		DeleteData ("0", true);
	}

	protected override void Awake()
	{
		base.Awake();

		Token = string.Empty;
		m_playerData = EmptyData ();
		RRGXBoxLiveBridge.OnSignoutSuccess += OnXBLogOut;
		RRGXBoxLiveBridge.OnSigninSuccess += OnXBLogIn;
		Debug.EnableChannel ("JALVANEXPlayer", true);
	}

	public void LoadPlayer(string id, System.Action OnLoadComplete)
	{
		LoadData (id, false, OnLoadComplete);
	}

	public void LoadLastPlayer()
	{
		String pid = "0";
		if (pid != string.Empty) {
			Debug.Log( "Loading last player " + pid, "JALVANEXPlayer");
			LoadData( pid, false, delegate() {
                if (PlayerData == null)
                {
                    Debug.Log("Empty progress set", "JALVANEXPlayer");
					PlayerData = EmptyData();
					PlayerData["id"].SetValue(string.Empty);
				}
				else {
					Debug.Log ("Loaded progress set", "JALVANEXPlayer");
					JALVANEXAchievements.RefreshAchievements();
				}
			});
		}
	}

    /*
     * created a private player profile
     */
	public void SetLocalPlayer()
	{
		SetLocalPlayer (null);
	}

	public void SetLocalPlayer(System.Action onComplete)
	{
		LoadData("0", false, delegate() {
			// A fresh local profile gets id 0 so that it can be saved and marked dirty.
			if(PID == string.Empty)
			{
				PlayerData["id"].SetValue(0);
				SetDirty();
			}
			JALVANEXAchievements.RefreshAchievements();
			if( onComplete != null )
				onComplete();
		});
	}

	/*
	 * create a brand new player profile
	 */
	public void CreateNewPlayer(string pid, bool bSaveImmediately = true)
	{
		// An empty id maps to "0", the local profile's file name.
		if(pid == string.Empty ) pid = "0";
		PlayerData = EmptyData();
		PlayerData["id"].SetValue(pid);

		if( bSaveImmediately )
			SaveData();
	}

	public void TakeOverPlayer(string pid, bool bSaveImmediately = true)
	{
		if(pid == string.Empty ) pid = "0";
		PlayerData["id"].SetValue(pid);
		if (bSaveImmediately)
			SaveData ();
		if (OnPlayerTakenOver != null)
			OnPlayerTakenOver ();
	}

	public void SetDirty() 
	{
		if(PID == string.Empty )
			return;
		dataDirty = true;
	}

	void LateUpdate()
	{
		if (JALVANEXMiscTools.IsOnTheInternet() == true)
		{
			if(m_timerInternetBack > 0.0f)
				m_timerInternetBack -= Time.deltaTime;
		}else
		{
			m_timerInternetBack = 5.0f;
		}
		
		if( dataDirty )
		{
			SaveData();
			dataDirty = false;
		}
	}

	public void Clear()
	{
		SaveData();
		// Saved before clearing so the outgoing profile is on disk. The empty id afterwards blocks
		// any further saves until a profile is loaded.
		PlayerData = EmptyData ();
		Token = string.Empty;
		PlayerData["id"].SetValue(string.Empty);
	}

	public void AuthTransaction(string type, long id, string name)
	{
		AuthTransaction (type, id.ToString (), name);
	}

	public void AuthTransaction(string type, string id, string name) 
	{
		if (AuthInProgress)
			return;

		AuthInProgress = true;
	}

	public void UpdateTransaction() 
	{
		if (m_bUpdateInProgress)
			return;

		//NODE FORMAT
		//"updated": int64,
		//"extra":{
		//	"a":string,
		//	"b":string
		//},

		foreach (KeyValuePair<string, KapiNode> kv in PlayerData.AsDictionary()) {
			if( kv.Value.Dirty )
			{
				m_UpdateValues[kv.Key] = kv.Value.AsString();
			}
		}
		string extraValues = string.Empty;
		foreach (KeyValuePair<string, KapiNode> kv in PlayerData["extra"].AsDictionary()) {
			if (kv.Value.Dirty) {
				m_UpdateExtraValues [kv.Key] = kv.Value.AsString ();
                // Dirty extra values are packed as "key=value;" pairs, e.g. a=1 and b=2 give
                // "a=1;b=2;". Keys or values containing '=' or ';' would not split back cleanly.
                extraValues += kv.Key + "=" + kv.Value.AsString() + ";";
			}
		}
		m_UpdateValues ["extra"] = extraValues;
		m_bUpdateInProgress = true;
	}

	private bool CompareIncomingDataForOverwrite(KapiNode data) {
		
		/** 
		 * NOTE: we don't check for DIRTY == false on our values, because we could have a change of state
		 * on our profile when we DIDN'T have the incoming data connection, so we don't know if our profile had changed or not
		 * so instead, we check local state for a difference against the incoming data. if there a ANY difference, then we accept the other profile.
		 */ 

		foreach (KeyValuePair<string, KapiNode> kv in PlayerData["extra"].AsDictionary()) {

			if(kv.Value.AsString() != data["extra"][kv.Key].AsString())
			{
				Debug.LogWarning("Mismatch in compare, key: " + kv.Key + " 1: " + kv.Value.AsString() + " 2: " + data["extra"][kv.Key].AsString());
				return true;
			}
		}

		//HACK: if we got here, then we should sweep the data the other way, in case there are dirty local values that don't exist on the server
		//			this happened in playtest 10; where a player did something _in between level loads_, so the code didn't know it needed to do an update
		foreach (KeyValuePair<string, KapiNode> kv in data["extra"].AsDictionary()) {
			
			if(kv.Value.AsString() != PlayerData["extra"][kv.Key].AsString())
			{
				Debug.LogWarning("Mismatch in compare, key: " + kv.Key + " 2: " + kv.Value.AsString() + " 1: " + PlayerData["extra"][kv.Key].AsString());
				return true;
			}
		}

		//HACK: try setting a fresh local updated time if our local data still matches the server data
		//IF WE GET RID OF playerprefs; then this isn't the place to put this code.  it's a hack to make our previously saved off data still match the server
		Debug.Log("*** extra matched up. no need to offer overwrite");
		long ts = data["updated"].AsLong();
		Debug.Log("*** updating to new timestamp: " + ts);
		// With contents equal, adopting the server stamp with Dirty cleared stops the same
		// comparison repeating on the next merge, without queuing an upload.
		PlayerData["updated"].SetValue( ts );
		PlayerData["updated"].Dirty = false;

		return false;
	}

	public bool MergeData(KapiNode data)
	{
		bool bOverwriteOldWithNew = false;
		bool bDataIsDifferent = false;
		if (data != null) {
			// Only the "updated" timestamps decide direction: incoming replaces local only when
			// strictly newer. Equal stamps leave local data untouched apart from the name.
			if( PlayerData["updated"].AsLong() != data["updated"].AsLong() ) {
				bOverwriteOldWithNew = PlayerData["updated"].AsLong() < data["updated"].AsLong();
				bDataIsDifferent = true;
			}
			if( bOverwriteOldWithNew ) {
				// When timestamps differ, bDataIsDifferent is always true here, so a newer server
				// stamp still needs a real difference in "extra" before the data is queued.
				if( !bDataIsDifferent || CompareIncomingDataForOverwrite(data))
				{
					// Outside the editor the incoming data stays pending until
					// OverwriteDataWithPending runs. The return value still reports true even when
					// nothing was queued.
					m_pendingServerData = data;
                    if( Application.isEditor )
                    {
                        Debug.LogWarning("Editor: overwrite data");
                        OverwriteDataWithPending();
                    }
				}
			}
			PlayerData["name"].SetValue(data["name"].AsString());
		}
		return bOverwriteOldWithNew;
	}

	void OverwriteDataWithPending()
	{
		Debug.Log ("** OVERWRITING PROGRESS");
		if (m_pendingServerData == null)
		{
			Debug.LogError("*** ERROR: tried to overwrite with pending, but pending server data is null?!?!");
			return;
		}
		PlayerData = m_pendingServerData;
		JALVANEXAchievements.RefreshAchievements();
		m_pendingServerData = null;
	}

	public void CheckData()
	{
		if(PID == string.Empty)
			return;

		// The per-key scan runs only when the global KapiNode dirty flag is set, so an idle frame
		// skips it.
		if( !dataDirty && KapiNode.bIsEvvolorDirty ) { // optimize, if any kapinode value is dirty
			foreach (KeyValuePair<string, KapiNode> kv in PlayerData.AsDictionary()) {
				if ("extra" != kv.Key && kv.Value.Dirty) {
					dataDirty = true;
				}
			}
			foreach (KeyValuePair<string, KapiNode> kv in PlayerData["extra"].AsDictionary()) {
				if (kv.Value.Dirty) {
					dataDirty = true;
				}
			}
		}

		// Local saving happens whenever any node changed. Server updates are throttled separately
		// by the frame countdown below.
		if( KapiNode.bIsEvvolorDirty ) {
			SaveData();
			KapiNode.bIsEvvolorDirty = false;
		}
		if (dataDirty && !m_bUpdateInProgress)
		{
			//hack: we can't save data frequently across many keys....its really bad to the iPod....
			if (0 >= dataFramesCountdown)
			{
				if (0 < Token.Length && !m_bDontDoUpdates)
				{
					UpdateTransaction();
				}
				dataFramesCountdown = dataFramesTillUpdate;
				dataDirty = false;
			}
			else 
			{
				dataFramesCountdown--;
			}
		}
	}
	
	public void SaveData()
	{
		if (PID == string.Empty)
			return;

		Debug.Log ("Saving Data... " + Application.persistentDataPath, "JALVANEXPlayer");

		//SAVE AS JSON OBJECT!
		String path = Application.persistentDataPath;
		String filename = path + "/" + PID + ".data";
		String filename_backup = filename + ".backup";
		
		try
		{
			JALVANEXAchievements.SaveOutAchievementData();

			if (File.Exists(  filename))
			{
				if( File.Exists( filename_backup ) )
				{
					File.Delete( filename_backup );
				}
				// Moving the current file aside before writing means a failed write can be rolled
				// back from the backup in the catch below. It also means the backup always holds
				// the save before this one.
				File.Move ( filename, filename_backup);
			}
			Directory.CreateDirectory( path );
			// File.OpenWrite does not truncate, so a shorter save leaves old bytes past the end;
			// the reader only consumes the two strings and ignores the tail.
			using( BinaryWriter sw = new BinaryWriter( File.OpenWrite(filename) ) ) {
				WritePlayerDataJSONSerialize( sw );
			}
		}
		catch
		{
			Debug.LogError("Failed to save player update to local save " + filename);
			// Rollback: drop the partial file and move the previous save back. If this also
			// throws, only the log remains and neither file may be complete.
			try
			{
				if( File.Exists (filename) )
				{
					File.Delete( filename );
				}
				if (File.Exists (filename_backup)) {
					File.Move (filename_backup, filename);
				}
			}
			catch
			{
				Debug.LogError("Failure restoring previous save.  Data loss likely :(");
			}
		}


	}

	//OLD METHOD, AVAILABLE ONLY FOR REFERENCE
	void WritePlayerDataSelfSerialize( BinaryWriter sw ) {
		/*
		 * Data Format
		 * 	<#properties : uint32>
		 * 	[<key : string><value : string><is dirty : int32>]
		 * 	<checksum : string>
		 */
		string checksum = sgkey;
		
		// The count excludes "extra", which is written as its own section. This assumes the
		// dictionary always contains "extra".
		uint entries = (uint)( PlayerData.AsDictionary ().Count - 1 );
		
		sw.Write( entries );
		
		foreach( KeyValuePair<string, KapiNode> kv in PlayerData.AsDictionary () ) {
			
			if( "extra" == kv.Key ) {
				continue;
			}
			
			// handle null specially
			if( null == kv.Value ) {
				Debug.LogWarning( "WARN: key " + kv.Key + " is null" );
				sw.Write( kv.Key );
				sw.Write( string.Empty );
				sw.Write( 0 );
			} else {
				string key = kv.Key;
				string value = kv.Value.AsString();
				
				sw.Write( key );
				sw.Write( value );
				sw.Write( kv.Value.Dirty ? 1 : 0 );
				
				checksum += key + value + ( kv.Value.Dirty ? "1" : "0" );
			}
		}

		entries = (uint)PlayerData["extra"].AsDictionary().Count;

		sw.Write( entries );

		foreach( KeyValuePair<string, KapiNode> kv in PlayerData["extra"].AsDictionary () ) {

			// handle null specially
			if( null == kv.Value ) {
				Debug.LogWarning( "WARN: extras key " + kv.Key + " is null" );
				sw.Write( kv.Key );
				sw.Write( string.Empty );
				sw.Write( (byte)0 );
			} else {
				string key = kv.Key;
				string value = kv.Value.AsString();
				
				sw.Write( key );
				sw.Write( value );
				sw.Write( kv.Value.Dirty ? 1 : 0 );
				
				checksum += key + value + ( kv.Value.Dirty ? "1" : "0" );
			}
		}
		
		string checksumHash = JALVANEXCrypt.SHASum( checksum );
		
		sw.Write( checksumHash );
	}

	/// <summary>
	/// Save file is two BinaryWriter length-prefixed strings: the JSON of PlayerData, then the
	/// SHASum of sgkey followed by that JSON. ReadPlayerDataJSONDeserialize must rebuild the same
	/// salted string in the same order or every load fails validation.
	/// </summary>
	void WritePlayerDataJSONSerialize( BinaryWriter sw ) {
		string checksum = sgkey;
		string JSONString = JALVANEX_MiniJSON.Json.Serialize ( PlayerData.AsGenericDictionary() );
		sw.Write (JSONString);
		checksum += JSONString;
		
		string checksumHash = JALVANEXCrypt.SHASum (checksum);
		sw.Write (checksumHash);
	}

	void SaveComplete(int result)
	{
		AutoCreatedSingleton<JALVANEXMetroBridge>.Instance.ShowStatusRing (false);
	}

	private void LoadData(string pid, bool bUseBackup, System.Action OnLoadComplete)
	{
		KapiNode data = EmptyData();
		
		String path = Application.persistentDataPath;
		String filename = path + "/" + pid + ".data";
		String filename_backup = filename + ".backup";
		if (bUseBackup) {
			Debug.Log ("Trying backup file");
			// Copying instead of moving keeps the backup in place, so a bad backup does not
			// destroy the only copy. A missing backup leaves the main file to be read as is.
			if( File.Exists( filename_backup ) )
				File.Copy( filename_backup, filename, true );	//bugfix L-134415 copies too repsect creation date

		}
        Debug.Log("Loading data for id " + pid);

		try
		{
			JALVANEXAchievements.ResetAchievements();

			using( BinaryReader sr = new BinaryReader( File.OpenRead( filename ) ) ) {
				// A checksum or JSON shape failure yields empty data without trying the backup;
				// only exceptions trigger the backup retry.
				if (!ReadPlayerDataJSONDeserialize (sr, ref data))
				{
					// shaSum invalid!
					Debug.LogError( "validity check failed on saved game");
					data = EmptyData();
				}
			}
		}
		catch
		{
			Debug.LogError("Failed to load " + filename);
			data = EmptyData();
			if(!bUseBackup)
			{
				LoadData( pid, true, OnLoadComplete);
				return;
			}

		}
		
		// Assigning through the property clears the cached extra node and fires OnPlayerChanged
		// unless m_bDontNotifyChange is set.
		PlayerData = data;
		if (OnLoadComplete != null)
			OnLoadComplete ();
	}

	bool ReadPlayerDataSelfDeserialize( BinaryReader sr, ref KapiNode data )
	{
		/*
		 * Data Format
		 * 	<#properties : uint32>
		 * 	[<key : string><value : string><is dirty : int32>]
		 * 	<checksum : string>
		 */
		
		string checksum = sgkey;
		
		uint entries = sr.ReadUInt32();		
		for( uint i = 0; i < entries; ++i ) {
			string key = sr.ReadString();
			string value = sr.ReadString();
			int isDirty = sr.ReadInt32();
			
			data[key].SetValue( value );
			data[key].Dirty = ( isDirty == 1 );
			checksum += key + value + isDirty.ToString();
		}
		
		entries = sr.ReadUInt32();
		for( uint i = 0; i < entries; ++i ) {
			string key = sr.ReadString();
			string value = sr.ReadString();
			int isDirty = sr.ReadInt32();
			
			data["extra"][key].SetValue( value );
			data["extra"][key].Dirty = ( isDirty == 1 );
			checksum += key + value + isDirty.ToString();
		}

		string checksumHash = JALVANEXCrypt.SHASum( checksum );

		string providedChecksum = sr.ReadString();
		
		return providedChecksum == checksumHash;
	}

	bool ReadPlayerDataJSONDeserialize( BinaryReader sr, ref KapiNode node )
	{
		string checksum = sgkey;
		string readInJSONString = sr.ReadString ();
		checksum += readInJSONString;
		string checksumHash = JALVANEXCrypt.SHASum( checksum );
		
		string providedChecksum = sr.ReadString();

		if (providedChecksum != checksumHash)
		{
			return false;
		}

		System.Object o = JALVANEX_MiniJSON.Json.Deserialize(readInJSONString);
		if (!(o is Dictionary<string, object>))
		{
			return false;
		}

		node = KapiNode.CreateFromGenericDictionary( o as Dictionary<string, object> );
		return true;
	}

	public static void DeleteData(String pid, bool bBackupToo)
	{
		
		String path = Application.persistentDataPath;
		String current = path + "/" + pid + ".data";
		String backup = current + ".backup";

        Debug.Log("Deleting data for id " + pid);

		try
		{
			if (File.Exists(current))
				File.Delete(current);

			if (bBackupToo && File.Exists(backup))
				File.Delete(backup);
		}
		catch
		{
			Debug.LogError("Failed to remove data for id " + pid);
		}
	}

	private KapiNode EmptyData() {
		KapiNode data = new KapiNode();
		
		data.SetValue( new Dictionary<string, KapiNode>() );
		data[ "extra" ].SetValue( new Dictionary<string, KapiNode>() );
		// The container starts clean so an untouched empty profile does not count as changed.
		data["extra"].Dirty = false;
		
		return data;
	}
	
	private Dictionary<string, string> ParseDataLine( string line,
	                                                 string delim1,
	                                                 string delim2 ) {
		Dictionary<string, string> result = new Dictionary<string, string>();
		
		string[] splitLine = line.Split( delim1.ToCharArray() );
		foreach( string chunk in splitLine ) {
			string[] keyAndValue = chunk.Split( delim2.ToCharArray() );
			
			if( 2 == keyAndValue.Length ) {
				result[ keyAndValue[0] ] = keyAndValue[ 1 ];
			}
		}
		
		return result;
	}
}
