using System;
using System.IO;
using DaltaZo;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts in a new, empty world with its own data folder, and runs frames with Engine.Step.</summary>
	public abstract class GameTest : IDisposable
	{
		protected const float Frame = 1f / 30f;
		/// <summary>
		/// A fresh folder per test instance, so no save leaks between tests.
		/// </summary>
		protected readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			Directory.CreateDirectory(m_DataPath);
			// Set before Engine.Reset so the new world uses this folder.
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_DataPath);
			Engine.Reset();
			// The game's statics as a launch has them (a test leaves the animal or the level it chose last).
			ProgressionManager.m_CurrentAnimalType = AnimalType.Dolphin;
			ProgressionManager.m_CurrentLevel = 0;
			LevelSelectorWindow.m_LastLevelPlayed = -1;
			LevelSelectorWindow.m_AllStarLevel = -1;
		}

		/// <summary>The save server stand-in, started by StartServer on a free port and pointed at by the game's setting.</summary>
		protected SaveServer m_Server;

		protected void StartServer()
		{
			m_Server = new SaveServer();
			m_Server.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_Server.BaseUrl);
			Environment.SetEnvironmentVariable("GAME_SERVER_HMAC_CLIENT", "standin-client");
			Environment.SetEnvironmentVariable("GAME_SERVER_HMAC_KEY", "standin-key");
		}

		/// <summary>Starts the game as the host does; by its first frame the tutorials are done (as for a player who has played
		/// them), but those the test plays.</summary>
		protected static void StartGame(params TutorialState[] i_Play)
		{
			Action l_DoneTutorials = null;
			// Assigned after declaring so the handler can refer to itself when unsubscribing.
			l_DoneTutorials = () =>
			{
				// Unsubscribes first, so it runs only on the first frame.
				Engine.FrameStarted -= l_DoneTutorials;
				foreach (TutorialState l_State in Enum.GetValues(typeof(TutorialState)))
					if (l_State != TutorialState.None && Array.IndexOf(i_Play, l_State) < 0) Singleton<TutorialManager>.Instance.CompleteTutorial(l_State);
			};
			Engine.FrameStarted += l_DoneTutorials;
			Host.Boot();
		}

		/// <summary>Starts the game and runs it until it is logged in and its save is loaded.</summary>
		protected static void BootGame(params TutorialState[] i_Play)
		{
			StartGame(i_Play);
			// Waits up to 10 s for login and for the server loading window to close.
			Assert.True(Engine.RunUntil(() => Singleton<LoginManager>.Instance.m_IsLoggedIn && Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ServerLoadingWindow) == null, 10f));
		}

		/// <summary>The game quit (or killed) and started again, with its local data or as on a new install.</summary>
		protected void NewSession(bool i_KeepLocalData, bool i_Quit = true, params TutorialState[] i_Play)
		{
			if (i_Quit) Application.Quit();
			Engine.Reset();
			// GetFiles lists only top-level files, so subfolders such as Pictures stay.
			if (!i_KeepLocalData) foreach (string f in Directory.GetFiles(m_DataPath)) File.Delete(f);
			BootGame(i_Play);
		}

		protected string UserID { get { return m_Server.FindUserByDeviceId(SystemInfo.deviceUniqueIdentifier); } }

		public virtual void Dispose()
		{
			// Taken before the reset, and asserted last so the server is still stopped and the
			// folder deleted when it fails.
			Exception[] thrown = Engine.Exceptions.ToArray();
			Engine.Reset();
			m_Server?.Dispose();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			// A file still open leaves the folder behind instead of failing the test.
			try { Directory.Delete(m_DataPath, true); } catch (IOException) { }
			Assert.Empty(thrown);
		}

		protected static T Make<T>(string i_Name = null) where T : Component
		{
			return new GameObject(i_Name ?? typeof(T).Name).AddComponent<T>();
		}

		protected static void Run(float i_Seconds) { Engine.Run(i_Seconds, Frame); }

		protected static WindowManager Windows { get { return Singleton<WindowManager>.Instance; } }
		protected static T Open<T>(WindowID.ID i_ID) where T : Window { return Windows.GetWindow(i_ID) as T; }
		/// <summary>A tap on the object at that path under the root, then 0.3 s of frames.</summary>
		protected static void Click(Component i_Root, string i_Path) { Engine.Click(i_Root.transform.Find(i_Path).gameObject); Engine.Run(0.3f); }

		/// <summary>The level map closed and opened again (it shows the progression as it is now).</summary>
		protected static LevelSelectorWindow ReopenMap()
		{
			Windows.RemoveWindow(WindowID.ID.LevelSelectorWindow);
			Engine.Run(0.2f);
			Windows.AddWindow(WindowID.ID.LevelSelectorWindow);
			Engine.Run(0.2f);
			return Open<LevelSelectorWindow>(WindowID.ID.LevelSelectorWindow);
		}
	}
}
