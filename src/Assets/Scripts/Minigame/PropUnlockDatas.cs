using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The props that finishing a show level gives to the custom show editor, and how many of them.
/// A prop that no level gives is there from the start (level 0).
/// </summary>
public class PropUnlockDatas : ScriptableObject
{
    [Serializable]
    public class Data
    {
        public int m_Level;
        public PropData m_Data;
        public int m_Quantity;
    }

    #region Members
    public List<Data> m_Datas = new List<Data>();
    #endregion

    /// <summary>What the level gives, null when nothing.</summary>
    public Data GetData(int i_Level)
    {
        // Only the first entry for a level is used.
        return m_Datas.Find(l_Data => l_Data.m_Level == i_Level);
    }

    /// <summary>The first level that gives the prop.</summary>
    public int GetLevelUnlocked(PropData i_Prop)
    {
        Data l_Data = m_Datas.Find(l_Item => l_Item.m_Data == i_Prop);
        // The result is 0 both when no level gives the prop and when its entry says level 0.
        return (l_Data != null) ? l_Data.m_Level : 0;
    }
}
