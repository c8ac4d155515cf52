/*
 * Plays the poke reaction: control is locked, Poking is triggered and the poke effect restarts at
 * m_TouchPosition. The animator runs at speed 1 until exit, which unlocks control, plays the
 * gratify sound and restores the saved speed.
 */
using UnityEngine;
using DRAVATRO_StateMachine;
using DaltaZo;
using RenneVan;

namespace Nurture
{
	public class CharacterPokingState : State
	{
		// -- working variables
		private NurtureCharacter m_Character;

		// -- state / delegates variables
		public Vector3 m_TouchPosition = Vector3.zero;

		/// <summary>
		/// Animator speed before entering, restored in OnExit.
		/// </summary>
		private float m_OldSpeed;

		/* -------------------------------------------------------------------------------------------------------- */
		public CharacterPokingState(GameObject i_Owner) : base(i_Owner) 
		{
			m_Character = Owner.GetComponent<NurtureCharacter>();
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnEnter()
		{
			base.OnEnter();

			m_Character.LockControl = true;
			m_Character.m_Animator.SetTrigger("Poking");
			// Turning the effect off and on restarts it even if it was already active.
			m_Character.m_PokeFX.SetActive(false);
			m_Character.m_PokeFX.SetActive(true);
			m_Character.m_PokeFX.transform.position = m_TouchPosition;
			m_OldSpeed = m_Character.m_Animator.speed;
			m_Character.m_Animator.speed = 1.0f;
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnExit()
		{
			base.OnExit();
			m_Character.LockControl = false;
			AudioManager.Instance.Play(AudioID_Global.nu_gratify_animals);
			m_Character.m_Animator.speed = m_OldSpeed;
		}
	}
}
