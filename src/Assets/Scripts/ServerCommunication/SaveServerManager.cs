/*
 * Persists every registered component's binary state as base64 strings in one dictionary keyed by
 * ID, and syncs that dictionary with the server. On login it fetches the server save and picks
 * either that copy or the copy kept through SaveGameManager, by device, time and user ID. It then
 * flushes the registrations queued before loading, and each one reads its blob or falls back to
 * its reset callback. Saves are pushed to ServerController's queue every 300 seconds, on focus
 * loss and on quit, unless logged out or leaving a visited park. In visit mode, components that do
 * not keep the user's save read and write another player's dictionary instead.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using DRAVATRO.MiniJSON;
using DravatroSerialization;
using IO.Swagger.Api;
using IO.Swagger.Client;
using IO.Swagger.Model;
using UnityEngine;

public class SaveServerManager : Singleton<SaveServerManager>
{
	void Start()
	{
		// Subscribing here lets LoggedIn queue the server fetch; LoggedOut blocks uploads.
		LoginManager.m_LoggedIn += LoggedIn;
		LoginManager.m_LoggedOut += LoggedOut;

		// This manager's own SaveGame/LoadGame keep a string copy of m_UserSave on the device,
		// which LoadGame_Callback compares against the server save.
		Singleton<SaveGameManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);

		Singleton<Gameflow>.Instance.RegisterCallbackAnyState(ChangeScene);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		LoginManager.m_LoggedIn -= LoggedIn;
		LoginManager.m_LoggedOut -= LoggedOut;

		Singleton<Gameflow>.Instance.UnregisterCallbackAnyState(ChangeScene);
	}

	void ChangeScene(Gameflow.GameState i_State, Gameflow.CallbackType i_Type)
	{
		if(i_State == Gameflow.GameState.Park)
		{
			// Leaving Park for Park while visiting sets the flag that blocks SendSaveToServer
			// until the next Park Enter clears it.
			if(i_Type == Gameflow.CallbackType.Exit && Singleton<Gameflow>.Instance.NextState == Gameflow.GameState.Park && m_CurrentMode == DataType.Visit)
			{
				m_ExitingVistingPark = true;
			}

			if(i_Type == Gameflow.CallbackType.Enter)
			{
				m_ExitingVistingPark = false;
			}
		}
	}

	void Update()
	{
		// m_Timer starts at 0, so the first Update already tries a send. SendSaveToServer rearms
		// the timer to 300 s whether or not it uploaded.
		m_Timer -= Time.deltaTime;
		if(m_Timer <= 0)
		{
			SendSaveToServer();
		}
	}

	void OnApplicationFocus( bool i_Focus )
	{
		if(!i_Focus)
		{
			SendSaveToServer();
		}
	}

	void OnApplicationQuit()
	{
		SendSaveToServer();
	}

	public void Register(string i_ID, Action<BinaryReader> i_Load, Action<BinaryWriter> i_Save, Action i_Reset, SwitchReaction i_SwitchReaction)
	{
		// Dots become underscores here, in Unregister and in SaveSpecific, so all three use the
		// same key; for example "Park.Data" becomes "Park_Data".
		i_ID = i_ID.Replace(".", "_");

		// Before the server save is loaded, registrations wait in m_ToRegister and a repeated ID
		// is ignored, so the first one wins. Afterwards the component is registered and its data
		// read at once.
		if(m_GameLoaded)
		{
			Register(i_ID, new Registered(i_ID, i_Load, i_Save, i_Reset, i_SwitchReaction));
		}
		else if(!m_ToRegister.ContainsKey(i_ID))
		{
			m_ToRegister.Add(i_ID, new Registered(i_ID, i_Load, i_Save, i_Reset, i_SwitchReaction));
		}
	}

	public void Unregister(string i_ID)
	{
		i_ID = i_ID.Replace(".", "_");

		// Only entries already in m_RegisteredSaves are removed; an entry still waiting in
		// m_ToRegister stays.
		if(m_RegisteredSaves.ContainsKey(i_ID))
		{
			m_RegisteredSaves.Remove(i_ID);
		}
	}

	public string WriteSpecificData(Action<BinaryWriter> i_Writer)
	{
		// An empty ID gives a blob with the usual header and checksum that no registration owns;
		// ReadSpecificData decodes it the same way.
		return WriteSaveGame(string.Empty, i_Writer);
	}

	public bool ReadSpecificData(Action<BinaryReader> i_Reader, string i_Data)
	{
		return ReadSaveGame(string.Empty, i_Reader, i_Data);
	}

	public void SaveAll()
	{
		// Each component writes into the dictionary GetData picks for it. SaveAllData then runs
		// this manager's SaveGame, which copies m_UserSave into the local save.
		foreach(var data in m_RegisteredSaves)
		{
			WriteData(data.Value);
		}

		Singleton<SaveGameManager>.Instance.SaveAllData();
	}

	public void SaveSpecific(string id)
	{
		foreach(var data in m_RegisteredSaves)
		{
			if(id.Replace(".", "_") == data.Key)
			{
				WriteData(data.Value);
				break;
			}
		}
		
		Singleton<SaveGameManager>.Instance.SaveAllData();
	}
	
	public void SendSaveToServer()
	{
		// Uploads need a login, no exit from a visited park in progress, and a successful server
		// load since the last logout.
		if(Singleton<LoginManager>.Instance.m_IsLoggedIn && !m_ExitingVistingPark && !m_DontSave)
		{
			// The date is stored as a tick string; LoadGame_Callback compares it with the local
			// copy's ticks.
			m_UserSave[SAVE_DATE] = ServerTime.UtcNow.Ticks.ToString();
			m_UserSave[LAST_DEVICE] = ServerRequestManager.GetSafeDeviceID();

			// SaveAll must run before gameData is assigned, so the uploaded dictionary holds fresh
			// blobs.
			SaveAll();

			m_SaveGameState.version = m_FileVersion;
			m_SaveGameState.gameData = m_UserSave;

			Singleton<ServerController>.Instance.Add_SendSaveGame(m_SaveGameState);
		}

		m_Timer = m_ServerWaitTime;
	}

	public void RestorePersonalSave()
	{
		// Unlike ReturnToPlayer, this also reloads every ReloadSave component from the user
		// dictionary.
		m_VisitSave = null;
		m_CurrentMode = DataType.User;

		foreach(var reg in m_RegisteredSaves)
		{
			if(reg.Value.m_SwitchReaction == SwitchReaction.ReloadSave)
			{
				ReadData(reg.Value);
			}
		}
	}

	public void ReturnToPlayer()
	{
		m_VisitSave = null;
		m_CurrentMode = DataType.User;
	}

	public void SwitchSave(Dictionary<string, object> i_NewSave)
	{
		// The current state is written out before the switch, so no unsaved changes are lost.
		SaveAll();

		m_CurrentMode = DataType.Visit;
		m_VisitSave = i_NewSave;

		// Only ReloadSave components are reread. WillReloadItself components also use the visit
		// dictionary from now on, but this manager does not reload them.
		foreach(var reg in m_RegisteredSaves)
		{
			if(reg.Value.m_SwitchReaction == SwitchReaction.ReloadSave)
			{
				ReadData(reg.Value);
			}
		}
	}

	public DataType GetCurrentMode()
	{
		return m_CurrentMode;
	}

	public Dictionary<string, object> GetUserData()
	{
		return m_UserSave;
	}

	Dictionary<string, object> GetData(bool i_UseVisit)
	{
		// In User mode every caller gets m_UserSave. In Visit mode useVisit chooses between
		// m_VisitSave and m_UserSave.
		switch(m_CurrentMode)
		{
			case DataType.User:
				return m_UserSave;
			case DataType.Visit:
				if (i_UseVisit)
					return m_VisitSave;
				else
					return m_UserSave;
			default:
				return null;
		}	
	}

	public int GetCurrentFileVersion()
	{
		return m_CurrentFileVersion;
	}
	
	void LoggedIn()
	{
		// The guard means repeated LoggedIn events queue one fetch until LoggedOut clears it.
		if(!m_LoggedIn)
		{
			m_LoggedIn = true;

			ServerLoadingWindow.NextStep();
			Singleton<ServerController>.Instance.Add_ReceiveSaveGame(LoadGame_Callback);
		}
	}

	void LoggedOut()
	{
		m_LoggedIn = false;
		// Uploads stay blocked until LoadGame_Callback gets a successful load.
		m_DontSave = true;
	}

	void LoadGame_Callback(bool i_Success, LoadGameState i_GameState)
	{
		if(i_Success)
		{
			m_DontSave = false;

			if(i_GameState.version != null)
			{
				// The server version is clamped to at least 1, so 0 becomes 1. A missing version
				// takes m_FileVersion.
				m_CurrentFileVersion = (int)i_GameState.version;
				if(m_CurrentFileVersion < 1)
				{
					m_CurrentFileVersion = 1;
				}
			}
			else
			{
				m_CurrentFileVersion = m_FileVersion;
			}

            bool bFileContainsSaveDate = i_GameState.gameData.ContainsKey(SAVE_DATE);

			m_LoadGameState = i_GameState;

            // The local copy wins only when the server's last device is this device, the server
            // save is older than the local one, and the stored user ID matches the server's.
            // Example: server ticks 100, local ticks 200, same device and user: local wins.
            if (bFileContainsSaveDate && m_LocalSave.ContainsKey(SAVE_DATE))
            {
				// Both dates are tick strings; Json.Deserialize parses them to numbers before they
				// become DateTime values.
				object loadedServerSaveDate = Json.Deserialize((string)i_GameState.gameData[SAVE_DATE]);
				DateTime serverSaveTime = new DateTime(loadedServerSaveDate.ResultToLong());

				object loadedLocalSaveDate = Json.Deserialize(m_LocalSave[SAVE_DATE]);
				DateTime localSaveTime = new DateTime(loadedLocalSaveDate.ResultToLong());

				// A server save with no LAST_DEVICE counts as written by this device, so it cannot
				// block the local copy by itself.
				string lastDevice = ServerRequestManager.GetSafeDeviceID();
				if(i_GameState.gameData.ContainsKey(LAST_DEVICE))
				{
					lastDevice = i_GameState.gameData[LAST_DEVICE].ResultToString();
				}

				if(lastDevice == ServerRequestManager.GetSafeDeviceID() && serverSaveTime < localSaveTime && m_LocalUserID == m_LoadGameState.userId)
				{
					// The local strings are copied into the existing m_UserSave object rather than
					// replacing it.
					m_UserSave.Clear();
					foreach(var v in m_LocalSave)
					{
						m_UserSave.Add(v.Key, v.Value);
					}
				}
				else
				{
					m_UserSave = i_GameState.gameData;
				}
			}
			else
			{
				m_UserSave = i_GameState.gameData;
			}

			// Queued registrations are read only now, once the chosen dictionary is in place.
			foreach(var v in m_ToRegister)
			{
				Register(v.Key, v.Value);
			}

			m_GameLoaded = true;
		}
		else
		{
			// On failure, registrations keep queueing and m_DontSave stays as it was.
			m_GameLoaded = false;
		}

		ServerLoadingWindow.Finish();
	}

	void Register(string i_ID, Registered i_Registered)
	{
		// For a duplicate ID the first entry is kept, but its data is read again.
		if(!m_RegisteredSaves.ContainsKey(i_ID))
		{
			m_RegisteredSaves.Add(i_ID, i_Registered);
		}

		ReadData(m_RegisteredSaves[i_ID]);
	}

	void ReadData(Registered i_GameData)
	{
		string id = i_GameData.m_ID;
		// KeepsSave components always use the user dictionary; the others follow the current mode.
		bool useVisit = i_GameData.m_SwitchReaction != SwitchReaction.KeepsSave;

		// The order matters: ReadSaveGame indexes the dictionary, so the key check comes first. A
		// missing key, an empty value, or a failed decode or checksum resets the component and
		// writes its defaults back.
		if(!GetData(useVisit).ContainsKey(id) || GetData(useVisit)[id].ResultToString() == string.Empty || !ReadSaveGame(i_GameData))
		{
			ResetSaveGame(i_GameData);
		}
	}

	void WriteData(Registered i_GameData)
	{
		string content = WriteSaveGame(i_GameData);
		bool useVisit = i_GameData.m_SwitchReaction != SwitchReaction.KeepsSave;
		// Stores null if writing threw.
		GetData(useVisit)[i_GameData.m_ID] = content;
	}

	void ResetSaveGame(Registered i_GameData)
	{
		i_GameData.m_Reset.Invoke();
		
		WriteData(i_GameData);
	}

	string WriteSaveGame(Registered i_GameData)
	{
		return WriteSaveGame(i_GameData.m_ID, i_GameData.m_Save);
	}

	/// <summary>
	/// The blob holds: magic UInt32, checksum string, header version, ID, device ID, then the
	/// caller's payload. The MD5 covers everything from the header version to the end.
	/// </summary>
	string WriteSaveGame(string i_ID, Action<BinaryWriter> i_Writer)
	{
		string toRet = null;

		try
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					const UInt32 LEVEE_SAVE_MAGIC	= 0xDEADBEEF;

					DravatroSerializer<UInt32>.Write(writer, LEVEE_SAVE_MAGIC);

					//- MD5 (da calcolare successivamente)
					long md5Pos	= writer.BaseStream.Position;
					DravatroSerializer<string>.Write(writer, m_NullChecksum);

					// Offset valido per recuperere il checksum
					long headerPos	= writer.BaseStream.Position;
					// Effettua la scrittura dell'header
					DravatroSerializer<int>.Write(writer, m_HeaderVersion);
					DravatroSerializer<string>.Write(writer, i_ID);
					DravatroSerializer<string>.Write(writer, ServerRequestManager.GetSafeDeviceID());

					i_Writer(writer);	

					// Calcola il checksum subito dopo l'header
					string md5Sum = GetMD5HashFromFile(stream.GetBuffer(), headerPos, stream.Length - headerPos);

					// Scrive nuovamente l'MD5 calcolato
					stream.Seek(md5Pos, SeekOrigin.Begin);
					// The checksum slot is rewritten in place after hashing; ToArray then copies
					// the whole stream.
					DravatroSerializer<string>.Write(writer, md5Sum);
					stream.Seek(0, SeekOrigin.Begin);

					toRet = Convert.ToBase64String(stream.ToArray());
				}
			}
		}
		catch(Exception)
		{
			toRet = null;
		}

		return toRet;
	}

	bool ReadSaveGame(Registered i_GameData)
	{
		bool useVisit = i_GameData.m_SwitchReaction != SwitchReaction.KeepsSave;
		string data = GetData(useVisit)[i_GameData.m_ID].ResultToString();

		return ReadSaveGame(i_GameData.m_ID, i_GameData.m_Load, data);
	}

	bool ReadSaveGame(string i_ID, Action<BinaryReader> i_Reader, string i_SaveContent)
	{
		try
		{
			// Spaces are turned back into '+', so a payload whose plus signs became spaces still
			// decodes.
			i_SaveContent = i_SaveContent.Replace(' ', '+');
			byte[] encodedDataAsBytes = System.Convert.FromBase64String(i_SaveContent);
			MemoryStream stream = new MemoryStream(encodedDataAsBytes);
			using (BinaryReader reader	= new BinaryReader(stream))
			{
				string deviceId		= string.Empty;
				string actualUser	= string.Empty;
                string checksum		= string.Empty;
				int headerVersion	= 0;

				UInt32 readMagic	= 0;
				DravatroSerializer<UInt32>.Read(reader, ref readMagic);
				// If the magic matches, the MD5 of the bytes after the checksum must match, or
				// false is returned before i_Reader runs. Otherwise the data is read as the older
				// layout: rewind, then two strings and no checksum.
				bool newHeader		= (readMagic == 0xDEADBEEF);

				// Magicword OK: E' un salvataggio a norma.
				if(newHeader == true)
				{
					DravatroSerializer<string>.Read(reader, ref checksum);
					long currPos	= reader.BaseStream.Position;

					// Compara il checksum con il vero file
					string md5Sum = GetMD5HashFromFile(encodedDataAsBytes, currPos, stream.Length - currPos);
					if(checksum != md5Sum) return false;

					DravatroSerializer<int>.Read(reader, ref headerVersion);
					DravatroSerializer<string>.Read(reader, ref deviceId);
					// The third header string is the ID written by WriteSaveGame; all header
					// fields are read and then ignored.
					DravatroSerializer<string>.Read(reader, ref actualUser);
				}
				// Compatibilità con i vecchi Salvataggi
				else 
				{
					reader.BaseStream.Position = 0;
					DravatroSerializer<string>.Read(reader, ref deviceId);
					DravatroSerializer<string>.Read(reader, ref actualUser);
				}

				// The reader sits just past the header, where the payload starts. Any exception,
				// including from the callback, yields false.
				i_Reader(reader);
			}
		}
		catch(Exception)
		{
			return false;
		}
		
		return true;
	}

	void ResetData()
	{

	}

	void SaveGame(BinaryWriter ao_OutputStream)
	{
		// The (string) cast throws if m_UserSave holds a value that is not a string.
		m_LocalSave.Clear();
		foreach(var v in m_UserSave)
		{
			m_LocalSave.Add(v.Key, (string)v.Value);
		}
		
		// Remove sender device id and set save date if player logged in
		if(Singleton<LoginManager>.Instance.m_IsLoggedIn && !m_DontSave)
		{
			m_LocalSave[LAST_DEVICE] = ServerRequestManager.GetSafeDeviceID();
		}
		else
		{
			m_LocalSave[LAST_DEVICE] = string.Empty;
		}
		// Every local save refreshes the date that LoadGame_Callback weighs against the server's.
		m_LocalSave[SAVE_DATE]		= ServerTime.UtcNow.Ticks.ToString();

		DravatroSerializer<Dictionary<string,string>, string, string>.Write(ao_OutputStream, m_LocalSave);

		// The user ID comes from the last server load, or is empty if there was none.
		// LoadGame_Callback checks it against the next server userId.
		m_LocalUserID = m_LoadGameState != null && m_LoadGameState.userId != null ? m_LoadGameState.userId : string.Empty;
		DravatroSerializer<string>.Write(ao_OutputStream, m_LocalUserID);
	}

	void LoadGame(BinaryReader ao_InputStream)
	{
		// Reads in the same order SaveGame writes.
		DravatroSerializer<Dictionary<string,string>, string, string>.Read(ao_InputStream, ref m_LocalSave);

		DravatroSerializer<string>.Read(ao_InputStream, ref m_LocalUserID);
	}

	public string GetMD5HashFromFile(byte[] i_Buffer, long i_StartOffset, long i_size)
	{
		// Gives lowercase hex, two characters per byte, so 32 characters. Offset and size are cast
		// to int.
		MD5 md5 = new MD5CryptoServiceProvider();
		StringBuilder sb = new StringBuilder();

		byte[] retVal = md5.ComputeHash(i_Buffer, (int)i_StartOffset, (int)i_size);

		for (int i = 0; i < retVal.Length; i++)
		{
			sb.Append(retVal[i].ToString("x2"));
		}

		return sb.ToString();
	}

    /// <summary>
    /// Holds one component's ID, callbacks and switch behaviour; ReadData and WriteData invoke the
    /// callbacks.
    /// </summary>
    public class Registered
	{
        public string m_ID;
        public SwitchReaction m_SwitchReaction;
		public Action<BinaryReader> m_Load;
		public Action<BinaryWriter> m_Save;
		public Action m_Reset;

		public Registered(string i_ID, Action<BinaryReader> i_Load, Action<BinaryWriter> i_Save, Action i_Reset, SwitchReaction i_SwitchReaction)
		{
			m_ID = i_ID;
			m_Load = i_Load;
			m_Save = i_Save;
			m_Reset = i_Reset;
			m_SwitchReaction = i_SwitchReaction;
		}
	}

	/// <summary>
	/// Decides which dictionary a component uses in visit mode and whether SwitchSave and
	/// RestorePersonalSave reload it.
	/// </summary>
	public enum SwitchReaction
	{
        KeepsSave,
        ReloadSave,
        WillReloadItself,
	}
	
	public enum DataType
	{
        User,
        Visit,
	}
	
	private const string SAVE_DATE = "sent_save";
    private const string LAST_DEVICE = "last_device";
    
    public int m_FileVersion = 1;
	public LoadGameState m_LoadGameState = new LoadGameState();
	public SaveGameState m_SaveGameState = new SaveGameState();

	const float m_ServerWaitTime = 300;
	bool m_LoggedIn = false;
	/// <summary>
	/// Starts true, so nothing uploads before the first successful server load.
	/// </summary>
	bool m_DontSave = true;
	bool m_GameLoaded = false;
	bool m_ExitingVistingPark = false;
	float m_Timer = 0;
    
	string m_LocalUserID = null;
    int m_CurrentFileVersion = 1;
    int m_HeaderVersion = 1;
    /// <summary>
    /// The checksum slot holds this until WriteSaveGame overwrites it with the computed MD5.
    /// </summary>
    string m_NullChecksum = "12345678901234567890123456789012";
	Dictionary<string, Registered> m_RegisteredSaves = new Dictionary<string, Registered>();
	Dictionary<string, Registered> m_ToRegister = new Dictionary<string, Registered>();
	Dictionary<string, object> m_UserSave = new Dictionary<string, object>();
	Dictionary<string, object> m_VisitSave = new Dictionary<string, object>();
	Dictionary<string, string> m_LocalSave = new Dictionary<string, string>();
	/// <summary>
	/// Defaults to User, the first enum value.
	/// </summary>
	DataType m_CurrentMode;
}
