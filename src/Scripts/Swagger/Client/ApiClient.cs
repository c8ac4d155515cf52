using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Security;
using UnityEngine;

namespace IO.Swagger.Client
{
	/// <summary>
	/// Holds the base URL and routes every request through ServerManager, signed with HMAC.
	/// </summary>
	public class ApiClient
	{
		public string m_BasePath;

		/// <summary>
		/// The default base path is the one Configuration.DefaultApiClient ends up with.
		/// </summary>
		public ApiClient(string basePath="http://localhost/mydolphinshow2")
		{
			this.m_BasePath = basePath;
		}

		/// <summary>
		/// Builds the request and callback the server response
		/// </summary>
		/// <param name="i_Path">API endpoint</param>
		/// <param name="i_Method">Method GET/POST/PUT/DELETE</param>
		/// <param name="i_QueryParams">Query parameters used within an URL</param>
		/// <param name="i_PostBody">Post body</param>
		/// <param name="i_HeaderParams">Header parameters</param>
		/// <param name="i_Callback">Callback triggered when the server response is received</param>
		public void CallApi(String i_Path, String i_Method, Dictionary<String, String> i_QueryParams, 
			String i_PostBody, Dictionary<String, String> i_HeaderParams, Action<ServerResponse> i_Callback)
		{
            String urlQuery = m_BasePath + i_Path + Singleton<ServerManager>.Instance.UrlEncode(i_QueryParams);
			// Signed with ServerManager's client name and private key, using ServerTime rather
			// than the local clock. The body is given to the signer, so a null body first becomes
			// a one-byte array.
			WWW www = ValnorexHttpReqHmac.Hmac(ValnorexHttp
                .Request(null, null)
				.Url(urlQuery)
				.Method(i_Method)
				.Headers(i_HeaderParams)
                .Body(i_PostBody != null ? Encoding.UTF8.GetBytes(i_PostBody) : new byte[] { 45 }), Singleton<ServerManager>.Instance.m_HmacClientName, Singleton<ServerManager>.Instance.m_HmacPrivateKey, ServerTime.UtcNow)
				.ToWWW();
			Singleton<ServerManager>.Instance.SendRequest(www, i_Callback);
		}

		/// <summary>
		/// get parameter value as string
		/// </summary>
		/// <param name="i_Obj">parameter</param>
		/// <returns></returns>
		public String ParameterToString(object i_Obj)
		{
			// A DateTime uses Configuration.DateTimeFormat ("o" by default). A List<string> is
			// comma-joined, e.g. ["a","b"] gives "a,b". Anything else goes through
			// Convert.ToString, which returns an empty string for null.
			if (i_Obj is DateTime)
				return ((DateTime)i_Obj).ToString (Configuration.DateTimeFormat);
			else if (i_Obj is List<string>)
				return String.Join(",", (i_Obj as List<string>).ToArray());
			else
				return Convert.ToString (i_Obj);
		}

		/// <summary>
		/// Get the API key with prefix
		/// </summary>
		/// <param name="i_ApiKeyIdentifier">API key identifier (authentication scheme)</param>
		/// <returns>API key with prefix</returns>
		public String GetApiKeyWithPrefix(string i_ApiKeyIdentifier)
		{
			var apiKeyValue = "";
			// An unknown identifier leaves apiKeyValue null. With a prefix "Bearer" the result is
			// then "Bearer " with nothing after the space.
			Configuration.ApiKey.TryGetValue (i_ApiKeyIdentifier, out apiKeyValue);
			var apiKeyPrefix = "";
			if (Configuration.ApiKeyPrefix.TryGetValue (i_ApiKeyIdentifier, out apiKeyPrefix))
				return apiKeyPrefix + " " + apiKeyValue;
			else
				return apiKeyValue;
		}

		/// <summary>
		/// Encode string in base64 format.
		///
		/// UTF8 is digestible via .NET so string is encoded in UTF8
		/// underlying stream of bytes is encoded using Base64.
		/// </summary>
		/// <param name="i_Text">string to encode.</param>
		/// <returns>Encoded string.</returns>
		public static string Base64Encode(string i_Text)
		{
			// A null text throws. "abc" encodes to "YWJj".
			byte[] i_Byte = Encoding.UTF8.GetBytes(i_Text);
			return Convert.ToBase64String(i_Byte);
		}

		public static object ConvertType(object i_Source, Type i_Dest)
		{
			return Convert.ChangeType (i_Source, i_Dest);
		}
	}
}
