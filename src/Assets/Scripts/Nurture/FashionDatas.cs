using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fashion items that dress the sea animals: a hat, an upper or a lower piece, bought with gold or unlocked by a video.
/// </summary>
public class FashionDatas : ScriptableObject
{
    public enum ItemType
    {
        Hat,
        Upper,
        Lower,
    }

    [Serializable]
    public class Data
    {
        /// <summary>
        /// The key for GetDataByID; only the first item with a given ID is found.
        /// </summary>
        public string m_ID;
        public ItemType m_Type;
        public int m_Order;
        public ResourcesAsset m_Prefab;
        public ResourcesAsset m_Icon;
        /// <summary>The shop shows m_Icon, else a model of m_Prefab.</summary>
        public bool m_Icon2D;
        public bool m_UnlockByVideo;
        public int m_Price;
        /// <summary>Locked at the start of the game (to buy or unlock).</summary>
        public bool m_LockedStart;
    }

    #region Members
    public List<Data> m_Items = new List<Data>();
    #endregion

    public Data GetDataByID(string i_ID)
    {
        // Returns null when no item has this ID.
        return m_Items.Find(l_Item => l_Item.m_ID == i_ID);
    }
}
