using UnityEngine;

/// <summary>
/// One live instance of T: Instance finds it, or creates a GameObject that holds a new T.
/// A subclass sets m_DontDestroyOnLoad before base.Awake() to keep its object across scenes.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	#region Members
	public static bool m_DontDestroyOnLoad = false;

	private static T ms_Instance = null;
	private static bool ms_Destroyed = false;
	#endregion

	#region Access
	public static T Instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = FindObjectOfType<T>();
				if (ms_Instance == null)
				{
					GameObject l_Object = new GameObject(typeof(T).Name);
					ms_Instance = l_Object.AddComponent<T>();
				}
			}
			return ms_Instance;
		}
	}

	public static bool Exists()
	{
		return ms_Instance != null;
	}

	public static bool IsDestroyed()
	{
		return ms_Destroyed;
	}
	#endregion

	#region Unity
	public virtual void Awake()
	{
		if (ms_Instance != null && ms_Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		ms_Instance = this as T;
		ms_Destroyed = false;

		if (m_DontDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	public virtual void OnDestroy()
	{
		if (ms_Instance == this)
		{
			ms_Instance = null;
			ms_Destroyed = true;
		}
	}
	#endregion
}
