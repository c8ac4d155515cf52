/*
 * Boots the game against the save server and drives the level map, the animal selector and the
 * store through Engine clicks, drags and key taps, then checks sprites, labels, popups and the
 * saved progression.
 */
using System.Collections.Generic;
using DaltaZo;
using SpilGames.Unity;
using SpilGames.Unity.Utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LevelMapTests : GameTest
	{
		public LevelMapTests() { StartServer(); Facebook.Unity.FB.LogOut(); }

		static ProgressionManager Progression { get { return Singleton<ProgressionManager>.Instance; } }

		/// <summary>
		/// Hides GameTest.Click, takes a Window, and runs 0.2 s instead of 0.3 s.
		/// </summary>
		static void Click(Window i_Window, string i_Path)
		{
			Engine.Click(i_Window.transform.Find(i_Path).gameObject);
			Engine.Run(0.2f);
		}

		[Fact]
		public void LevelMap_AfterLaunchShowsTheSaveOfTheServer_EachLevelsStateAndStars_AndTheCoins()
		{
			BootGame();
			Progression.SaveStarsForLevel(0, 3);
			Progression.SaveStarsForLevel(1, 2);
			Progression.SaveStarsForLevel(2, 1);
			Singleton<ProfileManager>.Instance.Gold = 4321;
			// No local data is kept, so the map must be rebuilt from the server's save.
			NewSession(false);
			LevelSelectorWindow map = Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow);
			Run(1.5f);

			List<LevelScrollPanel> panels = map.m_LevelsScrollPanels;
			Assert.Equal(6, panels.Count);
			// Level 0 has 3 stars, levels 1–2 have fewer; level 3 is an unlocked gate, level 4 is
			// blocked by that gate, and level 5 is locked and shows "X".
			string[] expected = { "level_allstars", "level_unlocked", "level_unlocked", "level_gate_unlocked", "level_locked_by_gate", "level_locked" };
			for (int i = 0; i < 6; i++) Assert.Equal(expected[i], panels[i].m_BgImg.sprite.name);
			// Level 1 with 2 stars shows two stars on and one off.
			Assert.Equal(new[] { "star_on", "star_on", "star_off" }, System.Array.ConvertAll(panels[1].m_Stars, s => s.sprite.name));
			Assert.Equal("X", panels[5].m_Level.text);
			Assert.Equal("4321", map.m_CoinCount.text);
		}

		[Fact]
		public void LevelMap_TheGateLevelAsksForARewardedVideo_OneWatchedUnlocksItAndPlaysTheLevel()
		{
			BootGame();
			for (int i = 0; i < 3; i++) Progression.SaveStarsForLevel(i, 1);
			// With levels 0–2 done, the gate is reached; reopening the map shows that, and with no
			// ad available a popup says so.
			LevelSelectorWindow map = ReopenMap();
			Run(0.5f);
			MessagePopup noVideo = Open<MessagePopup>(WindowID.ID.MessagePopup);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_AdsPopup_Unavailable_Title), noVideo.m_TitleLabel.text);
			Click(noVideo, "NoOption/BtnResume");
			Assert.False(Progression.GetGateLevel(3).m_Unlocked);

			// Once a rewarded video is available, clicking the gate unlocks it, fires the "Unlock"
			// trigger, opens the animal selector with level 3, and the unlock survives a new
			// session.
			Spil.Instance.StandInMakeAdAvailable(enumAdType.RewardVideo);
			Engine.Click(map.m_LevelsScrollPanels[3].gameObject);
			Run(0.2f);
			Assert.True(Progression.GetGateLevel(3).m_Unlocked);
			Assert.True(map.m_LevelsScrollPanels[3].m_Animator.IsTriggerSet("Unlock"));
			Assert.True(Engine.RunUntil(() => Open<SelectAnimalWindow>(WindowID.ID.SelectAnimalWindow) != null, 5f));
			Assert.Equal(3, ProgressionManager.m_CurrentLevel);
			NewSession(true);
			Assert.True(Progression.GetGateLevel(3).m_Unlocked);
		}

		[Fact]
		public void LevelMap_ALockedLevelSaysSo_BackAsksToQuit()
		{
			BootGame();
			LevelSelectorWindow map = Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow);
			// A drag that starts on a level scrolls the map and plays no level; the level's button is let go with the finger.
			GameObject level0 = map.m_LevelsScrollPanels[0].gameObject;
			EventButton button = level0.GetComponent<EventButton>();
			int held = 0, released = 0;
			button.m_OnPressedExecute += d => held++;
			button.m_OnPressedUp += d => released++;
			float top = map.m_ScrollRect.content.anchoredPosition.y;
			Engine.PointerDown(level0);
			Engine.Step(Frame);
			// A 200-unit drag that starts on level 0 must scroll the content past that distance,
			// open no transition, add no presses after release, and release the button exactly
			// once.
			Engine.PointerDrag(level0, new Vector2(0f, 200f));
			Engine.PointerUp(level0);
			Engine.Step(Frame);
			int heldAtRelease = held;
			Run(0.5f);
			Assert.True(map.m_ScrollRect.content.anchoredPosition.y > top + 200f);
			Assert.Null(Open<Window>(WindowID.ID.TransitionScreen_Generic));
			Assert.Equal((heldAtRelease, 1), (held, released));
			// On a fresh save, level 1 is locked and shows StageLockedPopup; Escape closes it.
			Engine.Click(map.m_LevelsScrollPanels[1].gameObject);
			Run(0.5f);
			Assert.NotNull(Open<StageLockedPopup>(WindowID.ID.StageLockedPopup));
			Engine.TapKey(KeyCode.Escape);
			Run(0.5f);
			Assert.Null(Open<StageLockedPopup>(WindowID.ID.StageLockedPopup));

			// Escape on the map asks to quit: Cancel keeps the app running and Accept quits it.
			Engine.TapKey(KeyCode.Escape);
			Run(0.5f);
			ConfirmationPopup quit = Open<ConfirmationPopup>(WindowID.ID.ConfirmationPopup);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_ExitAppPopup_Title), quit.m_TitleLabel.text);
			Click(quit, "BtnCancel");
			Run(0.5f);
			Assert.False(Application.IsQuitting);
			Engine.TapKey(KeyCode.Escape);
			Run(0.5f);
			Click(Open<ConfirmationPopup>(WindowID.ID.ConfirmationPopup), "BtnAccept");
			Assert.True(Application.IsQuitting);
		}

		[Fact]
		public void AnimalSelector_TakesTheEnergyOfTheChosenAnimal_NotALockedOrTiredOne()
		{
			BootGame();
			SelectAnimalWindow.m_EnergyLost = Singleton<GameplayValues>.Instance.m_EnergyLost_Standard;
			// SetNext sets where Continue leads; the test later waits for CreditsWindow.
			SelectAnimalWindow.SetNext(WindowID.ID.CreditsWindow, SceneID.ID.Gameplay, Gameflow.GameState.Park);
			SelectAnimalWindow selector = (SelectAnimalWindow)Windows.AddWindow(WindowID.ID.SelectAnimalWindow);
			Run(0.5f);

			// Shark is locked, so Continue stays disabled and the purchase popup shows $1.99.
			Click(selector, "Panels/Shark");
			Assert.Equal(AnimalType.Shark, selector.CurrentAnimal);
			Assert.True(selector.m_BtnContinue.disabled);
			PurchaseItemPopup buy = Open<PurchaseItemPopup>(WindowID.ID.PurchaseItemPopup);
			Assert.Equal("$1.99", buy.m_Price.text);
			Click(buy, "BtnCancel");

			// With 0.1 energy, Dolphin cannot continue; with full energy it can.
			Progression.GetSeaAnimal(AnimalType.Dolphin).m_Energy = 0.1f;
			Click(selector, "Panels/Dolphin");
			Assert.True(selector.m_BtnContinue.disabled);
			Progression.GetSeaAnimal(AnimalType.Dolphin).m_Energy = 1f;
			Click(selector, "Panels/Dolphin");
			Assert.False(selector.m_BtnContinue.disabled);
			Click(selector, "BtnContinue");
			// Continue takes m_EnergyLost from the chosen animal, checked to two decimals.
			Assert.Equal(1f - SelectAnimalWindow.m_EnergyLost, Progression.GetSeaAnimal(AnimalType.Dolphin).m_Energy, 2);
			Assert.Equal(AnimalType.Dolphin, ProgressionManager.m_CurrentAnimalType);
			Assert.True(Engine.RunUntil(() => Open<Window>(WindowID.ID.CreditsWindow) != null, 5f));
		}

		[Fact]
		public void Store_ListsThePrices_ABuyIsRefusedWithNoValidationKey_ARestoreGetsNothing()
		{
			BootGame();
			Click(Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow), "BtnShop");
			ShopPopup shop = Open<ShopPopup>(WindowID.ID.ShopPopup);
			ShopPanel[] panels = shop.GetComponentsInChildren<ShopPanel>();
			Assert.Equal(7, panels.Length);
			Assert.All(panels, p => Assert.Equal("$1.99", p.m_PriceLabel.text));

			// The buy is refused with no wait or message popup, and the buy button stays shown.
			Click(shop, "Panels/ShopPanel(Clone)/BtnBuy");
			Assert.Null(Open<Window>(WindowID.ID.WaitPopup));
			Assert.Null(Open<MessagePopup>(WindowID.ID.MessagePopup));
			Assert.True(panels[0].m_BtnBuy.activeSelf);

			Click(shop, "BtnRestore");
			// A restore reports that there is no item, and every premium animal stays locked.
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_ShopPopup_RestoreNoItem), Open<MessagePopup>(WindowID.ID.MessagePopup).m_MessageLabel.text);
			foreach (AnimalType animal in new[] { AnimalType.OrcaWhale, AnimalType.Shark, AnimalType.Mermaid, AnimalType.Mermaid2, AnimalType.Unicorn })
				Assert.False(Progression.GetSeaAnimal(animal).m_Unlock);
		}
	}
}
