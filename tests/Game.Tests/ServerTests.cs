/*
 * Tests the game's server side against the in-process test server m_Server: guest login, cloud
 * save and the choice between server and local copies, a save rejected by its checksum, Facebook
 * linking and fetching, switching to a visited save and back, a late request answer and an
 * unreachable server. Each test starts the server and logs out of Facebook first; most then boot
 * the game and use NewSession to restart against the same server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DaltaZo;
using DravatroSerialization;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ServerTests : GameTest
	{
		public ServerTests() { StartServer(); FB.LogOut(); }

		const string PROFILE = "ProfileManager";
		static ProfileManager Profile { get { return Singleton<ProfileManager>.Instance; } }

		[Fact]
		public void GuestLogin_GivesATokenAndRaisesLoggedIn()
		{
			// The handler is removed in finally so the static event does not keep counting in
			// later tests.
			int raised = 0;
			Action counter = () => raised++;
			LoginManager.m_LoggedIn += counter;
			try { BootGame(); } finally { LoginManager.m_LoggedIn -= counter; }

			Assert.Equal(1, raised);
			Assert.False(string.IsNullOrEmpty(Singleton<LoginManager>.Instance.GetAuthorization()));
			Assert.NotNull(UserID);
			// Server time must agree with the local clock within two seconds.
			Assert.InRange((ServerTime.UtcNow - DateTime.UtcNow).TotalSeconds, -2, 2);
		}

		[Fact]
		public void CloudSave_ComesBackFromTheServer_OrFromTheNewerLocalCopyOfThisDevice()
		{
			BootGame();
			Profile.Gold = 1234;
			// Changing gold triggers a push; sent keeps that save, holding 1234.
			Assert.True(Engine.RunUntil(() => m_Server.GetSave(UserID).ContainsKey(PROFILE), 5f));
			string sent = m_Server.GetSave(UserID)[PROFILE];

			NewSession(false);
			Assert.Equal(1234, Profile.Gold);

			// The server is given the older 1234 save with a "sent_save" an hour old, so this
			// device's newer local 777 wins on restart.
			Profile.Gold = 777;
			Run(3f);
			m_Server.SetSaveValue(UserID, PROFILE, sent);
			m_Server.SetSaveValue(UserID, "sent_save", DateTime.UtcNow.AddHours(-1).Ticks.ToString());
			NewSession(true, false);
			Assert.Equal(777, Profile.Gold);

			// Quit once logged in, while the save is still on its way: the save stays as it was.
			Application.Quit();
			Engine.Reset();
			StartGame();
			Assert.True(Engine.RunUntil(() => Singleton<LoginManager>.Instance.m_IsLoggedIn, 5f));
			NewSession(true);
			Assert.Equal(777, Profile.Gold);
		}

		[Fact]
		public void ASaveWithAWrongChecksumIsRefusedAndTheModuleReset()
		{
			BootGame();
			Profile.Gold = 1234;
			Assert.True(Engine.RunUntil(() => m_Server.GetSave(UserID).ContainsKey(PROFILE), 5f));
			byte[] blob = Convert.FromBase64String(m_Server.GetSave(UserID)[PROFILE]);
			// Changing one byte near the end of the decoded save breaks its checksum, so loading
			// refuses it and resets gold to the starting amount.
			blob[blob.Length - 5] ^= 0x5A;
			m_Server.SetSaveValue(UserID, PROFILE, Convert.ToBase64String(blob));

			NewSession(false, false);
			Assert.Equal(Profile.m_StartingGold, Profile.Gold);
		}

		[Fact]
		public void Facebook_LinksTheGuestAccountOnce_ThenLogsInWithIt()
		{
			BootGame();
			string guest = UserID;
			int gold = Profile.Gold;
			Singleton<LoginManager>.Instance.ConnectFacebook();
			Assert.True(Engine.RunUntil(() => Singleton<LoginManager>.Instance.IsFacebookConnected(), 5f));
			// Linking maps the Facebook ID to the existing guest account rather than creating a
			// new user.
			Assert.Equal(guest, m_Server.FindUserByFacebookId(FB.StandInUserId));
			Assert.Equal(gold + Singleton<GameplayValues>.Instance.m_RewardConnected, Profile.Gold);
			// Two seconds give the save time to be sent before the restart.
			Run(2f);

			NewSession(true);
			Assert.True(FB.IsLoggedIn);
			// The restart logs in through Facebook, keeping the gold without a second reward.
			Assert.Equal(gold + Singleton<GameplayValues>.Instance.m_RewardConnected, Profile.Gold);
			Singleton<LoginManager>.Instance.DisconnectFacebook();
			Assert.True(Engine.RunUntil(() => Singleton<LoginManager>.Instance.m_IsLoggedIn, 5f));
			Assert.False(Singleton<LoginManager>.Instance.IsFacebookConnected());
		}

		[Fact]
		public void Facebook_FetchesThePlayerAndFriends_AnsweringEachOnce_AndTriesAgainAUserItCouldNotFetch()
		{
			BootGame();
			Singleton<LoginManager>.Instance.ConnectFacebook();
			Assert.True(Engine.RunUntil(() => Singleton<LoginManager>.Instance.IsFacebookConnected(), 5f));
			FacebookManager facebook = Singleton<FacebookManager>.Instance;
			int player = 0, friends = 0;
			// Each call answers the player and friends callbacks exactly once, so both counters
			// equal the call number.
			for (int i = 1; i <= 2; i++)
			{
				facebook.FetchAllFBInfos((r, e) => player++, (r, e) => friends++);
				Run(1f);
				Assert.Equal((i, i), (player, friends));
			}
			Assert.Equal(FB.StandInFirstName, facebook.CurrentUser.m_FirstName);

			FacebookUser fetched = null;
			// An unknown user is answered with a user whose ID is empty.
			facebook.FetchUser("1000002", u => fetched = u);
			Run(0.5f);
			Assert.Equal(string.Empty, fetched.m_FacebookID);
			string me = FB.StandInUserId;
			FB.StandInUserId = "1000002";
			// With FB.StandInUserId switched to that ID the fetch returns it; the old ID is put
			// back in finally.
			try { facebook.FetchUser("1000002", u => fetched = u); Run(0.5f); } finally { FB.StandInUserId = me; }
			Assert.Equal("1000002", fetched.m_FacebookID);

			Singleton<LoginManager>.Instance.DisconnectFacebook();
			Run(1f);
			FacebookManager.CBRESULT result = FacebookManager.CBRESULT.CB_SUCCESS;
			// After disconnecting, one fetch answers the player callback once with CB_FAILED; the
			// friends callback is null.
			facebook.FetchAllFBInfos((r, e) => { player++; result = r; }, null);
			Run(0.5f);
			Assert.Equal((3, FacebookManager.CBRESULT.CB_FAILED), (player, result));
		}

		[Fact]
		public void VisitingAnotherSave_ReloadsTheModulesThatFollowIt_AndReturningRestoresThem()
		{
			BootGame();
			SaveServerManager saves = Singleton<SaveServerManager>.Instance;
			int value = 1;
			// ReloadSave makes the module re-read whenever the save is switched, and its reset
			// sets 0.
			saves.Register("Visited", r => DravatroSerializer<int>.Read(r, ref value), w => DravatroSerializer<int>.Write(w, value), () => value = 0, SaveServerManager.SwitchReaction.ReloadSave);
			value = 42;
			saves.SaveAll();

			int other = 7;
			Dictionary<string, object> visited = new Dictionary<string, object> { { "Visited", saves.WriteSpecificData(w => DravatroSerializer<int>.Write(w, other)) } };
			// Switching to the visited save reads 7 into the module and sets the mode to Visit;
			// restoring reads back the personal 42.
			saves.SwitchSave(visited);
			Assert.Equal(SaveServerManager.DataType.Visit, saves.GetCurrentMode());
			Assert.Equal(7, value);
			saves.RestorePersonalSave();
			Assert.Equal(SaveServerManager.DataType.User, saves.GetCurrentMode());
			Assert.Equal(42, value);

			// An empty visited save has no entry for the module, so it is reset to 0.
			saves.SwitchSave(new Dictionary<string, object>());
			Assert.Equal(0, value);
			saves.RestorePersonalSave();
			Assert.Equal(42, value);
		}

		[Fact]
		public void ARequestAnsweredAfterTheTimeout_IsAnsweredOnce_AsFailed()
		{
			BootGame();
			Run(2f);
			List<bool> answers = new List<bool>();
			Singleton<ServerController>.Instance.Add_ServerInfo((ok, info) => answers.Add(ok), Singleton<ServerManager>.Instance.ServerAPI);
			// One frame sends the request before the long frame.
			Engine.Step(Frame);
			// One frame of 16 s: the request sent in the frame before answers after the 15 s the controller waits for it.
			float maxDelta = Time.maximumDeltaTime;
			// Unity clamps deltaTime to maximumDeltaTime, so it is raised for the 16 s step and
			// put back in finally.
			Time.maximumDeltaTime = 20f;
			try { Engine.Step(16f); } finally { Time.maximumDeltaTime = maxDelta; }
			Run(1f);
			// Exactly one answer, false, even though the late reply also arrives.
			Assert.Equal(new[] { false }, answers);
		}

		[Fact]
		public void AServerThatCannotBeReached_ShowsTheErrorOnTopAndQuitsOnceItIsRead_ForANewPlayerToo()
		{
			m_Server.Stop();
			// The game is started as a new player at the trainer choice, with the server already
			// stopped.
			StartGame(TutorialState.ChooseTrainer);
			Assert.True(Engine.RunUntil(() => Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MessagePopup) != null, 20f));
			Run(0.5f);
			// The error popup stays on top, with the loading and tutorial windows gone.
			Assert.Null(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ServerLoadingWindow));
			Assert.Null(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.TutorialPopup));
			MessagePopup popup = (MessagePopup)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MessagePopup);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString("id_ServerError_Generic"), popup.m_MessageLabel.text);
			// Resuming from the error quits the application.
			Engine.Click(popup.transform.Find("NoOption/BtnResume").gameObject);
			Run(0.5f);
			Assert.True(Application.IsQuitting);
		}
	}
}
