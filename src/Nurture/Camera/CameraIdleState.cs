/*
 * Camera state that follows the animal all the time, calling SmoothFollowAnimal on every late
 * update with no dead zone.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Nurture
{
    public class CameraIdleState : State
    {
        private NurtureCamera m_Camera;
        
        public CameraIdleState(GameObject i_Owner) : base(i_Owner)
        {
            // If the owner has no NurtureCamera, this stays null and OnLateUpdate throws.
            m_Camera = Owner.GetComponent<NurtureCamera>();
        }

        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void OnLateUpdate()
        {
            base.OnUpdate();
            m_Camera.SmoothFollowAnimal();
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
