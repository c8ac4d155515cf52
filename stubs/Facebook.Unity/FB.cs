// Stand-in of the Facebook Unity SDK (sign-in and social dialogs): no network. Sign-in always succeeds for one made-up local
// user (the stand-in-only StandInUserId, StandInFirstName, StandInLastName), whose token is "fbtoken-" + user id; the Graph
// API knows only that user ("me" or the id: id, name, first_name, last_name, no picture) and friends lists are empty; no
// dialog is shown, so share, invite and app request answer as cancelled. Callbacks are called at once.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	/// <summary>Graph API request methods.</summary>
	public enum HttpMethod
	{
		GET
	}

	/// <summary>Entry of the SDK.</summary>
	public static class FB
	{
		#region Stand-in settings
		public static string StandInUserId = "1000001";
		public static string StandInFirstName = "Local";
		public static string StandInLastName = "Player";
		#endregion

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(Action i_OnInitComplete)
		{
			IsInitialized = true;
			i_OnInitComplete?.Invoke();
		}

		public static void ActivateApp()
		{
		}

		/// <summary>Signs the local user in, whatever the permissions.</summary>
		public static void LogInWithReadPermissions(IEnumerable<string> i_Permissions, FacebookDelegate<ILoginResult> i_Callback)
		{
			AccessToken.CurrentAccessToken = new AccessToken("fbtoken-" + StandInUserId);
			i_Callback?.Invoke(new StandInResult(new Dictionary<string, object> {
				{ "access_token", AccessToken.CurrentAccessToken.TokenString }, { "user_id", StandInUserId } }));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>Answers "&lt;user&gt;/friends" with an empty list and "me" or the local user's id with that user; any other path is an error.</summary>
		public static void API(string i_Query, HttpMethod i_Method, FacebookDelegate<IGraphResult> i_Callback)
		{
			string l_Path = i_Query.Split('?')[0];
			if (l_Path.EndsWith("/friends"))
				i_Callback?.Invoke(new StandInResult(new Dictionary<string, object> { { "data", new List<object>() } }));
			else if (l_Path == "me" || l_Path == StandInUserId)
				i_Callback?.Invoke(new StandInResult(new Dictionary<string, object> { { "id", StandInUserId },
					{ "name", StandInFirstName + " " + StandInLastName }, { "first_name", StandInFirstName }, { "last_name", StandInLastName } }));
			else
			{
				string l_Error = "Unknown object: " + l_Path;
				i_Callback?.Invoke(new StandInResult(new Dictionary<string, object> { { "error", l_Error } }) { Error = l_Error });
			}
		}

		public static void ShareLink(Uri i_ContentURL, string i_Title, string i_Description, Uri i_PhotoURL, FacebookDelegate<IShareResult> i_Callback)
		{
			i_Callback?.Invoke(StandInResult.Closed());
		}

		public static void AppRequest(string i_Message, object i_ActionType, object i_ObjectId, IEnumerable<string> i_To, IEnumerable<object> i_Filters,
			string i_Data, string i_Title, FacebookDelegate<IAppRequestResult> i_Callback)
		{
			i_Callback?.Invoke(StandInResult.Closed());
		}

		/// <summary>Calls of mobile platforms only.</summary>
		public static class Mobile
		{
			public static void AppInvite(Uri i_AppLinkURL, Uri i_PreviewImageURL, FacebookDelegate<IAppInviteResult> i_Callback)
			{
				i_Callback?.Invoke(StandInResult.Closed());
			}
		}
	}
}
