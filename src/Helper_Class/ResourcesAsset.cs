using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A reference to an asset of Resources by its path, loaded only when it is used.
/// </summary>
[Serializable]
public class ResourcesAsset
{
	#region Members
	public string m_Path = string.Empty;
	#endregion

	public T Load<T>() where T : UnityEngine.Object
	{
		return Resources.Load<T>(m_Path);
	}

	public GameObject Instantiate()
	{
		GameObject l_Prefab = Load<GameObject>();
		return (l_Prefab != null) ? UnityEngine.Object.Instantiate(l_Prefab) : null;
	}

	public string GetName()
	{
		return Path.GetFileName(m_Path);
	}
}
