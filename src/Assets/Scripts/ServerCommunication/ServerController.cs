/*
 * Queues server requests and runs them one at a time from Update, in the order they were added.
 * The head starts once its Available check passes and is removed when it reports IsFinished. If it
 * runs longer than 15 s, ServerManager's coroutines are stopped and Failure(null) is called on it.
 * Each operation subclass wraps one API call and routes its result to a caller callback, an error
 * popup or a quit through ServerErrorHandler. Whatever path an operation takes, it must call
 * Finish, or the queue stalls.
 */
using System;
using System.Collections.Generic;
using IO.Swagger.Client;
using IO.Swagger.Model;
using IO.Swagger.Api;
using DravatroSerialization;
using UnityEngine;

public class ServerController : Singleton<ServerController> 
{
	void Update()
	{
		// Only the head is examined, so later operations wait even if they are ready.
		if(m_OperationList.Count > 0)
		{
			if(!m_OperationStarted)
			{
				// Available lets an operation delay its own start; Async_SendSaveGame uses it to
				// keep one second between server saves.
				if(m_OperationList[0].Available())
				{
					m_OperationStarted = true;
					m_OperationList[0].Execute();
					m_TimeStarted = Time.time;
				}
			}
			else
			{
				if(m_OperationList[0].IsFinished())
				{
					m_OperationList[0] = null;
					m_OperationList.RemoveAt(0);
					m_OperationStarted = false;
				}
				else if(Time.time - m_TimeStarted > 15.0f)
				{
					Singleton<ServerManager>.Instance.StopAllCoroutines();
					m_OperationList[0].Failure(null);
					m_TimeStarted = Time.time;
				}
			}
		}
	}

	void OnApplicationQuit()
	{
		// On quit, every queued operation except the one already running is started without
		// waiting for results. Then a logout is sent with no callbacks.
		foreach(var v in m_OperationList)
		{
			if(!m_OperationStarted || v != m_OperationList[0])
				v.Execute();
		}

		if(Singleton<ServerManager>.Exists() && Singleton<LoginManager>.Exists())
		{
			Singleton<ServerManager>.Instance.UsersAPI.Logout(Singleton<LoginManager>.Instance.GetAuthorization(), null, null);
		}
	}

	public void Add_ServerInfo(Action<bool, ServerInfo> i_CompletedCallback, ServerApi i_Server)
	{
		m_OperationList.Add(new Async_ServerInfo(i_CompletedCallback, i_Server));
	}
	
	public void Add_LoginGuest(Action<bool, InlineResponse200> i_CompletedCallback)
	{
		m_OperationList.Add(new Async_LoginGuest(i_CompletedCallback));
	}

	public void Add_LoginFacebook(Action<bool, InlineResponse200> i_CompletedCallback, bool i_LinkFailed)
	{
		m_OperationList.Add(new Async_LoginFacebook(i_CompletedCallback, i_LinkFailed));
	}

	public void Add_LinkFacebook(Action<bool, bool> i_CompletedCallback)
	{
		m_OperationList.Add(new Async_LinkFacebook(i_CompletedCallback));
	}

	/// <summary>
	/// Static, so all send and receive operations share it. It holds the realtimeSinceStartup of
	/// the last successful save or received save; its starting value of 0 makes the first send wait
	/// until one second of real time has passed.
	/// </summary>
	static float m_LastSaveGameOperation = 0;
	public void Add_SendSaveGame(SaveGameState i_SaveGame)
	{
		m_OperationList.Add(new Async_SendSaveGame(i_SaveGame));
	}
	
	public void Add_ReceiveSaveGame(Action<bool, LoadGameState> i_CompletedCallback)
	{
		// Both IDs are null, so a failed fetch here is fatal, while the user and Facebook variants
		// only show a popup. The IDs affect nothing but this choice of error.
		m_OperationList.Add(new Async_ReceiveSaveGame(i_CompletedCallback, null, null));
	}

	public void Add_ReceiveSaveGame_User(Action<bool, LoadGameState> i_CompletedCallback, string i_UserID)
	{
		m_OperationList.Add(new Async_ReceiveSaveGame(i_CompletedCallback, i_UserID, null));
	}

	public void Add_ReceiveSaveGame_Facebook(Action<bool, LoadGameState> i_CompletedCallback, string i_FacebookID)
	{
		m_OperationList.Add(new Async_ReceiveSaveGame(i_CompletedCallback, null, i_FacebookID));
	}

	public void Add_GetAllFacebookInfos(Action<bool> i_Callback = null)
	{
		m_OperationList.Add(new Async_GetAllFacebookInfos(i_Callback));
	}

	/// <summary>
	/// Execute starts the work. Every result path must call Finish, since ServerController removes
	/// an operation only when IsFinished is true.
	/// </summary>
	public abstract class SCAsyncOperation
	{
		bool m_Finished;
		public Action m_EndCallback;

		public SCAsyncOperation()
		{
			m_Finished = false;
		}

		abstract public void Execute();
		abstract public void Failure(ServerResponse i_Response);

		public virtual bool Available()
		{
			return true;
		}

		protected virtual void Finish()
		{
			m_Finished = true;
		}
		
		public bool IsFinished()
		{
			return m_Finished;
		}
	}

	public class Async_ServerInfo : SCAsyncOperation
	{
		Action<bool, ServerInfo> m_Callback;
		ServerApi m_Server;

		public Async_ServerInfo(Action<bool, ServerInfo> i_CompletedCallback, ServerApi i_Server)
		{
			m_Callback = i_CompletedCallback;
			m_Server = i_Server;
		}

		public override void Execute()
		{
			// With no connection, the failure is reported at once and the operation finishes
			// within Execute.
			if(Singleton<ServerManager>.Instance.InternetConnected())
			{
				m_Server.GetServerInfo(Success, Failure);
			}
			else
			{
				m_Callback(false, null);
				Finish();
			}
		}

		void Success(ServerInfo i_ServerInfo)
		{
			m_Callback(true, i_ServerInfo);
			Finish();
		}

		public override void Failure(ServerResponse i_Response)
		{
			m_Callback(false, null);
			Finish();
		}
	}

	public class Async_LoginGuest : SCAsyncOperation
	{
		Action<bool, InlineResponse200> m_Callback;

		public Async_LoginGuest(Action<bool, InlineResponse200> i_CompletedCallback)
		{
			m_Callback = i_CompletedCallback;
		}
		
		public override void Execute()
		{
			if(Singleton<ServerManager>.Instance.InternetConnected())
			{
				GuestLoginInfo loginInfo = new GuestLoginInfo();
				loginInfo.deviceId = ServerRequestManager.GetSafeDeviceID();

				Singleton<ServerManager>.Instance.UsersAPI.GuestLogin(loginInfo, Success, Failure);
			}
			else
			{
				// A failed guest login pushes an error whose effect is to quit the game.
				Singleton<ServerErrorHandler>.Instance.PushError(ServerError.ServerDisconnected, ServerErrorEffect.QuitGame, null);

				m_Callback(false, null);
				Finish();
			}
		}
		
		void Success(InlineResponse200 i_Response)
		{
			ServerLoadingWindow.NextStep();

			m_Callback(true, i_Response);
			Finish();
		}

		public override void Failure(ServerResponse i_Response)
		{
			Singleton<ServerErrorHandler>.Instance.PushError(ServerError.Generic, ServerErrorEffect.QuitGame, i_Response);

			m_Callback(false, null);
			Finish();
		}
	}

	public class Async_LoginFacebook : SCAsyncOperation
	{
		Action<bool, InlineResponse200> m_Callback;
		bool m_LinkFailed;

		public Async_LoginFacebook(Action<bool, InlineResponse200> i_CompletedCallback, bool i_LinkFailed)
		{
			m_Callback = i_CompletedCallback;
			m_LinkFailed = i_LinkFailed;
		}
		
		public override void Execute()
		{
			if(Singleton<ServerManager>.Instance.InternetConnected())
			{
				FacebookLoginInfo loginInfo = new FacebookLoginInfo();
				loginInfo.facebookAccessToken = Singleton<FacebookManager>.Instance.GetFacebookToken();

				Singleton<ServerManager>.Instance.UsersAPI.FacebookLogin(loginInfo, Success, Failure);
			}
			else
			{
				Singleton<ServerErrorHandler>.Instance.PushError(ServerError.ServerDisconnected, ServerErrorEffect.QuitGame, null);
				
				m_Callback(false, null);
				Finish();
			}
		}

		void Success(InlineResponse200 i_Response)
		{
			ServerLoadingWindow.NextStep();

			m_Callback(true, i_Response);
			Finish();
		}

		public override void Failure(ServerResponse i_Response)
		{
			// When this login follows a failed link and the server answered, the error is
			// MultipleAcounts rather than Generic.
			if(m_LinkFailed && i_Response != null)
				Singleton<ServerErrorHandler>.Instance.PushError(ServerError.MultipleAcounts, ServerErrorEffect.QuitGame, i_Response);
			else
				Singleton<ServerErrorHandler>.Instance.PushError(ServerError.Generic, ServerErrorEffect.QuitGame, i_Response);

			m_Callback(false, null);
			Finish();
		}
	}

	public class Async_LinkFacebook : SCAsyncOperation
	{
		Action<bool, bool> m_Callback;

		public Async_LinkFacebook(Action<bool, bool> i_CompletedCallback)
		{
			m_Callback = i_CompletedCallback;
		}

		public override void Execute()
		{
			if(Singleton<ServerManager>.Instance.InternetConnected())
			{
				Singleton<ServerManager>.Instance.UsersAPI.LinkFacebookAccount(Singleton<LoginManager>.Instance.GetAuthorization(), Singleton<FacebookManager>.Instance.GetFacebookToken(), Success, Failure);
			}
			else
			{
				Singleton<ServerErrorHandler>.Instance.PushError(ServerError.ServerDisconnected, ServerErrorEffect.QuitGame, null);
				
				m_Callback(false, false);
				Finish();
			}
		}
		
		void Success()
		{
			ServerLoadingWindow.NextStep();

			// This queues a new SendSaveGame behind the operations already waiting.
			Singleton<SaveServerManager>.Instance.SendSaveToServer();

			m_Callback(true, false);
			Finish();
		}

		public override void Failure(ServerResponse i_Response)
		{
			// A timeout (null response) or status 400 reports a link conflict through the second
			// flag and pushes no error; any other response is fatal.
			if(i_Response == null || i_Response.m_StatusCode == 400)
			{
				m_Callback(false, true);
			}
			else
			{
				Singleton<ServerErrorHandler>.Instance.PushError(ServerError.Generic, ServerErrorEffect.QuitGame, i_Response);
				m_Callback(false, false);
			}

			Finish();
		}
	}
	
	public class Async_SendSaveGame : SCAsyncOperation
	{
		SaveGameState m_SaveGame;

		public Async_SendSaveGame(SaveGameState i_SaveGame)
		{
			m_SaveGame = i_SaveGame;
		}

		public override bool Available()
		{
			// The check is strict: exactly one second since the last save does not yet pass.
			return Time.realtimeSinceStartup - m_LastSaveGameOperation > 1.0f;
		}

		public override void Execute()
		{
			// Unlike the login operations, no connectivity check runs first; an offline save ends
			// through Failure or the 15 s timeout.
			Singleton<ServerManager>.Instance.GameAPI.Save(Singleton<LoginManager>.Instance.GetAuthorization(), m_SaveGame, Success, Failure);
		}
		
		void Success()
		{
			ServerLoadingWindow.NextStep();

			m_LastSaveGameOperation = Time.realtimeSinceStartup;
			Finish();
		}

		public override void Failure(ServerResponse i_Response)
		{
			// The loading step advances on failure as well, but m_LastSaveGameOperation does not,
			// so the next save is not delayed.
			ServerLoadingWindow.NextStep();

			Singleton<ServerErrorHandler>.Instance.PushError(ServerError.Generic, ServerErrorEffect.QuitGame, i_Response);

			Finish();
		}
	}

	public class Async_ReceiveSaveGame : SCAsyncOperation
	{
		Action<bool, LoadGameState> m_Callback;
		string m_UserID;
		string m_FacebookID;

		public Async_ReceiveSaveGame(Action<bool, LoadGameState> i_CompletedCallback, string i_UserID, string i_FacebookID)
		{
			m_Callback = i_CompletedCallback;
			m_UserID = i_UserID;
			m_FacebookID = i_FacebookID;
		}
		
		public override void Execute()
		{
			Singleton<ServerManager>.Instance.GameAPI.GetSave(Singleton<LoginManager>.Instance.GetAuthorization(), Success, Failure);
		}
		
		void Success(LoadGameState i_GameState)
		{
			ServerLoadingWindow.NextStep();

			// A response with no gameData counts as a failure for the caller.
			if(i_GameState.gameData != null)
			{
				m_Callback(true, i_GameState);
			}
			else
			{
				m_Callback(false, null);
			}

			m_LastSaveGameOperation = Time.realtimeSinceStartup;

			Finish();
		}
		
		public override void Failure(ServerResponse i_Response)
		{
			// A fetch made with a user or Facebook ID only shows an error popup; the plain fetch
			// quits.
			if(!string.IsNullOrEmpty(m_UserID) || !string.IsNullOrEmpty(m_FacebookID))
			{
				Singleton<ServerErrorHandler>.Instance.PushError(ServerError.SaveGame, ServerErrorEffect.ErrorPopup, i_Response);
			}
			else
			{
				Singleton<ServerErrorHandler>.Instance.PushError(ServerError.Generic, ServerErrorEffect.QuitGame, i_Response);
			}

			m_Callback(false, null);

			Finish();
		}
	}

	public class Async_GetAllFacebookInfos : SCAsyncOperation
	{
		/// <summary>
		/// Finishes after both the player and the friends fetch succeed. The IsFinished checks keep
		/// the callback from firing twice. Example: the player fetch succeeds (count 1), then the
		/// friends fetch fails: the callback gets false once and the operation finishes.
		/// </summary>
		int m_NbSuccesses = 0;
		Action<bool> m_Callback;

		public Async_GetAllFacebookInfos(Action<bool> i_Callback)
		{
			m_Callback = i_Callback;
		}

		public override void Execute()
		{
			Singleton<FacebookManager>.Instance.FetchAllFBInfos(FetchPlayer, FetchFriends);
		}

		void FetchPlayer(FacebookManager.CBRESULT i_Result, string i_Error)
		{
			if(i_Result == FacebookManager.CBRESULT.CB_SUCCESS)
			{
				Success();
			}
			else
			{
				Failure(null);
			}
		}

		void FetchFriends(FacebookManager.CBRESULT i_Result, string i_Error)
		{
			if(i_Result == FacebookManager.CBRESULT.CB_SUCCESS)
			{
				Success();
			}
			else
			{
				Failure(null);
			}
		}

		void Success()
		{
			++m_NbSuccesses;

			if(m_NbSuccesses == 2 && !IsFinished())
			{
				ServerLoadingWindow.NextStep();

				if(m_Callback != null)
					m_Callback(true);

				Finish();
			}
		}

		public override void Failure(ServerResponse i_Response)
		{
			if(m_Callback != null && !IsFinished())
				m_Callback(false);

			Finish();
		}
	}

	/// <summary>
	/// True while the head operation is running; Update then waits for it to finish or time out.
	/// </summary>
	bool m_OperationStarted = false;
	float m_TimeStarted;

	List<SCAsyncOperation> m_OperationList = new List<SCAsyncOperation>();
}
