using System.Linq;
using DaltaZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The props of levels 3 to 5 doing their jobs when the animal meets them in the show.</summary>
	public class ShowPropTests : GameTest
	{
		public ShowPropTests() { StartServer(); Facebook.Unity.FB.LogOut(); Random.InitState(3); LaunchStatics(); }

		/// <summary>The game's statics as a launch has them (other tests leave the animal or the level they chose last).</summary>
		static void LaunchStatics()
		{
			ProgressionManager.m_CurrentAnimalType = AnimalType.Dolphin;
			ProgressionManager.m_CurrentLevel = 0;
			LevelSelectorWindow.m_LastLevelPlayed = -1;
			LevelSelectorWindow.m_AllStarLevel = -1;
		}

		public override void Dispose()
		{
			LaunchStatics();
			base.Dispose();
		}

		static PropsManager Show { get { return Singleton<PropsManager>.Instance; } }
		static MinigameCharacter Animal { get { return Show.m_CurrentCharacter; } }
		static ProgressionManager Progression { get { return Singleton<ProgressionManager>.Instance; } }

		/// <summary>The levels before it played (and a gate on it opened, as its rewarded video would), then from the level map,
		/// the level's panel, the animal selector's Continue, the show's intro, and a first swipe on the pool (the animal's
		/// Update waits for the finger's first move).</summary>
		static void EnterShow(int i_Level)
		{
			for (int i = 0; i < i_Level; i++) Progression.SaveStarsForLevel(i, 3);
			ProgressionManager.Gate gate = Progression.GetGateLevel(i_Level);
			if (gate != null) gate.m_Unlocked = true;
			Windows.RemoveWindow(WindowID.ID.LevelSelectorWindow);
			Engine.Run(0.2f);
			Windows.AddWindow(WindowID.ID.LevelSelectorWindow);
			Engine.Run(0.2f);

			LevelSelectorWindow map = Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow);
			Engine.Click(map.m_LevelsScrollPanels[i_Level].gameObject);
			Assert.True(Engine.RunUntil(() => Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow) != null && Open<LoadingWindow>(WindowID.ID.TransitionScreen_Generic) == null, 5f));
			Click(Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow), "BtnContinue");
			Assert.True(Engine.RunUntil(() => Open<LoadingWindow>(WindowID.ID.TransitionScreen_Stage) == null && Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.Minigame, 5f));
			Assert.Equal(TheatreThemeScenes.GetScene(TheatreTheme.Tropical).ToString(), SceneManager.GetActiveScene().name);
			Assert.True(Engine.RunUntil(() => !MinigameCamera.Instance.m_InIntro, 5f));
			GameObject input = GameObject.Find("Input");
			Engine.PointerDown(input);
			Engine.PointerDrag(input, new Vector2(10f, 0f));
			Run(0.1f);
			Engine.PointerUp(input);
			Run(0.5f);
		}

		/// <summary>The props in play (shown, not done).</summary>
		static PropBase[] Props { get { return Object.FindObjectsOfType<PropBase>().Where(p => p.gameObject.activeInHierarchy && p.transform.localScale.x > 0.99f).ToArray(); } }

		/// <summary>The props of that kind of the next wave, once the whole wave is in place.</summary>
		static T[] Wave<T>() where T : PropBase
		{
			Assert.True(Engine.RunUntil(() => Show.m_SpawningPhaseComplete && Props.OfType<T>().Any(), 15f));
			return Props.OfType<T>().ToArray();
		}

		static Vector3 Pool { get { return new Vector3(0f, -4f, 0f); } }

		/// <summary>The animal swims to that point, for 0.1 s.</summary>
		static void SwimTo(Vector3 i_Position)
		{
			Animal.transform.position = i_Position;
			Animal.RigidBody.velocity = Vector3.zero;
			Run(0.1f);
		}

		/// <summary>The animal swims onto the prop and back down into the pool.</summary>
		static void SwimOnto(Component i_Prop)
		{
			SwimTo(i_Prop.transform.position);
			SwimTo(Pool);
		}

		static bool Gone(PropBase i_Prop) { return i_Prop == null || !i_Prop.gameObject.activeInHierarchy; }

		static void AssertShowEnds(int i_Level)
		{
			Assert.True(Engine.RunUntil(() => Open<StarResultWindow>(WindowID.ID.StarResultWindow) != null, 20f));
			Run(0.5f);
			Assert.Equal(3, Progression.GetStarsForLevel(i_Level));
		}

		[Fact]
		public void Level3_CoinsAndAnimalTokensCollected_BalloonsOnStringsPopped()
		{
			BootGame();
			EnterShow(2);

			Coin coin = Wave<Coin>().Single();
			AnimalToken token = Props.OfType<AnimalToken>().Single();
			Assert.True(token.bActive);
			SwimOnto(coin);
			SwimOnto(token);
			Assert.True(Engine.RunUntil(() => Gone(coin) && Gone(token), 2f));

			BalloonStringProp[] balloons = Wave<BalloonStringProp>();
			Assert.Equal(2, balloons.Length);
			SwimOnto(balloons[0]);
			Assert.True(Engine.RunUntil(() => balloons[0] == null, 2f));
			Assert.False(balloons[1] == null);
			SwimOnto(balloons[1]);
			Assert.True(Engine.RunUntil(() => balloons[1] == null, 2f));

			token = Wave<AnimalToken>().Single();
			SwimOnto(token);
			SwimOnto(Props.OfType<FloatingBalloon>().Single());
			AssertShowEnds(2);
		}

		[Fact]
		public void Level4_BowlingPinsKnockedDown_ChestsOpened()
		{
			BootGame();
			EnterShow(3);

			BowlingPlatform platform = Wave<BowlingPlatform>().Single();
			BowlingPin[] pins = { platform.m_Pin1, platform.m_Pin2, platform.m_Pin3 };
			Assert.False(pins.Any(p => p.m_Hit));
			SwimOnto(platform.m_Pin2);
			Assert.True(pins.All(p => p.m_Hit));
			Assert.False(Gone(platform));
			// The stand-in's physics has no solver to topple the pins the animal hit: they fall over here.
			foreach (BowlingPin pin in pins) pin.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
			Assert.True(Engine.RunUntil(() => platform == null && pins.All(p => p == null), 5f));

			Chest chest = Wave<Chest>().Single();
			SwimOnto(chest);
			Assert.True(chest.m_Animator.IsTriggerSet("Open"));
			Assert.True(Engine.RunUntil(() => Gone(chest), 3f));
			SwimOnto(Props.OfType<Coin>().Single());

			chest = Wave<Chest>().Single();
			SwimOnto(chest);
			SwimOnto(Props.OfType<BalloonStringProp>().Single());
			Assert.True(Engine.RunUntil(() => Gone(chest), 3f));
			AssertShowEnds(3);
		}

		[Fact]
		public void Level5_FencesCrossed_WaterJetsLiftTheAnimalToTheCoins()
		{
			BootGame();
			EnterShow(4);

			Fence fence = Wave<Fence>().Single();
			SwimTo(fence.transform.position + Vector3.left * 1.2f);
			SwimTo(fence.transform.position + Vector3.left * 3f);
			Assert.False(fence.m_Finished);
			SwimTo(fence.transform.position + Vector3.left * 1.2f);
			SwimTo(fence.transform.position + Vector3.right * 3f);
			Assert.True(fence.m_Finished);
			SwimTo(Pool);
			Assert.True(Engine.RunUntil(() => fence == null, 2f));

			WaterJet jet = Wave<WaterJet>().Single();
			Coin coin = Props.OfType<Coin>().Single();
			float y = jet.transform.position.y;
			SwimTo(jet.transform.position);
			Assert.True(Animal.RigidBody.velocity.y > 0f);
			Assert.True(Animal.transform.position.y > y);
			Assert.True(Engine.RunUntil(() => Gone(coin), 3f));
			SwimTo(Pool);
			Assert.True(Engine.RunUntil(() => jet == null, 10f));

			fence = Wave<Fence>().Single();
			jet = Props.OfType<WaterJet>().Single();
			SwimTo(fence.transform.position + Vector3.right * 1.2f);
			SwimTo(fence.transform.position + Vector3.left * 3f);
			Assert.True(fence.m_Finished);
			SwimTo(jet.transform.position);
			Run(1f);
			SwimTo(Pool);
			AssertShowEnds(4);
		}
	}
}
