// Stand-in of Unity (UnityEngine.Animator): keeps its parameters and plays no animation. It fires the animation events listed
// in its data (m_Events: a trigger, bool or state name, a delay, a message name) with SendMessage, so flows that wait on an
// animation event complete. An event may instead set a script field of the object as an animation curve on it would
// (m_Property, to the value m_Argument).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimatorEvent
	{
		/// <summary>The trigger (or bool set true, or state played) that starts the clip.</summary>
		public string m_On;
		/// <summary>Seconds of animation before the event fires.</summary>
		public float m_Delay;
		/// <summary>The message sent to the Animator's object.</summary>
		public string m_Message;
		/// <summary>Optional argument: a string, or an int when m_IntArgument is set.</summary>
		public string m_Argument;
		public bool m_IntArgument;
		/// <summary>Optional: the field of a script on the Animator's object that the clip sets to m_Argument at that time.</summary>
		public string m_Property;
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name; internal float m_Time;
		public bool IsName(string name) { return m_Name == name; }
		public float normalizedTime { get { return m_Time; } }
		public float length { get { return 1f; } }
		public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
		public int fullPathHash { get { return shortNameHash; } }
	}

	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public List<AnimatorEvent> m_Events = new List<AnimatorEvent>();
		public float speed = 1f;
		public bool applyRootMotion;
		public AnimatorUpdateMode updateMode;
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly HashSet<string> m_Triggers = new HashSet<string>();
		readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
		readonly List<KeyValuePair<AnimatorEvent, float>> m_Running = new List<KeyValuePair<AnimatorEvent, float>>();
		string m_State = "";
		float m_StateTime;

		public static int StringToHash(string name) { unchecked { int h = 23; foreach (char c in name) h = h * 31 + c; return h; } }

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetFloat(int id, float value) { m_Floats[id.ToString()] = value; }
		public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
		public float GetFloat(int id) { return GetFloat(id.ToString()); }
		public void SetInteger(string name, int value) { m_Ints[name] = value; }
		public int GetInteger(string name) { return m_Ints.TryGetValue(name, out int v) ? v : 0; }
		public void SetBool(string name, bool value)
		{
			bool was = GetBool(name);
			m_Bools[name] = value;
			if (value && !was) Fire(name);
		}
		public void SetBool(int id, bool value) { SetBool(id.ToString(), value); }
		public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool v) && v; }
		public bool GetBool(int id) { return GetBool(id.ToString()); }
		public void SetTrigger(string name) { m_Triggers.Add(name); Fire(name); }
		public void SetTrigger(int id) { SetTrigger(id.ToString()); }
		public void ResetTrigger(string name) { m_Triggers.Remove(name); }
		public void ResetTrigger(int id) { ResetTrigger(id.ToString()); }
		/// <summary>Whether the trigger was set and not yet consumed (the stand-in consumes a trigger when its events have fired).</summary>
		public bool IsTriggerSet(string name) { return m_Triggers.Contains(name); }
		public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }
		public float GetLayerWeight(int layerIndex) { return m_LayerWeights.TryGetValue(layerIndex, out float w) ? w : (layerIndex == 0 ? 1f : 0f); }
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; m_StateTime = normalizedTime; Fire(stateName); }
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
		public void Rebind() { m_Floats.Clear(); m_Ints.Clear(); m_Bools.Clear(); m_Triggers.Clear(); m_Running.Clear(); }
		public void Update(float deltaTime) { EngineTick(deltaTime, deltaTime); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Name = m_State, m_Time = m_StateTime }; }
		public bool isInitialized { get { return true; } }
		public int layerCount { get { return 1; } }

		void SetProperty(string i_Field, string i_Value)
		{
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
			{
				System.Reflection.FieldInfo f = mb.GetType().GetField(i_Field);
				if (f != null) f.SetValue(mb, Convert.ChangeType(i_Value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		void Fire(string i_On)
		{
			foreach (AnimatorEvent e in m_Events)
				if (e.m_On == i_On) m_Running.Add(new KeyValuePair<AnimatorEvent, float>(e, e.m_Delay));
		}

		internal override void EngineTick(float i_DeltaTime, float i_Unscaled)
		{
			float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? i_Unscaled : i_DeltaTime) * speed;
			m_StateTime += dt;
			for (int i = 0; i < m_Running.Count; i++)
			{
				KeyValuePair<AnimatorEvent, float> kv = m_Running[i];
				float left = kv.Value - dt;
				if (left > 0f) { m_Running[i] = new KeyValuePair<AnimatorEvent, float>(kv.Key, left); continue; }
				m_Running.RemoveAt(i--);
				m_Triggers.Remove(kv.Key.m_On);
				AnimatorEvent e = kv.Key;
				if (!string.IsNullOrEmpty(e.m_Property)) SetProperty(e.m_Property, e.m_Argument);
				if (string.IsNullOrEmpty(e.m_Message)) continue;
				object arg = e.m_Argument == null ? null : (e.m_IntArgument ? (object)int.Parse(e.m_Argument) : e.m_Argument);
				gameObject.SendMessage(e.m_Message, arg, SendMessageOptions.DontRequireReceiver);
				if (m_Destroyed) return;
			}
		}
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public WrapMode preWrapMode, postWrapMode;
		public AnimationCurve() { keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f)) { m_Smooth = true }; }
		internal bool m_Smooth;
		public int AddKey(float time, float value)
		{
			List<Keyframe> l = new List<Keyframe>(keys) { new Keyframe(time, value) };
			l.Sort((a, b) => a.time.CompareTo(b.time));
			keys = l.ToArray();
			return l.FindIndex(k => k.time == time);
		}
		/// <summary>Piecewise: Hermite between keys when tangents are given (linear tangents when not), clamped outside.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				Keyframe a = keys[i], b = keys[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt;
				if (!a.m_HasTangents && !b.m_HasTangents) return Mathf.LerpUnclamped(a.value, b.value, t);
				float t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public bool m_HasTangents;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; m_HasTangents = false; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; m_HasTangents = true; }
	}
}
