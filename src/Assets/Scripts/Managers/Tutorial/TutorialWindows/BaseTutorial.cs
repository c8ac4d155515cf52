/*
 * Base class for tutorial steps: it owns a StateMachine holding a Deactivated state (-1), drives
 * it from Update and LateUpdate, and wraps calls to the TutorialPopup. Init must run before
 * Update, because it creates m_SM through the virtual InitStateMachine, which subclasses extend
 * with their own states and a starting state. PauseTutorialTemp parks the machine in Deactivated,
 * and Update counts m_Timer down before switching to m_Next. FinishTutorial pauses, removes the
 * popup unless a follow-up tutorial exists, reports completion and sets m_Finished.
 */
using UnityEngine;
using DRAVATRO_StateMachine;

public class BaseTutorial 
{
	public enum Base_State
	{
		Deactivated =-1,
	}
	
	private TutorialPopup 	m_Popup;
	private TutorialState 	m_State;
	
	/// <summary>
	/// -1 means no timer is running; any other value is the seconds left.
	/// </summary>
	private float 			m_Timer = -1;
	protected bool			m_Finished;
	
	protected int			m_CurrentStep;

	protected StateMachine	m_SM;
	
	/// <summary>
	/// State entered once the PauseTutorialTemp timer expires.
	/// </summary>
	int						m_Next;
	
	public BaseTutorial() {}
	
	public void Init( TutorialPopup i_Popup, TutorialState i_State)
	{
		// The action is reset before the subclass states are built, because the first state's LOAD
		// callback usually sets the action it expects.
		Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.NoneSpecific;
		
		m_Popup	= i_Popup;	
		m_State	= i_State;
		
		InitStateMachine();
	}
	
	protected virtual void InitStateMachine()
	{
		m_SM 	= new StateMachine();

		// Deactivated state
		m_SM.AddState((int)Base_State.Deactivated);
	}
	
	
	public void Update() 
	{	
		m_SM.OnUpdate();
		
		if( m_Timer != -1 )
		{
			// With PauseTutorialTemp(2, s) at 60 fps, about 120 frames later the timer reaches 0
			// or below, is reset to -1, and state s is entered once.
			if( (m_Timer -= Time.deltaTime) <= 0 )
			{
				m_Timer = -1;
				m_SM.SetState(m_Next);
			}	
		}
	}
	
	public void LateUpdate() 
	{	
		 m_SM.OnLateUpdate();
	}

	public virtual void Proceed( TutorialAction i_Action )
	{ }

	public virtual TutorialState NextState()
	{
		return TutorialState.None;
	}
		
	public bool IsFinished()
	{
		return m_Finished;
	}

	protected bool IsPaused()
	{
		return m_SM.CurrentState == (int)Base_State.Deactivated;
	}

	protected void PauseTutorial()
	{
		m_SM.SetState((int)Base_State.Deactivated);
		m_Timer = -1;
	}

	protected void PauseTutorialTemp( float i_Time, int i_NextState  )
	{
		m_SM.SetState((int)Base_State.Deactivated);
		m_Timer	= i_Time;
		m_Next	= i_NextState;
	}

	protected void CompleteTutorial()
	{
		Singleton<TutorialManager>.Instance.CompleteTutorial(m_State);
	}

	protected void FinishTutorial()
	{
		// Pausing first stops the state callbacks, such as the hand redraws; the popup is kept
		// when NextState names a follow-up, so the next tutorial can reuse it.
		PauseTutorial();
		if( NextState() == TutorialState.None )
		{
			RemovePopup();
		}

		CompleteTutorial();
		
		m_Finished = true;
	}

	public void ShowChooseTrainer()
	{
		m_Popup.ShowChooseTrainer();
	}

	public void ShowHand( Vector3 i_WorldPos, int i_Hand = 0, float scaleX = 1, float scaleY = 1)
	{
		m_Popup.ShowHandWorld( i_WorldPos, i_Hand, scaleX, scaleY );
	}

	public void ShowHand( RectTransform i_UIObj, Vector2 i_Offset = default(Vector2), int i_Hand = 0, float scaleX = 1, float scaleY = 1)
	{
		m_Popup.ShowHandUI( i_UIObj, i_Offset, i_Hand, scaleX, scaleY );
	}

	public void ShowHandAnimJumpDolphin()
	{
		m_Popup.ShowHandAnim_JumpDolphin();
	}
	
	public void ShowHandAnimMoveDolphin()
	{
		m_Popup.ShowHandAnim_MoveDolphin();
	}
	
	public void ShowHandAnimDailySpin()
	{
		m_Popup.ShowHandAnim_DailySpin();
	}
	
	public void ShowHandAnimMoveProps()
	{
		m_Popup.ShowHandAnim_MoveProps();
	}
	
	public void ShowHandAnimNurtureClick()
	{
		m_Popup.ShowHandAnim_NurtureClick();
	}

	public void ShowHandAnimNurtureRub()
	{
		m_Popup.ShowHandAnim_NurtureRub();
	}

	public void ShowHandAnimNurtureFeed()
	{
		m_Popup.ShowHandAnim_NurtureFeed();
	}

	public void ShowNurtureAnimStatsGlow()
	{
		m_Popup.ShowNurtureAnim_StatsGlow();
	}
	
	protected void RemoveHand(int i_Hand = 0)
	{
		m_Popup.RemoveHand(i_Hand);
	}

	protected void RemoveHandAnims()
	{
		m_Popup.RemoveHandAnims();
	}
	
	protected void ShowText(LocID i_ID, bool i_ShowButton = false, bool i_TopPos = true, bool i_RightPos = false )
	{
		// A visible button means the tutorial expects TutorialNext, so that action is recorded for
		// the press.
		if( i_ShowButton )
		{
			Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.TutorialNext;
		}
	
		m_Popup.ShowText(Singleton<LocalizationManager>.Instance.GetString(i_ID), i_ShowButton, i_TopPos, i_RightPos );
	}

	public void RemoveText()
	{
		m_Popup.RemoveText();
	}

	protected void RemovePopup()
	{
		RemoveHand(0);
		RemoveHand(1);
		RemoveText();
		m_Popup.EnableFade(false);
	}

	protected void EnablePopupInstant( bool i_Enable )
	{
		// Sets the alpha directly with no fade; the popup needs a CanvasGroup component.
		m_Popup.GetComponent<CanvasGroup>().alpha = i_Enable ? 1 : 0;
	}

}
