/*
 * A single step that shows the daily text and the spin hand animation, then waits for
 * DailySpin_Spin. That action clears the hand animations and finishes; NextState returns None, so
 * the popup is removed.
 */
using UnityEngine;
using DaltaZo;
using DRAVATRO_StateMachine;

public class DailySpinTutorial : BaseTutorial 
{
	public enum State
	{
		SpinWheel,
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
		
		// wait for select SpinWheel
		m_SM.AddState((int)State.SpinWheel);
		m_SM.AddCallback((int)State.SpinWheel, StateMachine.CallbackType.LOAD, Enter_SpinWheel);

		m_SM.SetState( (int)State.SpinWheel );
	}
	
	public override void Proceed(TutorialAction i_Action)
	{
		base.Proceed(i_Action);
		switch( i_Action )
		{
		case TutorialAction.DailySpin_Spin:		
			// Acts only in SpinWheel; once finished, the machine is Deactivated and later spins
			// are ignored.
			if( m_SM.CurrentState == (int)State.SpinWheel )
			{
				RemoveHandAnims();
				FinishTutorial();
			}
			break;
		}
	}
	
	void Enter_SpinWheel()
	{
		Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.DailySpin_Spin;
	
		ShowText(LocID.id_Tutorial_Daily_0, false, false, true);
		ShowHandAnimDailySpin();
	}
}
