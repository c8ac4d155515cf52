// Stand-in of Unity's player loop. Stand-in-only entry: Engine.Step(dt) runs one frame (Start, FixedUpdate and physics,
// Update, Invoke, coroutines, LateUpdate, engine components, end of frame, Destroy); Engine.Reset() starts a new empty world.
// Message methods (Awake, Update, OnTriggerEnter, ...) are found by name, public or not, on the class and its bases, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal class InvokeEntry { public string m_Method; public float m_Time; public float m_Repeat; }

		static readonly List<GameObject> ms_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> ms_Behaviours = new List<MonoBehaviour>();
		static readonly List<Component> ms_EngineComponents = new List<Component>();
		static readonly List<MonoBehaviour> ms_PendingStart = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> ms_Invokers = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> ms_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> ms_EndOfFrame = new List<Action>();
		static readonly Dictionary<string, MethodInfo> ms_Methods = new Dictionary<string, MethodInfo>();

		/// <summary>Exceptions thrown by the game's callbacks, caught and logged as Unity does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Raised at the start of each frame, before Start and Update: the host and input use it.</summary>
		public static event Action FrameStarted;

		#region Registry
		internal static void Register(GameObject go) { ms_Objects.Add(go); }
		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in ms_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
		}
		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type == typeof(GameObject)) { yield return go; continue; }
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
		#endregion

		#region Lifecycle
		internal static void OnComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb) ms_Behaviours.Add(mb);
			else if (c.GetType().Assembly == typeof(Engine).Assembly) ms_EngineComponents.Add(c);
			if (c.m_GameObject.activeInHierarchy) Activate(c);
		}

		static void Activate(Component c)
		{
			if (c.m_Destroyed) return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				if (c is MonoBehaviour) CallMessage(c, "Awake", null, out _);
				else c.EngineAwake();
			}
			if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
			if (c is Behaviour b && b.m_Enabled) Enable(b);
		}

		static void Enable(Behaviour b)
		{
			if (b is MonoBehaviour mb)
			{
				CallMessage(mb, "OnEnable", null, out _);
				if (!mb.m_Started && !ms_PendingStart.Contains(mb)) ms_PendingStart.Add(mb);
			}
		}

		static void Disable(Behaviour b)
		{
			if (b is MonoBehaviour) CallMessage(b, "OnDisable", null, out _);
		}

		/// <summary>Called after activeSelf or the parent of go changed, with the activeInHierarchy it had before.</summary>
		internal static void OnActiveChanged(GameObject go, bool i_WasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == i_WasActive) return;
			List<GameObject> tree = new List<GameObject>();
			CollectActiveTree(go, tree);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					if (now) { if (g.activeInHierarchy) Activate(c); }
					else
					{
						if (c is Behaviour b && b.m_Enabled && c.m_Awoken) Disable(b);
						if (c is MonoBehaviour mb) mb.StopAllCoroutines();
					}
				}
			}
		}
		static void CollectActiveTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				if (t.m_GameObject.m_ActiveSelf) CollectActiveTree(t.m_GameObject, into);
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (b.m_GameObject == null || !b.m_GameObject.activeInHierarchy || !b.m_Awoken) return;
			if (b.m_Enabled) Enable(b); else Disable(b);
		}
		#endregion

		#region Destroy
		internal static void ScheduleDestroy(Object obj, float t)
		{
			ms_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				bool active = go.activeInHierarchy;
				foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyNow(child.m_GameObject);
				foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, active);
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Destroyed = true;
				go.m_Destroyed = true;
				ms_Objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.m_GameObject); return; }
				DestroyComponent(c, c.m_GameObject != null && c.m_GameObject.activeInHierarchy);
				c.m_GameObject?.m_Components.Remove(c);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c, bool i_Active)
		{
			if (c.m_Destroyed || c is Transform) return;
			if (c is MonoBehaviour mb)
			{
				if (i_Active && mb.m_Enabled && mb.m_Awoken) Disable(mb);
				mb.StopAllCoroutines();
				mb.CancelInvoke();
				if (mb.m_Awoken) CallMessage(mb, "OnDestroy", null, out _);
				ms_Behaviours.Remove(mb);
				ms_PendingStart.Remove(mb);
			}
			else ms_EngineComponents.Remove(c);
			c.m_Destroyed = true;
		}
		#endregion

		#region Messages
		static MethodInfo FindMethod(Type type, string name, int i_ArgCount)
		{
			string key = type.FullName + ":" + name + ":" + i_ArgCount;
			if (ms_Methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					int n = mi.GetParameters().Length;
					if (n == i_ArgCount || (i_ArgCount == 1 && n == 0)) { m = mi; if (n == i_ArgCount) break; }
				}
			}
			ms_Methods[key] = m;
			return m;
		}

		/// <summary>Calls a message method by name (with no argument or the one given); an exception is logged, as Unity does.</summary>
		internal static object CallMessage(Object target, string name, object arg, out bool found)
		{
			MethodInfo m = FindMethod(target.GetType(), name, arg != null ? 1 : 0);
			if (m == null && arg == null) m = FindMethod(target.GetType(), name, 1);
			found = m != null;
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
			try
			{
				object r = m.Invoke(target, args);
				if (name == "Start" && r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
				return r;
			}
			catch (TargetInvocationException ex) { LogException(ex.InnerException); }
			return null;
		}

		internal static bool SendTo(Component c, string name, object arg)
		{
			CallMessage(c, name, arg, out bool found);
			return found;
		}

		internal static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in ms_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Started && mb.m_Enabled && mb.m_GameObject.activeInHierarchy) CallMessage(mb, name, null, out _);
		}
		#endregion

		#region Loop
		/// <summary>Runs one frame of i_DeltaTime real seconds.</summary>
		public static void Step(float i_DeltaTime)
		{
			WWW.WaitPending();
			Time.BeginFrame(i_DeltaTime);
			FrameStarted?.Invoke();
			RunStarts();
			Time.m_Accumulator += Time.deltaTime;
			float fixedStep = Time.fixedDeltaTime;
			while (Time.m_Accumulator >= fixedStep - 1E-6f && fixedStep > 0f)
			{
				Time.m_Accumulator -= fixedStep;
				Time.m_InFixed = true;
				Time.fixedTime += fixedStep;
				CallAll("FixedUpdate");
				Physics.Step(fixedStep);
				Time.m_InFixed = false;
			}
			RunStarts();
			CallAll("Update");
			RunInvokes();
			RunCoroutines();
			CallAll("LateUpdate");
			foreach (Component c in ms_EngineComponents.ToArray())
				if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy && (!(c is Behaviour b) || b.m_Enabled)) c.EngineTick(Time.deltaTime, Time.unscaledDeltaTime);
			foreach (Action a in ms_EndOfFrame.ToArray()) { ms_EndOfFrame.Remove(a); a(); }
			RunDestroys();
			Input.EndFrame();
		}

		/// <summary>Runs frames of i_DeltaTime until i_Seconds of real time have passed.</summary>
		public static void Run(float i_Seconds, float i_DeltaTime = 1f / 30f)
		{
			for (float t = 0f; t < i_Seconds - 1E-5f; t += i_DeltaTime) Step(i_DeltaTime);
		}

		/// <summary>Runs frames until the condition holds or i_MaxSeconds pass; returns whether it holds.</summary>
		public static bool RunUntil(Func<bool> i_Condition, float i_MaxSeconds = 30f, float i_DeltaTime = 1f / 30f)
		{
			for (float t = 0f; t < i_MaxSeconds; t += i_DeltaTime)
			{
				if (i_Condition()) return true;
				Step(i_DeltaTime);
			}
			return i_Condition();
		}

		internal static void AtEndOfFrame(Action a) { ms_EndOfFrame.Add(a); }

		static void RunStarts()
		{
			while (ms_PendingStart.Count > 0)
			{
				MonoBehaviour[] pending = ms_PendingStart.ToArray();
				ms_PendingStart.Clear();
				foreach (MonoBehaviour mb in pending)
				{
					if (mb.m_Destroyed || mb.m_Started) continue;
					if (!mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
					mb.m_Started = true;
					CallMessage(mb, "Start", null, out _);
				}
			}
		}

		internal static void TrackInvoker(MonoBehaviour mb) { if (!ms_Invokers.Contains(mb)) ms_Invokers.Add(mb); }
		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in ms_Invokers.ToArray())
			{
				if (mb.m_Destroyed) { ms_Invokers.Remove(mb); continue; }
				foreach (InvokeEntry e in mb.m_Invokes.ToArray())
				{
					if (e.m_Time > Time.time || !mb.m_Invokes.Contains(e)) continue;
					if (e.m_Repeat > 0f) e.m_Time += e.m_Repeat; else mb.m_Invokes.Remove(e);
					if (mb.m_Enabled && mb.m_GameObject.activeInHierarchy || e.m_Repeat <= 0f) CallMessage(mb, e.m_Method, null, out _);
				}
				if (mb.m_Invokes.Count == 0) ms_Invokers.Remove(mb);
			}
		}

		static void RunCoroutines()
		{
			foreach (MonoBehaviour mb in ms_Behaviours.ToArray())
			{
				if (mb.m_Coroutines.Count == 0) continue;
				foreach (Coroutine c in mb.m_Coroutines.ToArray())
					if (!c.m_Done && c.Ready()) c.Run();
				mb.m_Coroutines.RemoveAll(c => c.m_Done);
			}
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> kv in ms_DestroyQueue.ToArray())
			{
				if (kv.Value > Time.time + 1E-5f) continue;
				ms_DestroyQueue.Remove(kv);
				DestroyNow(kv.Key);
			}
		}

		/// <summary>Destroys every object and clears time, input, scenes and settings, for a new run in the same process.</summary>
		public static void Reset()
		{
			WWW.WaitPending(); // requests already sent reach the server before the world goes
			// What an OnDestroy makes while the world goes (a Singleton's Instance) goes too.
			for (int pass = 0; pass < 10 && ms_Objects.Count > 0; pass++)
				foreach (GameObject go in ms_Objects.ToArray())
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			ms_Objects.Clear(); ms_Behaviours.Clear(); ms_EngineComponents.Clear(); ms_PendingStart.Clear();
			ms_Invokers.Clear(); ms_DestroyQueue.Clear(); ms_EndOfFrame.Clear(); Exceptions.Clear();
			Time.Reset();
			Input.Reset();
			SceneManagement.SceneManager.Reset();
			ResetHooks?.Invoke();
		}
		/// <summary>Parts of the stand-in that hold state of their own clear it here.</summary>
		internal static event Action ResetHooks;
		#endregion
	}
}

namespace UnityEngine
{
	public static partial class Engine
	{
		/// <summary>A copied tree wakes: its components join the loop, and Awake/OnEnable run where it is active.</summary>
		internal static void OnInstantiated(GameObject i_Root)
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(i_Root, tree);
			foreach (GameObject g in tree)
			{
				Register(g);
				foreach (Component c in g.m_Components)
				{
					if (c is MonoBehaviour mb) ms_Behaviours.Add(mb);
					else if (!(c is Transform) && c.GetType().Assembly == typeof(Engine).Assembly) ms_EngineComponents.Add(c);
				}
			}
			foreach (GameObject g in tree)
				if (g.activeInHierarchy) foreach (Component c in g.m_Components.ToArray()) Activate(c);
		}
		static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform t in go.m_Transform.m_Children) CollectTree(t.m_GameObject, into);
		}
	}
}
