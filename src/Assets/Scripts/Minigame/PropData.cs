using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A prop of the show minigame (Resources Minigame/Props/): its prefab, whether it goes away once done, whether the custom
/// show editor offers it, and the objects it shows there with the props added around it.
/// </summary>
public class PropData : ScriptableObject
{
    [Serializable]
    public class AddedProp
    {
        public PropData m_Data;
    }

    [Serializable]
    public class CustomShowObject
    {
        public ResourcesAsset m_RelatedIcon;
        public List<AddedProp> m_AddedProps = new List<AddedProp>();
    }

    #region Members
    /// <summary>
    /// When true, the prop counts toward ending the wave. When false, it is kept apart and scaled
    /// away when the wave ends.
    /// </summary>
    public bool doesDisappear = true;
    public bool editorUsable = false;
    public ResourcesAsset linkedObject;
    /// <summary>
    /// Prop.customIndex indexes this list. In each entry, the order of m_AddedProps gives the
    /// "addedN" value names.
    /// </summary>
    public List<CustomShowObject> customShowObject = new List<CustomShowObject>();
    #endregion
}
