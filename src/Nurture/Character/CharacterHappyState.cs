using UnityEngine;

namespace Nurture
{
	/// <summary>
	/// The animal is happy after a rub: the happy animation plays until its OnHappyEnd event.
	/// </summary>
	public class CharacterHappyState : State
	{
		private NurtureCharacter m_Character;

		public CharacterHappyState(GameObject i_Owner) : base(i_Owner)
		{
			m_Character = Owner.GetComponent<NurtureCharacter>();
		}

		public override void OnEnter()
		{
			base.OnEnter();
			// A trigger, so each entry plays the happy animation once.
			m_Character.m_Animator.SetTrigger("Happy");
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			m_Character.SmoothFaceCamera();
		}
	}
}
