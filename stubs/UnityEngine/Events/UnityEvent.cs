// Stand-in of Unity (UnityEngine.Events): the callback types. A UnityEvent also calls the methods its data names
// (m_PersistentCalls: an object and a method name, called with SendMessage, with the event's value if it has one), as the
// ones set in Unity's inspector.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class PersistentCall
	{
		public GameObject m_Target;
		public string m_MethodName;
	}

	[Serializable]
	public class UnityEvent
	{
		public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		public void Invoke()
		{
			foreach (PersistentCall c in m_PersistentCalls) if (c.m_Target != null) c.m_Target.SendMessage(c.m_MethodName, SendMessageOptions.DontRequireReceiver);
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
		public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in m_Listeners.ToArray()) a(arg0);
			foreach (PersistentCall c in m_PersistentCalls) if (c.m_Target != null) c.m_Target.SendMessage(c.m_MethodName, arg0, SendMessageOptions.DontRequireReceiver);
		}
	}
}
