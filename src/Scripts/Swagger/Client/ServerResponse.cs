namespace IO.Swagger.Client
{
	/// <summary>
	/// The answer of the server to a request: its HTTP status (0 when the server could not be reached) and its body.
	/// </summary>
	public class ServerResponse
	{
		public int m_StatusCode;
		public string m_TextContent;
	}
}
