/*
 * Each name maps to a Pool holding its prefab, a parent for its objects and two lists: inactive
 * free objects and handed-out used ones. Awake creates the start pools once the singleton is set
 * up, and AddLoadedPrefabToPool can add more later. Taking an object moves it from free to used,
 * and PoolObject moves it back by searching every pool's used list. Pool names are unique, because
 * a second add under an existing name is ignored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pools of instantiated prefabs by name: an object is taken from its pool (activated and sent PoolOnStart)
/// and given back (deactivated) instead of being instantiated and destroyed each time.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
	#region Class and structures
	/// <summary>
	/// A pool the game needs from the start.
	/// </summary>
	[Serializable]
	public class PoolInfo
	{
		public GameObject m_Prefab;
		public string m_PoolName;
		public int m_Count;
	}

	class Pool
	{
		public GameObject m_Prefab;
		public Transform m_Parent;
		public List<GameObject> m_Free = new List<GameObject>();
		public List<GameObject> m_Used = new List<GameObject>();
	}
	#endregion

	#region Members
	public List<PoolInfo> m_StartPools = new List<PoolInfo>();

	private Dictionary<string, Pool> m_Pools = new Dictionary<string, Pool>();
	#endregion

	#region Unity
	public override void Awake()
	{
		// Must be set before base.Awake, since the singleton reads it there to keep this object
		// across scenes.
		m_DontDestroyOnLoad = true;
		base.Awake();

		foreach (PoolInfo l_Info in m_StartPools)
		{
			AddLoadedPrefabToPool(l_Info.m_Prefab, l_Info.m_PoolName, null, l_Info.m_Count);
		}
	}
	#endregion

	#region Pools
	public void AddLoadedPrefabToPool(GameObject i_Prefab, string i_PoolName, Transform i_Parent, int i_Count)
	{
		// A null prefab or a name already in use changes nothing, so the first prefab added under
		// a name keeps that name.
		if (i_Prefab == null || m_Pools.ContainsKey(i_PoolName))
		{
			return;
		}

		Pool l_Pool = new Pool();
		l_Pool.m_Prefab = i_Prefab;
		// Without a given parent, pooled objects hang under the manager and share its lifetime.
		l_Pool.m_Parent = (i_Parent != null) ? i_Parent : transform;
		m_Pools.Add(i_PoolName, l_Pool);

		for (int i = 0; i < i_Count; ++i)
		{
			l_Pool.m_Free.Add(NewObject(l_Pool));
		}
	}

	public void RemovePrefabFromPool(string i_PoolName, GameObject i_Prefab)
	{
		Pool l_Pool;
		// Removal needs both the name and the same prefab. Used objects are destroyed too, even
		// those still in play.
		if (!m_Pools.TryGetValue(i_PoolName, out l_Pool) || l_Pool.m_Prefab != i_Prefab)
		{
			return;
		}

		foreach (GameObject l_Object in l_Pool.m_Free)
		{
			Destroy(l_Object);
		}
		foreach (GameObject l_Object in l_Pool.m_Used)
		{
			Destroy(l_Object);
		}
		m_Pools.Remove(i_PoolName);
	}

	private GameObject NewObject(Pool i_Pool)
	{
		GameObject l_Object = Instantiate(i_Pool.m_Prefab, i_Pool.m_Parent);
		l_Object.SetActive(false);
		return l_Object;
	}
	#endregion

	#region Objects
	public GameObject GetObjectForType(string i_PoolName)
	{
		Pool l_Pool;
		// Unlike the other overload, this one never instantiates. It places the object at the
		// prefab's own position and rotation.
		if (!m_Pools.TryGetValue(i_PoolName, out l_Pool) || l_Pool.m_Free.Count == 0)
		{
			return null;
		}
		return GetObjectForType(i_PoolName, l_Pool.m_Prefab.transform.position, l_Pool.m_Prefab.transform.rotation, true);
	}

	/// <summary>
	/// A free object of the pool; when none is free, a new one unless i_OnlyPooled (then null).
	/// </summary>
	public GameObject GetObjectForType(string i_PoolName, Vector3 i_Position, Quaternion i_Rotation, bool i_OnlyPooled)
	{
		Pool l_Pool;
		if (!m_Pools.TryGetValue(i_PoolName, out l_Pool))
		{
			return null;
		}

		// Objects destroyed elsewhere compare equal to null in Unity; dropping them keeps a
		// destroyed object from being handed out.
		l_Pool.m_Free.RemoveAll(l_Object => l_Object == null);
		if (l_Pool.m_Free.Count == 0)
		{
			if (i_OnlyPooled)
			{
				return null;
			}
			// The pool grows by one. The new object is inactive, so the activation below is its
			// first.
			l_Pool.m_Free.Add(NewObject(l_Pool));
		}

		// Returned objects are appended, so the one given back longest ago is taken first.
		GameObject l_Taken = l_Pool.m_Free[0];
		l_Pool.m_Free.RemoveAt(0);
		l_Pool.m_Used.Add(l_Taken);

		l_Taken.transform.position = i_Position;
		l_Taken.transform.rotation = i_Rotation;
		// The pose is set before activation, so components see the final position when they are
		// enabled. PoolOnStart comes after.
		l_Taken.SetActive(true);
		l_Taken.SendMessage("PoolOnStart", SendMessageOptions.DontRequireReceiver);
		return l_Taken;
	}

	public GameObject GetUsePoolFirstObject(string i_PoolName)
	{
		Pool l_Pool;
		if (!m_Pools.TryGetValue(i_PoolName, out l_Pool) || l_Pool.m_Used.Count == 0)
		{
			return null;
		}
		// Taken objects are appended, so this is the oldest object still in use.
		return l_Pool.m_Used[0];
	}

	public GameObject[] GetUsePoolObject(string i_PoolName)
	{
		Pool l_Pool;
		if (!m_Pools.TryGetValue(i_PoolName, out l_Pool) || l_Pool.m_Used.Count == 0)
		{
			return null;
		}
		// A copy, so callers can pool objects while iterating. When nothing is used, the result is
		// null, not an empty array.
		return l_Pool.m_Used.ToArray();
	}

	public void PoolObject(GameObject i_Object)
	{
		foreach (Pool l_Pool in m_Pools.Values)
		{
			// Remove is true only for the pool that holds the object. An object from no pool is
			// only deactivated. Its parent is reset because callers may have moved it.
			if (l_Pool.m_Used.Remove(i_Object))
			{
				l_Pool.m_Free.Add(i_Object);
				i_Object.transform.SetParent(l_Pool.m_Parent);
				break;
			}
		}
		i_Object.SetActive(false);
	}
	#endregion
}
