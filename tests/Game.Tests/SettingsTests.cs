/*
 * Checks two settings features. One is that the localization lookup returns English text,
 * including a formatted string, and hands an unknown key back unchanged. The other is that the
 * "EnableMusic" broadcast mutes and unmutes only music, and that the choice survives an engine
 * reset. The LoadBank and Source helpers supply a fresh audio bank and reach into it for each
 * sound's AudioSource.
 */
using System;
using RenneVan;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests : GameTest
	{

		[Fact]
		public void Localization_GivesTheEnglishTextOfEveryIdAndOfAStringKey()
		{
			LocalizationManager loc = LocalizationManager.Instance;
			Assert.Equal("Loading...", loc.GetString(LocID.id_Loading));
			Assert.Equal("Orca", loc.GetString("id_ShopPopup_orca"));
			Assert.Equal("Dolphin reached level 2!", string.Format(loc.GetString(LocID.id_AnimalLevelUpPopup_Info), "Dolphin", 2));
			Assert.Equal("id_Unknown", loc.GetString("id_Unknown"));
			// Every LocID must give text other than its own name, which is the value an unknown
			// string key comes back as above.
			foreach (LocID id in Enum.GetValues(typeof(LocID))) Assert.NotEqual(id.ToString(), loc.GetString(id));
		}

		[Fact]
		public void Options_MuteTheMusicOnBroadcast_AndKeepTheSettingsAcrossARestart()
		{
			AudioHandler bank = LoadBank();
			Assert.Equal(1f, Singleton<OptionsManager>.Instance.MusicActive);
			Singleton<AudioManager>.Instance.Play(AudioID_Global.mus_park);

			MessageManager.Broadcast<float>("EnableMusic", 0f);
			Assert.True(Source(bank, AudioID_Global.mus_park).mute);
			// Only music sources follow the music option, so the UI click sound stays unmuted.
			Assert.False(Source(bank, AudioID_Global.ui_clic).mute);

			// The reset stands for a restart, and the frame step lets the new OptionsManager apply
			// its stored values before the checks.
			Engine.Reset();
			bank = LoadBank();
			OptionsManager options = Singleton<OptionsManager>.Instance;
			Engine.Step(Frame);
			Assert.Equal(0f, options.MusicActive);
			Assert.Equal(1f, options.SoundsActive);
			// A different music track is muted after the restart, so the saved option covers music
			// in general and not only the track that was playing.
			Assert.True(Source(bank, AudioID_Global.mus_nurturing).mute);

			MessageManager.Broadcast<float>("EnableMusic", 1f);
			Assert.False(Source(bank, AudioID_Global.mus_nurturing).mute);
		}

		static AudioHandler LoadBank()
		{
			// Clones just the AudioHandler child of the Boot prefab rather than loading the whole
			// scene, then steps a frame so its start-up code runs.
			AudioHandler bank = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/Boot").transform.Find("AudioHandler").gameObject).GetComponent<AudioHandler>();
			Engine.Step(Frame);
			return bank;
		}

		static AudioSource Source(AudioHandler i_Bank, AudioID_Global i_ID) { return ((AudioEvent)i_Bank.m_controller.m_AudioEvents[i_ID]).m_MySource; }
	}
}
