// Stand-in of Unity's Android bridge (UnityEngine.AndroidJavaClass, AndroidJavaObject): a Java class name is looked up among the
// plugin stand-ins, the classes marked [AndroidJavaPlugin("java.class.Name")] in any loaded assembly; CallStatic calls its
// static methods and Call the methods of the object a call returned, by name. A plugin answers the game as Unity delivers a
// plugin's messages (UnitySendMessage), at the start of the next frame after the call has returned, with
// AndroidJavaPlugin.UnitySendMessageNextFrame (dropped if the object is gone by then).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public class AndroidJavaPluginAttribute : Attribute
	{
		public readonly string m_JavaClass;
		public AndroidJavaPluginAttribute(string i_JavaClass) { m_JavaClass = i_JavaClass; }

		static readonly List<KeyValuePair<GameObject, string[]>> ms_NextFrame = new List<KeyValuePair<GameObject, string[]>>();
		static AndroidJavaPluginAttribute() { Engine.FrameStarted += SendNextFrameMessages; }

		/// <summary>A plugin's answer to that object, delivered at the start of the next frame.</summary>
		public static void UnitySendMessageNextFrame(GameObject i_Object, string i_Method, string i_Message)
		{
			ms_NextFrame.Add(new KeyValuePair<GameObject, string[]>(i_Object, new[] { i_Method, i_Message }));
		}

		static void SendNextFrameMessages()
		{
			KeyValuePair<GameObject, string[]>[] l_Messages = ms_NextFrame.ToArray();
			ms_NextFrame.Clear();
			foreach (KeyValuePair<GameObject, string[]> l_Message in l_Messages)
				if (l_Message.Key != null) l_Message.Key.SendMessage(l_Message.Value[0], l_Message.Value[1], SendMessageOptions.DontRequireReceiver);
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal Type m_Type;
		internal object m_Instance;
		internal AndroidJavaObject() { }

		protected static object Invoke(Type i_Type, object i_Target, string i_Method, object[] i_Args)
		{
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (i_Target == null ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in i_Type.GetMethods(flags))
				if (m.Name == i_Method && m.GetParameters().Length == (i_Args?.Length ?? 0))
				{
					object r = m.Invoke(i_Target, i_Args);
					if (r != null && !(r is AndroidJavaObject) && !(r is string) && !r.GetType().IsPrimitive)
						return new AndroidJavaObject { m_Type = r.GetType(), m_Instance = r };
					return r;
				}
			throw new MissingMethodException(i_Type.Name, i_Method);
		}
		static T As<T>(object r) { return r == null ? default(T) : (T)r; }

		public void Call(string methodName, params object[] args) { Invoke(m_Type, m_Instance, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return As<T>(Invoke(m_Type, m_Instance, methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(m_Type, null, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return As<T>(Invoke(m_Type, null, methodName, args)); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { m_Type = FindPlugin(className); }

		internal static Type FindPlugin(string i_JavaClass)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.GetCustomAttribute<AndroidJavaPluginAttribute>()?.m_JavaClass == i_JavaClass) return t;
			}
			throw new Exception("java.lang.ClassNotFoundException: " + i_JavaClass);
		}
	}
}
