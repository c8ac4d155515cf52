using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A prop of a wave: its PropData, where it spawns, the object made from it, its entry in the custom show objects, and
/// the values the level sets on it (the [HandleProp] settings of the prop, "addedN": the place of its N-th added prop).
/// </summary>
[Serializable]
public class Prop
{
    [Serializable]
    public class Value
    {
        public enum Kind
        {
            Float,
            String,
            Vector3,
        }

        public string m_Name;
        public Kind m_Kind;
        public float m_Float;
        public string m_String;
        public Vector3 m_Vector3;
    }

    #region Members
    public PropData prefabObject;
    public Vector3 spawnPosition;
    /// <summary>
    /// This indexes prefabObject.customShowObject, which is read only for custom levels.
    /// </summary>
    public int customIndex = 0;
    public List<Value> values = new List<Value>();

    [NonSerialized]
    public GameObject instantiatedObject;
    #endregion

    #region Prop
    /// <summary>Loads the prop's prefab and, when i_Instantiate, makes its object at the spawn position.</summary>
    public GameObject LoadObject(bool i_Instantiate)
    {
        // The prefab is loaded even when nothing is instantiated. The prefab is returned, not the
        // instance.
        GameObject l_Prefab = prefabObject.linkedObject.Load<GameObject>();
        if (i_Instantiate)
        {
            // Each call with true replaces instantiatedObject.
            instantiatedObject = UnityEngine.Object.Instantiate(l_Prefab, spawnPosition, Quaternion.identity);
        }
        return l_Prefab;
    }

    /// <summary>The value of that name (a float, a string or a Vector3), null when the level sets none.</summary>
    public object RetrieveValue(string i_Name)
    {
        // The first value with the name wins. Floats and Vector3s come back boxed, and unboxing a
        // null result to Vector3 throws.
        foreach (Value l_Value in values)
        {
            if (l_Value.m_Name == i_Name)
            {
                switch (l_Value.m_Kind)
                {
                    case Value.Kind.Float:
                        return l_Value.m_Float;
                    case Value.Kind.String:
                        return l_Value.m_String;
                    // Kind.Vector3, and any other kind, returns m_Vector3.
                    default:
                        return l_Value.m_Vector3;
                }
            }
        }
        return null;
    }
    #endregion
}
