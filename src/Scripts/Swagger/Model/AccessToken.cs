namespace IO.Swagger.Model
{
	/// <summary>
	/// LitJson maps public fields by name, so renaming "token" changes the JSON key it reads.
	/// </summary>
	public class AccessToken
	{
		/// <summary>
		/// Get or Sets token
		/// </summary>
		public string token;
	}
}
