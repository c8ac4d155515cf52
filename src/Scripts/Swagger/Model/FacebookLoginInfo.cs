namespace IO.Swagger.Model
{
	/// <summary>
	/// Serialized whole as the FacebookLogin body; the field name is the JSON key.
	/// </summary>
	public class FacebookLoginInfo
	{
		/// <summary>
		/// Get or Sets facebookAccessToken
		/// </summary>
		public string facebookAccessToken;
	}
}
