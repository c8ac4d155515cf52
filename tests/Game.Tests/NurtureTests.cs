/*
 * Drives the nurture area end to end with simulated pointer, key and clock input through Engine,
 * then asserts on windows, character states, progression values and audio. Each test boots the
 * game and calls EnterNurture before touching Area or Animal, because both read the nurture
 * system's context, which only exists once the area is loaded. The static helpers read the
 * singletons on every access, so they follow the live objects even after NewSession restarts the
 * game. Tutorial tests boot into a given tutorial state and check that only the awaited action
 * moves it on.
 */
using System;
using DaltaZo;
using Nurture;
using RenneVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class NurtureTests : GameTest
	{
		/// <summary>
		/// Each test starts with a running test server and no Facebook login carried over from an
		/// earlier test.
		/// </summary>
		public NurtureTests() { StartServer(); Facebook.Unity.FB.LogOut(); }

		/// <summary>
		/// The 0.3 s run after the click lets its effects, such as equipping an item, finish before
		/// the next assertion reads them.
		/// </summary>
		static void Tap(Component i_Target) { Engine.Click(i_Target.gameObject); Engine.Run(0.3f); }
		static NurtureSystem Area { get { return Singleton<NurtureSystem>.Instance; } }
		/// <summary>
		/// Only valid after EnterNurture has loaded the area and its context holds a character.
		/// </summary>
		static NurtureCharacter Animal { get { return Area.m_Context.m_Character; } }
		/// <summary>
		/// Tests write m_Energy and m_Exp on this record directly to set up each case.
		/// </summary>
		static ProgressionManager.SeaAnimal Dolphin { get { return Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Dolphin); } }
		static FashionManager Fashion { get { return Singleton<FashionManager>.Instance; } }

		/// <summary>The level map's nurture button, the animal selector, then the nurture area.</summary>
		static void EnterNurture()
		{
			// Each wait below needs both the target window open and the generic transition screen
			// gone, so that the next click does not land mid-transition; a wait that is not met
			// within 5 s fails the test.
			Click(Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow), "BtnNurture");
			Assert.True(Engine.RunUntil(() => Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow) != null && Open<LoadingWindow>(WindowID.ID.TransitionScreen_Generic) == null, 5f));
			Click(Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow), "BtnContinue");
			Assert.True(Engine.RunUntil(() => Open<NurtureWindow>(WindowID.ID.NurtureWindow) != null && Open<LoadingWindow>(WindowID.ID.TransitionScreen_Generic) == null, 5f));
			// Gives the freshly loaded area a second to settle before tests poke at the animal.
			Run(1f);
		}

		/// <summary>The finger on the animal rubs it back and forth until it is no longer being rubbed (or two seconds), then lifts.</summary>
		static void Rub()
		{
			// The caller must already have put the animal in RUB with a press and a drag,
			// otherwise the body never runs and only the release happens. The drag direction flips
			// every 10 frames (i % 20 < 10 gives -10 px for frames 0 to 9, +10 px for 10 to 19),
			// so 60 frames make three full strokes; the loop stops early once the state leaves
			// RUB.
			for (int i = 0; i < 60 && Animal.m_SM.CurrentState == (int)NurtureCharacter.States.RUB; i++)
			{
				Engine.PointerDrag(Animal.m_Input.gameObject, new Vector2(i % 20 < 10 ? -10f : 10f, 0f));
				Engine.Step(Frame);
			}
			Engine.PointerUp(Animal.m_Input.gameObject);
		}

		/// <summary>A fish taken from the feed window's button and dropped on the animal.</summary>
		static void DropFish(MinigameFeedWindow i_Feed)
		{
			// A press on the button and a release over the animal one frame later act as dragging
			// a fish onto it.
			Engine.PointerDown(i_Feed.m_FeedBtn.gameObject);
			Engine.Step(Frame);
			Engine.PointerUp(Animal.m_Input.gameObject);
		}

		/// <summary>
		/// Searches inactive children too, so items on a hidden tab are found; gives null when no
		/// item has that ID.
		/// </summary>
		static FashionItem Item(FashionWindow i_Window, string i_ID) { return Array.Find(i_Window.GetComponentsInChildren<FashionItem>(true), x => x.ID == i_ID); }

		[Fact]
		public void Enter_CostsNoEnergy_ShowsTheCurrentAnimalWithItsHudAndMusic_LeaveGoesBackToTheLevelMap()
		{
			BootGame();
			// With 0.1 energy the animal selector disables Continue for a level, yet the nurture
			// area can still be entered with the same energy, and its HUD fill then shows that
			// 0.1.
			Dolphin.m_Energy = 0.1f;
			// Clicking the first level panel opens the animal selector for a level, not for the
			// nurture area.
			Engine.Click(Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow).m_LevelsScrollPanels[0].gameObject);
			Assert.True(Engine.RunUntil(() => Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow) != null && Open<LoadingWindow>(WindowID.ID.TransitionScreen_Generic) == null, 5f));
			Assert.True(Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow).m_BtnContinue.disabled);
			Click(Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow), "BtnBack");
			Assert.True(Engine.RunUntil(() => Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow) != null && Open<LoadingWindow>(WindowID.ID.TransitionScreen_Generic) == null, 5f));
			EnterNurture();
			Assert.Equal("NurtureArea", SceneManager.GetActiveScene().name);
			Assert.Equal(Gameflow.GameState.Nurture, Singleton<Gameflow>.Instance.CurrentState);
			Assert.StartsWith("Dolphin", Animal.name);
			NurtureWindow hud = Open<NurtureWindow>(WindowID.ID.NurtureWindow);
			Assert.Equal(Dolphin.m_Level.ToString(), hud.m_AnimalLevelText.text);
			Assert.Equal(0.1f, hud.m_EnergyFill.fillAmount, 2);
			Assert.True(Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mus_nurturing));

			Click(hud, "BtnExit");
			Assert.True(Engine.RunUntil(() => Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow) != null && Open<LoadingWindow>(WindowID.ID.TransitionScreen_Generic) == null, 5f));
			Assert.Equal(Gameflow.GameState.LevelSelector, Singleton<Gameflow>.Instance.CurrentState);
			Assert.Equal("Navigation", SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void Swim_ATapToTheSideMovesTheAnimalThere_AndTheCameraFollows()
		{
			BootGame();
			EnterNurture();
			Transform camera = Area.m_Camera.transform;
			float cameraX = camera.position.x;
			// Holds the finger on the water 3 world units to the right of the animal for one
			// second, then releases.
			Engine.PointerDown(Area.m_Controller.m_CameraInput.gameObject, Animal.transform.position + new Vector3(3f, 0f, 0f));
			Run(1f);
			Engine.PointerUp(Area.m_Controller.m_CameraInput.gameObject);
			Run(1f);
			Assert.True(Animal.transform.position.x > 2f);
			// Needs more than one unit of camera travel, so a small jitter does not count as
			// following.
			Assert.True(camera.position.x > cameraX + 1f);
		}

		[Fact]
		public void PokeAndRub_PlayTheirStates_AndRubbingLongEnoughMakesTheAnimalHappy()
		{
			BootGame();
			EnterNurture();
			// A single click switches to POKE at once; two seconds later the animal is back in
			// IDLE.
			Engine.Click(Animal.m_Input.gameObject);
			Assert.Equal((int)NurtureCharacter.States.POKE, Animal.m_SM.CurrentState);
			Run(2f);
			Assert.Equal((int)NurtureCharacter.States.IDLE, Animal.m_SM.CurrentState);

			// One press and one drag are what switch the animal into RUB, which Rub needs before
			// its loop can run.
			Engine.PointerDown(Animal.m_Input.gameObject);
			Engine.PointerDrag(Animal.m_Input.gameObject, new Vector2(10f, 0f));
			Assert.Equal((int)NurtureCharacter.States.RUB, Animal.m_SM.CurrentState);
			Assert.True(Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.nu_gratify_animals_prog));
			Rub();
			Assert.Equal((int)NurtureCharacter.States.HAPPY, Animal.m_SM.CurrentState);
			Run(3f);
			Assert.Equal((int)NurtureCharacter.States.IDLE, Animal.m_SM.CurrentState);
		}

		[Fact]
		public void Feed_AFishDroppedOnTheAnimalGivesEnergy_DroppedElsewhereItIsDisappointed()
		{
			BootGame();
			EnterNurture();
			// Energy is set after entering so the gain can be checked against a known 0.5.
			Dolphin.m_Energy = 0.5f;
			Click(Open<NurtureWindow>(WindowID.ID.NurtureWindow), "BtnFeed");
			MinigameFeedWindow feed = Open<MinigameFeedWindow>(WindowID.ID.MinigameFeedWindow);

			DropFish(feed);
			// The energy is added at the moment of the drop, before the FEED state starts.
			Assert.Equal(0.5f + Singleton<GameplayValues>.Instance.m_EnergyGain_DolphinFood, Dolphin.m_Energy, 2);
			Assert.True(Area.m_Fish.activeSelf);
			Assert.True(Vector3.Distance(Area.m_Fish.transform.position, Animal.transform.position) < 1f);
			Assert.True(Engine.RunUntil(() => Animal.m_SM.CurrentState == (int)NurtureCharacter.States.FEED, 1f));
			Assert.True(Area.m_Fish.activeSelf);
			Assert.True(Engine.RunUntil(() => !Area.m_Fish.activeSelf, 1f));
			Assert.True(Engine.RunUntil(() => Animal.m_SM.CurrentState == (int)NurtureCharacter.States.IDLE, 5f));

			// This time the fish is dragged off the button and released over the button itself,
			// not over the animal.
			Engine.PointerDown(feed.m_FeedBtn.gameObject);
			Engine.PointerDrag(feed.m_FeedBtn.gameObject, new Vector2(5f, 5f));
			Engine.Step(Frame);
			Assert.True(Area.m_Fish.activeSelf);
			Engine.PointerUp(feed.m_FeedBtn.gameObject);
			Run(1f);
			Assert.False(Area.m_Fish.activeSelf);
			// The miss leaves energy at its value after the first fish and does not start FEED.
			Assert.Equal(0.5f + Singleton<GameplayValues>.Instance.m_EnergyGain_DolphinFood, Dolphin.m_Energy, 2);
			Assert.NotEqual((int)NurtureCharacter.States.FEED, Animal.m_SM.CurrentState);
		}

		[Fact]
		public void TreasureHunt_AMissUsesATry_AFindGives100ExperienceAndTheLevelUpPopup()
		{
			BootGame();
			EnterNurture();
			// At 100 experience one find of 100 takes the dolphin to 200 and level 2.
			Dolphin.m_Exp = 100;
			// Seeds Unity's random generator so the treasure outcomes repeat from run to run.
			UnityEngine.Random.InitState(1);
			Click(Open<NurtureWindow>(WindowID.ID.NurtureWindow), "BtnHunt");
			MinigameHuntWindow hunt = Open<MinigameHuntWindow>(WindowID.ID.MinigameHuntWindow);
			Assert.Null(Open<NurtureWindow>(WindowID.ID.NurtureWindow));
			Run(1f);
			// A click on Treasure0 followed by 6 s comes before each pick, here and again after
			// every miss.
			Click(hunt, "TreasureSelection/Treasure0/Btn");
			Run(6f);
			int tries = 0;
			// tries counts picks; try n clicks Treasure n and reads the Success or Fail marker
			// under Progression/Try n, and more than three picks fails the test.
			for (; ; tries++)
			{
				Assert.True(tries < 3);
				Click(hunt, "TreasureSelection/Treasure" + tries + "/Btn");
				Run(12f);
				if (hunt.transform.Find("Progression/Try" + tries + "/Success").gameObject.activeSelf) break;
				Assert.True(hunt.transform.Find("Progression/Try" + tries + "/Fail").gameObject.activeSelf);
				// A miss gives no experience.
				Assert.Equal(100, Dolphin.m_Exp);
				Run(2f);
				Click(hunt, "TreasureSelection/Treasure0/Btn");
				Run(6f);
			}
			// With seed 1 at least one pick misses before the find.
			Assert.True(tries > 0);
			Assert.True(Engine.RunUntil(() => Dolphin.m_Exp == 200, 10f));
			Assert.Equal(2, Dolphin.m_Level);
			Assert.True(Engine.RunUntil(() => Open<AnimalLevelUpPopup>(WindowID.ID.AnimalLevelUpPopup) != null, 10f));
			Run(0.3f);
			AnimalLevelUpPopup levelUp = Open<AnimalLevelUpPopup>(WindowID.ID.AnimalLevelUpPopup);
			Assert.Equal("2", levelUp.m_LevelAnimal.text);
			// The number of active stat pips must equal the level 2 speed and jump values from the
			// animal's data.
			Assert.Equal(Dolphin.Data.GetSpeedValue(2), Array.FindAll(levelUp.m_StatSpeed, g => g.activeSelf).Length);
			Assert.Equal(Dolphin.Data.GetJumpValue(2), Array.FindAll(levelUp.m_StatJump, g => g.activeSelf).Length);
			Assert.Equal(string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_AnimalLevelUpPopup_Info), levelUp.m_NameAnimal.text, "2"), levelUp.m_Title.text);
			Engine.TapKey(KeyCode.Escape);
			Run(0.5f);
			Assert.Null(Open<AnimalLevelUpPopup>(WindowID.ID.AnimalLevelUpPopup));
			// Closing the level-up popup with Escape does not bring up a result popup.
			Assert.Null(Windows.GetWindow(WindowID.ID.ResultPopup));
		}

		[Fact]
		public void Ball_LeftAloneItFallsInTheWater_FollowedItBouncesFillsTheProgressionAndGivesExperience_HomeOnceItIsOut()
		{
			BootGame();
			EnterNurture();
			Click(Open<NurtureWindow>(WindowID.ID.NurtureWindow), "BtnBall");
			MinigameBallWindow ball = Open<MinigameBallWindow>(WindowID.ID.MinigameBallWindow);
			Assert.Null(Open<NurtureWindow>(WindowID.ID.NurtureWindow));
			// Twelve seconds without touching: no experience, the swipe hint is shown and Home is
			// enabled.
			Run(12f);
			Assert.Equal(0, Dolphin.m_Exp);
			Assert.True(ball.m_HandAnim_Swipe.activeSelf);
			Assert.False(ball.m_HomeBtn.disabled);

			GameObject water = Area.m_Controller.m_CameraInput.gameObject;
			// The thrown ball is found by its instantiated clone name.
			Transform thrown = GameObject.Find("MinigameBall(Clone)").transform;
			// The finger stays down on the water and each frame drags by the horizontal screen
			// offset from the press point to the ball, so the animal keeps under the ball until
			// 100 experience is gained or 20 s pass.
			PointerEventData finger = Engine.PointerDown(water, thrown.position);
			Assert.True(Engine.RunUntil(() =>
			{
				Engine.PointerDrag(water, new Vector2(Camera.main.WorldToScreenPoint(thrown.position).x - finger.position.x, 0f));
				return Dolphin.m_Exp == 100;
			}, 20f));
			Engine.PointerUp(water);
			Assert.True(ball.m_LevelDisplay.activeSelf);
			Assert.False(ball.m_Progression.activeSelf);
			Assert.False(ball.m_HandAnim_Swipe.activeSelf);
			// Home pressed while the ball is still out leaves the window open.
			Click(ball, "BtnHome");
			Assert.NotNull(Open<MinigameBallWindow>(WindowID.ID.MinigameBallWindow));

			// Once Home is enabled again, a press closes the minigame and the HUD returns with the
			// animal idle.
			Assert.True(Engine.RunUntil(() => !ball.m_HomeBtn.disabled, 5f));
			Click(ball, "BtnHome");
			Run(0.5f);
			Assert.Null(Open<MinigameBallWindow>(WindowID.ID.MinigameBallWindow));
			Assert.NotNull(Open<NurtureWindow>(WindowID.ID.NurtureWindow));
			Assert.Equal((int)NurtureCharacter.States.IDLE, Animal.m_SM.CurrentState);
		}

		[Fact]
		public void Fashion_EquipsByTab_BuysWithCoins_VideoItemsSayNoneIsThere_AndTheAnimalComesBackDressed()
		{
			BootGame();
			Singleton<ProfileManager>.Instance.Gold = 1000;
			EnterNurture();
			Click(Open<NurtureWindow>(WindowID.ID.NurtureWindow), "BtnFashion");
			FashionWindow window = Open<FashionWindow>(WindowID.ID.FashionWindow);
			// The window opens on the hats tab, so the upper-body items are hidden.
			Assert.True(Item(window, "hat_cap").gameObject.activeInHierarchy);
			Assert.False(Item(window, "upper_necklace").gameObject.activeInHierarchy);
			// Tapping an owned item equips it and tapping it again takes it off.
			Tap(Item(window, "hat_cap"));
			Assert.True(Fashion.ItemEquipped(AnimalType.Dolphin, "hat_cap"));
			Tap(Item(window, "hat_cap"));
			Assert.False(Fashion.ItemEquipped(AnimalType.Dolphin, "hat_cap"));

			Click(window, "BtnUpper");
			Tap(Item(window, "upper_necklace"));
			Click(Open<FashionConfirmationPopup>(WindowID.ID.FashionConfirmationPopup), "BtnConfirm");
			// Confirming the necklace purchase takes 200 gold, 1000 to 800.
			Assert.Equal(800, Singleton<ProfileManager>.Instance.Gold);
			Assert.True(Fashion.IsItemUnlocked("upper_necklace"));

			Click(window, "BtnHats");
			Tap(Item(window, "hat_pirate"));
			// A video-locked item with no video available shows the unavailable popup and stays
			// locked.
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_AdsPopup_Unavailable_Title), Open<MessagePopup>(WindowID.ID.MessagePopup).m_TitleLabel.text);
			Assert.False(Fashion.IsItemUnlocked("hat_pirate"));
			Windows.RemoveWindow(WindowID.ID.MessagePopup);
			Click(window, "BtnExit");
			Run(1f);

			// After the restart the purchase, the gold and the equipped necklace are all kept, and
			// the animal's model carries it as a child.
			NewSession(true);
			EnterNurture();
			Assert.Equal(800, Singleton<ProfileManager>.Instance.Gold);
			Assert.True(Fashion.ItemEquipped(AnimalType.Dolphin, "upper_necklace"));
			Assert.Contains(Animal.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("upper_necklace"));
		}

		[Fact]
		public void Tutorial_NurturingStepsThroughPokeRubMoveStatsAndFeed_OnlyTheAwaitedButtonAnswers()
		{
			BootGame(TutorialState.Nurturing);
			EnterNurture();
			TutorialManager tutorials = Singleton<TutorialManager>.Instance;
			NurtureWindow hud = Open<NurtureWindow>(WindowID.ID.NurtureWindow);
			Assert.Equal(TutorialAction.Nurturing_Poke, tutorials.m_CurrentAction);
			// While the poke is awaited the Feed button does nothing, so no feed window opens.
			Click(hud, "BtnFeed");
			Assert.Null(Open<MinigameFeedWindow>(WindowID.ID.MinigameFeedWindow));

			Engine.Click(Animal.m_Input.gameObject);
			Assert.True(Engine.RunUntil(() => tutorials.m_CurrentAction == TutorialAction.Nurturing_Rub, 4f));
			Engine.PointerDown(Animal.m_Input.gameObject);
			Engine.PointerDrag(Animal.m_Input.gameObject, new Vector2(10f, 0f));
			Rub();
			Assert.True(Engine.RunUntil(() => tutorials.m_CurrentAction == TutorialAction.Nurturing_Move, 6f));
			Engine.PointerDown(Area.m_Controller.m_CameraInput.gameObject, Animal.transform.position + new Vector3(3f, 0f, 0f));
			Run(1.5f); // a swim after which the animal turns back to the camera a hair short of 0 degrees (the feeds wait for it)
			Engine.PointerUp(Area.m_Controller.m_CameraInput.gameObject);
			Assert.True(Engine.RunUntil(() => tutorials.m_CurrentAction == TutorialAction.TutorialNext, 4f));
			Click(Open<TutorialPopup>(WindowID.ID.TutorialPopup), "TextBox/BtnNext");
			Assert.Equal(TutorialAction.ClickFeed, tutorials.m_CurrentAction);

			Click(hud, "BtnFeed");
			MinigameFeedWindow feed = Open<MinigameFeedWindow>(WindowID.ID.MinigameFeedWindow);
			Assert.Equal(TutorialAction.Nurturing_Feed, tutorials.m_CurrentAction);
			DropFish(feed);
			// After the first fish the test waits for the tutorial popup to show the localized
			// id_Tutorial_Nurturing_08 text, then drops a second fish.
			string again = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Tutorial_Nurturing_08);
			Assert.True(Engine.RunUntil(() => Open<TutorialPopup>(WindowID.ID.TutorialPopup).m_Text.text == again, 8f));
			DropFish(feed);
			Assert.True(Engine.RunUntil(() => tutorials.m_CurrentAction == TutorialAction.ClickQuit, 5f));
			// Leaving the feed window at ClickQuit is what completes the nurturing tutorial.
			Click(feed, "BtnBack");
			Assert.True(tutorials.IsTutorialCompleted(TutorialState.Nurturing));
			Assert.False(tutorials.InTutorial());
		}

		[Fact]
		public void Tutorial_CustomizeAnimalWaitsForAnItemPutOnThenTakenOff()
		{
			BootGame(TutorialState.CustomizeAnimal);
			EnterNurture();
			Click(Open<NurtureWindow>(WindowID.ID.NurtureWindow), "BtnFashion");
			FashionWindow window = Open<FashionWindow>(WindowID.ID.FashionWindow);
			TutorialManager tutorials = Singleton<TutorialManager>.Instance;
			Assert.Equal(TutorialAction.CustomizeAnimal_Equip, tutorials.m_CurrentAction);
			// Scrolling of the hats list is locked during the tutorial and given back once it is
			// done.
			Assert.False(window.m_ScrollHats.vertical);
			// The tutorial needs the first item put on and then taken off; each tap moves it one
			// step.
			Tap(window.GetFirstFashion());
			Assert.Equal(TutorialAction.CustomizeAnimal_Remove, tutorials.m_CurrentAction);
			Tap(window.GetFirstFashion());
			Assert.True(tutorials.IsTutorialCompleted(TutorialState.CustomizeAnimal));
			Assert.True(window.m_ScrollHats.vertical);
		}
	}
}
