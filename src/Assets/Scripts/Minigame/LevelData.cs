using UnityEngine;

/// <summary>
/// A show level (Resources Minigame/Levels/Tropical_0N): the level prefab, whose TimelineContainer holds its show.
/// </summary>
public class LevelData : ScriptableObject
{
    /// <summary>
    /// PropsManager.Start instantiates this prefab only when the scene holds no TimelineContainer.
    /// </summary>
    public GameObject levelPrefab;
}
