// Stand-in of Unity (UnityEngine.Debug, Application, Screen, SystemInfo, QualitySettings, PlayerPrefs, Random): the player's
// services. The data folder comes from the UNITY_PERSISTENT_DATA_PATH environment variable (a temp folder by default);
// PlayerPrefs is a JSON file in it; screen size and device specs are settings of the stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34, Italian = 21, Portuguese = 28, Japanese = 22, Korean = 23, Chinese = 6, Russian = 30, Unknown = 43 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class Debug
	{
		/// <summary>Messages below this level are not printed (the host raises it to keep the screen clean).</summary>
		public static LogType PrintLevel = LogType.Log;
		public static bool isDebugBuild { get { return true; } }
		static void Write(LogType i_Type, object message)
		{
			if (i_Type == LogType.Exception || i_Type == LogType.Error || i_Type == LogType.Assert) { if (PrintLevel >= LogType.Error) Console.Error.WriteLine("[" + i_Type + "] " + message); }
			else if (i_Type <= PrintLevel) Console.WriteLine("[" + i_Type + "] " + message);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
		public static void Break() { }
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string productName { get; set; } = "My Dolphin Show";
		public static string identifier { get; set; } = "com.galdavo.game";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-standin-data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }
		/// <summary>The URLs the game asked to open, in order (a stand-in has no browser).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); }
		public static bool IsQuitting { get; private set; }
		static Application() { Engine.ResetHooks += () => IsQuitting = false; }
		public static void Quit()
		{
			IsQuitting = true;
			foreach (Object o in Engine.FindObjects(typeof(MonoBehaviour), true)) Engine.CallMessage(o, "OnApplicationQuit", null, out bool f);
		}
		public static event Action<string, string, LogType> logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 320f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; }
		public static bool fullScreen { get; set; } = true;
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		public static int systemMemorySize { get; set; } = 3072;
		public static int graphicsMemorySize { get; set; } = 1024;
		public static int processorCount { get; set; } = 4;
		public static int processorFrequency { get; set; } = 2000;
		public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
		public static string deviceModel { get; set; } = "Stand-in Phone";
		public static string deviceName { get; set; } = "Stand-in";
		public static string operatingSystem { get; set; } = "Android OS 10 / API-29";
		public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
	}

	public static class QualitySettings
	{
		static int ms_Level = 2;
		public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() { return ms_Level; }
		public static void SetQualityLevel(int index) { ms_Level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
		public static int vSyncCount { get; set; }
		public static int antiAliasing { get; set; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> ms_Values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, object> Values
		{
			get
			{
				if (ms_Values == null)
				{
					ms_Values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : null;
					ms_Values = ms_Values ?? new Dictionary<string, object>();
				}
				return ms_Values;
			}
		}
		static PlayerPrefs() { Engine.ResetHooks += () => ms_Values = null; }
		public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = (double)value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is double d ? (float)d : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}

	public static class Random
	{
		static System.Random ms_Random = new System.Random();
		public static void InitState(int seed) { ms_Random = new System.Random(seed); }
		public static int seed { set { InitState(value); } }
		public static float value { get { return (float)ms_Random.NextDouble(); } }
		public static float Range(float min, float max) { return min + (float)ms_Random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max > min ? ms_Random.Next(min, max) : min; }
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
		public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
		public static Vector3 onUnitSphere { get { return insideUnitSphere.normalized; } }
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
