/*
 * NurtureSystem's IDLE state; its hooks only call the empty base hooks, so idling adds no
 * behaviour.
 */
using UnityEngine;

namespace Nurture
{
    public class NurtureIdleState : State
    {
        public NurtureIdleState(GameObject i_Owner) : base(i_Owner) { }


        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
