/*
 * Singleton that owns the nurture scene. In Awake it builds a three-state machine (IDLE, FEED,
 * FASHION) whose update callbacks it runs from Update. In Start it instantiates the current
 * animal's nurturing object and hands it to NurtureContext and FashionManager. It also subscribes
 * the camera's movement handlers and its own fish handler to the character's events.
 * NurtureController switches m_SM between states, and the state objects reach back through Owner
 * for the fish objects and the character. OnDestroy removes the same subscriptions.
 */
using UnityEngine;
using DaltaZo;
using DRAVATRO_StateMachine;

namespace Nurture
{
    public class NurtureSystem : Singleton<NurtureSystem>
    {
        public enum States
        {
            IDLE,
            FEED,
            FASHION
        }

        public delegate void OnFishEat();

        [Tooltip("Didn't your mother tell you to not touch strange buttons?")]
        public bool m_DoNOTClickHere = true;
        public NurtureContext m_Context;
        public NurtureController m_Controller;
        public NurtureCamera m_Camera;
        public NurturePool m_Pool;
        public FashionManager m_FashionManager;

        /// <summary>
        /// Read by NurtureController when it computes movement goals.
        /// </summary>
        public bool m_DepthLock;

        [Tooltip("The animal will look at this object when doing nothing.")]
        public GameObject m_ObjectToLook;
        public GameObject m_Fish;
        public GameObject m_FishFX;
        public OnFishEat m_OnFishEat;

        public StateMachine m_SM = new StateMachine();
        private State[] m_States = new State[3];
        public override void Awake()
        {
            // The state machine is built in Awake so that GetState and m_SM are usable from other
            // components' Start methods.
            base.Awake();
            InitSM();
        }
        
        // Use this for initialization
        void Start()
        {
            // The fish starts hidden; the FEED state shows it.
            m_Fish.SetActive(false);
            m_FashionManager = Singleton<FashionManager>.Instance;
            if (m_DoNOTClickHere)
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.NurtureWindow, null);

            ProgressionManager.SeaAnimal animalInfo = Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType);

            GameObject obj = animalInfo.Data.nurturingObject.Instantiate();

            obj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
            m_Context.m_Character = obj.GetComponent<NurtureCharacter>();
            m_Context.m_Character.SeaAnimal = animalInfo;

            m_FashionManager.m_Character = obj.GetComponent<FashionCharacter>();

            InitListeners();

            // Sends the starting animal position to the camera, so the follow target begins at the
            // animal instead of the zero vector.
            m_Camera.OnAnimalMove(m_Context.m_Character);
        }

        // Update is called once per frame
        void Update()
        {
            m_SM.OnUpdate();
        }

        public override void OnDestroy()
        {
            RemoveListeners();
        }

        private void InitSM()
        {
            m_States[(int)States.IDLE] = new NurtureIdleState(gameObject);
            m_States[(int)States.FEED] = new NurtureFeedingState(gameObject);
            m_States[(int)States.FASHION] = new NurtureFashionState(gameObject);

            m_SM.AddState((int)States.IDLE);
            m_SM.AddState((int)States.FEED);
            m_SM.AddState((int)States.FASHION);

            // Each state's OnEnter, OnUpdate and OnExit fill the LOAD, UPDATE and UNLOAD slots.
            m_SM.AddCallback((int)States.IDLE, StateMachine.CallbackType.LOAD, m_States[(int)States.IDLE].OnEnter);
            m_SM.AddCallback((int)States.IDLE, StateMachine.CallbackType.UPDATE, m_States[(int)States.IDLE].OnUpdate);
            m_SM.AddCallback((int)States.IDLE, StateMachine.CallbackType.UNLOAD, m_States[(int)States.IDLE].OnExit);

            m_SM.AddCallback((int)States.FEED, StateMachine.CallbackType.LOAD, m_States[(int)States.FEED].OnEnter);
            m_SM.AddCallback((int)States.FEED, StateMachine.CallbackType.UPDATE, m_States[(int)States.FEED].OnUpdate);
            m_SM.AddCallback((int)States.FEED, StateMachine.CallbackType.UNLOAD, m_States[(int)States.FEED].OnExit);

            m_SM.AddCallback((int)States.FASHION, StateMachine.CallbackType.LOAD, m_States[(int)States.FASHION].OnEnter);
            m_SM.AddCallback((int)States.FASHION, StateMachine.CallbackType.UPDATE, m_States[(int)States.FASHION].OnUpdate);
            m_SM.AddCallback((int)States.FASHION, StateMachine.CallbackType.UNLOAD, m_States[(int)States.FASHION].OnExit);

            m_SM.SetState((int)States.IDLE);
        }

        public State GetState(int i_State)
        {
            return m_States[i_State];
        }

        private void InitListeners()
        {
            m_Context.m_Character.m_OnMoveStart += m_Camera.OnAnimalMoveStart;
            m_Context.m_Character.m_OnMove += m_Camera.OnAnimalMove;
            m_Context.m_Character.m_OnMoveEnd += m_Camera.OnAnimalMoveEnd;
            m_Context.m_Character.m_OnEatFinish += OnFinishEat;
            // Equipping an item on the fashion character starts the nurture character's customize
            // animation.
            m_FashionManager.m_Character.m_OnEquip += m_Context.m_Character.OnCustomizeAnimationStart;

            // Requires m_ObjectToLook to be assigned in the scene.
            m_Context.m_Character.ObjectToLook = m_ObjectToLook.transform;
        }

        private void RemoveListeners()
        {
            // Guards against references that are missing at teardown; Unity's equality check
            // treats destroyed objects as null.
            if (m_Context != null && m_Context.m_Character != null && m_Camera != null)
            {
                m_Context.m_Character.m_OnMoveStart -= m_Camera.OnAnimalMoveStart;
                m_Context.m_Character.m_OnMove -= m_Camera.OnAnimalMove;
                m_Context.m_Character.m_OnMoveEnd -= m_Camera.OnAnimalMoveEnd;
                m_Context.m_Character.m_OnEatFinish -= OnFinishEat;

                if (m_FashionManager != null && m_FashionManager.m_Character != null)
                    m_FashionManager.m_Character.m_OnEquip -= m_Context.m_Character.OnCustomizeAnimationStart;
            }
        }

        private void OnFinishEat()
        {
            // Hides the fish when the character signals that eating is finished, alongside the
            // feeding state's delayed hide.
            m_Fish.SetActive(false);
        }
    }
}
