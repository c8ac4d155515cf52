using System.Collections.Generic;
using System.IO;
using DRAVATRO.MiniJSON;
using DravatroSerialization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveTests : GameTest
	{
		class Entry : IDravatroSerializable
		{
			public int m_Level;
			public string m_Name;
			public IDravatroSerializable ReadBinary(BinaryReader i_Reader)
			{
				DravatroSerializer<int>.Read(i_Reader, ref m_Level);
				DravatroSerializer<string>.Read(i_Reader, ref m_Name);
				return this;
			}
			public void WriteBinary(BinaryWriter i_Writer)
			{
				DravatroSerializer<int>.Write(i_Writer, m_Level);
				DravatroSerializer<string>.Write(i_Writer, m_Name);
			}
		}

		[Fact]
		public void Serializers_RoundTripEveryShapeTheSavesUse()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			DravatroSerializer<int>.Write(w, -7);
			DravatroSerializer<long>.Write(w, 1L << 40);
			DravatroSerializer<uint>.Write(w, 0xDEADBEEF);
			DravatroSerializer<float>.Write(w, 0.25f);
			DravatroSerializer<bool>.Write(w, true);
			DravatroSerializer<string>.Write(w, null);
			DravatroSerializer<string>.Write(w, "éte");
			DravatroSerializer<int[]>.Write(w, new[] { 1, 2 });
			DravatroSerializer<string[]>.Write(w, new[] { "a", "" });
			DravatroSerializer<List<string>, string>.Write(w, new List<string> { "hat", "scarf" });
			DravatroSerializer<Dictionary<string, string>, string, string>.Write(w, new Dictionary<string, string> { { "k", "v" } });
			DravatroSerializerClass<List<Entry>, Entry>.Write(w, new List<Entry> { new Entry { m_Level = 3, m_Name = "orca" } });

			stream.Position = 0;
			BinaryReader r = new BinaryReader(stream);
			int i = 0; long l = 0; uint u = 0; float f = 0; bool b = false; string s1 = "x", s2 = null;
			int[] ints = null; string[] strings = null; List<string> list = null; Dictionary<string, string> dict = null;
			DravatroSerializer<int>.Read(r, ref i);
			DravatroSerializer<long>.Read(r, ref l);
			DravatroSerializer<uint>.Read(r, ref u);
			DravatroSerializer<float>.Read(r, ref f);
			DravatroSerializer<bool>.Read(r, ref b);
			DravatroSerializer<string>.Read(r, ref s1);
			DravatroSerializer<string>.Read(r, ref s2);
			DravatroSerializer<int[]>.Read(r, ref ints);
			DravatroSerializer<string[]>.Read(r, ref strings);
			DravatroSerializer<List<string>, string>.Read(r, ref list);
			DravatroSerializer<Dictionary<string, string>, string, string>.Read(r, ref dict);
			DravatroSerializerClass<List<Entry>, Entry>.Read(r, out List<Entry> entries);

			Assert.Equal((-7, 1L << 40, 0xDEADBEEF, 0.25f, true), (i, l, u, f, b));
			Assert.Null(s1);
			Assert.Equal("éte", s2);
			Assert.Equal(new[] { 1, 2 }, ints);
			Assert.Equal(new[] { "a", "" }, strings);
			Assert.Equal(new[] { "hat", "scarf" }, list);
			Assert.Equal("v", dict["k"]);
			Assert.Equal((3, "orca"), (entries[0].m_Level, entries[0].m_Name));
			Assert.Equal(stream.Length, stream.Position);

			long Size(string text) { MemoryStream m = new MemoryStream(); DravatroSerializer<string>.Write(new BinaryWriter(m), text); return m.Length; }
			Assert.Equal(Size(new string('0', 32)), Size("é9f8c3a0b1d2e4f5a6b7c8d9e0f1a2b3"));
		}

		[Fact]
		public void MiniJson_ReadsNestedObjectsWithWholeNumbersAsLong()
		{
			Dictionary<string, object> o = (Dictionary<string, object>)Json.Deserialize("{\"a\":[1,2.5,true,null,\"2020-01-01T00:00:00\"],\"b\":{\"c\":\"d\"},\"n\":-3}");
			List<object> a = (List<object>)o["a"];
			Assert.IsType<long>(a[0]);
			Assert.IsType<double>(a[1]);
			Assert.Equal(true, a[2]);
			Assert.Null(a[3]);
			Assert.Equal("2020-01-01T00:00:00", a[4]);
			Assert.Equal("d", ((Dictionary<string, object>)o["b"])["c"]);
			Assert.Equal(-3, o["n"].ResultToInt());
			Assert.Equal(638000000000000000L, Json.Deserialize("638000000000000000").ResultToLong());
			Assert.Null(Json.Deserialize("{\"a\":"));
			Assert.Null(Json.Deserialize("not json"));
			Assert.Equal(string.Empty, ReturnExtensions.ResultToString(null));
		}

		[Fact]
		public void SaveGameManager_RestoresAModuleAfterARestartAndResetsAMissingOrBrokenOne()
		{
			int level = 4, resets = 0;
			Singleton<SaveGameManager>.Instance.Register("Profile", rd => DravatroSerializer<int>.Read(rd, ref level), wr => DravatroSerializer<int>.Write(wr, level), () => { level = 1; resets++; });
			Assert.Equal((1, 1), (level, resets));
			level = 9;
			Singleton<SaveGameManager>.Instance.SaveAllData();

			Engine.Reset();
			level = 0;
			Singleton<SaveGameManager>.Instance.Register("Profile", rd => DravatroSerializer<int>.Read(rd, ref level), wr => { }, () => resets++);
			Assert.Equal((9, 1), (level, resets));
			Singleton<SaveGameManager>.Instance.Register("Shop", rd => resets--, wr => { }, () => resets++);
			Assert.Equal(2, resets);

			Engine.Reset();
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "SaveGame.dat"), "broken");
			Singleton<SaveGameManager>.Instance.Register("Profile", rd => DravatroSerializer<int>.Read(rd, ref level), wr => { }, () => resets++);
			Assert.Equal(3, resets);
		}
	}
}
