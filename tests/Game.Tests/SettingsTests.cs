using System;
using System.Collections.Generic;
using BE;
using RenneVan;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests : GameTest
	{
		[Fact]
		public void BENumber_MovesToItsClampedTargetOverFrames_CallingStartChangesEnd()
		{
			BENumber gold = new BENumber(BENumber.IncType.VALUE, 0, 100, 0);
			List<char> calls = new List<char>();
			gold.m_CallbackChange_Start += () => calls.Add('S');
			gold.m_CallbackChange += () => calls.Add('C');
			gold.m_CallbackChange_End += () => calls.Add('E');

			gold.ChangeTo(150);
			for (int i = 0; i < 15; i++) { Engine.Step(Frame); gold.Update(); }
			Assert.InRange(gold.Current(), 1f, 99f);
			for (int i = 0; i < 20; i++) { Engine.Step(Frame); gold.Update(); }
			Assert.Equal(100f, gold.Current());
			Assert.Equal('S', calls[0]);
			Assert.Equal('E', calls[calls.Count - 1]);
			Assert.Equal(calls.Count - 2, calls.FindAll(c => c == 'C').Count);

			gold.MaxSet(40);
			for (int i = 0; i < 35; i++) { Engine.Step(Frame); gold.Update(); }
			Assert.Equal(40f, gold.Current());
		}

		[Fact]
		public void BEUtil_SetHighlight_ColoursTheRenderersOfTheObjectAndItsChildren()
		{
			GameObject icon = new GameObject("Icon");
			Renderer body = Make<MeshRenderer>("Body");
			body.transform.SetParent(icon.transform);
			BEUtil.SetHighlight(true, icon, "_MainColor", true, Color.gray, Color.red);
			Assert.Equal(Color.red, body.material.GetColor("_MainColor"));
			BEUtil.SetHighlight(false, icon, "_MainColor", true, Color.gray, Color.red);
			Assert.Equal(Color.gray, body.material.GetColor("_MainColor"));
		}

		[Fact]
		public void Localization_GivesTheEnglishTextOfEveryIdAndOfAStringKey()
		{
			LocalizationManager loc = LocalizationManager.Instance;
			Assert.Equal("Loading...", loc.GetString(LocID.id_Loading));
			Assert.Equal("Orca", loc.GetString("id_ShopPopup_orca"));
			Assert.Equal("Dolphin reached level 2!", string.Format(loc.GetString(LocID.id_AnimalLevelUpPopup_Info), "Dolphin", 2));
			Assert.Equal("id_Unknown", loc.GetString("id_Unknown"));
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
			Assert.False(Source(bank, AudioID_Global.ui_clic).mute);

			Engine.Reset();
			bank = LoadBank();
			OptionsManager options = Singleton<OptionsManager>.Instance;
			Engine.Step(Frame);
			Assert.Equal(0f, options.MusicActive);
			Assert.Equal(1f, options.SoundsActive);
			Assert.True(Source(bank, AudioID_Global.mus_nurturing).mute);

			MessageManager.Broadcast<float>("EnableMusic", 1f);
			Assert.False(Source(bank, AudioID_Global.mus_nurturing).mute);
		}

		[Fact]
		public void PluginPlatformData_GivesTheKeyOfASection()
		{
			Assert.True(bool.Parse(PluginPlatformData.Instance.GetData("Facebook", "FrictionLess")));
			Assert.Contains("\"Name\":\"orca\"", PluginPlatformData.Instance.GetData("Purchases", "ProductInfo"));
			Assert.Equal("", PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities", "PushNotif_Server"));
		}

		static AudioHandler LoadBank()
		{
			AudioHandler bank = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Audio/AudioHandler")).GetComponent<AudioHandler>();
			Engine.Step(Frame);
			return bank;
		}

		static AudioSource Source(AudioHandler i_Bank, AudioID_Global i_ID) { return ((AudioEvent)i_Bank.m_controller.m_AudioEvents[i_ID]).m_MySource; }
	}
}
