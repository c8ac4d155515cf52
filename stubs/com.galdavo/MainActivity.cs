// Stand-in of the game's Android plugin com.galdavo.MainActivity (the app's main activity, reached through AndroidJavaClass):
// its logging switch and the app's persistent data folder, which here is this machine's Application.persistentDataPath.
using UnityEngine;

namespace Galdavo.Plugins
{
	[AndroidJavaPlugin("com.galdavo.MainActivity")]
	public class MainActivity
	{
		static readonly MainActivity ms_Instance = new MainActivity();

		public bool m_Logging = true;

		public static MainActivity GetInstance() { return ms_Instance; }
		public static string GetApplicationPersistentDirectory() { return Application.persistentDataPath + "/"; }
		public void EnableLogging(bool i_Enable) { m_Logging = i_Enable; }
	}
}
