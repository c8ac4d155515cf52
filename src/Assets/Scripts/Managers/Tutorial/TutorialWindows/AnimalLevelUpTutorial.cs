/*
 * A single-step tutorial: it shows the level-up text with a button and waits for TutorialNext,
 * then finishes and makes the popup fully visible again. Because NextState returns None,
 * FinishTutorial removes the popup.
 */
using UnityEngine;
using DaltaZo;
using DRAVATRO_StateMachine;

public class AnimalLevelUpTutorial : BaseTutorial 
{
	public enum State
	{
		Message,
	}

	private RectTransform m_CurrentTransform;
	private Vector2 m_CurrentOffset;

	public override TutorialState NextState()
	{
		return TutorialState.None;
	}

	protected override void InitStateMachine()
	{
		base.InitStateMachine();
		
		// wait for confirmation
		m_SM.AddState((int)State.Message);
		m_SM.AddCallback((int)State.Message, StateMachine.CallbackType.LOAD, Enter_Message);
		
		m_SM.SetState( (int)State.Message );
	}

	public override void Proceed(TutorialAction i_Action)
	{
		base.Proceed(i_Action);
		switch( i_Action )
		{
		case TutorialAction.TutorialNext:
			FinishTutorial();
			EnablePopupInstant(true);
			break;
		}
	}
	
	void Enter_Message()
	{
		// ShowText below sets the same action again, because its button flag is true.
		Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.TutorialNext;
		
		ShowText(LocID.id_Tutorial_Animal_LevelUp_0, true);
	}
}
