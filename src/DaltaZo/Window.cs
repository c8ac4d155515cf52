/*
 * Runs a UI window through Intro, Idle and Outro states of a state machine that Awake builds and
 * Update ticks each frame. Intro plays the in sound and animation trigger, then waits for the
 * OnFadeInComplete animation event. Idle makes the canvas interactable and reports the window to
 * the window manager. Close forces Outro, whose OnFadeOutComplete event leads to None. Leaving
 * Outro asks the manager to finish removal and destroys the GameObject. Subclasses hook in through
 * WindowOpened, WindowIdle and WindowClosed.
 */
using System;
using UnityEngine;
using RenneVan;
using DRAVATRO_StateMachine;

namespace DaltaZo
{
	public class Window : MonoBehaviour
	{
#region STRUCTS
		[Serializable]
		public class Layer
		{
			public enum Group
			{
				Background = 0,
				Menu,
				Popup,
				Loading,
				Custom
			}

			/// <summary>
			/// Base sort values indexed by Group; Custom has no entry, so Value reads m_Value
			/// instead.
			/// </summary>
			public static readonly int[] m_BaseGroupValues = { 5, 35, 65, 95 };

			public int m_Value;
			public Group m_Group = Group.Menu;

			public int Value
			{
				// For example Popup (index 2) gives 65 and Loading gives 95, while Custom returns
				// m_Value.
				get { return m_Group == Group.Custom ? m_Value : m_BaseGroupValues[(int) m_Group]; }
			}
		}
#endregion

#region ENUMS
		public enum WindowState
		{
			None = 0,
			Intro,
			Idle,
			Outro
		}
#endregion

#region VARS
		[Header("Window")]
		public Layer m_Layer;
		[Enum(typeof(AudioID_Global), true, "")]
		public string m_AudioIn = string.Empty;
		[Enum(typeof(AudioID_Global), true, "")]
		public string m_AudioOut = string.Empty;
		[AnimatorParameter]
		public string m_AnimIn;
		[AnimatorParameter]
		public string m_AnimOut;
		public EventButton[] m_ButtonsToDisable;

		protected StateMachine m_WindowSM;

		protected Animator m_Animator;
		protected CanvasGroup m_CanvasGroup;

		protected bool m_WindowCreated;
#endregion

#region UNITY
		protected virtual void Awake()
		{
			m_CanvasGroup = GetComponent<CanvasGroup>();
			m_Animator = GetComponent<Animator>();

			InitStateMachine();
		}

		protected virtual void Start()
		{
		}

		protected virtual void InitStateMachine()
		{
			m_WindowSM = new StateMachine();

			//WindowState.NONE
			m_WindowSM.AddState((int) WindowState.None);
			//WindowState.INTRO
			m_WindowSM.AddState((int) WindowState.Intro);
			m_WindowSM.AddCallback((int) WindowState.Intro, StateMachine.CallbackType.LOAD, StateIntro_Enter);
			m_WindowSM.AddCallback((int) WindowState.Intro, StateMachine.CallbackType.UNLOAD, StateIntro_Exit);
			//WindowState.IDLE
			m_WindowSM.AddState((int) WindowState.Idle);
			m_WindowSM.AddCallback((int) WindowState.Idle, StateMachine.CallbackType.LOAD, StateIdle_Enter);
			m_WindowSM.AddCallback((int) WindowState.Idle, StateMachine.CallbackType.UPDATE, StateIdle_Update);
			//WindowState.OUTRO
			m_WindowSM.AddState((int) WindowState.Outro);
			m_WindowSM.AddCallback((int) WindowState.Outro, StateMachine.CallbackType.LOAD, StateOutro_Enter);
			m_WindowSM.AddCallback((int) WindowState.Outro, StateMachine.CallbackType.UNLOAD, StateOutro_Exit);

			// The window begins in Intro, so the registered LOAD callback StateIntro_Enter is what
			// starts the intro.
			m_WindowSM.SetState((int) WindowState.Intro);
		}

		protected virtual void Update()
		{
			m_WindowSM.OnUpdate();
		}
#endregion

#region BUTTONS
		public void EnableButtons(bool i_Enable)
		{
			for(int i = 0; i < m_ButtonsToDisable.Length; ++i)
			{
				// Each listed button gets disabled = !i_Enable, so passing true re-enables all of
				// them.
				m_ButtonsToDisable[i].disabled = !i_Enable;
			}
		}

		/// <summary>
		/// Returning true tells the caller the back press was consumed; only Popup-group windows
		/// close themselves.
		/// </summary>
		public virtual bool OnBackButton()
		{
			if(m_Layer.m_Group == Layer.Group.Popup)
			{
				Close();
				return true;
			}

			return false;
		}
#endregion

#region STATES
		//WindowState.INTRO
		private void StateIntro_Enter()
		{
			AudioManager.Instance.Play(m_AudioIn);
			EnabledCanvasGroup(false);
			// Without an Animator or in-trigger no OnFadeInComplete event will come, so the state
			// moves straight to Idle.
			if (m_Animator != null && !String.IsNullOrEmpty(m_AnimIn))
			{
				m_Animator.SetTrigger(m_AnimIn);
			}
			else
			{
				m_WindowSM.SetState((int) WindowState.Idle);
				EnableButtons(false);
			}
		}

		private void StateIntro_Exit()
		{
			WindowOpened();
		}

		//WindowState.IDLE
		private void StateIdle_Enter()
		{
			// Records that the manager was told about this window, so StateOutro_Enter skips a
			// second WindowCreate.
			m_WindowCreated = true;
			WindowManager.Instance.WindowCreate();
			EnabledCanvasGroup(true);
			EnableButtons(true);
		}

		private void StateIdle_Update()
		{
			WindowIdle();
		}

		//WindowState.OUTRO
		private void StateOutro_Enter()
		{
			// A window closed before reaching Idle still calls WindowCreate once before
			// FinalizeRemoveWindow.
			if(!m_WindowCreated)
			{
				WindowManager.Instance.WindowCreate();
			}

			AudioManager.Instance.Play(m_AudioOut);
			EnabledCanvasGroup(false);
			EnableButtons(false);
			if (m_Animator != null && !String.IsNullOrEmpty(m_AnimOut))
			{
				m_Animator.SetTrigger(m_AnimOut);
			}
			else
			{
				// Without an out animation no OnFadeOutComplete event arrives, so the machine
				// moves to None directly, leaving Outro.
				m_WindowSM.SetState((int) WindowState.None);
			}
		}

		private void StateOutro_Exit()
		{
			WindowClosed();
			
			WindowManager.Instance.FinalizeRemoveWindow(this);
			
			Destroy(gameObject);
		}
#endregion

#region GET/SETTERS

		public int GetLayer()
		{
			return m_Layer.Value;
		}

		/**
		 * Close the current window playing the out animation if has one, otherwise it closes the window.
		 * @param bool i_Instant -	The window closes without playing an out animation. Default is false.
		 */
		public virtual void Close(bool closeAll = false)
		{
			if(closeAll)
			{
				// Clearing the Animator sends StateOutro_Enter down its no-animation branch, so
				// the window closes without the out trigger.
				m_Animator = null;
			}

			//We gotta force it if we launch a window when we don't have the right state set already
			m_WindowSM.ForceSetState((int)WindowState.Outro);
		}

		public WindowState CurrentState => (WindowState) m_WindowSM.CurrentState;

		protected void EnabledCanvasGroup(bool i_Enable)
		{
			if (m_CanvasGroup != null)
			{
				m_CanvasGroup.interactable = i_Enable;
			}
		}
#endregion

#region CALLBACKS
		protected virtual void WindowOpened()
		{
		}

		protected virtual void WindowIdle()
		{
		}

		protected virtual void WindowClosed()
		{
		}

		//Animation Event		
		public void OnFadeInComplete()
		{
			// The state check ignores a fade event arriving after the window left Intro, for
			// example when Close forced Outro mid-intro.
			if (m_WindowSM.CurrentState == (int) WindowState.Intro)
			{
				m_WindowSM.SetState((int) WindowState.Idle);
			}
		}

		//Animation Event
		public void OnFadeOutComplete()
		{
			if (m_WindowSM.CurrentState == (int) WindowState.Outro)
			{
				m_WindowSM.SetState((int) WindowState.None);
			}
		}
#endregion
	}
}
