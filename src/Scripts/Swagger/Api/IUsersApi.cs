/*
 * Declares the users calls: logins, logout, linking a Facebook account and forgetting the user.
 * Each reports through optional callbacks: a success callback, which the two logins give an
 * InlineResponse200, and an error callback that gets the ServerResponse.
 */
using System;
using IO.Swagger.Client;
using IO.Swagger.Model;

namespace IO.Swagger.Api
{
	/// <summary>
	/// The users endpoints of the save server.
	/// </summary>
	public interface IUsersApi
	{
		void FacebookLogin(FacebookLoginInfo facebookLoginInfo, Action<InlineResponse200> i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null);
		void ForgetUser(string authorization, Action i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null);
		void GuestLogin(GuestLoginInfo guestLoginInfo, Action<InlineResponse200> i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null);
		void LinkFacebookAccount(string authorization, string facebookAccessToken, Action i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null);
		void Logout(string authorization, Action i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null);
	}
}
