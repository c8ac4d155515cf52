/*
 * On entering, control is locked and the feed effect is switched off and then on, so it is
 * re-enabled even when still active. Each frame the animal turns to the camera. Leaving clears
 * Eating and unlocks control.
 */
using UnityEngine;

namespace Nurture
{
	/// <summary>
	/// The animal eats: the eating animation plays until its OnFeedEnd event.
	/// </summary>
	public class CharacterFeedingState : State
	{
		private NurtureCharacter m_Character;

		public CharacterFeedingState(GameObject i_Owner) : base(i_Owner)
		{
			m_Character = Owner.GetComponent<NurtureCharacter>();
		}

		public override void OnEnter()
		{
			base.OnEnter();
			m_Character.LockControl = true;
			m_Character.m_FeedFX.SetActive(false);
			m_Character.m_FeedFX.SetActive(true);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			m_Character.SmoothFaceCamera();
		}

		public override void OnExit()
		{
			base.OnExit();
			m_Character.m_Animator.SetBool("Eating", false);
			m_Character.LockControl = false;
		}
	}
}
