/*
 * Camera state with a dead zone: while the animal's x stays within m_MoveDelayOffset of the
 * camera's x, the camera holds still. Once it leaves that band, the camera calls
 * SmoothFollowAnimal on each late update.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Nurture
{
    public class CameraDelayState : State
    {
        //**===== Attributes =====**//
        //----- Private -----//
        private NurtureCamera m_Camera;


        public CameraDelayState(GameObject i_Owner) : base(i_Owner)
        {
            m_Camera = Owner.GetComponent<NurtureCamera>();
        }

        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void OnLateUpdate()
        {
            base.OnUpdate();

            Vector3 animalPos = m_Camera.AnimalPosition;
            Vector3 camPos = m_Camera.transform.position;
            float offset = m_Camera.m_MoveDelayOffset;

            // E.g. a camera at x 10 with offset 2 keeps still for an animal at 11.5 and starts
            // following at 12.5; y and z are not checked.
            if (animalPos.x < camPos.x - offset || animalPos.x > camPos.x + offset)
            {
                m_Camera.SmoothFollowAnimal();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
