/*
 * Bridges the game to native device features through a static Java class: rating prompts, mute
 * detection, media pickers, image fetch and save, permissions and push-notification tokens. Each
 * public request stores its callback, sets one shared busy flag and calls a native wrapper. The
 * native side answers later through the private message handlers, which parse the reply, clear the
 * flag, invoke the callback once and drop it. Only one request can be pending at a time. Push
 * tokens are confirmed through a server request, and both tokens are persisted through the
 * save-game manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoreFunctionalities : Singleton<CoreFunctionalities>
{
	public delegate void RateAppCallback(bool ab_Result);
	public delegate void MuteCallback(bool ab_Muted);
	public delegate void PickerCallback(bool ab_Success, string ao_Data);
	public delegate void MultiPickerCallback(bool ab_Success, string[] ao_URLList);
	public delegate void ImgFetchCallback( bool ab_Success, string ao_ImageFilename, string ao_OriginalFilename, int ai_Orientation);
	public delegate void SaveImgCallback(bool ab_Success, string ao_Error);
	public delegate void RequestPermissionCallback(string ao_Permission, bool ab_Granted);
	
	
	/// <summary>
	/// Server address for push token registration, read in Start; when it is empty, tokens are
	/// never sent.
	/// </summary>
	string m_PushNotifTokenServer = string.Empty;

	/// <summary>
	/// Pending callbacks, one per request kind; each is cleared after it fires or when the native
	/// call refuses to start.
	/// </summary>
	RateAppCallback m_RateAppCallback	= null;
	MuteCallback m_MuteStateCallback	= null;
	PickerCallback m_PickerCallback		= null;
	MultiPickerCallback m_MultiPickerCallback = null;
	ImgFetchCallback m_ImgFetchCallback = null;
	SaveImgCallback m_SaveImgCallback = null;
	RequestPermissionCallback mo_PermissionCallback = null;

	/// <summary>
	/// One busy flag shared by every request kind, so a pending picker also blocks a rate prompt or
	/// a mute query until its handler runs.
	/// </summary>
	bool m_WaitingOperation				= false;

	/// <summary>
	/// Token last confirmed by the server; a newly registered token equal to it is not sent again.
	/// </summary>
	string m_CurrentPushNotificationToken;
	/// <summary>
	/// Token sent to the server and awaiting a success result, which promotes it to the current
	/// token.
	/// </summary>
	string m_ConfirmingPushNotificationToken;
	
	/// <summary>
	/// Lazily created Java class handle; every native wrapper calls InitJava first.
	/// </summary>
	AndroidJavaClass m_AndroidClass = null;

	/// <summary>
	/// Clears both tokens before base setup, marks the singleton to survive scene loads, then
	/// passes this GameObject's name to the native init.
	/// </summary>
	public override void Awake()
	{
		m_CurrentPushNotificationToken = string.Empty;
		m_ConfirmingPushNotificationToken = string.Empty;
		m_DontDestroyOnLoad = true;
		base.Awake();
		CoreFunctionalities_Init(name);
	}

	/// <summary>
	/// An empty setting leaves its flag false; otherwise bool.Parse accepts only true or false,
	/// ignoring case, and throws on other text. Save, load and reset hooks are registered under
	/// this type's name.
	/// </summary>
	public void Start()
	{
		string lo_Alerts;
		lo_Alerts = PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities","PushNotif_Alerts");

		string lo_Sounds;
		lo_Sounds = PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities","PushNotif_Sounds");

		string lo_Badges;
		lo_Badges = PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities","PushNotif_Badges");

		m_PushNotifTokenServer = PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities","PushNotif_Server");

		bool lb_Alerts = false;
		bool lb_Sounds = false;
		bool lb_Badges = false;

		if (!string.IsNullOrEmpty(lo_Alerts))
		{
			lb_Alerts = bool.Parse(lo_Alerts);
		}

		if (!string.IsNullOrEmpty(lo_Sounds))
		{
			lb_Sounds = bool.Parse(lo_Sounds);
		}

		if (!string.IsNullOrEmpty(lo_Badges))
		{
			lb_Badges = bool.Parse(lo_Badges);
		}

		CoreFunctionalities_EnablePushNotification(lb_Alerts, lb_Sounds, lb_Badges);

		Singleton<SaveGameManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
	}

	/// <summary>
	/// The confirming token is read only if bytes remain, so a stream holding just one string still
	/// loads.
	/// </summary>
	private void LoadGame(System.IO.BinaryReader ao_InputStream)
	{
		DravatroSerialization.DravatroSerializer<string>.Read(ao_InputStream, ref m_CurrentPushNotificationToken); 
		if(ao_InputStream.BaseStream.Position < ao_InputStream.BaseStream.Length)
		{
			DravatroSerialization.DravatroSerializer<string>.Read(ao_InputStream, ref m_ConfirmingPushNotificationToken);
		}
	}

	/// <summary>
	/// Writes both tokens in the order LoadGame reads them.
	/// </summary>
	private void SaveGame(System.IO.BinaryWriter ao_OutputStream)
	{
		DravatroSerialization.DravatroSerializer<string>.Write(ao_OutputStream, m_CurrentPushNotificationToken);
		DravatroSerialization.DravatroSerializer<string>.Write(ao_OutputStream, m_ConfirmingPushNotificationToken);
	}

	/// <summary>
	/// Emptying the confirmed token makes the next registered token differ from it, so it is sent
	/// again.
	/// </summary>
	private void ResetData()
	{
		m_CurrentPushNotificationToken = string.Empty;
	}

	/// <summary>
	/// Returns false and does nothing when the callback is null or a request is pending; otherwise
	/// the answer arrives later in RateThisAppResult.
	/// </summary>
	public bool ShowRateThisAppDialog(string ao_Title, string ao_Message, string ao_OKText, string ao_CancelText, RateAppCallback ao_Callback)
	{
		if (ao_Callback != null && !IsBusy())
		{
			m_RateAppCallback = ao_Callback;
			m_WaitingOperation = true;

			CoreFunctionalities_ShowRateThisApp(ao_Title, ao_Message, ao_OKText, ao_CancelText, ApplicationSettings.GetMarketID());
			return true;
		}

		return false;
	}

	/// <summary>
	/// Silently ignored when busy or given a null callback; the answer comes through Mute_State.
	/// </summary>
	public void DetectMuteSwitch(MuteCallback ao_MuteCallback)
	{
		if (ao_MuteCallback != null && !IsBusy())
		{
			m_MuteStateCallback = ao_MuteCallback;
			m_WaitingOperation = true;

			CoreFunctionalities_DetectMuteSwitch();
		}
	}

	/// <summary>
	/// The callback and busy flag are set before the native call so the reply handler finds them;
	/// if the native side cannot open the picker, both are rolled back and false is returned.
	/// </summary>
	public bool OpenMoviePicker(PickerCallback ao_Callback, float af_MaxLengthSeconds = -1.0f)
	{
		if (!IsBusy() && ao_Callback != null)
		{
			m_PickerCallback = ao_Callback;
			m_WaitingOperation = true;
	
			bool lb_Res = CoreFunctionalities_OpenMoviePicker(af_MaxLengthSeconds);
			if (!lb_Res)
			{
				m_PickerCallback = null;
				m_WaitingOperation = false;
				return false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Same set-then-roll-back pattern; the reply reaches PickedResult or PickerFailed through the
	/// shared picker callback.
	/// </summary>
	public bool OpenImagePicker(PickerCallback ao_Callback)
	{
		if (!IsBusy() && ao_Callback != null)
		{
			m_PickerCallback = ao_Callback;
			m_WaitingOperation = true;

			bool lb_Res = CoreFunctionalities_OpenImagePicker();
			if (!lb_Res)
			{
				m_PickerCallback = null;
				m_WaitingOperation = false;
				return false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// The JSON reply arrives in MultiPickerResult; the maximum count goes straight to native code.
	/// </summary>
	public bool OpenMultiImagePicker(MultiPickerCallback ao_Callback, int ai_MaxSelectCount = 100)
	{
		if (!IsBusy() && ao_Callback != null)
		{
			m_MultiPickerCallback = ao_Callback;
			m_WaitingOperation = true;

			bool lb_Res = CoreFunctionalities_OpenMultiImagePicker(ai_MaxSelectCount);
			if (!lb_Res)
			{
				m_MultiPickerCallback = null;
				m_WaitingOperation = false;
				return false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// The JSON reply arrives in ImageFetched.
	/// </summary>
	public bool FetchImage( string ao_ImgURL , ImgFetchCallback ao_Callback)
	{
		if (!IsBusy() && ao_Callback != null)
		{
			m_ImgFetchCallback = ao_Callback;
			m_WaitingOperation = true;

			bool lb_Res = CoreFunctionalitites_FetchImage(ao_ImgURL);
			if (!lb_Res)
			{
				m_WaitingOperation = false;
				m_ImgFetchCallback = null;
				return false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// The JSON reply arrives in SavedImageToAlbum.
	/// </summary>
	public bool SaveImageToAlbum( string ao_ImgFilename , SaveImgCallback ao_Callback)
	{
		if (!IsBusy() && ao_Callback != null)
		{
			m_SaveImgCallback = ao_Callback;
			m_WaitingOperation = true;

			bool lb_Res = CoreFunctionalitites_SaveImageToAlbum(ao_ImgFilename);
			if (!lb_Res)
			{
				m_WaitingOperation = false;
				m_SaveImgCallback = null;
				return false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// With the dialog off, the native result is returned at once, the callback is dropped and the
	/// busy flag is never set. With the dialog on, a true result keeps the request pending until
	/// Permission runs, and false drops the callback.
	/// </summary>
	public bool RequestPermission(string ao_Permission, RequestPermissionCallback ao_Callback, bool ab_OpenPermissionDialog = true)
	{
		if (!IsBusy() && ao_Callback != null)
		{
			mo_PermissionCallback = ao_Callback;

			bool lb_Res = CoreFunctionalitites_RequestPermission(ao_Permission, ab_OpenPermissionDialog);
			
			//No callback
			if (!ab_OpenPermissionDialog)
			{
				mo_PermissionCallback = null;
				return lb_Res;
			}
			else
			{
				if (lb_Res)
				{
					m_WaitingOperation = true;
					return true;
				}
				else
				{
					mo_PermissionCallback = null;
					return false;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// The profile flag is set only when the prompt really started, so not when busy or when the
	/// callback is null.
	/// </summary>
	public bool RateThisApp(RateAppCallback i_Callback)
	{
		string lo_Title = Singleton<LocalizationManager>.Instance.GetString(LocID.id_RateThisApp_Title);
		string lo_Message = Singleton<LocalizationManager>.Instance.GetString(LocID.id_RateThisApp_Message);
		string lo_Ok = Singleton<LocalizationManager>.Instance.GetString(LocID.id_RateThisApp_Ok);
		string lo_Cancel = Singleton<LocalizationManager>.Instance.GetString(LocID.id_RateThisApp_Cancel);

		if(Singleton<CoreFunctionalities>.Instance.ShowRateThisAppDialog(lo_Title, lo_Message, lo_Ok, lo_Cancel, i_Callback))
		{
			Singleton<ProfileManager>.Instance.m_RateAppPopupShown = true;
			return (true);
		}
		return (false);
	}

	private bool IsBusy()
	{
		return m_WaitingOperation;
	}

	//Message from objc/java
	private void RateThisAppResult(string ao_Result)
	{	
		// Only the exact string "YES" counts as acceptance; "yes" or anything else reports false.
		// The flag is cleared even without a callback.
		if (m_RateAppCallback != null)
		{
			m_RateAppCallback( ao_Result.Equals("YES") );
			m_RateAppCallback = null;
		}

		m_WaitingOperation = false;
	}

	private void DidRegisterPushNotification(string ao_Token)
	{
		// Strips spaces and angle brackets, so "<ab12 cd34>" becomes "ab12cd34" before the
		// comparison.
		ao_Token = ao_Token.Replace(" ", string.Empty);
		ao_Token = ao_Token.Replace("<", string.Empty);
		ao_Token = ao_Token.Replace(">", string.Empty);

		if (m_CurrentPushNotificationToken != ao_Token)
		{
			if(!string.IsNullOrEmpty(m_PushNotifTokenServer))//The xml adapt to the server or not
			{
				// Stored before sending so that PushNotifRequest can promote it on success.
				m_ConfirmingPushNotificationToken = ao_Token;
				
				Dictionary<string, object> lo_Obj = new Dictionary<string, object>();
				lo_Obj.Add("token", ao_Token);
				// Type 1 for iOS and 2 for Android; on other platforms the method returns without
				// sending, and the confirming token stays set.
				if (ApplicationSettings.GetPlatform() == ApplicationSettings.Platform.Platform_iOS)
				{
					lo_Obj.Add("type", 1);
				}
				else if(ApplicationSettings.GetPlatform() == ApplicationSettings.Platform.Platform_Android)
				{
					lo_Obj.Add("type", 2);
				}
				else
				{
					return;
				}

				// Posts the token and its type to the configured server, with PushNotifRequest as
				// the result handler.
				Singleton<ServerRequestManager>.Instance.SendRequest("pushnotiftoken",
				                                                                lo_Obj ,
				                                                                m_PushNotifTokenServer ,
				                                                                PushNotifRequest,
				                                                                false,
                                                                                true,
				                                                                true);
			}
		}
	}

	private void PushNotifRequest(int ai_ResultCode, Dictionary<string, object> ao_RequestData)
	{
		// On failure both tokens stay as they are, so the same token still differs from the
		// current one and is sent again at the next registration.
		if(ai_ResultCode == ServerRequestManager.SUCCESS)
		{
			m_CurrentPushNotificationToken = m_ConfirmingPushNotificationToken;
			m_ConfirmingPushNotificationToken = string.Empty;
		}
	}

	private void Mute_State(string ao_MuteState)
	{
		// The flag is cleared before the callback so the callback can start a new request; only
		// the exact text "true" means muted.
		m_WaitingOperation = false;
		if (m_MuteStateCallback != null)
		{
			m_MuteStateCallback( ao_MuteState == "true" );
			m_MuteStateCallback = null;
		}
	}

	/// <summary>
	/// Success reply for both image and movie pickers; the raw result string is passed as the data.
	/// </summary>
	private void PickedResult(string ao_Result)
	{
		m_WaitingOperation = false;
		if (m_PickerCallback != null)
		{
			m_PickerCallback( true , ao_Result);
			m_PickerCallback = null;
		}
	}

	/// <summary>
	/// Failure reply on the shared picker callback, with the error text in the data slot.
	/// </summary>
	private void PickerFailed(string ao_Error)
	{
		m_WaitingOperation = false;
		if (m_PickerCallback != null)
		{
			m_PickerCallback( false , ao_Error);
			m_PickerCallback = null;
		}
	}

	private void MultiPickerResult(string ao_JSONResult)
	{
		// When no callback is pending, the JSON is not parsed. A missing "result" gives false, a
		// missing "URLs" gives a null array, and each URL entry is cast to string.
		m_WaitingOperation = false;
		if (m_MultiPickerCallback != null)
		{
			Dictionary<string, object> lo_Dict = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(ao_JSONResult);

			bool lb_Result = false;
			string[] lo_URLs = null;

			if(lo_Dict.ContainsKey("result"))
			{
				lb_Result = lo_Dict["result"].ResultToBool();
			}

			if(lo_Dict.ContainsKey("URLs"))
			{
				List<object> lo_JSONURLs = lo_Dict["URLs"] as List<object>;
				lo_URLs = new string[lo_JSONURLs.Count];
				for(int li_Counter=0; li_Counter < lo_JSONURLs.Count; ++li_Counter)
				{
					lo_URLs[li_Counter] = (string)lo_JSONURLs[li_Counter];
				}
			}
  
			m_MultiPickerCallback( lb_Result , lo_URLs);
			m_MultiPickerCallback = null;

		}
	}

	private void ImageFetched(string ao_JSONResult)
	{
		m_WaitingOperation = false;
		if (m_ImgFetchCallback != null)
		{
			// Absent keys keep their defaults: false, empty file names and orientation 0.
			Dictionary<string, object> lo_Dict = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(ao_JSONResult);

			bool lb_Result = false;
			string lo_ToReturn = string.Empty;
			string lo_SourceFilename = string.Empty;
			int li_Orientation = 0;

			if(lo_Dict.ContainsKey("result"))
			{
				lb_Result = lo_Dict["result"].ResultToBool();
			}

			if(lo_Dict.ContainsKey("filename"))
			{
				lo_ToReturn = lo_Dict["filename"] as string;
			}

			if(lo_Dict.ContainsKey("srcfilename"))
			{
				lo_SourceFilename = lo_Dict["srcfilename"] as string;
			}

			if(lo_Dict.ContainsKey("orientation"))
			{
				li_Orientation = lo_Dict["orientation"].ResultToInt();
			}
  
			m_ImgFetchCallback( lb_Result , lo_ToReturn, lo_SourceFilename, li_Orientation);
			m_ImgFetchCallback = null;

		}
	}

	private void SavedImageToAlbum(string ao_JSONResult)
	{
		m_WaitingOperation = false;
		if (m_SaveImgCallback != null)
		{
			Dictionary<string, object> lo_Dict = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(ao_JSONResult);

			bool lb_Result = false;
			// Placeholder used when the reply has no reason; any success replaces the message with
			// an empty string, so callers see text only on failure.
			string lo_ErrorMessage = "Malformed reason";

			if(lo_Dict.ContainsKey("result"))
			{
				lb_Result = lo_Dict["result"].ResultToBool();
			}

			if(lo_Dict.ContainsKey("reason"))
			{
				lo_ErrorMessage = lo_Dict["reason"] as string;
			}

			if(lb_Result)
				lo_ErrorMessage = string.Empty;

			m_SaveImgCallback( lb_Result, lo_ErrorMessage);
			m_SaveImgCallback = null;

		}
	}

	private void Permission(string ao_ResultJSON)
	{
		m_WaitingOperation = false;

		if (mo_PermissionCallback != null)
		{
			// Reads "name" and "granted" from the reply and forwards them to the callback.
			Dictionary<string, object> lo_Dict = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(ao_ResultJSON);

			string lo_Permission = lo_Dict["name"].ResultToString();
			bool lb_Granted = lo_Dict["granted"].ResultToBool();

			mo_PermissionCallback(lo_Permission, lb_Granted);
			mo_PermissionCallback = null;
		}
	}

	private void InitJava()
	{
		// Created once; later wrappers reuse the same handle.
		if (m_AndroidClass == null)
		{
			m_AndroidClass = new AndroidJavaClass("com.galdavo.CoreFunctionalities");
		}
	}

	/// <summary>
	/// Runs from Awake, so the Java class is loaded and told this object's name before any request.
	/// </summary>
	private void CoreFunctionalities_Init(string ao_ObjectName)
	{
		InitJava();
		m_AndroidClass.CallStatic("CoreFunctionalities_Init", ao_ObjectName);
	}
	
	private void CoreFunctionalities_ShowRateThisApp(string ao_Title, string ao_Message, string ao_OKText, string ao_CancelText, string ao_AppID)
	{
		InitJava();
		m_AndroidClass.CallStatic("CoreFunctionalities_ShowRateThisApp", 
			ao_Title,
			ao_Message,
			ao_OKText,
			ao_CancelText,
			ApplicationSettings.GetBundleID());
	}
   
	private void CoreFunctionalities_EnablePushNotification(bool ab_Alerts, bool ab_Sounds, bool ab_Badges)
	{
	}
   
	private void CoreFunctionalities_DetectMuteSwitch()
	{
		InitJava();
		m_AndroidClass.CallStatic("CoreFunctionalities_DetectMuteSwitch");
	}

	/// <summary>
	/// Each bool wrapper reports whether the native side started the operation; false makes the
	/// caller roll back its pending state.
	/// </summary>
	private bool CoreFunctionalities_OpenMoviePicker(float af_MaxLength)
	{
		InitJava();
		return m_AndroidClass.CallStatic<bool>("CoreFunctionalities_OpenMoviePicker", af_MaxLength);
	}

	private bool CoreFunctionalities_OpenImagePicker()
	{
		InitJava();
		return m_AndroidClass.CallStatic<bool>("CoreFunctionalities_OpenImagePicker");
	}

	private bool CoreFunctionalities_OpenMultiImagePicker(int ai_MaxSelectCount)
	{
		InitJava();
		return m_AndroidClass.CallStatic<bool>("CoreFunctionalities_OpenMultiImagePicker", ai_MaxSelectCount);
	}

	private bool CoreFunctionalitites_FetchImage(string ao_ImgURL)
	{
		InitJava();
		return m_AndroidClass.CallStatic<bool>("CoreFunctionalitites_FetchImage", ao_ImgURL);
	}

	private bool CoreFunctionalitites_SaveImageToAlbum(string ao_ImgFilename)
	{
		InitJava();
		return m_AndroidClass.CallStatic<bool>("CoreFunctionalitites_SaveImageToAlbum", ao_ImgFilename);
	}
	
	private bool CoreFunctionalitites_RequestPermission(string ao_Permission, bool ab_OpenPermissionDialog)
	{
		InitJava();
		return m_AndroidClass.CallStatic<bool>("CoreFunctionalitites_RequestPermission", ao_Permission, ab_OpenPermissionDialog);
	}
}
