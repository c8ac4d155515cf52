// Stand-in of Unity (UnityEngine.Input, Touch, KeyCode) and its input injection. Stand-in-only entries: Engine.Touch, Engine.Mouse,
// Engine.Key (the device state that Input reads), Engine.PointerDown/PointerDrag/PointerUp/Click on a GameObject (the touch screen:
// they send the EventSystems handler calls to the components of that object and hold a touch while pressed).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public Vector2 rawPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> ms_Touches = new List<Touch>();
		static readonly HashSet<KeyCode> ms_Held = new HashSet<KeyCode>(), ms_Down = new HashSet<KeyCode>(), ms_Up = new HashSet<KeyCode>();
		static readonly bool[] ms_Mouse = new bool[3], ms_MouseDown = new bool[3], ms_MouseUp = new bool[3];

		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported { get { return true; } }
		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return ms_Touches.Count; } }
		public static Touch[] touches { get { return ms_Touches.ToArray(); } }
		public static Touch GetTouch(int index) { return ms_Touches[index]; }
		public static bool GetMouseButton(int button) { return ms_Mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return ms_MouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return ms_MouseUp[button]; }
		public static bool GetKey(KeyCode key) { return ms_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return ms_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return ms_Up.Contains(key); }
		public static bool anyKey { get { return ms_Held.Count > 0 || ms_Mouse[0]; } }
		public static bool anyKeyDown { get { return ms_Down.Count > 0 || ms_MouseDown[0]; } }
		public static float GetAxis(string axisName) { return 0f; }

		internal static void SetTouch(Touch t)
		{
			int i = ms_Touches.FindIndex(x => x.fingerId == t.fingerId);
			if (i >= 0) ms_Touches[i] = t; else ms_Touches.Add(t);
		}
		internal static void SetMouse(int button, bool down, Vector2 pos)
		{
			mousePosition = pos;
			if (down && !ms_Mouse[button]) ms_MouseDown[button] = true;
			if (!down && ms_Mouse[button]) ms_MouseUp[button] = true;
			ms_Mouse[button] = down;
		}
		internal static void SetKey(KeyCode key, bool down)
		{
			if (down && ms_Held.Add(key)) ms_Down.Add(key);
			if (!down && ms_Held.Remove(key)) ms_Up.Add(key);
		}
		/// <summary>After a frame: ended touches go, moved ones become stationary, the one-frame flags clear.</summary>
		internal static void EndFrame()
		{
			ms_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < ms_Touches.Count; i++) { Touch t = ms_Touches[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; ms_Touches[i] = t; }
			ms_Down.Clear(); ms_Up.Clear();
			for (int b = 0; b < 3; b++) { ms_MouseDown[b] = false; ms_MouseUp[b] = false; }
		}
		internal static void Reset()
		{
			ms_Touches.Clear(); ms_Held.Clear(); ms_Down.Clear(); ms_Up.Clear();
			for (int b = 0; b < 3; b++) { ms_Mouse[b] = false; ms_MouseDown[b] = false; ms_MouseUp[b] = false; }
			mousePosition = Vector3.zero;
		}
	}

	public static partial class Engine
	{
		/// <summary>A finger on the screen: Began, Moved or Ended at a screen point; the first finger also drives mouse button 0.</summary>
		public static void Touch(TouchPhase i_Phase, Vector2 i_ScreenPosition, int i_FingerId = 0)
		{
			Vector2 last = i_ScreenPosition;
			foreach (Touch t in Input.touches) if (t.fingerId == i_FingerId) last = t.position;
			Input.SetTouch(new Touch { fingerId = i_FingerId, position = i_ScreenPosition, rawPosition = i_ScreenPosition, deltaPosition = i_ScreenPosition - last, phase = i_Phase, tapCount = 1 });
			if (i_FingerId == 0) Input.SetMouse(0, i_Phase != TouchPhase.Ended && i_Phase != TouchPhase.Canceled, i_ScreenPosition);
		}
		public static void Mouse(int i_Button, bool i_Down, Vector2 i_ScreenPosition) { Input.SetMouse(i_Button, i_Down, i_ScreenPosition); }
		public static void Key(KeyCode i_Key, bool i_Down) { Input.SetKey(i_Key, i_Down); }
		/// <summary>Presses then releases a key over the next frame.</summary>
		public static void TapKey(KeyCode i_Key) { Input.SetKey(i_Key, true); Step(1f / 30f); Input.SetKey(i_Key, false); }

		public static PointerEventData PointerDown(GameObject i_Target, Vector3? i_WorldPoint = null, int i_PointerId = 0) { return EventSystem.InjectDown(i_Target, i_WorldPoint, i_PointerId); }
		public static void PointerDrag(GameObject i_Target, Vector2 i_ScreenDelta, int i_PointerId = 0) { EventSystem.InjectDrag(i_Target, i_ScreenDelta, i_PointerId); }
		public static void PointerUp(GameObject i_Target, int i_PointerId = 0) { EventSystem.InjectUp(i_Target, i_PointerId); }
		/// <summary>A tap on the object: press, a frame, release, a frame.</summary>
		public static void Click(GameObject i_Target)
		{
			PointerDown(i_Target);
			Step(1f / 30f);
			PointerUp(i_Target);
			Step(1f / 30f);
		}
	}
}
