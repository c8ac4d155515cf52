using UnityEngine;

/// <summary>
/// A Lower fashion item: it is worn as one prefab in the nurture area and another in the show,
/// and in the show it also puts an obstacle before the animal.
/// </summary>
public class FashionLower : MonoBehaviour
{
    #region Members
    /// <summary>
    /// The nurture and the show prefab of one item are set separately; the obstacle is used only in
    /// the show.
    /// </summary>
    public ResourcesAsset m_PrefabNurture;
    public ResourcesAsset m_PrefabMinigame;
    public ResourcesAsset m_PrefabObstacle;
    #endregion
}
