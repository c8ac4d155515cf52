// Stand-in of Unity (UnityEngine.Assertions.Assert and UnityEngine.CrashLog.CrashReporting).
using System;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception { public AssertionException(string message) : base(message) { } }

	public static class Assert
	{
		public static bool raiseExceptions = true;
		static void Fail(string message) { if (raiseExceptions) throw new AssertionException(message); Debug.LogError(message); }
		public static void IsTrue(bool condition, string message = null) { if (!condition) Fail(message ?? "Value was False"); }
		public static void IsFalse(bool condition, string message = null) { if (condition) Fail(message ?? "Value was True"); }
		public static void IsNull(object value, string message = null) { if (!(value == null || value is Object o && o == null)) Fail(message ?? "Value was not Null"); }
		public static void IsNotNull(object value, string message = null) { if (value == null || value is Object o && o == null) Fail(message ?? "Value was Null"); }
		public static void AreEqual<T>(T expected, T actual, string message = null) { if (!Equals(expected, actual)) Fail(message ?? "Values are not equal: " + expected + " / " + actual); }
		public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (Equals(expected, actual)) Fail(message ?? "Values are equal: " + actual); }
	}
}

namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static bool m_Initialized;
		public static void Init(string cloudProjectId, string appVersion = "", string appName = "") { m_Initialized = true; }
	}
}
