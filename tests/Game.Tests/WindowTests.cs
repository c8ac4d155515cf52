/*
 * Exercises the Windows registry and its popups through simulated clicks, key taps and timed
 * engine runs. The tests cover intro and idle states, closing with Escape, the accept and cancel
 * callbacks, the option choice of the message popup, and the order of steps in a LoadingWindow
 * transition. They also check that an EventButton only acts when the tutorial expects its action.
 * Press clicks a child found by its transform path.
 */
using System.Collections.Generic;
using DaltaZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class WindowTests : GameTest
	{
		static void Press(Window i_Window, string i_Button)
		{
			Engine.Click(i_Window.transform.Find(i_Button).gameObject);
		}

		[Fact]
		public void Window_OpensGoesIdleAndAPopupClosesOnTheBackKey()
		{
			// WaitPopup goes straight to Idle. PriceConfirmationPopup starts in Intro and counts
			// in CurrentLoadWindows until its intro ends.
			Window plain = Windows.AddWindow(WindowID.ID.WaitPopup);
			Assert.Same(plain, Windows.GetWindow(WindowID.ID.WaitPopup));
			Assert.Equal(Window.WindowState.Idle, plain.CurrentState);

			Window animated = Windows.AddWindow(WindowID.ID.PriceConfirmationPopup);
			Assert.Equal(Window.WindowState.Intro, animated.CurrentState);
			Assert.Equal(1, Windows.CurrentLoadWindows);
			Run(0.3f);
			Assert.Equal(Window.WindowState.Idle, animated.CurrentState);
			Assert.Equal(0, Windows.CurrentLoadWindows);

			// The first Escape closes the top popup and the second closes the WaitPopup beneath
			// it.
			Engine.TapKey(KeyCode.Escape);
			Run(0.3f);
			Assert.Null(Windows.GetWindow(WindowID.ID.PriceConfirmationPopup));
			// Unity's overloaded == reports a destroyed object as null even though the C#
			// reference remains, which Assert.Null would not detect.
			Assert.True(animated == null);
			Engine.TapKey(KeyCode.Escape);
			Run(0.1f);
			Assert.Null(Windows.GetWindow(WindowID.ID.WaitPopup));
		}

		[Fact]
		public void ConfirmationPopup_CallsAcceptOrCancelAsItCloses()
		{
			List<string> calls = new List<string>();
			Assert.NotNull(Windows);
			// Opens the popup twice, pressing accept the first time and cancel the second.
			foreach (string button in new[] { "BtnAccept", "BtnCancel" })
			{
				ConfirmationPopup.LoadPopup(p =>
				{
					p.SetInfoPopup("Quit?", "Really?");
					p.callback_Accept = () => calls.Add("accept");
					p.callback_Cancel = () => calls.Add("cancel");
				});
				Run(0.5f);
				ConfirmationPopup popup = (ConfirmationPopup)Windows.GetWindow(WindowID.ID.ConfirmationPopup);
				Assert.Equal("Really?", popup.m_MessageLabel.text);
				// The yes button shows localized text rather than text set by the caller.
				Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Confirmation_Yes), popup.m_LabelYes.text);
				Press(popup, button);
				Run(0.5f);
				Assert.Null(Windows.GetWindow(WindowID.ID.ConfirmationPopup));
			}
			// Each button fires only its own callback, once.
			Assert.Equal(new[] { "accept", "cancel" }, calls);
		}

		[Fact]
		public void MessagePopup_WithAnOptionShowsItAndTellsWhetherItWasChosen()
		{
			List<bool> chosen = new List<bool>();
			Assert.NotNull(Windows);
			foreach (string button in new[] { "WithOption/BtnOption", "WithOption/BtnResume" })
			{
				// Passing an option label selects the with-option layout and names its button
				// "Feed".
				MessagePopup.LoadPopup(p => { p.SetInfoPopup("Energy", "Feed your dolphin?", "Feed"); p.callbackEnd = c => chosen.Add(c); });
				Run(0.5f);
				MessagePopup popup = (MessagePopup)Windows.GetWindow(WindowID.ID.MessagePopup);
				Assert.False(popup.m_ObjNoOption.activeSelf);
				Assert.True(popup.m_ObjWithOption.activeSelf);
				Assert.Equal("Feed", popup.m_Option_BtnLabel.text);
				Press(popup, button);
				Run(0.5f);
			}
			// BtnOption reports true and BtnResume reports false.
			Assert.Equal(new[] { true, false }, chosen);
		}

		[Fact]
		public void LoadingWindow_LeavesTheStateLoadsTheSceneOpensTheWindowThenEntersTheState()
		{
			List<string> steps = new List<string>();
			// Records leaving None and entering Nurture, and each scene load, so their relative
			// order can be checked.
			Singleton<Gameflow>.Instance.RegisterCallback(Gameflow.GameState.None, Gameflow.CallbackType.Exit, () => steps.Add("exit"));
			Singleton<Gameflow>.Instance.RegisterCallback(Gameflow.GameState.Nurture, Gameflow.CallbackType.Enter, () => steps.Add("enter " + Singleton<Gameflow>.Instance.CurrentState));
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = (s, m) => steps.Add("scene " + s.name);
			// Unsubscribed in the finally block so that later tests do not write into this list.
			SceneManager.sceneLoaded += loaded;
			try
			{
				Windows.AddWindow(WindowID.ID.TitleWindow);
				// The next state, scene and windows are static fields read by LoadWindow, so they
				// are set before it is called.
				LoadingWindow.m_NextState = Gameflow.GameState.Nurture;
				LoadingWindow.m_NextScene = SceneID.ID.NurtureArea;
				LoadingWindow.m_NextWindow = WindowID.ID.CreditsWindow;
				LoadingWindow.m_RemoveWindow = WindowID.ID.WaitPopup;
				LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);
				// Waits up to 5 seconds for the transition screen to close.
				Assert.True(Engine.RunUntil(() => Windows.GetWindow(WindowID.ID.TransitionScreen_Generic) == null, 5f));
			}
			finally { SceneManager.sceneLoaded -= loaded; }

			// Navigation loads first, None is exited, then NurtureArea loads and Nurture is
			// entered. CurrentState already reads Nurture inside the Enter callback.
			Assert.Equal(new[] { "scene Navigation", "exit", "scene NurtureArea", "enter Nurture" }, steps.FindAll(s => !s.StartsWith("window")));
			Assert.Equal(Gameflow.GameState.Nurture, Singleton<Gameflow>.Instance.CurrentState);
			Assert.Null(Windows.GetWindow(WindowID.ID.WaitPopup));
			Assert.NotNull(Windows.GetWindow(WindowID.ID.CreditsWindow));
		}

		[Fact]
		public void EventButton_ClicksOnlyWhenTheTutorialWaitsForItAndNoWindowIsOpening()
		{
			Window popup = Windows.AddWindow(WindowID.ID.FashionConfirmationPopup);
			int accepted = 0;
			((FashionConfirmationPopup)popup).callback_Accept = () => accepted++;
			GameObject button = popup.transform.Find("BtnConfirm").gameObject;
			button.GetComponent<EventButton>().m_TutorialAction = TutorialAction.CustomizeAnimal_Equip;

			// A click during the intro is ignored and the popup stays in Intro.
			Engine.Click(button);
			Assert.Equal(Window.WindowState.Intro, popup.CurrentState);
			Run(0.5f);
			TutorialManager tutorial = Singleton<TutorialManager>.Instance;
			// The tutorial waits for a different action, so this click is also ignored.
			tutorial.m_CurrentState = TutorialState.CustomizeAnimal;
			tutorial.m_CurrentAction = TutorialAction.CustomizeAnimal_Remove;
			Engine.Click(button);
			Run(0.5f);
			Assert.Equal(Window.WindowState.Idle, popup.CurrentState);

			// Once the awaited action matches, the click accepts the popup, which closes and is
			// destroyed after one callback.
			tutorial.m_CurrentAction = TutorialAction.CustomizeAnimal_Equip;
			Engine.Click(button);
			Run(0.5f);
			Assert.True(popup == null);
			Assert.Equal(1, accepted);
		}
	}
}
