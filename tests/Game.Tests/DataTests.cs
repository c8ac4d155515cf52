using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DataTests : GameTest
	{
		[Fact]
		public void LevelProgression_GivesThemesGatesAndDesigns_LevelsPastTheListHaveNone()
		{
			LevelProgressionDatas levels = Resources.Load<LevelProgressionDatas>("Data/LevelProgressionDatas");
			Assert.Equal(6, levels.GetCount());
			Assert.Equal(TheatreTheme.Tropical, levels.GetLevelData(0).m_Theme);
			Assert.Equal(LevelProgressionDatas.GateType.None, levels.GetLevelData(2).DataGateType);
			Assert.NotEqual(LevelProgressionDatas.GateType.None, levels.GetLevelData(3).DataGateType);
			Assert.Equal(-1, levels.GetGateBefore(3));
			Assert.Equal(3, levels.GetGateBefore(4));
			Assert.Equal(3, levels.GetGateBefore(40));
			Assert.Equal("Tropical_01", levels.GetLevel(0).GetName());
			Assert.Null(levels.GetLevel(5));
			Assert.Null(levels.GetLevel(40));
			Assert.Equal(LevelProgressionDatas.GateType.None, levels.GetLevelData(40).DataGateType);
		}

		[Fact]
		public void SeaAnimalData_EachAnimalHasData_StatsFollowTheLevelOrTheForcedMinimum()
		{
			for (AnimalType type = AnimalType.Dolphin; type <= AnimalType.Unicorn; type++)
				Assert.NotNull(Resources.Load<SeaAnimalData>("Animals/" + type + "/" + type));

			SeaAnimalData dolphin = Resources.Load<SeaAnimalData>("Animals/Dolphin/Dolphin");
			Assert.Equal(2, dolphin.GetSpeedValue(1));
			Assert.Equal(11, dolphin.GetJumpValue(10));
			dolphin.SetCurrentLevel(10);
			dolphin.CalculateStats();
			Assert.Equal(30f, dolphin.stats.MaxSpeed);
			Assert.Equal(0.9f, dolphin.stats.JumpFloatiness, 3);
			dolphin.SetCurrentLevel(4);
			dolphin.CalculateStats();
			Assert.Equal(14f + 16f / 3f, dolphin.stats.MaxSpeed, 3);
			dolphin.ForceMinimumLevel(true);
			dolphin.CalculateStats();
			Assert.Equal(10f, dolphin.stats.speed);
			Assert.Equal(0.8f, dolphin.stats.JumpSwipeSpeed, 3);
		}

		[Fact]
		public void FashionDatas_FindsAnItemByItsID()
		{
			FashionDatas fashion = Resources.Load<FashionDatas>("Data/FashionDatas");
			FashionDatas.Data crown = fashion.GetDataByID("hat_crown");
			Assert.Equal(FashionDatas.ItemType.Hat, crown.m_Type);
			Assert.Equal(300, crown.m_Price);
			Assert.Null(fashion.GetDataByID("no_such_item"));
		}

		[Fact]
		public void PropUnlocks_GiveALevelsPropsAndTheLevelThatUnlocksAProp()
		{
			PropUnlockDatas unlocks = Resources.Load<PropUnlockDatas>("Data/PropUnlockDatas");
			PropUnlockDatas.Data data = unlocks.GetData(2);
			Assert.Equal("Balloon", data.m_Data.name);
			Assert.Equal(3, data.m_Quantity);
			Assert.Null(unlocks.GetData(1));
			Assert.Equal(4, unlocks.GetLevelUnlocked(Resources.Load<PropData>("Minigame/Props/Coin")));
			Assert.Equal(0, unlocks.GetLevelUnlocked(Resources.Load<PropData>("Minigame/Props/Fish")));
			Assert.Same(Resources.Load<PropData>("Minigame/Props/Coin"), data.m_Data.customShowObject[0].m_AddedProps[0].m_Data);
		}

		[Fact]
		public void Achievements_KeepTheHighestLevelAndAddUpCounts_AcrossRuns()
		{
			AchievementManager.Instance.SetAchievement(AchievementManager.AchievementType.ReachLevel_Dolphin, 3);
			AchievementManager.Instance.SetAchievement(AchievementManager.AchievementType.ReachLevel_Dolphin, 2);
			AchievementManager.Instance.SetAchievement(AchievementManager.AchievementType.FeedAnimal, 1);
			Engine.Reset();
			AchievementManager.Instance.SetAchievement(AchievementManager.AchievementType.FeedAnimal, 2);
			Assert.Equal(3, PlayerPrefs.GetInt("Achievement_ReachLevel_Dolphin"));
			Assert.Equal(3, PlayerPrefs.GetInt("Achievement_FeedAnimal"));
		}
	}
}
