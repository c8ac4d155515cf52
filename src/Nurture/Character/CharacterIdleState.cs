using UnityEngine;

namespace Nurture
{
	/// <summary>
	/// The animal floats where it is and turns to the player.
	/// </summary>
	public class CharacterIdleState : State
	{
		private NurtureCharacter m_Character;

		public CharacterIdleState(GameObject i_Owner) : base(i_Owner)
		{
			m_Character = Owner.GetComponent<NurtureCharacter>();
		}

		public override void OnEnter()
		{
			base.OnEnter();
			// Reset on every entry into idle, whatever state came before.
			m_Character.m_CurrentIdleState = 0;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			m_Character.SmoothFaceCamera();
		}
	}
}
