// Stand-in of Unity's Instantiate: a deep copy of the object tree and of every serialized field (public or [SerializeField],
// not [NonSerialized]), with references into the copied tree pointing at the copies. Fields that Unity does not serialize keep
// the value the new object's constructor gives them. Engine components copy all their own state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly ms_Engine = typeof(Object).Assembly;

		internal static Object Clone(Object i_Original, Transform i_Parent, bool i_WorldStays, Vector3? i_Position, Quaternion? i_Rotation)
		{
			if (i_Original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (i_Original is ScriptableObject so)
			{
				ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				CopyFields(so, copy, new Dictionary<object, object>());
				copy.name = so.name + "(Clone)";
				return copy;
			}
			if (!(i_Original is GameObject) && !(i_Original is Component))
			{
				Object copy = (Object)Activator.CreateInstance(i_Original.GetType(), true);
				CopyFields(i_Original, copy, new Dictionary<object, object>());
				copy.name = i_Original.name;
				return copy;
			}
			GameObject source = i_Original as GameObject ?? ((Component)i_Original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CopyTree(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				if (kv.Key is Component c && !(c is Transform)) { CopyFields(c, kv.Value, map); InitSerialized(kv.Value); }
			Transform t = clone.m_Transform;
			if (i_Parent != null)
			{
				t.m_Parent = i_Parent;
				i_Parent.m_Children.Add(t);
				clone.m_Scene = i_Parent.gameObject.m_Scene;
				if (i_WorldStays && !i_Position.HasValue) { t.position = source.m_Transform.position; t.rotation = source.m_Transform.rotation; }
			}
			if (i_Position.HasValue) t.position = i_Position.Value;
			if (i_Rotation.HasValue) t.rotation = i_Rotation.Value;
			Engine.OnInstantiated(clone);
			return (Object)map[i_Original];
		}

		/// <summary>Makes the new objects and components of the tree, still asleep; the fields are copied afterwards.</summary>
		static GameObject CopyTree(GameObject i_Source, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(i_Source.name, true);
			go.m_IsAsset = false;
			go.m_Scene = SceneManagement.SceneManager.GetActiveScene();
			go.m_ActiveSelf = i_Source.m_ActiveSelf;
			go.layer = i_Source.layer;
			go.tag = i_Source.tag;
			map[i_Source] = go;
			foreach (Component c in i_Source.m_Components)
			{
				if (c.m_Destroyed) continue;
				if (c is Transform st)
				{
					if (st is RectTransform) go.m_Transform.ReplaceBy(new RectTransform());
					Transform t = go.m_Transform;
					t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
					if (st is RectTransform sr) CopyFields(sr, t, map);
					map[st] = t;
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				go.AttachComponent(copy);
				map[c] = copy;
			}
			foreach (Transform child in i_Source.m_Transform.m_Children)
			{
				GameObject cgo = CopyTree(child.m_GameObject, map);
				cgo.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cgo.m_Transform);
			}
			return go;
		}

		static bool IsSerialized(FieldInfo f, bool i_EngineType)
		{
			if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly && !i_EngineType) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			if (i_EngineType) return true;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);
		}

		/// <summary>What Unity serializes in a script: primitives, enums, strings, objects, engine values, [Serializable] types, and arrays and lists of those.</summary>
		static bool SerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == ms_Engine) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
		}

		/// <summary>As Unity's serializer leaves them: a script's serialized strings, arrays, lists and [Serializable] classes are never null.</summary>
		internal static void InitSerialized(object i_Target, int i_Depth = 0)
		{
			if (i_Depth > 7) return;
			for (Type t = i_Target.GetType(); t != null && t.Assembly != ms_Engine && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (!IsSerialized(f, false) || typeof(Object).IsAssignableFrom(ft) || ft.IsPrimitive || ft.IsEnum) continue;
					object v = f.GetValue(i_Target);
					if (v == null)
					{
						if (ft == typeof(string)) v = "";
						else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
						else if (!ft.IsValueType && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) v = Activator.CreateInstance(ft, true);
						else continue;
						f.SetValue(i_Target, v);
					}
					if (!ft.IsArray && !(v is string) && !(v is System.Collections.IList) && ft.Assembly != ms_Engine)
					{
						InitSerialized(v, i_Depth + 1);
						if (ft.IsValueType) f.SetValue(i_Target, v);
					}
				}
			}
		}

		internal static void CopyFields(object i_From, object i_To, Dictionary<object, object> map, int i_Depth = 0)
		{
			for (Type t = i_From.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == ms_Engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f, engine)) continue;
					object v = f.GetValue(i_From);
					if (f.IsInitOnly)
					{
						// Engine containers created by the constructor are refilled in place.
						object target = f.GetValue(i_To);
						if (v is IDictionary sd && target is IDictionary td) { td.Clear(); foreach (DictionaryEntry e in sd) td[e.Key] = CopyValue(e.Value, map, i_Depth + 1, true); }
						else if (v is IList sl && target is IList tl && !(target is Array)) { tl.Clear(); foreach (object e in sl) tl.Add(CopyValue(e, map, i_Depth + 1, true)); }
						continue;
					}
					f.SetValue(i_To, CopyValue(v, map, i_Depth + 1, engine));
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int i_Depth, bool i_Engine)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type type = v.GetType();
			if (type.IsPrimitive || type.IsEnum || v is string || v is decimal) return v;
			if (i_Depth > 10) return null;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, i_Depth + 1, i_Engine), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) copy.Add(CopyValue(e, map, i_Depth + 1, i_Engine));
				return copy;
			}
			if (v is IDictionary d)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in d) copy[e.Key] = CopyValue(e.Value, map, i_Depth + 1, i_Engine);
				return copy;
			}
			if (type.IsValueType && type.Assembly == ms_Engine) return v;
			if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == ms_Engine)
			{
				// Unity serializes a plain [Serializable] class inline, so when two fields share
				// one instance, Instantiate gives each field its own copy. This stub keeps a
				// single copy for each source instance through map, so shared references stay
				// shared in the clone.
				if (map.TryGetValue(v, out object done)) return done;
				object copy = type.IsValueType ? RuntimeHelpers.GetUninitializedObject(type) : (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
				if (!type.IsValueType) map[v] = copy;
				CopyFields(v, copy, map, i_Depth);
				return copy;
			}
			return v;
		}
	}
}
