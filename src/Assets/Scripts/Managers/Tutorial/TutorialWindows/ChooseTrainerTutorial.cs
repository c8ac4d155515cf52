/*
 * Two states: it first waits for the player to pick a trainer in the popup, then shows the trainer
 * presentation with a button and stops vertical scrolling in the level selector. TutorialNext
 * finishes the tutorial; NextState returns StageSelector, so the popup is kept for that tutorial.
 */
using UnityEngine;
using DaltaZo;
using DRAVATRO_StateMachine;

public class ChooseTrainerTutorial : BaseTutorial
{
	public enum State
	{
		WaitSelectTrainer,
		IntroTrainer,
	}
	
	public override TutorialState NextState()
	{
		return TutorialState.StageSelector;
	}
	 
	protected override void InitStateMachine()
	{
		base.InitStateMachine();
		
		// wait for select trainer
		m_SM.AddState((int)State.WaitSelectTrainer);
		m_SM.AddCallback((int)State.WaitSelectTrainer, StateMachine.CallbackType.LOAD, Enter_WaitSelectTrainer);
		
		// intro trainer
		m_SM.AddState((int)State.IntroTrainer);
		m_SM.AddCallback((int)State.IntroTrainer, StateMachine.CallbackType.LOAD, Enter_IntroTrainer);
		
		m_SM.SetState( (int)State.WaitSelectTrainer );
	}
	
	public override void Proceed(TutorialAction i_Action)
	{
		base.Proceed(i_Action);
		switch( i_Action )
		{
		case TutorialAction.ChooseTrainer_Choose:
			// Unlike other tutorials, there is no check of the current state before moving to the
			// intro.
			m_SM.SetState( (int)State.IntroTrainer );
			break;
		case TutorialAction.TutorialNext:
			FinishTutorial();
			EnablePopupInstant(true);
			break;
		}
	}
	
	void Enter_WaitSelectTrainer()
	{
		Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.ChooseTrainer_Choose;

		ShowChooseTrainer();
	}

	void Enter_IntroTrainer()
	{
		Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.TutorialNext;
		ShowText(LocID.id_Tutorial_ChooseTrainer_Presentation, true);

		// stop scrolling
		LevelSelectorWindow levSelector				= (Singleton<WindowManager>.Instance.GetWindow( WindowID.ID.LevelSelectorWindow ) as LevelSelectorWindow);
		// The window may not be open, in which case scrolling is left untouched.
		if( levSelector != null )
		{
			levSelector.m_ScrollRect.vertical		= false;
		}
	}
}
