/*
 * Covers the popups around the level map: the daily reward wheel, the animal level-up popup, the
 * video unlock popup, options and the animal chooser, all against the local test server and the
 * Spil tracking hooks. NextDay quits, waits for the save to reach the server, moves the server
 * clock one day ahead and restarts, which is how the daily reward gets opened here. The tutorial
 * variants check that the back key and buttons are ignored until the awaited step is done.
 */
using System;
using DaltaZo;
using SpilGames.Unity;
using SpilGames.Unity.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class PopupTests : GameTest
	{
		/// <summary>
		/// Each test starts with a running test server and no Facebook login left from an earlier
		/// test.
		/// </summary>
		public PopupTests() { StartServer(); Facebook.Unity.FB.LogOut(); }

		/// <summary>The game quit once its save is on the server, and started again the next day: the daily reward opens.</summary>
		DailyRewardPopup NextDay(params TutorialState[] i_Play)
		{
			// The restart must only happen once the server holds a save with "sent_save", or the
			// new session would not load this session's state; the wait fails after 2 s.
			Application.Quit();
			Assert.True(Engine.RunUntil(() => m_Server.GetSave(UserID) != null && m_Server.GetSave(UserID).ContainsKey("sent_save"), 2f));
			// Moving the server clock one day forward makes the restarted session see a new day.
			m_Server.ClockOffset = TimeSpan.FromDays(1);
			NewSession(true, false, i_Play);
			Assert.True(Engine.RunUntil(() => Open<DailyRewardPopup>(WindowID.ID.DailyRewardPopup) != null, 5f));
			return Open<DailyRewardPopup>(WindowID.ID.DailyRewardPopup);
		}


		[Fact]
		public void DailyReward_OpensOnceADay_SpinsToThePickedSlot_CollectsAndOffersAVideoSpin()
		{
			BootGame();
			// On the first day's boot no daily reward opens.
			Run(1f);
			Assert.Null(Open<DailyRewardPopup>(WindowID.ID.DailyRewardPopup));
			DailyRewardPopup daily = NextDay();

			// Escape on the daily reward asks for confirmation instead of closing it, and Cancel
			// keeps the popup.
			Engine.TapKey(KeyCode.Escape);
			Run(0.5f);
			ConfirmationPopup ask = Open<ConfirmationPopup>(WindowID.ID.ConfirmationPopup);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_ExitDailyPopup_Title), ask.m_TitleLabel.text);
			Click(ask, "BtnCancel");
			// UnityEngine.Object's overloaded != also treats a destroyed popup as null, so this
			// checks that it still exists.
			Assert.True(daily != null);

			Run(2f);
			// A press and release on the wheel spins it; four seconds are enough for it to stop
			// and show the reward.
			Engine.PointerDown(daily.m_Wheel.gameObject);
			Engine.PointerUp(daily.m_Wheel.gameObject);
			Run(4f);
			Assert.True(daily.m_RewardObj.activeSelf);
			// The active select marker gives the won slot; its position must line up with the top
			// pointer to one decimal.
			int slot = Array.FindIndex(daily.m_SelectObjs, s => s.activeSelf);
			Assert.Equal(daily.m_Positions[slot].position.x, daily.m_Top.position.x, 1);
			// The won element is the one that follows the picked slot's position, and its count is
			// the one shown on the reward.
			DailyRewardElement won = Array.Find(daily.m_Elements, e => e.FollowObj == daily.m_Positions[slot]);
			Assert.Equal(won.m_Count.text, daily.m_CountReward.text);

			int gold = Singleton<ProfileManager>.Instance.Gold;
			// A change in the server's "sent_save" value after Collect shows the collect pushed a
			// new save.
			string sent = m_Server.GetSave(UserID)["sent_save"];
			Click(daily, "Reward/BtnCollect");
			Assert.True(Engine.RunUntil(() => m_Server.GetSave(UserID)["sent_save"] != sent, 2f));
			// The gold added equals the won option's count, and the wallet event is tracked with
			// the "Daily Reward" reason.
			Assert.Equal(gold + won.Option.m_Count, Singleton<ProfileManager>.Instance.Gold);
			Assert.Equal("Daily Reward", Spil.Instance.StandInTracked.FindLast(e => e.name == "walletInventory").parameters["reason"]);
			Assert.Equal(1, PlayerPrefs.GetInt("Achievement_SpinWheelConsecutive"));
			Assert.True(daily.m_SpinAgainObj.activeSelf);

			// With no video available the spin-again offer shows the unavailable popup and leaves
			// its button visible but disabled.
			Click(daily, "SpinAgain/BtnVideo");
			Run(0.5f);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_AdsPopup_Unavailable_Title), Open<MessagePopup>(WindowID.ID.MessagePopup).m_TitleLabel.text);
			Assert.True(daily.m_BtnSpinAgain.gameObject.activeSelf);
			Assert.True(daily.m_BtnSpinAgain.disabled);
		}

		[Fact]
		public void Tutorial_DailySpinWaitsForTheWheel_BackDoesNothing()
		{
			BootGame(TutorialState.DailySpin);
			DailyRewardPopup daily = NextDay(TutorialState.DailySpin);
			TutorialManager tutorials = Singleton<TutorialManager>.Instance;
			Assert.True(Engine.RunUntil(() => tutorials.m_CurrentAction == TutorialAction.DailySpin_Spin, 3f));
			// During the daily spin tutorial, Escape does not open the confirmation.
			Engine.TapKey(KeyCode.Escape);
			Run(0.5f);
			Assert.Null(Open<ConfirmationPopup>(WindowID.ID.ConfirmationPopup));

			Run(2f);
			Engine.PointerDown(daily.m_Wheel.gameObject);
			Engine.PointerUp(daily.m_Wheel.gameObject);
			Run(4f);
			Assert.True(daily.m_RewardObj.activeSelf);
			// Spinning the wheel alone completes the tutorial.
			Assert.True(tutorials.IsTutorialCompleted(TutorialState.DailySpin));
			Assert.False(tutorials.InTutorial());
		}

		[Fact]
		public void Tutorial_AnimalLevelUpShowsItsMessage_TheOKButtonWaitsForNext()
		{
			BootGame(TutorialState.AnimalLevelUp);
			// The level-up popup is added directly so the tutorial text shows without a real level
			// gain.
			AnimalLevelUpPopup levelUp = (AnimalLevelUpPopup)Windows.AddWindow(WindowID.ID.AnimalLevelUpPopup);
			Run(0.5f);
			TutorialPopup tutorial = Open<TutorialPopup>(WindowID.ID.TutorialPopup);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Tutorial_Animal_LevelUp_0), tutorial.m_Text.text);
			// Both OK and Escape are ignored while the tutorial text waits for Next, so the popup
			// is still alive afterwards.
			Click(levelUp, "BtnOK");
			Engine.TapKey(KeyCode.Escape);
			Run(0.5f);
			Assert.True(levelUp != null);

			// After Next completes the tutorial, OK works and leads to the result popup.
			Click(tutorial, "TextBox/BtnNext");
			Assert.True(Singleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialState.AnimalLevelUp));
			Click(levelUp, "BtnOK");
			Assert.True(Engine.RunUntil(() => Open<ResultPopup>(WindowID.ID.ResultPopup) != null, 2f));
		}

		[Fact]
		public void UnlockByVideo_UnlocksWhenAVideoPlaysToTheEnd_ElseSaysNoneIsThere()
		{
			BootGame();
			string result = null;
			// First round has no reward video available, second round makes one available; the
			// result is overwritten each round and the popup closes either way.
			foreach (bool ad in new[] { false, true })
			{
				if (ad) Spil.Instance.StandInMakeAdAvailable(enumAdType.RewardVideo);
				UnlockByVideoPopup.LoadPopup(p => { p.callback_Unlocked = () => result = "unlocked"; p.callback_NotAvailable = () => result = "none"; });
				Run(0.5f);
				Assert.Equal(ad ? "unlocked" : "none", result);
				Assert.Null(Open<UnlockByVideoPopup>(WindowID.ID.UnlockByVideoPopup));
			}
		}

		[Fact]
		public void Options_ShowThePlayerAndDriveSoundMusicFacebookLinksAndMoreGames()
		{
			BootGame();
			OptionPopup options = (OptionPopup)Windows.AddWindow(WindowID.ID.OptionPopup);
			Run(0.5f);
			Assert.Equal(UserID, options.m_UserID.text);
			// More Games is disabled until more apps are requested and available.
			Assert.True(options.m_BtnMoreApps.disabled);

			// Dragging the music slider 300 px left drives music to 0 in PlayerPrefs, while sounds
			// stay on.
			Engine.PointerDrag(options.m_MusicSlider.gameObject, new Vector2(-300f, 0f));
			Engine.PointerUp(options.m_MusicSlider.gameObject);
			Assert.Equal(0f, PlayerPrefs.GetFloat("MusicActive", 1f));
			Assert.Equal(1f, Singleton<OptionsManager>.Instance.SoundsActive);

			// Escape closes only the credits window, leaving options open beneath it.
			Click(options, "BtnCredits");
			Assert.Equal("Credits", Windows.GetWindow(WindowID.ID.CreditsWindow).transform.Find("Title").GetComponent<TMPro.TMP_Text>().text);
			Engine.TapKey(KeyCode.Escape);
			Run(0.3f);
			Assert.Null(Windows.GetWindow(WindowID.ID.CreditsWindow));
			Assert.NotNull(Windows.GetWindow(WindowID.ID.OptionPopup));

			Click(options, "BtnPrivacy");
			Click(options, "BtnTerms");
			Run(1f);
			// Privacy and Terms each open their page, in that order, as the last two opened URLs.
			Assert.Equal(new[] { "http://www.publisher.example/privacy-policy/", "http://www.publisher.example/terms-of-use/" }, Application.OpenedURLs.GetRange(Application.OpenedURLs.Count - 2, 2));

			// Requesting more apps once they are available enables the button; using it disables
			// it again.
			Spil.Instance.StandInMakeAdAvailable(enumAdType.MoreApps);
			Spil.Instance.RequestMoreApps();
			Assert.False(options.m_BtnMoreApps.disabled);
			Click(options, "BtnMoreGames");
			Assert.True(options.m_BtnMoreApps.disabled);

			Click(options, "BtnFacebook");
			Assert.True(Engine.RunUntil(() => Singleton<LoginManager>.Instance.IsFacebookConnected(), 5f));
			// Options is reopened so its Facebook label is read after the connection, and now
			// offers Disconnect.
			options = (OptionPopup)Windows.AddWindow(WindowID.ID.OptionPopup);
			Run(0.5f);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_OptionsPopup_Disconnect), options.m_FacebookLabel.text);
			Click(options, "BtnFacebook");
			// Disconnecting keeps the player logged in without Facebook.
			Assert.True(Engine.RunUntil(() => !Singleton<LoginManager>.Instance.IsFacebookConnected() && Singleton<LoginManager>.Instance.m_IsLoggedIn, 5f));
		}

		[Fact]
		public void ChooseAnimal_PicksARestedAnimal_StartsTheLevelOrGoesToThePark()
		{
			BootGame();
			Assert.Equal(Gameflow.GameState.LevelSelector, Singleton<Gameflow>.Instance.CurrentState);
			ProgressionManager.SeaAnimal dolphin = Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Dolphin);
			// At 0.1 energy the dolphin cannot be picked; the locked shark is not shown at all.
			dolphin.m_Energy = 0.1f;
			ChooseAnimalPopup choose = (ChooseAnimalPopup)Windows.AddWindow(WindowID.ID.ChooseAnimalPopup);
			Run(0.5f);
			Assert.False(choose.transform.Find("Animals/Shark").gameObject.activeSelf);
			Click(choose, "Animals/Dolphin");
			Run(0.5f);
			// The pick is refused, CurrentAnimal stays None and the no-energy message opens
			// instead.
			Assert.Equal(AnimalType.None, choose.CurrentAnimal);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_NoEnergy_Title), Open<MessagePopup>(WindowID.ID.MessagePopup).m_TitleLabel.text);
			Click(Open<MessagePopup>(WindowID.ID.MessagePopup), "WithNurturing/BtnResume");

			// The chooser is closed and reopened so it sees the refilled energy.
			dolphin.m_Energy = 1f;
			Windows.RemoveWindow(WindowID.ID.ChooseAnimalPopup);
			Run(0.5f);
			choose = (ChooseAnimalPopup)Windows.AddWindow(WindowID.ID.ChooseAnimalPopup);
			Run(0.5f);
			Click(choose, "Animals/Dolphin");
			Assert.Equal(AnimalType.Dolphin, choose.CurrentAnimal);
			Assert.False(choose.m_BtnStart.disabled);
			Click(choose, "BtnStart");
			// Starting costs the standard energy loss, so a full 1 drops to 1 minus
			// m_EnergyLost_Standard, then the tropical theme scene loads in the minigame state.
			Assert.Equal(1f - Singleton<GameplayValues>.Instance.m_EnergyLost_Standard, dolphin.m_Energy, 2);
			Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == TheatreThemeScenes.GetScene(TheatreTheme.Tropical).ToString() && Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.Minigame, 5f));

			choose = (ChooseAnimalPopup)Windows.AddWindow(WindowID.ID.ChooseAnimalPopup);
			Run(0.5f);
			// From the chooser, the park button loads the Gameplay scene in the park state.
			Click(choose, "BtnPark");
			Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay" && Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.Park, 5f));
		}
	}
}
