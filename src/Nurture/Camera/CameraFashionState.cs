/*
 * Applies no camera movement of its own; each hook only forwards to the base State.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Nurture
{
    public class CameraFashionState : State
    {
        public CameraFashionState(GameObject i_Owner) : base(i_Owner)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
        }

        /// <summary>
        /// Late update forwards to the base OnUpdate, as the other camera states do.
        /// </summary>
        public override void OnLateUpdate()
        {
            base.OnUpdate();
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
