using System;
using System.Collections;
using DaltaZo;
using IO.Swagger.Model;
using UnityEngine;

/// <summary>
/// Logs the player in to the save server at start, as a guest (the device) or with Facebook once the account is linked,
/// and links or unlinks Facebook. m_LoggedIn and m_LoggedOut tell the rest of the game.
/// </summary>
public class LoginManager : Singleton<LoginManager>
{
	#region Members
	/// <summary>
	/// Raised after every successful server login, including the login that follows a Facebook link
	/// or unlink.
	/// </summary>
	public static Action m_LoggedIn;
	public static Action m_LoggedOut;

	public bool m_IsLoggedIn = false;

	private const string FACEBOOK_CONNECTED = "LoginManager_FacebookConnected";
	/// <summary>
	/// Server access token from the last successful login; empty while logged out.
	/// </summary>
	private string m_Authorization = string.Empty;
	#endregion

	#region Unity
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();
	}

	/// <summary>
	/// A linked account waits for Facebook to initialize before it logs in; otherwise the device
	/// logs in as a guest.
	/// </summary>
	IEnumerator Start()
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ServerLoadingWindow);

		if (IsFacebookConnected())
		{
			while (!Singleton<FacebookManager>.Instance.IsFacebookInitiated())
			{
				yield return null;
			}
			LoginFacebook(false);
		}
		else
		{
			Singleton<ServerController>.Instance.Add_LoginGuest(LoginDone);
		}
	}
	#endregion

	#region Login
	public string GetAuthorization()
	{
		return m_Authorization;
	}

	/// <summary>
	/// Stored in PlayerPrefs so the next start takes the same login path; 1 means linked.
	/// </summary>
	public bool IsFacebookConnected()
	{
		return PlayerPrefs.GetInt(FACEBOOK_CONNECTED, 0) == 1;
	}

	void LoginDone(bool i_Success, InlineResponse200 i_Response)
	{
		if (i_Success)
		{
			m_Authorization = i_Response.accessToken.token;
			m_IsLoggedIn = true;
			if (m_LoggedIn != null)
			{
				m_LoggedIn();
			}
		}
	}

	void LogoutFromServer()
	{
		if (m_IsLoggedIn)
		{
			Singleton<ServerManager>.Instance.UsersAPI.Logout(m_Authorization, null, null);
			m_IsLoggedIn = false;
			m_Authorization = string.Empty;
			if (m_LoggedOut != null)
			{
				m_LoggedOut();
			}
		}
	}
	#endregion

	#region Facebook
	/// <summary>
	/// Facebook login, then the server login of the user that the Facebook account is linked with.
	/// </summary>
	void LoginFacebook(bool i_LinkFailed)
	{
		// If the Facebook login fails, the link flag is cleared and a guest login is queued, so
		// the next start skips Facebook as well.
		FacebookManager.FBCallback l_LoggedIn = (i_Result, i_Error) => {
			if (i_Result == FacebookManager.CBRESULT.CB_SUCCESS)
			{
				Singleton<ServerController>.Instance.Add_LoginFacebook(LoginDone, i_LinkFailed);
			}
			else
			{
				SetFacebookConnected(false);
				Singleton<ServerController>.Instance.Add_LoginGuest(LoginDone);
			}
		};
		// When Login returns false, the result comes from whether a user is already logged in,
		// passed to the same callback.
		if (!Singleton<FacebookManager>.Instance.Login(l_LoggedIn))
		{
			l_LoggedIn(Singleton<FacebookManager>.Instance.IsUserLoggedIn() ? FacebookManager.CBRESULT.CB_SUCCESS : FacebookManager.CBRESULT.CB_FAILED, string.Empty);
		}
	}

	/// <summary>
	/// Facebook login, then the link of the Facebook account to the player; an account already linked to another user
	/// logs in as that user.
	/// </summary>
	public void ConnectFacebook()
	{
		FacebookManager.FBCallback l_LoggedIn = (i_Result, i_Error) => {
			if (i_Result == FacebookManager.CBRESULT.CB_SUCCESS)
			{
				Singleton<ServerController>.Instance.Add_LinkFacebook(LinkDone);
			}
		};
		// Unlike LoginFacebook, a failed Facebook login here does nothing at all.
		if (!Singleton<FacebookManager>.Instance.Login(l_LoggedIn) && Singleton<FacebookManager>.Instance.IsUserLoggedIn())
		{
			l_LoggedIn(FacebookManager.CBRESULT.CB_SUCCESS, string.Empty);
		}
	}

	void LinkDone(bool i_Success, bool i_LinkedToAnotherUser)
	{
		if (i_Success)
		{
			SetFacebookConnected(true);
			Singleton<ProfileManager>.Instance.FacebookLinked();
		}
		else if (i_LinkedToAnotherUser)
		{
			// The Facebook account belongs to another server user, so this session ends and that
			// user logs in; true makes a failed login show the multiple-accounts error.
			SetFacebookConnected(true);
			LogoutFromServer();
			Singleton<ServerController>.Instance.Add_LoginFacebook(LoginDone, true);
		}
	}

	public void DisconnectFacebook()
	{
		// The flag and the server session are cleared before the guest login is queued.
		Singleton<FacebookManager>.Instance.Logout(null);
		SetFacebookConnected(false);
		LogoutFromServer();
		Singleton<ServerController>.Instance.Add_LoginGuest(LoginDone);
	}

	public void GiveFacebookReward()
	{
		Singleton<ProfileManager>.Instance.Gold += Singleton<GameplayValues>.Instance.m_RewardConnected;
	}

	void SetFacebookConnected(bool i_Connected)
	{
		PlayerPrefs.SetInt(FACEBOOK_CONNECTED, i_Connected ? 1 : 0);
		// Written to disk at once, so the flag survives a quit before the next save.
		PlayerPrefs.Save();
	}
	#endregion
}
