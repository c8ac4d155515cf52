using System;
using System.Collections.Generic;
using IO.Swagger.Client;
using IO.Swagger.Model;

namespace IO.Swagger.Api
{
	/// <summary>
	/// The server's own endpoints: its version and clock.
	/// </summary>
	public class ServerApi
	{
		public ApiClient m_ApiClient;

		public ServerApi(String basePath)
		{
			this.m_ApiClient = new ApiClient(basePath);
		}

		/// <summary>
		/// Gets the server's version, environment and time
		/// </summary>
		/// <param name="i_SuccessCallback">success response</param>
		/// <param name="i_ErrorCallback">failure response</param>
		public void GetServerInfo(Action<ServerInfo> i_SuccessCallback = null, Action<ServerResponse> i_ErrorCallback = null)
		{
			m_ApiClient.CallApi("/server-info", "GET", new Dictionary<String, String>(), null, new Dictionary<String, String>(),
				i_Callback: (ServerResponse i_Response) => {
				if (i_Response.m_StatusCode != 200)
				{
					if (i_ErrorCallback != null)
						i_ErrorCallback(i_Response);
					return;
				}
				if (i_SuccessCallback != null)
					i_SuccessCallback(LitJson.JsonMapper.ToObject<ServerInfo>(i_Response.m_TextContent));
			});
		}
	}
}
