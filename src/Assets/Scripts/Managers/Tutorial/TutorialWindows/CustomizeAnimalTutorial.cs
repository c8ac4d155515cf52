/*
 * Two steps in the FashionWindow: a hand points at the first hat icon until the player equips it,
 * then until the player removes it. The hat list's vertical scrolling is off for the whole
 * tutorial and is turned back on just before it finishes. The UPDATE callbacks redraw the hand
 * every frame so it follows the icon, and Proceed ignores actions that do not match the current
 * state.
 */
using UnityEngine;
using DaltaZo;
using DRAVATRO_StateMachine;

using Nurture;

public class CustomizeAnimalTutorial : BaseTutorial 
{
	public enum State
	{
		Equip,
		Remove,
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
		
		// wait for Equip
		m_SM.AddState((int)State.Equip);
		m_SM.AddCallback((int)State.Equip, StateMachine.CallbackType.LOAD, Enter_Equip);
		m_SM.AddCallback((int)State.Equip, StateMachine.CallbackType.UPDATE, Update_Equip);
		
		// wait for Remove
		m_SM.AddState((int)State.Remove);
		m_SM.AddCallback((int)State.Remove, StateMachine.CallbackType.LOAD, Enter_Remove);
		m_SM.AddCallback((int)State.Remove, StateMachine.CallbackType.UPDATE, Update_Remove);
		
		m_SM.SetState( (int)State.Equip );
	}
	
	public override void Proceed(TutorialAction i_Action)
	{
		base.Proceed(i_Action);
		switch( i_Action )
		{
		case TutorialAction.CustomizeAnimal_Equip:		
			if( m_SM.CurrentState == (int)State.Equip )
			{
				// Only the Equip state advances on this action, so a repeated equip later does
				// nothing.
				m_SM.SetState( (int)State.Remove );
			}
			break;
		case TutorialAction.CustomizeAnimal_Remove:		
			if( m_SM.CurrentState == (int)State.Remove )
			{
				FashionWindow fashionWindow				= (Singleton<WindowManager>.Instance.GetWindow( WindowID.ID.FashionWindow ) as FashionWindow);
				// FashionWindow must still be open here; scrolling is restored before
				// FinishTutorial.
				fashionWindow.m_ScrollHats.vertical		= true;
				FinishTutorial();
			}
			break;
		}
	}

	
	void Enter_Equip()
	{
		Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.CustomizeAnimal_Equip;
		ShowText(LocID.id_Tutorial_CustomizeAnimal_0, false, false, true);
		
		// get first fashion
		var fashionWindow							= (Singleton<WindowManager>.Instance.GetWindow( WindowID.ID.FashionWindow ) as FashionWindow);
		// The icon is captured once here and reused by the Remove step.
		m_CurrentTransform							= fashionWindow.GetFirstFashion().m_3DIcon.GetComponent<RectTransform>();
		fashionWindow.m_ScrollHats.vertical			= false;
		
		// set off set
		m_CurrentOffset								= Vector2.zero;
		
	}

	void Update_Equip()
	{
		ShowHand( m_CurrentTransform, m_CurrentOffset, 0, 1, -1 );
	}

	void Enter_Remove()
	{
		Singleton<TutorialManager>.Instance.m_CurrentAction = TutorialAction.CustomizeAnimal_Remove;
		ShowText(LocID.id_Tutorial_CustomizeAnimal_1, false, false, true);
	}
	
	void Update_Remove()
	{
		// Same target and offset as in Equip, since m_CurrentTransform is set only on entering
		// Equip.
		ShowHand( m_CurrentTransform, m_CurrentOffset, 0, 1, -1 );
	}
}
