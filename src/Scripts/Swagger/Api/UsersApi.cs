using System;
using System.Collections.Generic;
using IO.Swagger.Client;
using IO.Swagger.Model;

namespace IO.Swagger.Api
{
	/// <summary>
	/// Represents a collection of functions to interact with the API endpoints
	/// </summary>
	public class UsersApi : IUsersApi
	{
		/// <summary>
		/// Shared by every call from this instance. When it is Configuration.DefaultApiClient, a
		/// base path change here also reaches every other UsersApi built without a client.
		/// </summary>
		public ApiClient m_ApiClient;

		/// <summary>
		/// Initializes a new instance of the <see cref="UsersApi"/> class
		/// using Configuration.default
		/// </summary>
		/// <param name="apiClient"> an instance of ApiClient (optional)
		/// <returns></returns>
		public UsersApi(ApiClient apiClient = null)
		{
			// Without an argument this instance shares the process-wide default client rather than
			// getting its own.
			if (apiClient == null)
				// use the default one in Configuration
				this.m_ApiClient = Configuration.DefaultApiClient;
			else
				this.m_ApiClient = apiClient;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UsersApi"/> class
		/// </summary>
		/// <returns></returns>                              
		public UsersApi(String basePath)
		{
			// Gets a client of its own, so SetBasePath on this instance leaves the default client
			// untouched.
			this.m_ApiClient = new ApiClient(basePath);
		}
		
		/// <summary>
		/// Sets the base path of the API client.
		/// </summary>
		/// <value>The base path</value>
		public void SetBasePath(String basePath)
		{
			// Mutates the client in place instead of replacing it, so every holder of the same
			// client sees the new path.
			this.m_ApiClient.m_BasePath = basePath;
		}			
				
		/// <summary>
		/// Gets the base path of the API client.
		/// </summary>
		/// <value>The base path needed</value>
		public String GetBasePath (String basePath)
		{
			return this.m_ApiClient.m_BasePath;
		}					


		/// <summary>
		/// login with facebook access token Log-in a user
		/// </summary>
		/// <exception cref="IO.Swagger.Client.ApiException">Thrown when fails to make API call</exception>
		/// <param name="facebookLoginInfo"></param>
		/// <param name="i_SuccessCallback">success response</param>
		/// <param name="i_ErrorCallback">failure response</param>
		public void FacebookLogin (FacebookLoginInfo facebookLoginInfo,
			Action<InlineResponse200> i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null)
		{
			// verify the required parameter 'facebookLoginInfo' is set
			if (facebookLoginInfo == null)
				throw new ApiException(400, "Missing required parameter 'facebookLoginInfo' when calling FacebookLogin");

			// Appended directly to the client's base path with no separator added.
			var path = "/facebook-login";

			var queryParams = new Dictionary<String, String> ();
			var headerParams = new Dictionary<String, String> ();

			String postBody = null;
			// The whole model becomes the JSON body, with field names as keys, e.g.
			// {"facebookAccessToken":"..."}.
			postBody = LitJson.JsonMapper.ToJson (facebookLoginInfo); // http body (model) parameter

			headerParams.Add ("content-type", "application/json");

			// Only status 200 counts as success; any other code, including other 2xx codes, goes
			// to the error callback.
			m_ApiClient.CallApi(path, "POST", queryParams, postBody, headerParams, 
				
				i_Callback: (ServerResponse i_Response) => {
				// error response
				if(i_Response.m_StatusCode != 200)
				{
					// Both callbacks are optional; when the one that applies is null, the response
					// is dropped.
					if (i_ErrorCallback != null)
						i_ErrorCallback(i_Response);
					return;
				}
				// The body is parsed only when a success callback exists, so a body that doesn't
				// parse goes unnoticed without one.
				if (i_SuccessCallback != null)
					i_SuccessCallback.DynamicInvoke(LitJson.JsonMapper.ToObject<InlineResponse200>(i_Response.m_TextContent));
			});
		}
			
		/// <summary>
		/// forget the user owning the given access token
		/// </summary>
		/// <exception cref="IO.Swagger.Client.ApiException">Thrown when fails to make API call</exception>
		/// <param name="authorization">access token obtained from login api</param>
		/// <param name="i_SuccessCallback">success response</param>
		/// <param name="i_ErrorCallback">failure response</param>
		public void ForgetUser (string authorization, Action i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null)
		{
			// verify the required parameter 'authorization' is set
			if (authorization == null)
				throw new ApiException(400, "Missing required parameter 'authorization' when calling ForgetUser");

			var path = "/forget-user";

			var queryParams = new Dictionary<String, String> ();
			var headerParams = new Dictionary<String, String> ();

			// No body is sent here; CallApi replaces a null body with a one-byte body before
			// signing.
			String postBody = null;

			if (authorization != null) headerParams.Add ("Authorization", m_ApiClient.ParameterToString (authorization)); // header parameter
			// text/plain is declared even though the request carries no real body.
			headerParams.Add ("content-type", "text/plain");

			// Same rule as the login calls: any status other than 200 is reported as an error.
			m_ApiClient.CallApi(path, "POST", queryParams, postBody, headerParams, 
				i_Callback: (ServerResponse i_Response) => {
				// error response
				if(i_Response.m_StatusCode != 200)
				{
					if (i_ErrorCallback != null)
						i_ErrorCallback(i_Response);
					return;
				}
				if (i_SuccessCallback != null)
					i_SuccessCallback();
			});
		}
			
		/// <summary>
		/// login with GuestLoginInfo Log-in a user
		/// </summary>
		/// <exception cref="IO.Swagger.Client.ApiException">Thrown when fails to make API call</exception>
		/// <param name="guestLoginInfo"></param>
		/// <param name="i_SuccessCallback">success response</param>
		/// <param name="i_ErrorCallback">failure response</param>
		public void GuestLogin (GuestLoginInfo guestLoginInfo, Action<InlineResponse200> i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null)
		{
			// verify the required parameter 'guestLoginInfo' is set
			if (guestLoginInfo == null)
				throw new ApiException(400, "Missing required parameter 'guestLoginInfo' when calling GuestLogin");

			var path = "/guest-login";

			var queryParams = new Dictionary<String, String> ();
			var headerParams = new Dictionary<String, String> ();

			String postBody = null;
			// JSON body carrying only the deviceId field.
			postBody = LitJson.JsonMapper.ToJson(guestLoginInfo); // http body (model) parameter

			headerParams.Add("content-type", "application/json");

			m_ApiClient.CallApi(path, "POST", queryParams, postBody, headerParams, 
				i_Callback: (ServerResponse i_Response) => {
				
				// error response
				if(i_Response.m_StatusCode != 200)
				{
					if (i_ErrorCallback != null)
						i_ErrorCallback(i_Response);
					return;
				}
				if (i_SuccessCallback != null)
					i_SuccessCallback.DynamicInvoke(LitJson.JsonMapper.ToObject<InlineResponse200>(i_Response.m_TextContent));
			});
		}
			
		/// <summary>
		/// Link Facebook account to the current user if it hasn't been linked yet
		/// </summary>
		/// <exception cref="IO.Swagger.Client.ApiException">Thrown when fails to make API call</exception>
		/// <param name="authorization">access token obtained from login api</param>
		/// <param name="facebookAccessToken"></param>
		/// <param name="i_SuccessCallback">success response</param>
		/// <param name="i_ErrorCallback">failure response</param>
		public void LinkFacebookAccount (string authorization, string facebookAccessToken, Action i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null)
		{
			// verify the required parameter 'authorization' is set
			if (authorization == null)
				throw new ApiException(400, "Missing required parameter 'authorization' when calling LinkFacebookAccount");
			// verify the required parameter 'facebookAccessToken' is set
			if (facebookAccessToken == null)
				throw new ApiException(400, "Missing required parameter 'facebookAccessToken' when calling LinkFacebookAccount");

			var path = "/facebook-link";

			var queryParams = new Dictionary<String, String> ();
			var headerParams = new Dictionary<String, String> ();

			String postBody = null;
			// The token is sent raw as a text/plain body, not wrapped in JSON like the login
			// models.
			postBody = facebookAccessToken.ToString (); // http body (model) parameter

			if (authorization != null)
				headerParams.Add ("Authorization", m_ApiClient.ParameterToString (authorization)); // header parameter
			headerParams.Add ("content-type", "text/plain");

			m_ApiClient.CallApi(path, "POST", queryParams, postBody, headerParams, i_Callback: (ServerResponse i_Response) => {
				
				// error response
				if(i_Response.m_StatusCode != 200)
				{
					if (i_ErrorCallback != null)
						i_ErrorCallback(i_Response);
					return;
				}

				if (i_SuccessCallback != null)
					i_SuccessCallback();
			});
		}
			
		/// <summary>
		/// invalidate access token
		/// </summary>
		/// <exception cref="IO.Swagger.Client.ApiException">Thrown when fails to make API call</exception>
		/// <param name="authorization">access token obtained from login api</param>
		/// <param name="i_SuccessCallback">success response</param>
		/// <param name="i_ErrorCallback">failure response</param>
		public void Logout (string authorization, Action i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null)
		{
			// verify the required parameter 'authorization' is set
			if (authorization == null)
				throw new ApiException(400, "Missing required parameter 'authorization' when calling Logout");

			var path = "/logout";

			var queryParams = new Dictionary<String, String>();
			var headerParams = new Dictionary<String, String>();

			// No body; the token travels only in the Authorization header.
			String postBody = null;

			if (authorization != null) 
				headerParams.Add ("Authorization", m_ApiClient.ParameterToString (authorization)); // header parameter
			headerParams.Add ("content-type", "text/plain");

			m_ApiClient.CallApi(path, "POST", queryParams, postBody, headerParams, i_Callback: (ServerResponse i_Response) => {

				// error response
				if(i_Response.m_StatusCode != 200)
				{
					if (i_ErrorCallback != null)
						i_ErrorCallback(i_Response);
					return;
				}

				// A 200 has no content to parse, so the success callback takes no arguments.
				if (i_SuccessCallback != null)
					i_SuccessCallback();
			});
		}

	}
}
