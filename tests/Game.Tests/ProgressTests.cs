/*
 * Checks profile and progression rules and that they survive a restart through the server save.
 * The profile test covers the gold cap, the animated gold counter, guest name picking and the
 * Facebook reward being given just once. The progression test walks experience levels, stars, the
 * level gate, energy refill online and offline, and the tracked levelUp events, then restarts and
 * reads everything back.
 */
using System;
using SpilGames.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ProgressTests : GameTest
	{
		public ProgressTests() { StartServer(); Facebook.Unity.FB.LogOut(); }

		static ProfileManager Profile { get { return Singleton<ProfileManager>.Instance; } }
		static ProgressionManager Progression { get { return Singleton<ProgressionManager>.Instance; } }

		[Fact]
		public void Profile_GoldIsCappedAndCountedUp_ItsGuestNameAndFacebookRewardAreKept()
		{
			BootGame();
			Assert.Equal(Profile.m_StartingGold, Profile.Gold);
			// Gold set above the maximum is clamped to GetMaxGold.
			Profile.Gold = Profile.GetMaxGold() + 10;
			Assert.Equal(Profile.GetMaxGold(), Profile.Gold);
			Profile.Gold = 6000;
			// Two seconds let the animated gold display count all the way up to the new value.
			Run(2f);
			Assert.Equal(6000, (int)ProfileManager.m_GoldAnim.Current());

			Profile.TrainerGender = Gender.Girl;
			Profile.GenerateGuestName();
			Assert.Contains(Profile.GuestName, Singleton<AssetManager>.Instance.m_GirlNames);
			// Linking twice grants the connect reward only once.
			Profile.FacebookLinked();
			Profile.FacebookLinked();
			Assert.Equal(6000 + Singleton<GameplayValues>.Instance.m_RewardConnected, Profile.Gold);
			string name = Profile.GuestName;

			NewSession(true);
			Assert.Equal((6000 + Singleton<GameplayValues>.Instance.m_RewardConnected, name, Gender.Girl), (Profile.Gold, Profile.GuestName, Profile.TrainerGender));
			// Linking again after a restart still gives no second reward.
			Profile.FacebookLinked();
			Assert.Equal(6000 + Singleton<GameplayValues>.Instance.m_RewardConnected, Profile.Gold);
		}

		[Fact]
		public void Progression_LevelsStarsGatesEnergyAndAnimalsAreKept()
		{
			BootGame();
			ProgressionManager.SeaAnimal dolphin = Progression.GetSeaAnimal(AnimalType.Dolphin);
			Assert.NotNull(dolphin.Data);
			// One point short of the first chart entry keeps level 1; the next point reaches level
			// 2.
			dolphin.GainExp((int)ProgressionManager.mExperienceChart[0] - 1);
			Assert.Equal(1, dolphin.m_Level);
			dolphin.GainExp(1);
			Assert.Equal(2, dolphin.m_Level);
			// A single gain can cross two levels, 2 to 4, and each level reached is tracked,
			// giving 2, 3 and 4 in order.
			dolphin.GainExp((int)ProgressionManager.mExperienceChart[2]);
			Assert.Equal(4, dolphin.m_Level);
			Assert.Equal(new[] { "2", "3", "4" }, LevelUps());

			// Saving stars returns true for a better score; a lower score is refused and the
			// stored 2 is kept.
			Assert.True(Progression.SaveStarsForLevel(0, 2));
			Assert.False(Progression.SaveStarsForLevel(0, 1));
			Progression.SaveStarsForLevel(1, 3);
			Progression.SaveStarsForLevel(2, 1);
			// With levels 0, 1 and 2 starred the current level is 3.
			Assert.Equal(3, Progression.GetCurrentLevel());
			ProgressionManager.m_CurrentLevel = 2;
			Assert.False(Progression.NextLevelGateUnlock());
			Progression.SetNextLevel();
			Assert.Equal(3, ProgressionManager.m_CurrentLevel);

			Assert.False(Progression.GetSeaAnimal(AnimalType.Shark).m_Unlock);
			Progression.UnlockSeaAnimal(AnimalType.Shark);
			// From full energy, -0.75 leaves 0.25.
			Progression.ModifySeaAnimalEnergy(AnimalType.Dolphin, -0.75f);
			Assert.Equal(0.25f, dolphin.m_Energy, 3);
			// With 0.02 hours per full refill (72 s), 18 s online adds about a quarter, 0.25 to
			// about 0.5.
			Singleton<GameplayValues>.Instance.m_ReplenishHours = 0.02f;
			Run(3600f * 0.02f / 4f);
			Assert.InRange(dolphin.m_Energy, 0.45f, 0.55f);
			// Eighteen seconds of offline energy add another quarter, to about 0.75.
			Progression.GiveOfflineEnergy(3600f * 0.02f / 4f);
			Assert.InRange(dolphin.m_Energy, 0.7f, 0.8f);
			// The save is sent explicitly and the test waits for the progression module to reach
			// the server before restarting.
			Singleton<SaveServerManager>.Instance.SendSaveToServer();
			Assert.True(Engine.RunUntil(() => m_Server.GetSave(UserID).ContainsKey("ProgressionManager"), 5f));

			NewSession(true);
			dolphin = Progression.GetSeaAnimal(AnimalType.Dolphin);
			Assert.Equal((4, 2, 3, true), (dolphin.m_Level, Progression.GetStarsForLevel(0), Progression.GetCurrentLevel(), Progression.GetSeaAnimal(AnimalType.Shark).m_Unlock));
			Assert.InRange(dolphin.m_Energy, 0.7f, 0.8f);
			// A gain right after the load, the animal's data not shown yet, tells the one new level.
			dolphin.GainExp((int)(ProgressionManager.mExperienceChart[3] - ProgressionManager.mExperienceChart[2]) + 200);
			Assert.Equal(5, dolphin.m_Level);
			Assert.Equal(new[] { "5" }, LevelUps());
		}

		/// <summary>
		/// Collects the level parameter of every tracked levelUp event, in the order tracked.
		/// </summary>
		static string[] LevelUps()
		{
			return Spil.Instance.StandInTracked.FindAll(e => e.name == "levelUp").ConvertAll(e => (string)e.parameters["level"]).ToArray();
		}
	}
}
