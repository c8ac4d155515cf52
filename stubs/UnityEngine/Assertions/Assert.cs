// Stand-in of Unity (UnityEngine.Assertions, whose namespace a game script imports, and UnityEngine.CrashLog.CrashReporting).
namespace UnityEngine.Assertions
{
	public static class Assert { }
}

namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static bool m_Initialized;
		public static void Init(string cloudProjectId, string appVersion = "", string appName = "") { m_Initialized = true; }
	}
}
