using System;

/// <summary>
/// A gesture of a gesture wave: the gesture (coins to swipe) that is shown.
/// </summary>
[Serializable]
public class GestureObject
{
    [Serializable]
    public class Data
    {
        /// <summary>
        /// PropsManager.CreateGesture instantiates this prefab. Its m_GestureType picks the
        /// AcrobaticsContainer.
        /// </summary>
        public MinigameGestures m_GesturePrefab;
    }

    public Data data = new Data();
}
