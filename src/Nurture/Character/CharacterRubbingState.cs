/*
 * Runs the rubbing reaction. The Rubbing animator flag is held while the character faces the
 * camera and the rub effect follows m_TouchPosition each frame. Exit clears Rubbing and sets the
 * effect's OFF flag.
 */
using UnityEngine;
using DRAVATRO_StateMachine;
using DaltaZo;
using RenneVan;

namespace Nurture
{
	public class CharacterRubbingState : State
	{
		// -- working variables
		private NurtureCharacter m_Character;

		// -- state / delegates variables
		public Vector3 m_TouchPosition = Vector3.zero;

		/* -------------------------------------------------------------------------------------------------------- */
		public CharacterRubbingState(GameObject i_Owner) : base(i_Owner) 
		{
			m_Character = Owner.GetComponent<NurtureCharacter>();
			// Sets OFF when the state is built, so the effect begins switched off.
			m_Character.m_RubFX.GetComponent<Animator>().SetBool("OFF",true);
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnEnter()
		{
			base.OnEnter();
			
			// Resets the character's idle state index before the rub starts.
			m_Character.m_CurrentIdleState = 0;
			m_Character.LockControl = true;
			m_Character.m_Animator.SetBool("Rubbing", true);
			m_Character.m_RubFX.GetComponent<Animator>().SetBool("ON",true);
			UpdateFX();
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnUpdate()
		{
			base.OnUpdate();
			m_Character.SmoothFaceCamera();
			UpdateFX();
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnExit()
		{
			base.OnExit();
			m_Character.m_Animator.SetBool("Rubbing", false);
			
			m_Character.m_RubFX.GetComponent<Animator>().SetBool("OFF",true);
		}

		private void UpdateFX()
		{
			// Read every frame, so changing m_TouchPosition during the rub moves the effect.
			m_Character.m_RubFX.transform.position = m_TouchPosition;
		}
	}
}
