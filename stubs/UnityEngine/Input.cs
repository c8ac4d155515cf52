// Stand-in of Unity (UnityEngine.Input, Touch, KeyCode) and its input injection. Stand-in-only entries: Engine.Touch, Engine.Mouse,
// Engine.TapKey (the device state that Input reads), Engine.PointerDown/PointerDrag/PointerUp/Click on a GameObject (the touch screen:
// they send the EventSystems handler calls to the components of that object and hold a touch while pressed).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum KeyCode { Escape = 27, H = 104, Y = 121 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> ms_Touches = new List<Touch>();
		static readonly HashSet<KeyCode> ms_Held = new HashSet<KeyCode>(), ms_Down = new HashSet<KeyCode>();
		static readonly bool[] ms_Mouse = new bool[3];

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return ms_Touches.Count; } }
		public static Touch[] touches { get { return ms_Touches.ToArray(); } }
		public static bool GetMouseButton(int button) { return ms_Mouse[button]; }
		public static bool GetKeyDown(KeyCode key) { return ms_Down.Contains(key); }

		internal static void SetTouch(Touch t)
		{
			int i = ms_Touches.FindIndex(x => x.fingerId == t.fingerId);
			if (i >= 0) ms_Touches[i] = t; else ms_Touches.Add(t);
		}
		internal static void SetMouse(int button, bool down, Vector2 pos)
		{
			mousePosition = pos;
			ms_Mouse[button] = down;
		}
		internal static void SetKey(KeyCode key, bool down)
		{
			if (down && ms_Held.Add(key)) ms_Down.Add(key);
			if (!down) ms_Held.Remove(key);
		}
		/// <summary>After a frame: ended touches go, moved ones become stationary, the key presses clear.</summary>
		internal static void EndFrame()
		{
			ms_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < ms_Touches.Count; i++) { Touch t = ms_Touches[i]; t.phase = TouchPhase.Stationary; ms_Touches[i] = t; }
			ms_Down.Clear();
		}
		internal static void Reset()
		{
			ms_Touches.Clear(); ms_Held.Clear(); ms_Down.Clear();
			for (int b = 0; b < 3; b++) ms_Mouse[b] = false;
			mousePosition = Vector3.zero;
		}
	}

	public static partial class Engine
	{
		/// <summary>A finger on the screen: Began, Moved or Ended at a screen point; the first finger also drives mouse button 0.</summary>
		public static void Touch(TouchPhase i_Phase, Vector2 i_ScreenPosition, int i_FingerId = 0)
		{
			Input.SetTouch(new Touch { fingerId = i_FingerId, position = i_ScreenPosition, phase = i_Phase });
			if (i_FingerId == 0) Input.SetMouse(0, i_Phase != TouchPhase.Ended && i_Phase != TouchPhase.Canceled, i_ScreenPosition);
		}
		public static void Mouse(int i_Button, bool i_Down, Vector2 i_ScreenPosition) { Input.SetMouse(i_Button, i_Down, i_ScreenPosition); }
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
