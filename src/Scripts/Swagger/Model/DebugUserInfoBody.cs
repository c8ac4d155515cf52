namespace IO.Swagger.Model
{
	/// <summary>
	/// Each field name is its JSON key, so renaming a field changes the wire format. All values,
	/// appVersion included, are strings.
	/// </summary>
	public class DebugUserInfoBody
	{
		/// <summary>
		/// Get or Sets userId
		/// </summary>
		public string userId;
		/// <summary>
		/// Get or Sets deviceId
		/// </summary>
		public string deviceId;
		/// <summary>
		/// Get or Sets facebookId
		/// </summary>
		public string facebookId;
		/// <summary>
		/// Get or Sets appVersion
		/// </summary>
		public string appVersion;
		/// <summary>
		/// Get or Sets deviceType
		/// </summary>
		public string deviceType;

	}
}
