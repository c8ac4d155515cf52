using System;
using UnityEngine;

/// <summary>
/// The data of one sea animal (Resources Animals/&lt;AnimalType&gt;/&lt;AnimalType&gt;): its name, icons and prefabs, and its stats.
/// Each level gives one more bar of speed and of jump; the show stats go from m_MinStats at level 1 to m_MaxStats at MAX_LEVEL.
/// </summary>
public class SeaAnimalData : ScriptableObject
{
	/// <summary>
	/// One shape serves three uses: the level 1 values (m_MinStats), the MAX_LEVEL values
	/// (m_MaxStats) and the values computed for the current level (stats).
	/// </summary>
	[Serializable]
	public class Stats
	{
		public float MaxSpeed;
		public float speed;
		public float JumpSwipeSpeed;
		public float JumpFloatiness;
	}

	#region Members
	/// <summary>
	/// MAX_LEVEL must stay above 1, since CalculateStats divides by MAX_LEVEL - 1.
	/// </summary>
	public const int MAX_LEVEL = 10;

	public string m_NameLocID;
	public ResourcesAsset m_IconAnimal;
	public ResourcesAsset m_IconBuildAnimal;
	public ResourcesAsset m_3DIconAnimal;
	public ResourcesAsset nurturingObject;
	public ResourcesAsset linkedObject;
	public Color m_ColorHighlight = Color.white;

	public int m_SpeedValue = 1;
	public int m_JumpValue = 1;
	public Stats m_MinStats = new Stats();
	public Stats m_MaxStats = new Stats();

	/// <summary>
	/// This is not saved with the asset; CalculateStats fills it from m_MinStats and m_MaxStats.
	/// </summary>
	[NonSerialized]
	public Stats stats = new Stats();

	private int m_CurrentLevel = 1;
	private bool m_ForceMinimumLevel = false;
	#endregion

	#region Levels
	/// <summary>Debug: the level the stats are taken from.</summary>
	public int FirstLevel
	{
		set { m_CurrentLevel = value; }
	}

	public void SetCurrentLevel(int i_Level)
	{
		m_CurrentLevel = i_Level;
	}

	/// <summary>While forced, the stats are those of level 1.</summary>
	public void ForceMinimumLevel(bool i_Force)
	{
		m_ForceMinimumLevel = i_Force;
	}

	/// <summary>The bars of speed at a level.</summary>
	public int GetSpeedValue(int i_Level)
	{
		// Each level adds one bar. For example, m_SpeedValue 2 at level 3 gives 4 bars.
		return m_SpeedValue + i_Level - 1;
	}

	/// <summary>The bars of jump at a level.</summary>
	public int GetJumpValue(int i_Level)
	{
		return m_JumpValue + i_Level - 1;
	}
	#endregion

	#region Stats
	public void CalculateStats()
	{
		int l_Level = m_ForceMinimumLevel ? 1 : m_CurrentLevel;
		// Level 1 gives 0 (all min stats) and level 10 gives 1 (all max stats); level 4 gives 3/9,
		// about 0.33. Mathf.Lerp clamps the ratio, so levels outside 1..10 stay at the ends.
		float l_Ratio = (l_Level - 1) / (float)(MAX_LEVEL - 1);
		stats.MaxSpeed = Mathf.Lerp(m_MinStats.MaxSpeed, m_MaxStats.MaxSpeed, l_Ratio);
		stats.speed = Mathf.Lerp(m_MinStats.speed, m_MaxStats.speed, l_Ratio);
		stats.JumpSwipeSpeed = Mathf.Lerp(m_MinStats.JumpSwipeSpeed, m_MaxStats.JumpSwipeSpeed, l_Ratio);
		stats.JumpFloatiness = Mathf.Lerp(m_MinStats.JumpFloatiness, m_MaxStats.JumpFloatiness, l_Ratio);
	}
	#endregion
}
