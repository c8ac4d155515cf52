using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts in a new, empty world with its own data folder, and runs frames with Engine.Step.</summary>
	public abstract class GameTest : IDisposable
	{
		protected const float Frame = 1f / 30f;
		protected readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			Directory.CreateDirectory(m_DataPath);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_DataPath);
			Engine.Reset();
		}

		public virtual void Dispose()
		{
			Exception[] thrown = Engine.Exceptions.ToArray();
			Engine.Reset();
			try { Directory.Delete(m_DataPath, true); } catch (IOException) { }
			Assert.Empty(thrown);
		}

		protected static T Make<T>(string i_Name = null) where T : Component
		{
			return new GameObject(i_Name ?? typeof(T).Name).AddComponent<T>();
		}

		protected static void Run(float i_Seconds) { Engine.Run(i_Seconds, Frame); }
	}
}
