// Stand-in of the Facebook Unity SDK: the app's Facebook settings, set by the game before FB.Init; the stand-in only keeps them.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FacebookSettings
	{
		public static List<string> AppIds = new List<string>();
		public static bool Cookie;
		public static bool Status;
		public static bool FrictionlessRequests;
	}
}
