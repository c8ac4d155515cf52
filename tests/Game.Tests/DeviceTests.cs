/*
 * Boots the game and calls CoreFunctionalities, setting the device's answers through the StandIn
 * members of the Device alias and checking the callbacks after a few frames. The constructor
 * starts the save server, logs out of Facebook and clears Device before each test. Device answers
 * come in a later frame, so each call is followed by Run before its result is checked. The cases
 * cover the rate dialog, the mute switch, permissions, pickers reading a Pictures folder in the
 * test's data path, copying and saving images, and sending the push token once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DravatroSerialization;
using UnityEngine;
using Xunit;
using Device = Galdavo.Plugins.CoreFunctionalities;

namespace Game.Tests
{
	/// <summary>The device's functions through CoreFunctionalities, as the game starts it (in the boot scene).</summary>
	public class DeviceTests : GameTest
	{
		public DeviceTests() { StartServer(); Facebook.Unity.FB.LogOut(); Device.StandInClear(); }

		static CoreFunctionalities Core { get { return Singleton<CoreFunctionalities>.Instance; } }
		/// <summary>
		/// The pickers read from this folder and images saved to the album land in it, as the
		/// assertions below expect.
		/// </summary>
		string Pictures { get { return Path.Combine(m_DataPath, "Pictures"); } }

		[Fact]
		public void RateThisApp_ShowsTheDialog_AnswersThePlayersChoice_OneAtATime()
		{
			BootGame();
			bool? answer = null;
			// Returns true when the dialog opens; the callback waits for the player's choice.
			Assert.True(Core.RateThisApp(ok => answer = ok));
			Assert.True(Singleton<ProfileManager>.Instance.m_RateAppPopupShown);
			Assert.Equal(Singleton<LocalizationManager>.Instance.GetString(LocID.id_RateThisApp_Title), Device.StandInDialog);
			// A second request while the dialog is open is refused and returns false.
			Assert.False(Core.RateThisApp(ok => { }));
			Run(1f);
			Assert.Null(answer);

			Device.StandInRateAnswer(true);
			Run(0.1f);
			Assert.True(answer);
			// Once an answer has been given, a new request is accepted again.
			Assert.True(Core.RateThisApp(ok => answer = ok));
			Device.StandInRateAnswer(false);
			Run(0.1f);
			Assert.False(answer);
		}

		[Fact]
		public void MuteSwitchAndPermissions_AnswerTheDevicesState()
		{
			BootGame();
			bool? muted = null;
			Device.StandInMuted = true;
			Core.DetectMuteSwitch(m => muted = m);
			Run(0.1f);
			Assert.True(muted);

			string asked = null;
			bool granted = true;
			Assert.False(Core.RequestPermission("CAMERA", (p, g) => { }, false));
			// With the default third argument, the call returns true and later calls back with the
			// permission name and granted = false.
			Assert.True(Core.RequestPermission("CAMERA", (p, g) => { asked = p; granted = g; }));
			Run(0.1f);
			Assert.Equal("CAMERA", asked);
			Assert.False(granted);
			Device.StandInGrant("CAMERA");
			Assert.True(Core.RequestPermission("CAMERA", (p, g) => { }, false));
		}

		[Fact]
		public void Pickers_GiveAPictureOfTheDevice_OrFailWhenThereIsNone()
		{
			BootGame();
			string picked = null;
			bool success = true;
			Assert.True(Core.OpenImagePicker((ok, data) => { success = ok; picked = data; }));
			Run(0.1f);
			// With no Pictures folder, the picker reports failure.
			Assert.False(success);

			Directory.CreateDirectory(Pictures);
			File.WriteAllBytes(Path.Combine(Pictures, "b.png"), new byte[] { 1 });
			// a.jpg is written after b.png, so the expected pick is not simply the first file
			// written.
			File.WriteAllBytes(Path.Combine(Pictures, "a.jpg"), new byte[] { 2 });
			Assert.True(Core.OpenImagePicker((ok, data) => { success = ok; picked = data; }));
			Run(0.1f);
			Assert.True(success);
			Assert.Equal(Path.Combine(Pictures, "a.jpg"), picked);

			// Only images are present, so the movie picker fails.
			Assert.True(Core.OpenMoviePicker((ok, data) => success = ok));
			Run(0.1f);
			Assert.False(success);

			string[] urls = null;
			// With a limit of 1, the picker returns exactly one path.
			Assert.True(Core.OpenMultiImagePicker((ok, list) => { success = ok; urls = list; }, 1));
			Run(0.1f);
			Assert.True(success);
			Assert.Equal(new[] { Path.Combine(Pictures, "a.jpg") }, urls);
		}

		[Fact]
		public void AnImageFetched_IsCopiedIntoTheAppsData_AndSavedToTheAlbum()
		{
			BootGame();
			string source = Path.Combine(m_DataPath, "photo.png");
			File.WriteAllBytes(source, new byte[] { 7, 8, 9 });
			string fetched = null;
			// "failed" is stored on failure, so a failed fetch shows up as a mismatch rather than
			// a null.
			Assert.True(Core.FetchImage("file://" + source, (ok, file, original, orientation) => fetched = ok ? file : "failed"));
			Run(0.1f);
			// A different path holding the same bytes shows that the image was copied, not
			// referenced.
			Assert.NotEqual(source, fetched);
			Assert.Equal(new byte[] { 7, 8, 9 }, File.ReadAllBytes(fetched));

			string error = null;
			// An empty string marks success, which keeps success apart from the callback never
			// being called (null).
			Assert.True(Core.SaveImageToAlbum(fetched, (ok, reason) => error = ok ? "" : reason));
			Run(0.1f);
			Assert.Equal("", error);
			Assert.True(File.Exists(Path.Combine(Pictures, Path.GetFileName(fetched))));

			// For a missing file, the reason text is expected to name it.
			Assert.True(Core.SaveImageToAlbum(Path.Combine(m_DataPath, "none.png"), (ok, reason) => error = reason));
			Run(0.1f);
			Assert.Contains("none.png", error);
		}

		[Fact]
		public void ThePushToken_IsSentToTheServerAtStart_AndNotAgainWhenUnchanged()
		{
			// Points the push server at the save server's actions URL; the finally block clears it
			// so later tests do not inherit it.
			System.Environment.SetEnvironmentVariable("Galdavo_CoreFunctionalities_PushNotif_Server", m_Server.ActionsUrl);
			try
			{
				BootGame();
				Assert.True(Engine.RunUntil(() => m_Server.GetPushTokens().Length == 1, 2f));
				Assert.DoesNotContain("<", m_Server.GetPushTokens()[0]);
				// Local data is kept, so the unchanged token is not sent again.
				NewSession(true);
				Run(1f);
				Assert.Single(m_Server.GetPushTokens());

				// The local save as the versions before the confirming token wrote it: the current token alone.
				Application.Quit();
				Engine.Reset();
				string file = Path.Combine(m_DataPath, "SaveGame.dat");
				Dictionary<string, string> saves = null;
				// The save file is a serialized string-to-string dictionary; the
				// CoreFunctionalities entry holds base64 of its own serialized data.
				using (BinaryReader r = new BinaryReader(File.OpenRead(file))) DravatroSerializer<Dictionary<string, string>, string, string>.Read(r, ref saves);
				string token = null;
				// Only a leading string (the token) is read from the entry, and the entry is
				// rewritten with that string alone, dropping anything stored after it.
				using (BinaryReader r = new BinaryReader(new MemoryStream(Convert.FromBase64String(saves["CoreFunctionalities"])))) DravatroSerializer<string>.Read(r, ref token);
				MemoryStream old = new MemoryStream();
				using (BinaryWriter w = new BinaryWriter(old)) DravatroSerializer<string>.Write(w, token);
				saves["CoreFunctionalities"] = Convert.ToBase64String(old.ToArray());
				using (BinaryWriter w = new BinaryWriter(File.Create(file))) DravatroSerializer<Dictionary<string, string>, string, string>.Write(w, saves);
				BootGame();
				Run(1f);
				// Even with only the token in the save, the game must not send it a second time.
				Assert.Single(m_Server.GetPushTokens());
			}
			finally { System.Environment.SetEnvironmentVariable("Galdavo_CoreFunctionalities_PushNotif_Server", null); }
		}
	}
}
