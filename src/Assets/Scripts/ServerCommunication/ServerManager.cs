using System;
using System.Collections;
using System.Collections.Generic;
using IO.Swagger.Api;
using IO.Swagger.Client;
using IO.Swagger.Model;
using UnityEngine;

/// <summary>
/// The connection to the save server: its address and HMAC client (settings: GAME_SERVER_URL, GAME_SERVER_HMAC_CLIENT and
/// GAME_SERVER_HMAC_KEY; with no address the server cannot be reached), its APIs, and the requests sent to it.
/// Once the server has told its info, the game's clock follows the server's and m_InitializedCallback is raised.
/// </summary>
public class ServerManager : Singleton<ServerManager>
{
	#region Members
	public static Action m_InitializedCallback;

	public string m_BaseUrl = string.Empty;
	public string m_HmacClientName = string.Empty;
	public string m_HmacPrivateKey = string.Empty;

	private UsersApi m_UsersApi;
	private GameApi m_GameApi;
	private ServerApi m_ServerApi;
	#endregion

	#region Properties
	public UsersApi UsersAPI
	{
		// Built on first use and then kept, so a later change to m_BaseUrl does not reach an API
		// that was already built.
		get { return m_UsersApi = m_UsersApi ?? new UsersApi(m_BaseUrl); }
	}

	public GameApi GameAPI
	{
		get { return m_GameApi = m_GameApi ?? new GameApi(m_BaseUrl); }
	}

	public ServerApi ServerAPI
	{
		get { return m_ServerApi = m_ServerApi ?? new ServerApi(m_BaseUrl); }
	}
	#endregion

	#region Unity
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();

		// The environment wins only when set and non-empty; otherwise the inspector value stays.
		// Trailing '/' is trimmed so the APIs get a base without it.
		m_BaseUrl = Setting("GAME_SERVER_URL", m_BaseUrl).TrimEnd('/');
		m_HmacClientName = Setting("GAME_SERVER_HMAC_CLIENT", m_HmacClientName);
		m_HmacPrivateKey = Setting("GAME_SERVER_HMAC_KEY", m_HmacPrivateKey);
	}

	void Start()
	{
		// Start runs after every Awake, so the address has been read before the first API is built
		// here.
		Singleton<ServerController>.Instance.Add_ServerInfo(ServerInfoReceived, ServerAPI);
	}

	private static string Setting(string i_Name, string i_Default)
	{
		string l_Value = Environment.GetEnvironmentVariable(i_Name);
		return string.IsNullOrEmpty(l_Value) ? i_Default : l_Value;
	}
	#endregion

	#region Server
	void ServerInfoReceived(bool i_Success, ServerInfo i_Info)
	{
		if (i_Success && i_Info.ts != null)
		{
			// ts is milliseconds since the Unix epoch. If the server reads 10:00:05 while the
			// device reads 10:00:00 UTC, the offset is +5 s. Without ts the previous offset stays.
			ServerTime.m_Offset = DateTimeOffset.FromUnixTimeMilliseconds((long)i_Info.ts).UtcDateTime - DateTime.UtcNow;
		}
		// Raised only on success; a failed info request raises nothing.
		if (i_Success && m_InitializedCallback != null)
		{
			m_InitializedCallback();
		}
	}

	public bool InternetConnected()
	{
		// An empty address counts as offline, even with the network up.
		return !string.IsNullOrEmpty(m_BaseUrl) && Application.internetReachability != NetworkReachability.NotReachable;
	}

	public string UrlEncode(Dictionary<string, string> i_Parameters)
	{
		List<string> l_Pairs = new List<string>();
		foreach (KeyValuePair<string, string> l_Pair in i_Parameters)
		{
			l_Pairs.Add(Uri.EscapeDataString(l_Pair.Key) + "=" + Uri.EscapeDataString(l_Pair.Value));
		}
		// An empty dictionary gives no "?" at all. Keys and values are escaped: {a: "1 2"} gives
		// "?a=1%202".
		return l_Pairs.Count > 0 ? "?" + string.Join("&", l_Pairs) : string.Empty;
	}

	/// <summary>
	/// Runs the request and hands its status (0 when the server could not be reached) and body back.
	/// </summary>
	public void SendRequest(WWW i_Request, Action<ServerResponse> i_Callback)
	{
		StartCoroutine(SendRequestCoroutine(i_Request, i_Callback));
	}

	private IEnumerator SendRequestCoroutine(WWW i_Request, Action<ServerResponse> i_Callback)
	{
		yield return i_Request;

		ServerResponse l_Response = new ServerResponse();
		string l_Status;
		if (i_Request.responseHeaders.TryGetValue("STATUS", out l_Status))
		{
			// The status line reads like "HTTP/1.1 200 OK", and its second word is the code.
			// Without the header, m_StatusCode keeps its default.
			l_Response.m_StatusCode = int.Parse(l_Status.Split(' ')[1]);
		}
		l_Response.m_TextContent = i_Request.text;
		i_Callback(l_Response);
	}
	#endregion
}
