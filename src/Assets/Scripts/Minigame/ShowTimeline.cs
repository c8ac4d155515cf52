using System;
using System.Collections.Generic;

/// <summary>
/// The show of a level: its waves (sequences) in order and the crowd it starts with.
/// </summary>
[Serializable]
public class ShowTimeline
{
    /// <summary>
    /// The list order is the order the waves play.
    /// </summary>
    public List<Sequence> m_Sequences = new List<Sequence>();
    public int m_InitialNumberOfSpectators = 0;
}
