using System.Collections.Generic;
using DRAVATRO_StateMachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class FoundationTests : GameTest
	{
		[Fact]
		public void Singleton_InstanceMakesOneManagerThatOutlivesASceneAndRefusesADouble()
		{
			ExceptionManager manager = Singleton<ExceptionManager>.Instance;
			Assert.True(Singleton<ExceptionManager>.Exists());
			Assert.Same(manager, Singleton<ExceptionManager>.Instance);
			Assert.True(UnityEngine.CrashLog.CrashReporting.m_Initialized);

			GameObject other = new GameObject("Second");
			other.AddComponent<ExceptionManager>();
			SceneManager.LoadScene("Navigation");
			Engine.Step(Frame);

			Assert.True(manager != null);
			Assert.True(other == null);
			Assert.Same(manager, Singleton<ExceptionManager>.Instance);

			Object.Destroy(manager.gameObject);
			Engine.Step(Frame);
			Assert.False(Singleton<ExceptionManager>.Exists());
			Assert.True(Singleton<ExceptionManager>.IsDestroyed());
		}

		[Fact]
		public void StateMachine_EntersAndLeavesStatesAndUpdatesOnlyTheCurrentOne()
		{
			List<string> calls = new List<string>();
			StateMachine sm = new StateMachine();
			Assert.Equal(-1, sm.CurrentState);
			sm.AddState(0);
			sm.AddState(1);
			sm.AddCallback(0, StateMachine.CallbackType.LOAD, () => calls.Add("load0"));
			sm.AddCallback(0, StateMachine.CallbackType.UNLOAD, () => calls.Add("unload0"));
			sm.AddCallback(0, StateMachine.CallbackType.UPDATE, () => calls.Add("update0"));
			sm.AddCallback(1, StateMachine.CallbackType.LOAD, () => calls.Add("load1"));
			sm.AddCallback(1, StateMachine.CallbackType.LATE_UPDATE, () => calls.Add("late1"));

			sm.SetState(0);
			sm.SetState(0);
			sm.OnUpdate();
			sm.OnLateUpdate();
			sm.SetState(1);
			sm.OnUpdate();
			sm.OnLateUpdate();
			sm.ForceSetState(1);

			Assert.Equal(new[] { "load0", "update0", "unload0", "load1", "late1", "load1" }, calls);
			Assert.Equal(1, sm.CurrentState);
		}
	}
}
