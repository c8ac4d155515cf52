using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The show levels in their order: each one's theme, its gate (a level that must be unlocked before it is played) and its
/// level design (LevelData). A level past the list has no design.
/// </summary>
public class LevelProgressionDatas : ScriptableObject
{
	public enum GateType
	{
		None,
		RewardedVideo,
	}

	[Serializable]
	public class Data
	{
		public TheatreTheme m_Theme = TheatreTheme.Tropical;
		public GateType DataGateType = GateType.None;
		public ResourcesAsset m_Level;
	}

	#region Members
	public List<Data> m_Levels = new List<Data>();
	#endregion

	#region Access
	public int GetCount()
	{
		return m_Levels.Count;
	}

	public Data GetLevelData(int i_Level)
	{
		// A level past the list gets a fresh Data: Tropical theme, no gate and no level. A
		// negative index throws.
		return (i_Level < m_Levels.Count) ? m_Levels[i_Level] : new Data();
	}

	/// <summary>The level's LevelData, null when the level has no design.</summary>
	public ResourcesAsset GetLevel(int i_Level)
	{
		ResourcesAsset l_Level = GetLevelData(i_Level).m_Level;
		// A ResourcesAsset with an empty path counts as having no design.
		return (l_Level != null && !string.IsNullOrEmpty(l_Level.m_Path)) ? l_Level : null;
	}

	/// <summary>The nearest gate level before the level, -1 when none.</summary>
	public int GetGateBefore(int i_Level)
	{
		// The search starts at the last listed level when i_Level is past the list. For example,
		// with gates at 2 and 5, level 4 gives 2.
		for (int i = Mathf.Min(i_Level, m_Levels.Count) - 1; i >= 0; --i)
		{
			if (m_Levels[i].DataGateType != GateType.None)
			{
				return i;
			}
		}
		return -1;
	}
	#endregion
}
