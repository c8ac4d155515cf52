/*
 * The state changes in two steps: StartLoading takes the upcoming state from LoadingWindow and
 * runs the Exit callbacks of the current one, then FinishLoading sets the new state and runs its
 * Enter callbacks. m_StateLeft makes Exit run once per change, whether both steps are called or
 * only FinishLoading. Callbacks are kept per state and kind; the any-state ones run after the
 * specific one, for every state.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The state of the game (which part of it is played) and the callbacks run when a state is entered or left.
/// A loading screen starts the change (the old state is left) and finishes it (the new state is entered); the start
/// enters the state of the startup window.
/// </summary>
public class Gameflow : Singleton<Gameflow>
{
	public enum GameState
	{
		None,
		LevelSelector,
		Park,
		AnimalSelector,
		Nurture,
		Minigame,
		TestCustomMinigame,
		PlayCustomMinigame,
	}

	public enum CallbackType
	{
		Enter,
		Exit,
	}

	public delegate void Callback();

	#region Members
	public GameState m_StartState = GameState.None;

	private GameState m_CurrentState = GameState.None;
	private GameState m_NextState = GameState.None;
	/// <summary>
	/// True from the Exit callbacks of the current state until FinishLoading enters the next.
	/// </summary>
	private bool m_StateLeft = false;
	/// <summary>
	/// Each value is a multicast delegate, so several callbacks on one key run in the order they
	/// were registered.
	/// </summary>
	private Dictionary<KeyValuePair<GameState, CallbackType>, Callback> m_Callbacks = new Dictionary<KeyValuePair<GameState, CallbackType>, Callback>();
	private Action<GameState, CallbackType> m_AnyStateCallbacks;
	#endregion

	#region Properties
	public GameState CurrentState
	{
		get { return m_CurrentState; }
	}

	public GameState NextState
	{
		get { return m_NextState; }
	}
	#endregion

	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();
		// No Enter callbacks run for the start state.
		m_CurrentState = m_StartState;
	}

	#region Loading
	public void StartLoading()
	{
		m_NextState = LoadingWindow.m_NextState;
		LeaveState();
	}

	public void FinishLoading(GameState i_State)
	{
		m_NextState = i_State;
		// After StartLoading this does nothing. Without it, the Exit still runs here. For example,
		// Park to Nurture: StartLoading runs Park Exit, and FinishLoading then only runs Nurture
		// Enter.
		LeaveState();

		m_CurrentState = i_State;
		m_NextState = GameState.None;
		m_StateLeft = false;
		Call(m_CurrentState, CallbackType.Enter);
	}

	private void LeaveState()
	{
		if (!m_StateLeft)
		{
			m_StateLeft = true;
			Call(m_CurrentState, CallbackType.Exit);
		}
	}

	private void Call(GameState i_State, CallbackType i_Type)
	{
		Callback l_Callback;
		// After the last callback of a key is unregistered, the key stays with a null value.
		if (m_Callbacks.TryGetValue(new KeyValuePair<GameState, CallbackType>(i_State, i_Type), out l_Callback) && l_Callback != null)
		{
			l_Callback();
		}
		if (m_AnyStateCallbacks != null)
		{
			m_AnyStateCallbacks(i_State, i_Type);
		}
	}
	#endregion

	#region Callbacks
	public void RegisterCallback(GameState i_State, CallbackType i_Type, Callback i_Callback)
	{
		KeyValuePair<GameState, CallbackType> l_Key = new KeyValuePair<GameState, CallbackType>(i_State, i_Type);
		Callback l_Callbacks;
		m_Callbacks.TryGetValue(l_Key, out l_Callbacks);
		// Adding to a null delegate gives just i_Callback, so the first registration needs no
		// special case.
		m_Callbacks[l_Key] = l_Callbacks + i_Callback;
	}

	public void UnregisterCallback(GameState i_State, CallbackType i_Type, Callback i_Callback)
	{
		KeyValuePair<GameState, CallbackType> l_Key = new KeyValuePair<GameState, CallbackType>(i_State, i_Type);
		Callback l_Callbacks;
		if (m_Callbacks.TryGetValue(l_Key, out l_Callbacks))
		{
			m_Callbacks[l_Key] = l_Callbacks - i_Callback;
		}
	}

	public void RegisterCallbackAnyState(Action<GameState, CallbackType> i_Callback)
	{
		m_AnyStateCallbacks += i_Callback;
	}

	public void UnregisterCallbackAnyState(Action<GameState, CallbackType> i_Callback)
	{
		m_AnyStateCallbacks -= i_Callback;
	}
	#endregion
}
