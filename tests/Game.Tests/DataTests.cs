/*
 * Checks that AchievementManager keeps the highest value for a reach-level achievement and a
 * running sum for a counted one, both read back from PlayerPrefs after an Engine.Reset.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DataTests : GameTest
	{
		[Fact]
		public void Achievements_KeepTheHighestLevelAndAddUpCounts_AcrossRuns()
		{
			AchievementManager.Instance.SetAchievement(AchievementManager.AchievementType.ReachLevel_Dolphin, 3);
			// The lower value 2 must not replace the stored 3.
			AchievementManager.Instance.SetAchievement(AchievementManager.AchievementType.ReachLevel_Dolphin, 2);
			AchievementManager.Instance.SetAchievement(AchievementManager.AchievementType.FeedAnimal, 1);
			Engine.Reset();
			// Runs after the reset, so FeedAnimal is 1 + 2 = 3 only if the first count survived in
			// PlayerPrefs.
			AchievementManager.Instance.SetAchievement(AchievementManager.AchievementType.FeedAnimal, 2);
			Assert.Equal(3, PlayerPrefs.GetInt("Achievement_ReachLevel_Dolphin"));
			Assert.Equal(3, PlayerPrefs.GetInt("Achievement_FeedAnimal"));
		}
	}
}
