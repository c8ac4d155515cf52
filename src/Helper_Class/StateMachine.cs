/*
 * Keeps an array of multicast delegates for each integer state, indexed by CallbackType, and runs
 * the ones of the current state. SetState and ForceSetState run the old state's UNLOAD, then the
 * new state's LOAD. The On...Update methods run the matching slot of the current state. A state
 * with no entry, such as the starting -1, is skipped silently.
 */
using System.Collections.Generic;

namespace DRAVATRO_StateMachine
{
	/// <summary>
	/// States by number, each with its callbacks: LOAD when it is entered, UNLOAD when it is left,
	/// and the update callbacks that the owner drives with OnUpdate, OnFixedUpdate, OnLateUpdate and OnCustomUpdate.
	/// </summary>
	public class StateMachine
	{
		public delegate void StateMachineCallback();

		public enum CallbackType
		{
			LOAD,
			UNLOAD,
			UPDATE,
			FIXED_UPDATE,
			LATE_UPDATE,
			CUSTOM_UPDATE,
		}

		#region Members
		private Dictionary<int, StateMachineCallback[]> m_States = new Dictionary<int, StateMachineCallback[]>();
		private int m_CurrentState = -1;
		#endregion

		public int CurrentState
		{
			get { return m_CurrentState; }
		}

		#region States
		public void AddState(int i_State)
		{
			if (!m_States.ContainsKey(i_State))
			{
				// There is one slot per CallbackType value, so the enum's int value indexes the
				// array; a state that was already added keeps its callbacks.
				m_States.Add(i_State, new StateMachineCallback[System.Enum.GetValues(typeof(CallbackType)).Length]);
			}
		}

		public void AddCallback(int i_State, CallbackType i_Type, StateMachineCallback i_Callback)
		{
			AddState(i_State);
			// += combines with any callback already in the slot, so adding the same one twice
			// makes it run twice.
			m_States[i_State][(int)i_Type] += i_Callback;
		}

		public void SetState(int i_State)
		{
			if (i_State != m_CurrentState)
			{
				ForceSetState(i_State);
			}
		}

		public void ForceSetState(int i_State)
		{
			Call(m_CurrentState, CallbackType.UNLOAD);
			m_CurrentState = i_State;
			Call(m_CurrentState, CallbackType.LOAD);
		}
		#endregion

		#region Updates
		public void OnUpdate()
		{
			Call(m_CurrentState, CallbackType.UPDATE);
		}

		public void OnFixedUpdate()
		{
			Call(m_CurrentState, CallbackType.FIXED_UPDATE);
		}

		public void OnLateUpdate()
		{
			Call(m_CurrentState, CallbackType.LATE_UPDATE);
		}

		public void OnCustomUpdate()
		{
			Call(m_CurrentState, CallbackType.CUSTOM_UPDATE);
		}

		private void Call(int i_State, CallbackType i_Type)
		{
			StateMachineCallback[] l_Callbacks;
			if (m_States.TryGetValue(i_State, out l_Callbacks) && l_Callbacks[(int)i_Type] != null)
			{
				l_Callbacks[(int)i_Type]();
			}
		}
		#endregion
	}
}
