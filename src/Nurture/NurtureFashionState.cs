/*
 * Locks character control while NurtureSystem is in FASHION and unlocks it on exit; the
 * NurtureSystem is looked up on the owner object when the state is built.
 */
using UnityEngine;

namespace Nurture
{
    public class NurtureFashionState : State
    {
        private NurtureSystem m_System;

        public NurtureFashionState(GameObject i_Owner)
            : base(i_Owner)
        {
            m_System = Owner.GetComponent<NurtureSystem>();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            NurtureCharacter c = m_System.m_Context.m_Character;
            c.LockControl = true;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        public override void OnExit()
        {
            base.OnExit();

            NurtureCharacter c = m_System.m_Context.m_Character;
            c.LockControl = false;
        }
    }
}
