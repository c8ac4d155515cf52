/*
 * Posts the data as a UTF-8 JSON body with a JSON content type, waits for the WWW request in a
 * coroutine and parses the answer with MiniJSON. A parsed object goes to the callback with its
 * "code" entry as the code, or -1 when it has none; an answer that does not parse is replaced by
 * an error dictionary and the code is -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DRAVATRO.MiniJSON;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Sends an action with its data, as JSON, to a server address (address/action) and hands the answer's code and data
/// back: SUCCESS, or an error with KEY_ERROR_ID (65536: the server could not be reached, 131072: its answer could not
/// be read) and KEY_ERROR_INFO.
/// </summary>
public class ServerRequestManager : Singleton<ServerRequestManager>
{
	#region Members
	public const int SUCCESS = 0;
	public const string KEY_ERROR_ID = "errorId";
	public const string KEY_ERROR_INFO = "errorInfo";
	private const int ERROR_CONNECTION = 65536;
	private const int ERROR_ANSWER = 131072;
	#endregion

	public static string GetSafeDeviceID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	#region Requests
	public void SendRequest(string i_Action, Dictionary<string, object> i_Data, string i_ServerAddress, Action<int, Dictionary<string, object>, object> i_Callback, object i_UserData)
	{
		// The user data is captured by the lambda and handed back with the code and the answer.
		StartCoroutine(Send(i_Action, i_Data, i_ServerAddress, (l_Code, l_Answer) => i_Callback(l_Code, l_Answer, i_UserData)));
	}

	public void SendRequest(string i_Action, Dictionary<string, object> i_Data, string i_ServerAddress, Action<int, Dictionary<string, object>> i_Callback, bool i_Encrypt, bool i_Retry, bool i_InBackground)
	{
		StartCoroutine(Send(i_Action, i_Data, i_ServerAddress, i_Callback));
	}

	private IEnumerator Send(string i_Action, Dictionary<string, object> i_Data, string i_ServerAddress, Action<int, Dictionary<string, object>> i_Callback)
	{
		Dictionary<string, string> l_Headers = new Dictionary<string, string>();
		l_Headers.Add("content-type", "application/json");
		// A null data dictionary is sent as an empty JSON object.
		byte[] l_Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(i_Data ?? new Dictionary<string, object>()));
		using WWW l_Request = new WWW(i_ServerAddress.TrimEnd('/') + "/" + i_Action, l_Body, l_Headers);

		yield return l_Request;

		Dictionary<string, object> l_Answer = Json.Deserialize(l_Request.text) as Dictionary<string, object>;
		if (l_Answer == null)
		{
			l_Answer = new Dictionary<string, object>();
			// Empty text counts as no answer at all, and other text that is not a JSON object as
			// an unreadable answer; the info is the request's error, else the raw text.
			l_Answer[KEY_ERROR_ID] = string.IsNullOrEmpty(l_Request.text) ? ERROR_CONNECTION : ERROR_ANSWER;
			l_Answer[KEY_ERROR_INFO] = l_Request.error ?? l_Request.text;
			i_Callback(-1, l_Answer);
			yield break;
		}
		i_Callback(l_Answer.ContainsKey("code") ? l_Answer["code"].ResultToInt() : -1, l_Answer);
	}
	#endregion
}
