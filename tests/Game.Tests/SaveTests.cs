/*
 * Checks SaveGameManager's registration contract with its local save file: Register calls the
 * reset action when the module has no data, the read action when the file holds the module's data,
 * and reset again when the file cannot be read. Engine.Reset stands between the phases as a
 * restart, and the counters in the lambdas show which action ran.
 */
using System.IO;
using DravatroSerialization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveTests : GameTest
	{
		[Fact]
		public void SaveGameManager_RestoresAModuleAfterARestartAndResetsAMissingOrBrokenOne()
		{
			int level = 4, resets = 0;
			Singleton<SaveGameManager>.Instance.Register("Profile", rd => DravatroSerializer<int>.Read(rd, ref level), wr => DravatroSerializer<int>.Write(wr, level), () => { level = 1; resets++; });
			// With no save file yet, registering calls reset, which turns the starting 4 into 1.
			Assert.Equal((1, 1), (level, resets));
			level = 9;
			Singleton<SaveGameManager>.Instance.SaveAllData();

			// After the restart the writer is a no-op, so the file keeps the 9 saved before.
			Engine.Reset();
			level = 0;
			Singleton<SaveGameManager>.Instance.Register("Profile", rd => DravatroSerializer<int>.Read(rd, ref level), wr => { }, () => resets++);
			Assert.Equal((9, 1), (level, resets));
			// "Shop" is not in the file, so reset raises resets to 2; had the reader run, it would
			// have lowered it.
			Singleton<SaveGameManager>.Instance.Register("Shop", rd => resets--, wr => { }, () => resets++);
			Assert.Equal(2, resets);

			Engine.Reset();
			// A file that is not in the save format makes registration reset the module, 2 to 3.
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "SaveGame.dat"), "broken");
			Singleton<SaveGameManager>.Instance.Register("Profile", rd => DravatroSerializer<int>.Read(rd, ref level), wr => { }, () => resets++);
			Assert.Equal(3, resets);
		}
	}
}
