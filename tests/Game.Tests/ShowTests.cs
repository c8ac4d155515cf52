using System.Linq;
using DaltaZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The show: a level of the level map played in the theme's show scene, reached through the animal selector.</summary>
	public class ShowTests : GameTest
	{
		/// <summary>
		/// The fixed seed makes UnityEngine.Random draws repeat from run to run.
		/// </summary>
		public ShowTests() { StartServer(); Facebook.Unity.FB.LogOut(); Random.InitState(3); }

		static PropsManager Show { get { return Singleton<PropsManager>.Instance; } }
		static MinigameCharacter Animal { get { return Show.m_CurrentCharacter; } }
		static ProgressionManager Progression { get { return Singleton<ProgressionManager>.Instance; } }

		/// <summary>The levels before it played (and a rewarded video there for a gate on it, which the map asks for as it opens),
		/// then from the level map, the level's panel, Continue in the animal selector, then the show's intro.</summary>
		static void EnterShow(int i_Level)
		{
			// Three stars on every earlier level opens i_Level.
			for (int i = 0; i < i_Level; i++) Progression.SaveStarsForLevel(i, 3);
			// The ad is made available before the map opens, because the map asks for it while
			// opening.
			if (Progression.GetGateLevel(i_Level) != null) SpilGames.Unity.Spil.Instance.StandInMakeAdAvailable(SpilGames.Unity.Utils.enumAdType.RewardVideo);
			// Level 0 uses the map already open after boot. Later levels reopen it after the stars
			// above were saved.
			LevelSelectorWindow map = i_Level > 0 ? ReopenMap() : Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow);
			Engine.Click(map.m_LevelsScrollPanels[i_Level].gameObject);
			// Continue is clicked only once the generic transition is gone.
			Assert.True(Engine.RunUntil(() => Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow) != null && Open<LoadingWindow>(WindowID.ID.TransitionScreen_Generic) == null, 5f));
			Click(Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow), "BtnContinue");
			Assert.True(Engine.RunUntil(() => Open<LoadingWindow>(WindowID.ID.TransitionScreen_Stage) == null && Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.Minigame, 5f));
			// Every level used here plays in the Tropical theme's scene.
			Assert.Equal(TheatreThemeScenes.GetScene(TheatreTheme.Tropical).ToString(), SceneManager.GetActiveScene().name);
			// Input is driven only after the intro, while controls are live.
			Assert.True(Engine.RunUntil(() => !MinigameCamera.Instance.m_InIntro, 5f));
		}

		/// <summary>The props in play (shown, not done).</summary>
		static PropBase[] Props { get { return Object.FindObjectsOfType<PropBase>().Where(p => p.gameObject.activeInHierarchy && p.transform.localScale.x > 0.99f).ToArray(); } }

		/// <summary>The props of that kind of the next wave, once the whole wave is in place.</summary>
		static T[] Wave<T>() where T : PropBase
		{
			// m_SpawningPhaseComplete makes sure the whole wave is placed, not just its first
			// prop. 15 s covers the pause between waves.
			Assert.True(Engine.RunUntil(() => Show.m_SpawningPhaseComplete && Props.OfType<T>().Any(), 15f));
			return Props.OfType<T>().ToArray();
		}

		static Vector3 Pool { get { return new Vector3(0f, -4f, 0f); } }

		/// <summary>The animal swims to that point, for 0.1 s.</summary>
		static void SwimTo(Vector3 i_Position)
		{
			// Velocity is cleared so leftover motion does not carry the animal off the point it
			// was placed on.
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

		/// <summary>The animal swims onto each prop in play in turn, for that time.</summary>
		static void SwimOntoProps(float i_Seconds)
		{
			// One prop every 0.2 s, the length of SwimOnto's two 0.1 s moves. For example, 2 s
			// gives 10 visits.
			for (float t = 0f; t < i_Seconds; t += 0.2f)
			{
				// Props is read again each turn because the prop just touched is shrinking or
				// gone.
				PropBase prop = Props.FirstOrDefault();
				if (prop != null) SwimOnto(prop);
				else SwimTo(Pool);
			}
		}

		/// <summary>
		/// Unity's == null also covers destroyed objects. The active check covers props that are
		/// only hidden.
		/// </summary>
		static bool Gone(PropBase i_Prop) { return i_Prop == null || !i_Prop.gameObject.activeInHierarchy; }

		static void AssertShowEnds(int i_Level)
		{
			Assert.True(Engine.RunUntil(() => Open<StarResultWindow>(WindowID.ID.StarResultWindow) != null, 20f));
			// Stars are read half a second into the result window.
			Run(0.5f);
			Assert.Equal(3, Progression.GetStarsForLevel(i_Level));
		}

		[Fact]
		public void Show_WavesOfPropsThenTheCrowdsStars_SavedAndTheNextLevelOpens_BackToTheLevelMap()
		{
			BootGame();
			int gold = Singleton<ProfileManager>.Instance.Gold;
			EnterShow(0);
			Assert.False(Animal.FreezeControls);
			int crowd = Show.m_SpectatorHandler.CurrentSpectators;

			// Level 0 opens with exactly two coins.
			Assert.True(Engine.RunUntil(() => Props.Length == 2, 5f));
			Assert.True(Props.All(p => p is Coin));
			SwimOntoProps(2f);
			Assert.True(Engine.RunUntil(() => Show.m_SpectatorHandler.CurrentSpectators > crowd, 5f));
			Assert.True(Engine.RunUntil(() => Props.Any(p => p is FishProp), 10f));
			// Energy is lowered first so the gain from the fish can be seen.
			Progression.GetSeaAnimal(AnimalType.Dolphin).m_Energy = 0.5f;
			SwimOntoProps(3f);
			Assert.True(Progression.GetSeaAnimal(AnimalType.Dolphin).m_Energy > 0.5f);

			Assert.True(Engine.RunUntil(() => Props.Any(p => p is FloatingBalloon), 20f));
			SwimOntoProps(2f);
			// After the balloon wave, a single coin is the last wave.
			SwimOnto(Wave<Coin>().Single());
			Assert.True(Engine.RunUntil(() => Open<StarResultWindow>(WindowID.ID.StarResultWindow) != null, 15f));
			Run(0.5f);
			Assert.True(Show.m_Trainer.m_Animator.IsTriggerSet("Win"));
			Assert.Equal(3, Progression.GetStarsForLevel(0));
			// m_CurrentLevel moving to 1 is what opens the next level.
			Assert.Equal(1, ProgressionManager.m_CurrentLevel);
			Assert.True(Singleton<ProfileManager>.Instance.Gold > gold);

			Click(Open<StarResultWindow>(WindowID.ID.StarResultWindow), "BtnContinue");
			Assert.True(Engine.RunUntil(() => Open<ResultPopup>(WindowID.ID.ResultPopup) != null, 5f));
			Click(Open<ResultPopup>(WindowID.ID.ResultPopup), "BtnContinue");
			Assert.True(Engine.RunUntil(() => Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow) != null && Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.LevelSelector, 5f));
			Assert.Equal("level_current", Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow).m_LevelsScrollPanels[1].m_BgImg.sprite.name);
			// The map's stars for level 0 are read after 1.5 s.
			Run(1.5f);
			Assert.All(Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow).m_LevelsScrollPanels[0].m_Stars, s => Assert.Equal("star_on", s.sprite.name));
		}

		[Fact]
		public void Show_ASlowWaveShrinksTheCrowdAndTheTrainerLoses_NoStarKeepsTheNextLevelClosed_OnToNurture()
		{
			BootGame();
			EnterShow(0);
			int crowd = Show.m_SpectatorHandler.CurrentSpectators;
			Assert.True(Engine.RunUntil(() => Props.Length == 2, 5f));
			// Twenty idle seconds make this first wave slow.
			Run(20f);
			SwimOntoProps(2f);
			Assert.True(Engine.RunUntil(() => Show.m_SpectatorHandler.CurrentSpectators < crowd, 5f));
			Assert.True(Show.m_Trainer.m_Animator.IsTriggerSet("Lose"));
			// The next wave does not come within 4 s.
			Assert.False(Engine.RunUntil(() => Props.Any(p => p is FishProp), 4f));
			Assert.True(Engine.RunUntil(() => Show.m_SpectatorHandler.m_SpectatorsHandled, 2f));
			// Once m_SpectatorsHandled is set, each spectator still counted has a child shown.
			Assert.Equal(Show.m_SpectatorHandler.CurrentSpectators, Object.FindObjectsOfType<SingleSpectator>().Count(s => s.transform.childCount > 0));

			FloatingBalloon balloon = Wave<FloatingBalloon>().Single();
			// Each remaining wave is also waited out for 20 s, so the show earns no star.
			Run(20f);
			SwimOnto(balloon);
			Coin coin = Wave<Coin>().Single();
			Run(20f);
			SwimOnto(coin);
			Assert.True(Engine.RunUntil(() => Open<StarResultWindow>(WindowID.ID.StarResultWindow) != null, 15f));
			Run(0.5f);
			Assert.Equal(0, Progression.GetStarsForLevel(0));
			// With no star, m_CurrentLevel stays at 0.
			Assert.Equal(0, ProgressionManager.m_CurrentLevel);
			Click(Open<StarResultWindow>(WindowID.ID.StarResultWindow), "BtnContinue");
			Assert.True(Engine.RunUntil(() => Open<ResultPopup>(WindowID.ID.ResultPopup) != null, 5f));
			Click(Open<ResultPopup>(WindowID.ID.ResultPopup), "BtnNurture");
			Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "NurtureArea" && Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.Nurture, 5f));
		}

		/// <summary>The HUD's pause button, then a button of the pause popup (Quit and Restart ask first: accepted).</summary>
		static void Pause(string i_Button)
		{
			Click(Open<ShowHudWindow>(WindowID.ID.ShowHudWindow), "BtnPause");
			PausePopup pause = Open<PausePopup>(WindowID.ID.PausePopup);
			// Pausing stops time through timeScale 0.
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Show.m_IsPaused);
			Click(pause, i_Button);
			// Quit and Restart open a confirmation first. Resume does not.
			if (i_Button != "BtnResume") Click(Open<ConfirmationPopup>(WindowID.ID.ConfirmationPopup), "BtnAccept");
		}

		[Fact]
		public void Pause_ResumesTheShow_OrQuitsToTheLevelMap()
		{
			BootGame();
			EnterShow(0);
			Pause("BtnResume");
			Assert.Null(Open<PausePopup>(WindowID.ID.PausePopup));
			Assert.Equal(1f, Time.timeScale);
			Assert.False(Show.m_IsPaused);

			Pause("BtnQuit");
			Assert.True(Engine.RunUntil(() => Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow) != null && Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.LevelSelector, 5f));
			Assert.Null(Open<ShowHudWindow>(WindowID.ID.ShowHudWindow));
			// Quitting from pause puts timeScale back to 1.
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void Pause_RestartTakesEnergy_WithoutEnoughItOffersTheNurtureArea()
		{
			BootGame();
			EnterShow(0);
			ProgressionManager.SeaAnimal dolphin = Progression.GetSeaAnimal(AnimalType.Dolphin);
			dolphin.m_Energy = 0.8f;
			Pause("BtnRestart");
			// A restart costs m_EnergyLost_Standard, compared to 3 decimals. For example, a cost
			// of 0.2 leaves 0.6.
			Assert.Equal(0.8f - Singleton<GameplayValues>.Instance.m_EnergyLost_Standard, dolphin.m_Energy, 3);
			Assert.True(Engine.RunUntil(() => Open<LoadingWindow>(WindowID.ID.TransitionScreen_Stage) == null && Open<ShowHudWindow>(WindowID.ID.ShowHudWindow) != null, 5f));
			Assert.True(Engine.RunUntil(() => !MinigameCamera.Instance.m_InIntro, 5f));

			// With no energy left, restart shows the message instead of restarting.
			dolphin.m_Energy = 0f;
			Pause("BtnRestart");
			// The buttons are clicked only once the popup is Idle.
			Assert.True(Engine.RunUntil(() => Open<MessagePopup>(WindowID.ID.MessagePopup)?.CurrentState == Window.WindowState.Idle, 2f));
			MessagePopup message = Open<MessagePopup>(WindowID.ID.MessagePopup);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_NoEnergy_Message), message.m_Nurturing_MessageLabel.text);
			Click(message, "WithNurturing/BtnNurture");
			Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "NurtureArea" && Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.Nurture, 5f));
			Assert.Null(Open<ShowHudWindow>(WindowID.ID.ShowHudWindow));
		}

		[Fact]
		public void Gesture_ItsCoinsTakenBySwipe_ThenTheAcrobaticsAndTheirScore()
		{
			BootGame();
			EnterShow(1);
			Assert.True(Engine.RunUntil(() => Props.Length == 2, 5f));
			// Taking level 1's props for 8 s leads to the gesture part.
			SwimOntoProps(8f);

			Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<MinigameGestures>() != null, 20f));
			MinigameGestures gesture = Object.FindObjectOfType<MinigameGestures>();
			Assert.True(Show.m_InGestureMode);
			Assert.True(MinigameCamera.Instance.GetComponent<Animator>().GetBool("CutSceneStart"));
			Run(0.5f);
			int gold = Singleton<ProfileManager>.Instance.Gold;
			foreach (CoinGesture coin in gesture.m_Coins)
			{
				// The button is held and moved to each coin one frame at a time, as a single swipe
				// through all of them.
				Engine.Mouse(0, true, Camera.main.WorldToScreenPoint(coin.transform.position));
				Engine.Step(Frame);
			}
			Engine.Mouse(0, false, Vector2.zero);
			Assert.True(gesture.m_Coins.All(c => c.m_Collected));

			Assert.True(Engine.RunUntil(() => Open<StarResultWindow>(WindowID.ID.StarResultWindow) != null, 30f));
			// The total is 3 * 5 + 20, so 35 gold more than before the gesture.
			Assert.Equal(gold + 3 * 5 + 20, Singleton<ProfileManager>.Instance.Gold);
		}

		[Fact]
		public void Camera_FollowsTheAnimal_ShowsTheCrowdAfterAWave_BlackBarsFadeOutAtTheEnd()
		{
			BootGame();
			EnterShow(0);
			MinigameCamera camera = MinigameCamera.Instance;
			Animator bars = camera.GetComponent<Animator>();
			Assert.True(bars.IsTriggerSet("IntroEnd"));
			// The camera must follow the animal out to x 4 within 2 s.
			Animal.transform.position = new Vector3(4f, -8f, 0f);
			Run(2f);
			Assert.True(camera.transform.position.z < camera.m_MaxPosZ + 2f);
			Assert.Equal(camera.m_DefaultFieldOfView, Camera.main.fieldOfView, 2);
			Assert.True(camera.transform.position.x > 3f);

			SwimOntoProps(2f);
			// After a wave, the camera pulls back past m_MaxPosZ + 2 to show the crowd.
			Assert.True(Engine.RunUntil(() => camera.transform.position.z > camera.m_MaxPosZ + 2f, 5f));
			Assert.True(bars.GetBool("CutSceneEnd"));

			Assert.True(Engine.RunUntil(() => Props.Any(p => p is FloatingBalloon), 20f));
			SwimOntoProps(2f);
			SwimOnto(Wave<Coin>().Single());
			// At the end, m_WaitForFadeOut holds the result until the bars have faded.
			Assert.True(Engine.RunUntil(() => camera.m_WaitForFadeOut, 10f));
			Assert.True(bars.GetBool("CutSceneStart"));
			Assert.True(Engine.RunUntil(() => !camera.m_WaitForFadeOut, 2f));
			Assert.True(Engine.RunUntil(() => Open<StarResultWindow>(WindowID.ID.StarResultWindow) != null, 5f));
		}

		/// <summary>A finger on the show's touch area, dragged by that many pixels each frame for that many frames (or until...), then lifted.</summary>
		static void Swipe(Vector2 i_PerFrame, int i_Frames, System.Func<bool> i_Until = null)
		{
			GameObject input = GameObject.Find("Input");
			Engine.PointerDown(input, Animal.transform.position);
			// i_Until is checked before each drag, so the swipe stops on the frame the condition
			// holds.
			for (int i = 0; i < i_Frames && (i_Until == null || !i_Until()); i++)
			{
				Engine.PointerDrag(input, i_PerFrame);
				Engine.Step(Frame);
			}
			Engine.PointerUp(input);
			// One frame after lifting lets the release be handled.
			Engine.Step(Frame);
		}

		/// <summary>A swipe up out of the water, then another in the air: whether the animal double jumped.</summary>
		static bool JumpThenSwipeUpInTheAir()
		{
			// At 120 px a frame, the swipe stops as soon as the animal leaves the water, so the
			// second swipe happens in the air.
			Swipe(new Vector2(0f, 120f), 10, () => !Animal.IsInWater);
			Run(0.12f);
			Assert.False(Animal.IsInWater);
			// The animal must be more than 1 above the surface, not just breaking it.
			Assert.True(Animal.transform.position.y > PropsManager.m_SurfacePosition + 1f);
			Swipe(new Vector2(0f, 120f), 2);
			// The double jump is detected by its sound.
			return Singleton<RenneVan.AudioManager>.Instance.IsPlaying(RenneVan.AudioID_Global.sw_an_doublejump);
		}

		[Fact]
		public void Animal_SwimsJumpsAndDoubleJumpsUnderTheFinger()
		{
			BootGame();
			EnterShow(1);
			Assert.True(Show.m_DoubleJump);
			float x = Animal.transform.position.x;
			// 80 px a frame for 6 frames is 480 px, which must move the animal more than 2 units.
			Swipe(new Vector2(80f, 0f), 6);
			Assert.True(Animal.transform.position.x > x + 2f);
			Assert.True(Animal.IsInWater);

			Assert.True(JumpThenSwipeUpInTheAir());
			Assert.True(Engine.RunUntil(() => Animal.IsInWater, 5f));
		}

		[Fact]
		public void Animal_HasNoDoubleJumpInTheFirstShow()
		{
			BootGame();
			EnterShow(0);
			Assert.False(Show.m_DoubleJump);
			Assert.False(JumpThenSwipeUpInTheAir());
		}

		[Fact]
		public void Props_Level3_CoinsAndAnimalTokensCollected_BalloonsOnStringsPopped()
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
			// Popping one balloon must leave the other in place.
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
		public void Props_Level4_BowlingPinsKnockedDown_ChestsOpened()
		{
			BootGame();
			EnterShow(3);

			BowlingPlatform platform = Wave<BowlingPlatform>().Single();
			BowlingPin[] pins = { platform.m_Pin1, platform.m_Pin2, platform.m_Pin3 };
			Assert.False(pins.Any(p => p.m_Hit));
			// A diagonal jump out of the water into the pins.
			Swipe(new Vector2(55f, 130f), 10, () => !Animal.IsInWater);
			Assert.True(Engine.RunUntil(() => pins.All(p => p.m_Hit), 1f));
			// The platform stays while the pins fall. It is removed with them afterwards.
			Assert.False(Gone(platform));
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
		public void Props_Level5_FencesCrossed_WaterJetsLiftTheAnimalToTheCoins()
		{
			BootGame();
			EnterShow(4);

			Fence fence = Wave<Fence>().Single();
			SwimTo(fence.transform.position + Vector3.left * 1.2f);
			// Going to the left of the fence and back does not finish it. Only crossing to the
			// other side does.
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
			// The jet pushes the animal up on its own.
			Assert.True(Animal.RigidBody.velocity.y > 0f);
			Assert.True(Animal.transform.position.y > y);
			Assert.True(Engine.RunUntil(() => Gone(coin), 3f));
			SwimTo(Pool);
			Assert.True(Engine.RunUntil(() => jet == null, 10f));

			fence = Wave<Fence>().Single();
			jet = Props.OfType<WaterJet>().Single();
			// The second fence is crossed the other way, right to left.
			SwimTo(fence.transform.position + Vector3.right * 1.2f);
			SwimTo(fence.transform.position + Vector3.left * 3f);
			Assert.True(fence.m_Finished);
			SwimTo(jet.transform.position);
			// One second on the second jet.
			Run(1f);
			SwimTo(Pool);
			AssertShowEnds(4);
		}

		static TutorialManager Tutorials { get { return Singleton<TutorialManager>.Instance; } }
		static TutorialPopup TutorialPopup { get { return Open<TutorialPopup>(WindowID.ID.TutorialPopup); } }

		[Fact]
		public void Tutorials_ANewPlayerChoosesATrainer_IsLedThroughTheFirstShow_ThenToTheNurtureArea_AndNotAgain()
		{
			TutorialState[] levelMap = { TutorialState.ChooseTrainer, TutorialState.StageSelector, TutorialState.Stage1, TutorialState.StageResult, TutorialState.Nurturing };
			BootGame(levelMap);
			LevelSelectorWindow map = Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow);
			Assert.Equal(TutorialState.ChooseTrainer, Tutorials.m_CurrentState);
			Assert.True(TutorialPopup.m_ChooseTrainer.activeSelf);
			Click(map, "BtnNurture");
			// During ChooseTrainer, neither the Nurture button nor Escape may leave, open a
			// transition or ask to quit.
			Engine.TapKey(KeyCode.Escape);
			Run(0.5f);
			Assert.Null(Open<LoadingWindow>(WindowID.ID.TransitionScreen_Generic));
			Assert.Null(Open<ConfirmationPopup>(WindowID.ID.ConfirmationPopup));
			Assert.NotNull(TutorialPopup);

			Click(TutorialPopup, "ChooseTrainer/BtnGirl");
			Assert.Equal(Gender.Girl, Singleton<ProfileManager>.Instance.TrainerGender);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Tutorial_ChooseTrainer_Presentation), TutorialPopup.m_Text.text);
			Click(TutorialPopup, "TextBox/BtnNext");
			Assert.True(Tutorials.IsTutorialCompleted(TutorialState.ChooseTrainer));
			Assert.Equal(TutorialState.StageSelector, Tutorials.m_CurrentState);
			Assert.True(TutorialPopup.m_Hands[0].gameObject.activeSelf);

			EnterShow(0);
			Assert.True(Tutorials.IsTutorialCompleted(TutorialState.StageSelector));
			Assert.Equal(TutorialState.Stage1, Tutorials.m_CurrentState);
			// Pause is disabled during the Stage1 tutorial.
			Assert.True(Open<ShowHudWindow>(WindowID.ID.ShowHudWindow).m_BtnPause.GetComponent<EventButton>().disabled);
			Assert.True(Engine.RunUntil(() => Props.Length == 2, 5f));
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Tutorial_Stage1_0), TutorialPopup.m_Text.text);
			SwimOntoProps(5f);
			Assert.True(Engine.RunUntil(() => Props.Any(p => p is FloatingBalloon), 20f));
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Tutorial_Stage1_2), TutorialPopup.m_Text.text);
			SwimOntoProps(2f);
			SwimOnto(Wave<Coin>().Single());
			Assert.True(Engine.RunUntil(() => Open<StarResultWindow>(WindowID.ID.StarResultWindow) != null, 15f));
			Assert.True(Tutorials.IsTutorialCompleted(TutorialState.Stage1));
			Assert.False(Tutorials.InTutorial());
			Run(0.5f);
			Click(Open<StarResultWindow>(WindowID.ID.StarResultWindow), "BtnContinue");
			Assert.True(Engine.RunUntil(() => Open<ResultPopup>(WindowID.ID.ResultPopup) != null, 5f));
			Run(0.5f);
			Assert.Equal(TutorialState.StageResult, Tutorials.m_CurrentState);
			Click(Open<ResultPopup>(WindowID.ID.ResultPopup), "BtnContinue");
			// During StageResult, Continue does nothing. Only Nurture moves on.
			Assert.Null(Open<LoadingWindow>(WindowID.ID.TransitionScreen_Generic));
			Click(Open<ResultPopup>(WindowID.ID.ResultPopup), "BtnNurture");
			Assert.True(Engine.RunUntil(() => Open<Nurture.NurtureWindow>(WindowID.ID.NurtureWindow) != null, 5f));
			Assert.True(Tutorials.IsTutorialCompleted(TutorialState.StageResult));
			Assert.True(Engine.RunUntil(() => Tutorials.m_CurrentState == TutorialState.Nurturing, 5f));

			// A new session with the same states must not replay any finished tutorial.
			NewSession(true, true, levelMap);
			Assert.False(Tutorials.InTutorial());
			Assert.Null(TutorialPopup);
		}
	}
}
