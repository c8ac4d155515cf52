/*
 * Checks the SHA-256 helper's lowercase hex output. Also checks that QualityManager picks quality
 * level 1 on a tall screen and level 0 on a short one.
 */
using SoldaNor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class UtilityTests : GameTest
	{
		[Fact]
		public void Hash_GivesTheHexSha256OfTheText()
		{
			Assert.Equal("e3b0c44298fc1c149afbf4c8996fb92427ae41e4649b934ca495991b7852b855", Hash.getHashSha256(""));
			Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hash.getHashSha256("abc"));
		}

		[Fact]
		public void QualityManager_LowersTheQualityOnAWeakDeviceOnly()
		{
			int height = Screen.height;
			try
			{
				Screen.height = 1920;
				QualityManager.SetQuality();
				Assert.Equal(1, QualitySettings.GetQualityLevel());
				Screen.height = 480;
				QualityManager.SetQuality();
				Assert.Equal(0, QualitySettings.GetQualityLevel());
			}
			finally { Screen.height = height; }
		}
	}
}
