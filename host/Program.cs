// The host example: it does Unity's part for the game. It puts the boot scene in place (the ApplicationManager with its
// startup window, the managers kept for the whole game), fills each scene when it loads, runs the frames, and reads commands
// standing in for the screen and the finger, until the game quits. The save server's address comes from GAME_SERVER_URL (the stand-in's, see README). Commands: press NAME, release NAME, click NAME (NAME is an object or a path ending in it,
// e.g. ConfirmationPopup/BtnAccept, and NAME#N the N-th of several), drag NAME DX DY, tap X Y, swipe X1 Y1 X2 Y2 (screen points), key KEYCODE,
// wait SECONDS, screen, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DaltaZo;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
	const float Frame = 1f / 30f;
	static bool ms_Hooked;

	/// <summary>Unity's part at start: the boot scene (Scenes/Boot: the start object with its startup window, and the objects
	/// kept for the whole game), and each scene's objects (Scenes/&lt;name&gt;) put in place when the scene loads.</summary>
	public static GameObject Boot()
	{
		if (!ms_Hooked) SceneManager.sceneLoaded += (scene, mode) => FillScene(scene.name);
		ms_Hooked = true;
		GameObject boot = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/Boot"));
		boot.name = "Boot";
		UnityEngine.Object.DontDestroyOnLoad(boot);
		return boot;
	}

	public static void FillScene(string i_Scene)
	{
		GameObject scene = Resources.Load<GameObject>("Scenes/" + i_Scene);
		if (scene != null) UnityEngine.Object.Instantiate(scene).name = i_Scene;
	}

	/// <summary>The newest active object whose name, or path of names, ends as given ("(Clone)" left out); "PATH#N" is the
	/// N-th of them (from 1) in the order they were made.</summary>
	public static GameObject FindObject(string i_Path)
	{
		string[] place = i_Path.Split('#');
		string[] parts = place[0].Split('/');
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			Transform t = go.transform;
			int i = parts.Length - 1;
			while (i >= 0 && t != null && t.name.Replace("(Clone)", "") == parts[i]) { t = t.parent; i--; }
			if (i < 0) found.Add(go);
		}
		int n = place.Length > 1 ? int.Parse(place[1]) : found.Count;
		return n >= 1 && n <= found.Count ? found[n - 1] : null;
	}

	/// <summary>The open windows, top last, with the texts they show.</summary>
	public static string Screen()
	{
		List<string> lines = new List<string>();
		List<Window> windows = new List<Window>();
		foreach (WindowID.ID id in Enum.GetValues(typeof(WindowID.ID)))
		{
			Window w = Singleton<WindowManager>.Instance.GetWindow(id);
			if (w != null) windows.Add(w);
		}
		foreach (Window w in windows.OrderBy(w => w.transform.GetSiblingIndex()))
		{
			lines.Add("[" + w.name + "] " + w.CurrentState);
			foreach (TMP_Text text in w.GetComponentsInChildren<TMP_Text>())
				if (text.text.Length > 0) lines.Add("  " + text.name + ": " + text.text);
		}
		return string.Join(Environment.NewLine, lines);
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Main(string[] i_Args)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "host-data"));
		foreach (string[] setting in new[] { new[] { "GAME_SERVER_HMAC_CLIENT", "standin-client" }, new[] { "GAME_SERVER_HMAC_KEY", "standin-key" } })
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(setting[0]))) Environment.SetEnvironmentVariable(setting[0], setting[1]);
		Boot();
		Engine.Run(1f, Frame);

		string line;
		while (!Application.IsQuitting && (line = Console.ReadLine()) != null)
		{
			string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			GameObject target = a.Length > 1 && a[0] != "key" && a[0] != "wait" && a[0] != "tap" && a[0] != "swipe" ? FindObject(a[1]) : null;
			if (a.Length > 1 && target == null && (a[0] == "press" || a[0] == "release" || a[0] == "click" || a[0] == "drag")) { Console.WriteLine("no object " + a[1]); continue; }
			switch (a[0])
			{
				case "press": Engine.PointerDown(target); Engine.Step(Frame); break;
				case "release": Engine.PointerUp(target); Engine.Step(Frame); break;
				case "click": Engine.Click(target); break;
				case "drag": Engine.PointerDrag(target, new Vector2(F(a[2]), F(a[3]))); Engine.Step(Frame); break;
				case "tap":
					Engine.Touch(TouchPhase.Began, new Vector2(F(a[1]), F(a[2]))); Engine.Step(Frame);
					Engine.Touch(TouchPhase.Ended, new Vector2(F(a[1]), F(a[2]))); Engine.Step(Frame); break;
				case "swipe":
					Engine.Touch(TouchPhase.Began, new Vector2(F(a[1]), F(a[2]))); Engine.Step(Frame);
					Engine.Touch(TouchPhase.Moved, new Vector2(F(a[3]), F(a[4]))); Engine.Step(Frame);
					Engine.Touch(TouchPhase.Ended, new Vector2(F(a[3]), F(a[4]))); Engine.Step(Frame); break;
				case "key": Engine.TapKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1])); break;
				case "wait": Engine.Run(F(a[1]), Frame); break;
				case "screen": Console.WriteLine(Screen()); break;
				case "quit": Application.Quit(); break;
				default: Console.WriteLine("unknown command " + a[0]); break;
			}
		}
		if (!Application.IsQuitting) Application.Quit();
		Engine.Reset();
	}
}
