// Stand-in of Unity's coroutines (UnityEngine.Coroutine and the yield instructions): null waits a frame, WaitForSeconds waits in
// scaled time, a nested IEnumerator or Coroutine is waited for, AsyncOperation and CustomYieldInstruction until done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal bool m_Done;
		internal int m_StartFrame;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Waiting;
		float m_WaitUntil;

		internal Coroutine(IEnumerator i_Routine)
		{
			m_Stack.Push(i_Routine);
			m_StartFrame = Time.frameCount;
		}

		internal void Stop() { m_Done = true; m_Stack.Clear(); }

		internal bool Ready()
		{
			if (m_StartFrame == Time.frameCount) return false;
			switch (m_Waiting)
			{
				case null: return true;
				case WaitForSeconds _: return Time.time >= m_WaitUntil - 1E-5f;
				case Coroutine c: return c.m_Done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return true;
			}
		}

		internal void Run()
		{
			m_StartFrame = -1;
			while (!m_Done && m_Stack.Count > 0)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Engine.LogException(e);
					Stop();
					return;
				}
				if (m_Done) return;
				if (!more) { m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
				m_Waiting = y;
				if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
				m_StartFrame = Time.frameCount;
				if (y is Coroutine c && c.m_Done) continue;
				return;
			}
			m_Done = true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_IsDone ? 1f : m_Progress; } }
		internal void Complete() { m_IsDone = true; m_Progress = 1f; }
	}

	public static class Time
	{
		internal static float m_Accumulator;
		internal static bool m_InFixed;
		static float ms_DeltaTime, ms_UnscaledDeltaTime, ms_LevelLoadTime;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333333f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// This gives the same value as unscaledTime, so it moves only when a frame begins, while
		/// Unity's realtimeSinceStartup keeps moving within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float fixedTime { get; internal set; }
		public static float deltaTime { get { return m_InFixed ? fixedDeltaTime : ms_DeltaTime; } }
		public static float unscaledDeltaTime { get { return ms_UnscaledDeltaTime; } }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - ms_LevelLoadTime; } }

		internal static void BeginFrame(float i_RealDelta)
		{
			frameCount++;
			ms_UnscaledDeltaTime = i_RealDelta;
			ms_DeltaTime = Mathf.Min(i_RealDelta, maximumDeltaTime) * timeScale;
			unscaledTime += i_RealDelta;
			time += ms_DeltaTime;
		}
		internal static void LevelLoaded() { ms_LevelLoadTime = time; }
		internal static void Reset()
		{
			// The real-time clock (unscaledTime) goes on across worlds, as it does since the start of the process.
			timeScale = 1f; fixedDeltaTime = 0.02f; time = 0f; fixedTime = 0f;
			frameCount = 0; ms_DeltaTime = 0f; ms_UnscaledDeltaTime = 0f; m_Accumulator = 0f; ms_LevelLoadTime = 0f;
		}
	}
}
