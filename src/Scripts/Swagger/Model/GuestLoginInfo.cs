namespace IO.Swagger.Model
{
	/// <summary>
	/// Serialized whole as the GuestLogin body; the field name is the JSON key.
	/// </summary>
	public class GuestLoginInfo
	{
		/// <summary>
		/// Get or Sets deviceId
		/// </summary>
		public string deviceId;
	}
}
