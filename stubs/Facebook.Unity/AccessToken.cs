// Stand-in of the Facebook Unity SDK: the signed-in user's access token, set by FB.LogInWithReadPermissions ("fbtoken-" +
// user id, which the save-server stand-in reads the Facebook user id from) and cleared by FB.LogOut.
namespace Facebook.Unity
{
	public class AccessToken
	{
		/// <summary>The token of the signed-in user, null when signed out.</summary>
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		internal AccessToken(string i_TokenString)
		{
			TokenString = i_TokenString;
		}
	}
}
