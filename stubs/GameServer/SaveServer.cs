// Stand-in of the game's save/login server (the real one is not part of the project): an HTTP server on 127.0.0.1 that
// answers the game's ApiClient (HMAC-signed: logins by device id or Facebook, linking, logout, saves) and its
// ServerRequestManager actions under /actions. Users and saves are kept in memory;
// tests can read and change them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
	public class SaveServer : IDisposable
	{
		/// <summary>One user of the server: how it logs in and its save.</summary>
		class User
		{
			public string m_Id;
			public string m_DeviceId;
			public string m_FacebookId;
			public long? m_Version;
			public Dictionary<string, string> m_GameData = new Dictionary<string, string>();
		}

		#region Settings
		/// <summary>HMAC client names and their private keys (change before Start).</summary>
		public Dictionary<string, string> HmacClients = new Dictionary<string, string> { { "standin-client", "standin-key" } };
		public static readonly TimeSpan MaxClockSkew = TimeSpan.FromMinutes(15);
		/// <summary>How far the server's clock is ahead of this machine's (a test moves it; the game learns the time from /server-info,
		/// which is why that request alone may come from a device whose clock is off).</summary>
		public TimeSpan ClockOffset = TimeSpan.Zero;
		DateTime Now { get { return DateTime.UtcNow + ClockOffset; } }
		const string DATE_FORMAT = "yyyy-MM-dd'T'HH:mm:ss'Z'";
		const string FB_TOKEN_PREFIX = "fbtoken-";
		#endregion

		#region State
		readonly object m_Lock = new object();
		readonly Dictionary<string, User> m_Users = new Dictionary<string, User>();
		readonly Dictionary<string, string> m_Tokens = new Dictionary<string, string>();
		readonly List<string> m_PushTokens = new List<string>();
		int m_NextUser = 1;
		HttpListener m_Listener;
		#endregion

		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
		/// <summary>The serverAddress of the game's ServerRequestManager.</summary>
		public string ActionsUrl { get { return BaseUrl + "/actions"; } }

		#region Start / Stop
		public void Start(int i_Port = 0)
		{
			if(i_Port == 0)
			{
				TcpListener l_Probe = new TcpListener(IPAddress.Loopback, 0);
				l_Probe.Start();
				i_Port = ((IPEndPoint)l_Probe.LocalEndpoint).Port;
				l_Probe.Stop();
			}
			Port = i_Port;
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add(BaseUrl + "/");
			m_Listener.Start();
			Task.Run(Loop);
		}

		public void Stop()
		{
			if(m_Listener != null)
				m_Listener.Close();
			m_Listener = null;
		}

		public void Dispose()
		{
			Stop();
		}

		async Task Loop()
		{
			HttpListener l_Listener = m_Listener;
			while(true)
			{
				HttpListenerContext l_Context;
				try { l_Context = await l_Listener.GetContextAsync(); }
				catch { return; }
				_ = Task.Run(() => Handle(l_Context));
			}
		}
		#endregion

		#region Access for tests
		public string FindUserByDeviceId(string i_DeviceId)
		{
			lock(m_Lock) return m_Users.Values.Where(u => u.m_DeviceId == i_DeviceId).Select(u => u.m_Id).FirstOrDefault();
		}

		public string FindUserByFacebookId(string i_FacebookId)
		{
			lock(m_Lock) return FindFacebook(i_FacebookId)?.m_Id;
		}

		/// <summary>A copy of the user's stored gameData (null for an unknown user).</summary>
		public Dictionary<string, string> GetSave(string i_UserId)
		{
			lock(m_Lock) return m_Users.TryGetValue(i_UserId, out User l_User) ? new Dictionary<string, string>(l_User.m_GameData) : null;
		}

		/// <summary>Changes one value of the user's stored save (null removes it).</summary>
		public void SetSaveValue(string i_UserId, string i_Key, string i_Value)
		{
			lock(m_Lock)
			{
				if(i_Value == null)
					m_Users[i_UserId].m_GameData.Remove(i_Key);
				else
					m_Users[i_UserId].m_GameData[i_Key] = i_Value;
			}
		}

		/// <summary>The push notification tokens the game sent (pushnotiftoken).</summary>
		public string[] GetPushTokens()
		{
			lock(m_Lock) return m_PushTokens.ToArray();
		}
		#endregion

		#region Requests
		void Handle(HttpListenerContext i_Context)
		{
			HttpListenerRequest l_Request = i_Context.Request;
			int l_Status;
			string l_Answer;
			try
			{
				MemoryStream l_Body = new MemoryStream();
				l_Request.InputStream.CopyTo(l_Body);
				byte[] l_Bytes = l_Body.ToArray();
				string l_Text = Encoding.UTF8.GetString(l_Bytes);
				string l_Path = l_Request.Url.AbsolutePath;

				if(l_Path.StartsWith("/actions/") && l_Request.HttpMethod == "POST")
					(l_Status, l_Answer) = DoAction(l_Path.Substring("/actions/".Length), l_Text);
				else if(!CheckHmac(l_Request, l_Bytes))
					(l_Status, l_Answer) = Error(401, "bad HMAC signature");
				else
					(l_Status, l_Answer) = Route(l_Request.HttpMethod + " " + l_Path, l_Request.Headers["Authorization"], l_Text);
			}
			catch(Exception e)
			{
				(l_Status, l_Answer) = Error(400, "bad request: " + e.Message);
			}

			byte[] l_Out = Encoding.UTF8.GetBytes(l_Answer);
			i_Context.Response.StatusCode = l_Status;
			i_Context.Response.ContentType = "application/json; charset=utf-8";
			i_Context.Response.ContentLength64 = l_Out.Length;
			i_Context.Response.OutputStream.Write(l_Out, 0, l_Out.Length);
			i_Context.Response.Close();
		}

		bool CheckHmac(HttpListenerRequest i_Request, byte[] i_Body)
		{
			string l_Client = i_Request.Headers["X-Hmac-Client"];
			string l_Date = i_Request.Headers["X-Hmac-Date"];
			string l_Signature = i_Request.Headers["X-Hmac-Signature"];
			string l_Key;
			lock(m_Lock)
			{
				if(l_Client == null || l_Signature == null || !HmacClients.TryGetValue(l_Client, out l_Key))
					return false;
			}
			if(!DateTime.TryParseExact(l_Date, DATE_FORMAT, CultureInfo.InvariantCulture,
					DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime l_When)
				|| (Now - l_When).Duration() > MaxClockSkew && i_Request.RawUrl != "/server-info")
				return false;

			string l_Message = i_Request.HttpMethod.ToUpperInvariant() + "\n" + i_Request.RawUrl + "\n" + l_Date + "\n"
				+ Convert.ToBase64String(SHA256.HashData(i_Body));
			byte[] l_Expected = HMACSHA256.HashData(Encoding.UTF8.GetBytes(l_Key), Encoding.UTF8.GetBytes(l_Message));
			try { return CryptographicOperations.FixedTimeEquals(l_Expected, Convert.FromBase64String(l_Signature)); }
			catch(FormatException) { return false; }
		}

		(int, string) Route(string i_Request, string i_Authorization, string i_Body)
		{
			lock(m_Lock)
			{
				switch(i_Request)
				{
					case "GET /server-info":
						return Ok(new { version = "1.0.0", env = "standin", ts = new DateTimeOffset(Now).ToUnixTimeMilliseconds(), minClientVersion = 1 });

					case "POST /guest-login":
					{
						string l_DeviceId = Json(i_Body).GetProperty("deviceId").GetString();
						User l_User = m_Users.Values.FirstOrDefault(u => u.m_DeviceId == l_DeviceId) ?? NewUser();
						l_User.m_DeviceId = l_DeviceId;
						return Login(l_User);
					}

					case "POST /facebook-login":
					{
						string l_FacebookId = FacebookId(Json(i_Body).GetProperty("facebookAccessToken").GetString());
						if(l_FacebookId == null)
							return Error(401, "bad Facebook token");
						User l_User = FindFacebook(l_FacebookId) ?? NewUser();
						l_User.m_FacebookId = l_FacebookId;
						return Login(l_User);
					}
				}

				User l_Me = FindToken(i_Authorization);
				if(l_Me == null)
					return Error(401, "unknown token");

				switch(i_Request)
				{
					case "POST /facebook-link":
					{
						string l_FacebookId = FacebookId(i_Body.Trim());
						if(l_FacebookId == null)
							return Error(401, "bad Facebook token");
						User l_Owner = FindFacebook(l_FacebookId);
						if(l_Owner != null && l_Owner != l_Me)
							return Error(400, "this Facebook account is linked to another user");
						l_Me.m_FacebookId = l_FacebookId;
						return Ok(new { });
					}

					case "POST /logout":
						m_Tokens.Remove(Token(i_Authorization));
						return Ok(new { });

					case "GET /save":
						return Ok(new { userId = l_Me.m_Id, version = l_Me.m_Version, gameData = l_Me.m_GameData });

					case "POST /save":
					{
						JsonElement l_Save = Json(i_Body);
						JsonElement l_Version = l_Save.GetProperty("version");
						l_Me.m_Version = l_Version.ValueKind == JsonValueKind.Null ? (long?)null : l_Version.GetInt64();
						l_Me.m_GameData = l_Save.GetProperty("gameData").EnumerateObject().ToDictionary(p => p.Name, p => p.Value.GetString());
						return Ok(new { });
					}
				}
			}
			return Error(404, "no such endpoint");
		}

		(int, string) DoAction(string i_Action, string i_Body)
		{
			switch(i_Action)
			{
				case "pushnotiftoken":
					lock(m_Lock) m_PushTokens.Add(Json(i_Body).GetProperty("token").GetString());
					return Ok(new { code = 0 });
			}
			return Error(404, "no such action");
		}
		#endregion

		#region Helpers
		User NewUser()
		{
			User l_User = new User { m_Id = "standin-user-" + m_NextUser++ };
			m_Users[l_User.m_Id] = l_User;
			return l_User;
		}

		(int, string) Login(User i_User)
		{
			string l_Token = Guid.NewGuid().ToString("N");
			m_Tokens[l_Token] = i_User.m_Id;
			return Ok(new { accessToken = new { token = l_Token } });
		}

		User FindFacebook(string i_FacebookId)
		{
			return m_Users.Values.FirstOrDefault(u => u.m_FacebookId == i_FacebookId);
		}

		User FindToken(string i_Authorization)
		{
			string l_Token = Token(i_Authorization);
			return l_Token != null && m_Tokens.TryGetValue(l_Token, out string l_Id) ? m_Users[l_Id] : null;
		}

		static string Token(string i_Authorization)
		{
			return i_Authorization != null && i_Authorization.StartsWith("Bearer ") ? i_Authorization.Substring(7) : i_Authorization;
		}

		/// <summary>The Facebook user id of a token of the Facebook stand-in ("fbtoken-&lt;id&gt;"), null for any other form.</summary>
		static string FacebookId(string i_Token)
		{
			return i_Token != null && i_Token.StartsWith(FB_TOKEN_PREFIX) && i_Token.Length > FB_TOKEN_PREFIX.Length ? i_Token.Substring(FB_TOKEN_PREFIX.Length) : null;
		}

		static JsonElement Json(string i_Text)
		{
			return JsonDocument.Parse(string.IsNullOrWhiteSpace(i_Text) ? "{}" : i_Text).RootElement;
		}

		static (int, string) Ok(object i_Answer)
		{
			return (200, JsonSerializer.Serialize(i_Answer));
		}

		static (int, string) Error(int i_Status, string i_Message)
		{
			return (i_Status, JsonSerializer.Serialize(new { error = i_Message }));
		}
		#endregion
	}
}
