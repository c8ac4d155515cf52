/*
 * Moves the nurture camera along x to follow the animal, through a four-state machine (idle,
 * fade-in, delay, fashion) whose state objects are built in Awake. NurtureSystem subscribes the
 * three animal handlers to the character's events. Move start enters DELAY and marks the camera
 * out of sync, each move stores the animal's x as the follow target, and move end returns to IDLE.
 * SmoothFollowAnimal steps toward that target and fires m_OnCameraSync once the camera stops.
 * FadeIn hands a target and a follow-up state to the fade-in state before switching to it.
 */
using UnityEngine;
using DRAVATRO_StateMachine;

namespace Nurture
{
    public class NurtureCamera : MonoBehaviour
    {
        public delegate void OnFadeInStart();
        public OnFadeInStart m_OnFadeInStart;

        public delegate void OnFadeInEnd(int i_NextState);
        public OnFadeInEnd m_OnFadeInEnd;

        public float m_MaxOffset = 15.0f;
        public float m_MoveDelayOffset = 2.0f;
        public float m_Speed = 1.0f;
        public float m_DelaySpeed = 1.0f;
        public float FadeSpeed = 5.0f;
        private Vector3 m_StartPosition;
        public NurtureCharacter m_Character;
        public Vector3 m_Camera_Offset = Vector3.zero;

        public StateMachine m_SM = new StateMachine();

        private Camera m_Camera;
        private State[] m_States = new State[4];
        /// <summary>
        /// Only x follows the animal; OnAnimalMove copies y and z from the camera itself, so
        /// following never changes the camera's height or depth.
        /// </summary>
        private Vector3 m_AnimalPosition = Vector3.zero;

        public enum States
        {
            IDLE,
            FADEIN,
            DELAY,
            FASHION
        }

        public Camera Camera
        {
            get
            {
                return m_Camera;
            }
        }

        public Vector3 StartPosition
        {
            get { return m_StartPosition; }
        }

        public Vector3 AnimalPosition
        {
            get
            {
                return m_AnimalPosition;
            }
        }

        // Use this for initialization
        void Awake ()
        {
            m_Camera = GetComponent<Camera>();
            InitSM();
        }

        // Use this for initialization
        void Start()
        {
            m_StartPosition = transform.position;
            m_Character = FindObjectOfType<NurtureCharacter>();
        }
        
        // Update is called once per frame
        void Update ()
        {
            // Each state registers only LATE_UPDATE callbacks, and those are driven from this
            // Update call, so the state logic runs in the normal update phase.
            m_SM.OnLateUpdate();
        }

        private void InitSM()
        {
            // The states must exist before the callbacks below take their methods; each state's
            // OnEnter and OnExit fill the LOAD and UNLOAD slots.
            m_States[(int)States.IDLE] = new CameraIdleState(gameObject);
            m_States[(int)States.FADEIN] = new CameraFadeInState(gameObject);
            m_States[(int)States.DELAY] = new CameraDelayState(gameObject);
            m_States[(int)States.FASHION] = new CameraFashionState(gameObject);

            m_SM.AddState((int)States.IDLE);
            m_SM.AddState((int)States.FADEIN);
            m_SM.AddState((int)States.DELAY);
            m_SM.AddState((int)States.FASHION);

            m_SM.AddCallback((int)States.IDLE, StateMachine.CallbackType.LOAD, m_States[(int)States.IDLE].OnEnter);
            m_SM.AddCallback((int)States.IDLE, StateMachine.CallbackType.LATE_UPDATE, m_States[(int)States.IDLE].OnLateUpdate);
            m_SM.AddCallback((int)States.IDLE, StateMachine.CallbackType.UNLOAD, m_States[(int)States.IDLE].OnExit);

            m_SM.AddCallback((int)States.FADEIN, StateMachine.CallbackType.LOAD, m_States[(int)States.FADEIN].OnEnter);
            m_SM.AddCallback((int)States.FADEIN, StateMachine.CallbackType.LATE_UPDATE, m_States[(int)States.FADEIN].OnLateUpdate);
            m_SM.AddCallback((int)States.FADEIN, StateMachine.CallbackType.UNLOAD, m_States[(int)States.FADEIN].OnExit);

            m_SM.AddCallback((int)States.DELAY, StateMachine.CallbackType.LOAD, m_States[(int)States.DELAY].OnEnter);
            m_SM.AddCallback((int)States.DELAY, StateMachine.CallbackType.LATE_UPDATE, m_States[(int)States.DELAY].OnLateUpdate);
            m_SM.AddCallback((int)States.DELAY, StateMachine.CallbackType.UNLOAD, m_States[(int)States.DELAY].OnExit);

            m_SM.AddCallback((int)States.FASHION, StateMachine.CallbackType.LOAD, m_States[(int)States.FASHION].OnEnter);
            m_SM.AddCallback((int)States.FASHION, StateMachine.CallbackType.LATE_UPDATE, m_States[(int)States.FASHION].OnLateUpdate);
            m_SM.AddCallback((int)States.FASHION, StateMachine.CallbackType.UNLOAD, m_States[(int)States.FASHION].OnExit);

            m_SM.SetState((int)States.IDLE);
        }

        public State GetState(int i_State)
        {
            return m_States[i_State];
        }

        /// <summary>
        /// True while the camera is settled. OnAnimalMoveStart clears it, and only
        /// SmoothFollowAnimal sets it again, so each unsync gets at most one sync notification.
        /// </summary>
        private bool m_CameraSync = true;
        public delegate void OnCameraSync();
        public OnCameraSync m_OnCameraSync;
        public delegate void OnCameraUnsync();
        public OnCameraUnsync m_OnCameraUnsync;

        public void SmoothFollowAnimal()
        {
            Vector3 oldPosition = transform.position;

            // In DELAY the step scales with the character's speed, doubled and clamped to 0–1. At
            // m_CurrentSpeed 0.25 the camera moves at half of m_DelaySpeed, at 0.5 or more at full
            // speed, and at 0 not at all.
            if (m_SM.CurrentState == (int)States.DELAY)
                transform.position = Vector3.MoveTowards(transform.position, AnimalPosition + m_Camera_Offset, m_DelaySpeed * Time.deltaTime * Mathf.Clamp(m_Character.m_CurrentSpeed * 2.0f, 0.0f, 1.0f));
            else
                transform.position = Vector3.MoveTowards(transform.position, AnimalPosition + m_Camera_Offset, m_Speed * Time.deltaTime);

            // A frame with no movement counts as synced, whether the target was reached or the
            // DELAY step was zero because the character stood still.
            if (oldPosition == transform.position && !m_CameraSync)
            {
                m_CameraSync = true;

                if (m_OnCameraSync != null)
                    m_OnCameraSync();
            }
        }

        /// <summary>
        /// Target and next state are stored on the fade-in state before the switch, so they are in
        /// place when it is entered; the cast holds because InitSM put a CameraFadeInState in that
        /// slot.
        /// </summary>
        public void FadeIn(Vector3 target, int nextState)
        {
            ((CameraFadeInState)m_States[(int)States.FADEIN]).NextState = nextState;
            ((CameraFadeInState)m_States[(int)States.FADEIN]).Target = target;

            m_SM.SetState((int)States.FADEIN);
        }

        public bool InOffset()
        {
            // Inclusive band around the x recorded in Start. With start x 0 and m_MaxOffset 15, x
            // from -15 to 15 passes and 15.01 fails; before Start, StartPosition is the zero
            // vector.
            float minX = StartPosition.x - m_MaxOffset;
            float maxX = StartPosition.x + m_MaxOffset;

            if (transform.position.x >= minX && transform.position.x <= maxX)
                return true;

            return false;
        }

        public bool InOffset(Vector3 position)
        {
            float minX = StartPosition.x - m_MaxOffset;
            float maxX = StartPosition.x + m_MaxOffset;

            if (position.x >= minX && position.x <= maxX)
                return true;

            return false;
        }

        public void OnAnimalMoveStart(NurtureCharacter i_Animal)
        {
            m_SM.SetState((int)States.DELAY);
 
            // Unsync is announced only on the change from synced, so repeated move starts while
            // the camera is already following raise it once.
            if (m_OnCameraUnsync != null && m_CameraSync)
                m_OnCameraUnsync();

            m_CameraSync = false;
        }

        public void OnAnimalMove(NurtureCharacter i_Animal)
        {
            m_AnimalPosition = new Vector3(i_Animal.transform.position.x, transform.position.y, transform.position.z);
        }

        public void OnAnimalMoveEnd(NurtureCharacter i_Animal)
        {
            m_SM.SetState((int)States.IDLE);
        }

        public void SetIdleCam()
        {
            m_SM.SetState((int)States.IDLE);
        }
    }
}
