// Stand-in of Unity (UnityEngine.Debug, Application, Screen, SystemInfo, QualitySettings, PlayerPrefs, Random): the player's
// services. The data folder comes from the UNITY_PERSISTENT_DATA_PATH environment variable (a temp folder by default);
// PlayerPrefs is a JSON file in it; screen size and device specs are settings of the stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum LogType { Error = 0, Exception = 4 }

	public static class Debug
	{
		static void Write(LogType i_Type, object message)
		{
			Console.Error.WriteLine("[" + i_Type + "] " + message);
		}
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
	}

	public static class Application
	{
		/// <summary>
		/// Always Android, whatever the host, where Unity reports the platform the player actually
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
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
		/// <summary>The URLs the game asked to open, in order (a stand-in has no browser).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); }
		public static bool IsQuitting { get; private set; }
		static Application() { Engine.ResetHooks += () => IsQuitting = false; }
		/// <summary>
		/// Unlike Unity, nothing stops here: it only sets IsQuitting and sends OnApplicationQuit to
		/// every behaviour, active or not, while Engine.Step keeps running frames.
		/// </summary>
		public static void Quit()
		{
			IsQuitting = true;
			foreach (Object o in Engine.FindObjects(typeof(MonoBehaviour), true)) Engine.CallMessage(o, "OnApplicationQuit", null, out _);
		}
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get; set; } = 3072;
		public static int graphicsMemorySize { get; set; } = 1024;
		public static int processorCount { get; set; } = 4;
		public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
	}

	public static class QualitySettings
	{
		static int ms_Level = 2;
		public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() { return ms_Level; }
		public static void SetQualityLevel(int index) { ms_Level = Mathf.Clamp(index, 0, names.Length - 1); }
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
		/// <summary>
		/// Each SetInt and SetFloat writes the whole file at once, where Unity keeps changes in
		/// memory until Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = (double)value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is double d ? (float)d : defaultValue; }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}

	public static class Random
	{
		static System.Random ms_Random = new System.Random();
		public static void InitState(int seed) { ms_Random = new System.Random(seed); }
		/// <summary>
		/// Never returns max, since NextDouble stays below 1, while Unity's float Range can return
		/// max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)ms_Random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max > min ? ms_Random.Next(min, max) : min; }
	}
}
