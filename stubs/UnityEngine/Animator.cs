// Stand-in of Unity (UnityEngine.Animator): keeps its parameters and plays no animation. It fires the animation events listed
// in its data (m_Events: a trigger or bool name, a delay, a message name) with SendMessage, so flows that wait on an
// animation event complete. An event may instead set a script field of the object as an animation curve on it would
// (m_Property, to the value m_Argument).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimatorEvent
	{
		/// <summary>The trigger (or bool set true) that starts the clip.</summary>
		public string m_On;
		/// <summary>Seconds of animation before the event fires.</summary>
		public float m_Delay;
		/// <summary>The message sent to the Animator's object.</summary>
		public string m_Message;
		/// <summary>Optional argument: a string.</summary>
		public string m_Argument;
		/// <summary>Optional: the field of a script on the Animator's object that the clip sets to m_Argument at that time.</summary>
		public string m_Property;
	}

	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	public class Animator : Behaviour
	{
		public List<AnimatorEvent> m_Events = new List<AnimatorEvent>();
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly HashSet<string> m_Triggers = new HashSet<string>();
		readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
		readonly List<KeyValuePair<AnimatorEvent, float>> m_Running = new List<KeyValuePair<AnimatorEvent, float>>();

		public static int StringToHash(string name) { unchecked { int h = 23; foreach (char c in name) h = h * 31 + c; return h; } }

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetFloat(int id, float value) { m_Floats[id.ToString()] = value; }
		public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetBool(string name, bool value)
		{
			bool was = GetBool(name);
			m_Bools[name] = value;
			if (value && !was) Fire(name);
		}
		public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool v) && v; }
		public void SetTrigger(string name) { m_Triggers.Add(name); Fire(name); }
		/// <summary>Whether the trigger was set and not yet consumed (the stand-in consumes a trigger when its events have fired).</summary>
		public bool IsTriggerSet(string name) { return m_Triggers.Contains(name); }
		public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }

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
				gameObject.SendMessage(e.m_Message, e.m_Argument, SendMessageOptions.DontRequireReceiver);
				if (m_Destroyed) return;
			}
		}
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve() { keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length { get { return keys.Length; } }
		public Keyframe this[int index] { get { return keys[index]; } }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
		/// <summary>Piecewise linear between keys, clamped outside.</summary>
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
				return Mathf.LerpUnclamped(a.value, b.value, t);
			}
			return keys[keys.Length - 1].value;
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}
}
