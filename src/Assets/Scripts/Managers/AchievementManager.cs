using UnityEngine;

/// <summary>
/// The progress of each achievement, kept in PlayerPrefs: a ReachLevel achievement keeps the highest level reached,
/// the others add up what they are given.
/// </summary>
public class AchievementManager : Singleton<AchievementManager>
{
	public enum AchievementType
	{
		DolphinCoin_Collect,
		FeedAnimal,
		ReachLevel_Dolphin,
		ReachLevel_Orca,
		ReachLevel_Shark,
		SpinWheelConsecutive,
	}

	#region Members
	private const string KEY_PREFIX = "Achievement_";
	#endregion

	public void SetAchievement(AchievementType i_Type, int i_Value)
	{
		string l_Key = KEY_PREFIX + i_Type;
		int l_Progress = PlayerPrefs.GetInt(l_Key, 0);
		// The enum name picks the rule, so a new level achievement must start with "ReachLevel" to
		// keep its maximum instead of a sum.
		bool l_IsLevel = i_Type.ToString().StartsWith("ReachLevel");
		PlayerPrefs.SetInt(l_Key, l_IsLevel ? Mathf.Max(l_Progress, i_Value) : l_Progress + i_Value);
		// Saved on every call.
		PlayerPrefs.Save();
	}
}
