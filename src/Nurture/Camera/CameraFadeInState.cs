/*
 * Camera state that moves the camera in a straight line to Target, slowing as it nears, and then
 * switches the camera's state machine to NextState. Target and NextState must be set before the
 * state is entered, because OnExit resets both to zero. The start and end callbacks on
 * NurtureCamera fire on entry and exit.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Nurture
{
    public class CameraFadeInState : State
    {
        //**===== Attributes =====**//
        //----- Private -----//
        private NurtureCamera m_Camera;
        private Vector3 m_Target = new Vector3(0, 0, 0);
        private int m_NextState;
        private float m_StartDistance = 1;

        public Vector3 Target { set { m_Target = value; } }
        public int NextState { get { return m_NextState; } set { m_NextState = value; } }


        public CameraFadeInState(GameObject i_Owner) : base(i_Owner)
        {
            m_Camera = Owner.GetComponent<NurtureCamera>();
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if(m_Target == Vector3.zero)
            {
            }

            // Only the x and z distance is measured, and it becomes the reference for the slowdown
            // in OnLateUpdate.
            m_StartDistance =
                Mathf.Sqrt(Mathf.Pow(m_Target.x - m_Camera.transform.position.x, 2) + Mathf.Pow(m_Target.z - m_Camera.transform.position.z, 2));

            if (m_Camera.m_OnFadeInStart != null)
            {
                m_Camera.m_OnFadeInStart();
            }
        }

        public override void OnLateUpdate()
        {
            base.OnUpdate();

            float distance = 
                Mathf.Sqrt(Mathf.Pow(m_Target.x - m_Camera.transform.position.x, 2) + Mathf.Pow(m_Target.z - m_Camera.transform.position.z, 2));

            // The speed factor is the fraction of distance left, kept between 0.1 and 1: with a
            // start of 10, 2.5 left gives 0.25 and 0.5 left gives 0.1, so the camera keeps moving;
            // a start distance of 0 keeps full speed.
            float factor = m_StartDistance > 0 ? Mathf.Clamp(distance / m_StartDistance, 0.1f, 1) : 1;
            m_Camera.transform.position = Vector3.MoveTowards(
                m_Camera.transform.position, m_Target, m_Camera.FadeSpeed * factor * Time.deltaTime);

            // MoveTowards lands exactly on the target once a step covers the remaining distance,
            // so this equality test is reached.
            if (m_Camera.transform.position == m_Target)
            {
                m_Camera.m_SM.SetState(m_NextState);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // The end callback receives NextState before it is cleared.
            if(m_Camera.m_OnFadeInEnd != null) m_Camera.m_OnFadeInEnd(m_NextState);
            m_Target = Vector3.zero;
            m_NextState = 0;
        }
    }
}
