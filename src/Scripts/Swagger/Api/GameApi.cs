using System;
using System.Collections.Generic;
using IO.Swagger.Client;
using IO.Swagger.Model;

namespace IO.Swagger.Api
{
	/// <summary>
	/// The save endpoints of the save server: the user's game state, sent and received.
	/// </summary>
	public class GameApi
	{
		public ApiClient m_ApiClient;

		public GameApi(String basePath)
		{
			this.m_ApiClient = new ApiClient(basePath);
		}

		/// <summary>
		/// Replaces the user's save on the server
		/// </summary>
		/// <param name="authorization">access token obtained from login api</param>
		/// <param name="saveGameState">the save</param>
		/// <param name="i_SuccessCallback">success response</param>
		/// <param name="i_ErrorCallback">failure response</param>
		public void Save(string authorization, SaveGameState saveGameState, Action i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null)
		{
			if (authorization == null)
				throw new ApiException(400, "Missing required parameter 'authorization' when calling Save");

			var headerParams = new Dictionary<String, String>();
			headerParams.Add("Authorization", m_ApiClient.ParameterToString(authorization));
			headerParams.Add("content-type", "application/json");

			m_ApiClient.CallApi("/save", "POST", new Dictionary<String, String>(), LitJson.JsonMapper.ToJson(saveGameState), headerParams,
				i_Callback: (ServerResponse i_Response) => {
				if (i_Response.m_StatusCode != 200)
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
		/// Gets the user's save from the server
		/// </summary>
		/// <param name="authorization">access token obtained from login api</param>
		/// <param name="i_SuccessCallback">success response</param>
		/// <param name="i_ErrorCallback">failure response</param>
		public void GetSave(string authorization, Action<LoadGameState> i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null)
		{
			if (authorization == null)
				throw new ApiException(400, "Missing required parameter 'authorization' when calling GetSave");

			var headerParams = new Dictionary<String, String>();
			headerParams.Add("Authorization", m_ApiClient.ParameterToString(authorization));

			m_ApiClient.CallApi("/save", "GET", new Dictionary<String, String>(), null, headerParams,
				i_Callback: (ServerResponse i_Response) => {
				if (i_Response.m_StatusCode != 200)
				{
					if (i_ErrorCallback != null)
						i_ErrorCallback(i_Response);
					return;
				}
				if (i_SuccessCallback != null)
					i_SuccessCallback(LitJson.JsonMapper.ToObject<LoadGameState>(i_Response.m_TextContent));
			});
		}
	}
}
