/*
 * Drives a swimming and jumping minigame character from touch drags, using Rigidbody forces and a
 * two-state machine with Water and Air states. Awake registers the callbacks for each state and
 * Start selects Water. After that, Unity's Update, FixedUpdate and LateUpdate messages and the
 * external OnPointerDown, OnPointerDrag and OnPointerLeave calls are forwarded to whichever state
 * is current. Each drag frame is written into a 20-slot ring of TouchInfo records and turned into
 * an impulse, with a per-finger list of last screen positions supplying the previous point of the
 * swipe. A separate movement-state switch run from FixedUpdate handles scripted travel to fixed
 * positions and node-by-node acrobatics, and splash, trail and sound effects are fired on water
 * entry and exit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.Assertions;
using DRAVATRO_StateMachine;


/// <summary>
/// Call order matters. SetData must run before Start, because Start calls CompileStats, which reads
/// m_Data. Update does nothing beyond the trail and multi-touch checks until SetPosition has
/// supplied a pointer whose m_Data is non-null.
/// </summary>
public class MinigameCharacter : MonoBehaviour
{



    /// <summary>
    /// cLASS INTERNE
    /// </summary>
    public class TouchInfo
    {
        public Vector3 m_Delta;
        public bool m_IsDragging;
        public bool m_IsDown;
        public bool m_IsUp;
        public bool m_IsHeld;
        public float m_TimeDifference;
        /// <summary>
        /// Despite its name, this stores the Time.time stamp of the frame that wrote the record,
        /// not a duration.
        /// </summary>
        public float m_DeltaTime;
        public Vector3 m_Position;
        public PointerEventData m_Data;
    }

    /// <summary>
    /// Remembers the last screen position seen for one pointer id, so a swipe delta can be measured
    /// against that finger's own previous point.
    /// </summary>
    public class TouchFingerInfo
    {
        public int mFingerID;
        public Vector3 mLastPosition;
    }

    /// <summary>
    /// Drag input only moves the character in Free, because both drag handlers return early
    /// otherwise. FixedUpdate dispatches every other value to its own routine each physics step.
    /// </summary>
    public enum MovementStates { Free, MoveToStartPosition, GestureFollowPath, MoveToGestureDefault, SpecialInteraction, MoveToSplashPosition }

    private Vector3 m_LastPosition = Vector3.zero;

    private Vector3 m_VectorGravity = new Vector3(0f, -9.81f, 0f);

    /// <summary>
    /// Ring buffer of the last 20 drag frames. Slots are created in Start, so ResetTouchInfo,
    /// OnPointerLeave or any drag before Start would find null entries. m_TouchIndex is the next
    /// slot to write, and the most recently written slot is m_TouchIndex - 1, which wraps to 19
    /// when the index is 0.
    /// </summary>
    TouchInfo[] m_TouchInfo = new TouchInfo[20];

    /// <summary>
    /// Cast to int and used as the state ids registered with m_StateMachine.
    /// </summary>
    private enum States { Water, Air }

    private StateMachine m_StateMachine = new StateMachine();

    [SerializeField]
    private Animator m_Animator;

    [SerializeField]
    private GameObject m_TrailSpecialAnimationPrefab;

    [SerializeField]
    private Transform m_TrailSpecialAnimationParent;

    public GameObject m_WaterTrailPrefab;

    [SerializeField]
    private Transform m_WaterTrailParent;

    [SerializeField]
    private Transform m_SpecialAnimationTransformPosition;

    private GameObject m_TrailSpecialAnimation;

    private MovementController.PointerInfo m_PointerInfo;

    /// <summary>
    /// Shared by DragUpdateWater and DragUpdateAir, and cleared by Jump and OnPointerDown. Because
    /// DragUpdateWater keeps it when a held finger reports no movement, the last push is reused on
    /// those frames.
    /// </summary>
    Vector3 delta = Vector3.zero;

    /// <summary>
    /// Counts down in UpdateWater. DragUpdateWater plays the move sound when it reaches zero and
    /// sets it back to 1, so the sound plays at most about once per second of water time.
    /// </summary>
    private float m_TimerMoveSound = 1f;

    private bool m_AirWooshSound = true;

    private float m_Speed;

    private float m_MaxSpeed;

    private float m_SwipeAirSpeed;

    private float m_Floatiness;

    private float m_InputDelay;

    private bool m_FreezeControls = false;

    private bool m_FreezeUpdate = false;

    private bool m_SpecialInteration_init = false;

    private bool m_IsInWater = false;

    private Vector3 m_Position;

    private Animator fx_Water_Trail;

    /// <summary>
    /// Set to 3 seconds by SpecialInteraction and decreased to zero in Update.
    /// </summary>
    private float m_InvalidSplashTimer = 0f;

    /// <summary>
    /// Set to 0.1 seconds by Jump. While it is not negative, FixedUpdateAir reapplies the stored
    /// jump velocity and DragUpdateAir ignores input.
    /// </summary>
    private float m_TimerFix = 0f;

    private SeaAnimalData m_Data;

    private bool m_PointerDown = false;

    private bool m_PointerLeave = false;

    [HideInInspector]
    public float mTimeSinceLastInput = 0;

    [HideInInspector]
    public float mLastTouchTime = 0;

    float debugTimer = 0f;

    private float m_UpTimer = 0f;

    [HideInInspector]
    public bool m_MovementDestinationReached = false;

    [HideInInspector]
    public bool m_FacingReorientation = false;

    [HideInInspector]
    public bool m_DontSplash = false;

    /// <summary>
    /// Packs three limits into one vector for HandleBounds: x is the minimum x, y is the minimum y
    /// and z is the maximum x. No upper y limit is kept.
    /// </summary>
    [HideInInspector]
    public Vector3 m_LevelBounds;

    RectTransform m_TrailRenderer;

    ParticleSystem mTrailParticle;
    ParticleSystem.EmissionModule mTrailEmission;

    /// <summary>
    /// Number of drag frames to wait before the finger trail particles are shown again. Each
    /// pointer change or press raises it, and OnPointerDrag counts it down.
    /// </summary>
    private int mSkipFrame;
    private float mLastMoveDelta;
    private float mLastMoveFingerID;

    [HideInInspector]
    public List<TouchFingerInfo> mFingerInfoList = new List<TouchFingerInfo>();


    private float m_TimerFingerHolding = 0f;

    /// <summary>
    /// Scales upward water impulses right after a splash. Splash sets it to 0.1 and UpdateWater
    /// raises it back to 1.
    /// </summary>
    private float m_EnteringWaterVelocitySmoother = 1f;


    [HideInInspector]
    public AcrobaticsContainer m_AcrobaticsContainer;

    /// <summary>
    /// Hides Component.transform with a cached reference filled in Awake, so it is null before
    /// Awake runs.
    /// </summary>
    Transform transform;

    int m_TouchIndex = 0;

    /// <summary>
    /// Sign of the last non-zero horizontal velocity, either 1 or -1. It gives the look rotation a
    /// horizontal direction when the character is nearly still or moving straight up or down.
    /// </summary>
    private float mLast_NotNull_VelocityX;

    /// <summary>
    /// Sum of the absolute x and y velocity. UpdateWater uses it as a turn rate, with a floor of 2
    /// and a cap of 5 before it unwinds the flip roll.
    /// </summary>
    private float mSpeedMagnitude = 1f;

    private Rigidbody m_RigidBody;

    private int m_PhysicTickCount;

    /// <summary>
    /// Up vector from the previous water frame, compared with the current one to detect a sudden
    /// half-turn of the model.
    /// </summary>
    private Vector3 mOldTransformUp;

    /// <summary>
    /// Velocity captured when leaving the water. Jump zeroes the Rigidbody velocity, and
    /// FixedUpdateAir restores this value during the m_TimerFix window.
    /// </summary>
    private Vector3 m_JumpVelocity;

    /// <summary>
    /// Smoothed lean value in the range -1 to 1, written by UpdateAdditive and also read by
    /// UpdateWater when it picks the animation speed.
    /// </summary>
    private float mCurrentAngle_y;

    /// <summary>
    /// Extra roll in degrees that is added after a detected flip and unwound gradually in
    /// UpdateWater.
    /// </summary>
    private float mAddedRotation_z;

    private Vector3 mLastPos;

    public Animator Animator
    {
        get { return m_Animator; }
    }

    public Rigidbody RigidBody
    {
        get { return m_RigidBody; }
    }

    public MovementStates MovementState
    {
        get { return m_MovementState; }
    }

    private MovementStates m_MovementState = MovementStates.Free;

    public bool SpecialInteration_init
    {
        get { return m_SpecialInteration_init; }
        set { m_SpecialInteration_init = value; }
    }

    public bool IsInWater
    {
        get { return m_IsInWater; }
        set { m_IsInWater = value; }
    }

    public bool FreezeControls
    {
        get { return m_FreezeControls; }
        set { m_FreezeControls = value; }
    }

    public bool FreezeUpdate
    {
        get { return m_FreezeUpdate; }
        set { m_FreezeUpdate = value; }
    }

    /// <summary>
    /// Called when the tracked pointer is released. It writes a release record into the current
    /// slot, hides the finger trail and forgets that finger's last position. In water it also
    /// switches to the stopping drag so the character coasts to rest.
    /// </summary>
    public void OnPointerLeave()
    {
        m_PointerLeave = true;
        m_LastPosition = Vector3.zero;

        m_TouchInfo[m_TouchIndex].m_Delta = Vector3.zero;
        m_TouchInfo[m_TouchIndex].m_IsDragging = false;
        m_TouchInfo[m_TouchIndex].m_TimeDifference = Time.time;
        m_TouchInfo[m_TouchIndex].m_IsDown = false;
        m_TouchInfo[m_TouchIndex].m_Position = Vector3.zero;
        m_TouchInfo[m_TouchIndex].m_IsUp = true;
        m_TouchInfo[m_TouchIndex].m_IsHeld = false;
        // The release record keeps the pointer data, so the pointer-id check in OnPointerDrag
        // still has an id to compare against.
        m_TouchInfo[m_TouchIndex].m_Data = m_PointerInfo.m_Data;


        mTrailEmission.enabled = false;
        mTrailParticle.enableEmission = false;
        mTrailParticle.gameObject.SetActive(false);
        mTrailParticle.Stop();
        mTrailParticle.Clear();

        if (m_StateMachine.CurrentState == (int)States.Water)
        {
            m_RigidBody.drag = PropsManager.m_Constants.DRAG_IN_WATER_STOP_MOVING;
        }

        // Removing the finger's entry makes the next press of the same id start from a fresh
        // point, because GetLastPosition falls back to the current position.
        RemoveLastPosition(m_PointerInfo.m_IdRelease);

    }

    /// <summary>
    /// Marks a new press for the next drag frame and hides the trail. It does nothing if Start has
    /// not found the trail or SetPosition has not supplied pointer info yet.
    /// </summary>
    public void OnPointerDown()
    {

        if (mTrailParticle != null && m_PointerInfo != null)

        {
            m_PointerDown = true;

            delta = Vector3.zero;


            /////Deactivate Tail
            mTrailParticle.enableEmission = false;
            mTrailEmission.enabled = false;
            mTrailParticle.Stop();
            mTrailParticle.Clear();
            // Waits one drawn drag frame before showing the trail again, so the trail does not
            // streak from the old finger position.
            mSkipFrame = 1;

            if (mTrailParticle.gameObject != null)
            {
                mTrailParticle.gameObject.SetActive(false);
            }

            //Store Finger Info

            if (m_PointerInfo.m_Data != null)
            {
                // Remembered so OnPointerDrag can detect that a different finger has taken over.
                mTouchFingerIndex = m_PointerInfo.m_Data.pointerId;
            }

        }

    }




    int mTouchFingerIndex = 0;

    /// <summary>
    /// Entry point for each drag frame. It first checks whether the finger changed, then runs the
    /// current state's drag handler through the CUSTOM_UPDATE callback. Afterwards it places the
    /// trail on the screen point just recorded and turns the trail back on once the skip count
    /// reaches zero.
    /// </summary>
    public void OnPointerDrag()
    {
        int prevIndex;
        prevIndex = m_TouchIndex - 1;

        // Wraps the previous-slot index around the 20-slot ring.
        if (m_TouchIndex == 0) { prevIndex = 19; }
        //Fix second trail position

        if (m_TouchInfo[prevIndex] != null && m_TouchInfo[prevIndex].m_Data != null)
        {
            // A different pointer id in the last record means another finger is now driving. The
            // ring is cleared and the trail is hidden for two frames so no delta is measured
            // across the two fingers.
            if (m_TouchInfo[prevIndex].m_Data.pointerId != mTouchFingerIndex)
            {
                m_PointerLeave = true;
                m_PointerDown = false;

                mTrailEmission.enabled = false;
                mTrailParticle.gameObject.SetActive(false);
                mTrailParticle.Stop();
                mTrailParticle.Clear();
                mTouchFingerIndex = m_TouchInfo[prevIndex].m_Data.pointerId;
                ResetTouchInfo();
                mSkipFrame = 2;
            }

        }

        // This runs DragUpdateWater or DragUpdateAir, which write the current slot and advance
        // m_TouchIndex. As a result, the previous slot read below is normally the record just
        // written.
        m_StateMachine.OnCustomUpdate();

        Vector3 _position;

        if (m_TouchIndex == 0)
        {
            _position = m_TouchInfo[19].m_Position;
        }
        else
        {
            _position = m_TouchInfo[m_TouchIndex - 1].m_Position;
        }

        // A zero position marks an empty or released slot. Such slots do not move the trail, and
        // they do not count down the skip frames.
        if (_position != Vector3.zero)
        {
            // ScreenToWorldPoint treats z as the distance from the camera, so the trail is placed
            // at the camera's maximum depth.
            _position.z = -Singleton<MinigameCamera>.Instance.m_MaxPosZ;

            m_TrailRenderer.transform.position = Camera.main.ScreenToWorldPoint(_position);
        }

        // The trail is only re-enabled when it is off and the skip count has reached zero.
        // Otherwise the count drops by one per frame with a valid position and never goes below
        // zero.
        if (mTrailEmission.enabled == false && mSkipFrame == 0)
        {


            mTrailParticle.enableEmission = true;

            mTrailParticle.Clear();
            mTrailParticle.Play();

            mTrailParticle.gameObject.SetActive(true);


            mTrailEmission.enabled = true;
        }
        else
        {
            if (_position != Vector3.zero)
            {
                mSkipFrame--;
                if (mSkipFrame < 0)
                {
                    mSkipFrame = 0;
                }

            }

        }

        if (OnDrag != null)
        {
            OnDrag();
        }

        // Restarts the hold timer that Update uses to apply stopping drag after 0.2 seconds
        // without drag frames.
        m_TimerFingerHolding = 0f;
    }

    /// <summary>
    /// Clears every slot in place instead of replacing it, so references to slot objects stay
    /// valid. Requires Start to have created the slots.
    /// </summary>
    public void ResetTouchInfo()
    {
        for (int i = 0; i < m_TouchInfo.Length; i++)
        {
            m_TouchInfo[i].m_Delta = Vector3.zero;
            m_TouchInfo[i].m_IsDragging = false;
            m_TouchInfo[i].m_TimeDifference = 0f;
            m_TouchInfo[i].m_IsDown = false;
            m_TouchInfo[i].m_Position = Vector3.zero;
            m_TouchInfo[i].m_IsUp = false;
            m_TouchInfo[i].m_IsHeld = false;
            m_TouchInfo[i].m_Data = null;
        }
    }

    /// <summary>
    /// Wires both states to their per-frame handlers. CUSTOM_UPDATE is driven by OnPointerDrag,
    /// UPDATE by Update, LATE_UPDATE by LateUpdate and FIXED_UPDATE by FixedUpdate. LOAD is set to
    /// Splash for Water and to Jump for Air.
    /// </summary>
    public void Awake()
    {
        m_RigidBody = GetComponent<Rigidbody>();
        transform = GetComponent<Transform>();

        m_StateMachine.AddState((int)States.Water);
        m_StateMachine.AddCallback((int)States.Water, StateMachine.CallbackType.CUSTOM_UPDATE, DragUpdateWater);
        m_StateMachine.AddCallback((int)States.Water, StateMachine.CallbackType.LATE_UPDATE, UpdateAdditive);
        m_StateMachine.AddCallback((int)States.Water, StateMachine.CallbackType.FIXED_UPDATE, FixedUpdateWater);
        m_StateMachine.AddCallback((int)States.Water, StateMachine.CallbackType.UPDATE, UpdateWater);
        m_StateMachine.AddCallback((int)States.Water, StateMachine.CallbackType.LOAD, Splash);


        m_StateMachine.AddState((int)States.Air);
        m_StateMachine.AddCallback((int)States.Air, StateMachine.CallbackType.CUSTOM_UPDATE, DragUpdateAir);
        m_StateMachine.AddCallback((int)States.Air, StateMachine.CallbackType.FIXED_UPDATE, FixedUpdateAir);
        m_StateMachine.AddCallback((int)States.Air, StateMachine.CallbackType.LATE_UPDATE, UpdateAdditive);
        m_StateMachine.AddCallback((int)States.Air, StateMachine.CallbackType.UPDATE, UpdateAir);
        m_StateMachine.AddCallback((int)States.Air, StateMachine.CallbackType.LOAD, Jump);

        FreezeUpdate = false;
    }

    private float mMaximumDelta = 500f;

    private float m_GestureMoveSpeed = 1f;

    /// <summary>
    /// Registers with PropsManager, reads the stats, finds the trail by tag and spawns the water
    /// trail and the special-animation trail. Then it enters Water. SetData must have run first,
    /// because CompileStats reads m_Data.
    /// </summary>
    public void Start()
    {
        Singleton<PropsManager>.Instance.SetCharacter(this);
        m_Animator.SetFloat("SplashSpeed", 1f);
        CompileStats();

        mTrailParticle = GameObject.FindGameObjectWithTag("MinigameTrail").GetComponent<ParticleSystem>();
        mTrailEmission = mTrailParticle.emission;
        m_TrailRenderer = mTrailParticle.GetComponent<RectTransform>();



        // The ring slots only exist from here on. Any handler that touches m_TouchInfo before this
        // point would find null entries.
        for (int i = 0; i < m_TouchInfo.Length; i++)
        {
            m_TouchInfo[i] = new TouchInfo();
        }

        fx_Water_Trail = Singleton<MinigameFXManager>.Instance.Instantiate(m_WaterTrailPrefab, m_WaterTrailParent.position, true).GetComponent<Animator>();
        fx_Water_Trail.transform.parent = m_WaterTrailParent.transform;

        m_TrailSpecialAnimation = Instantiate(m_TrailSpecialAnimationPrefab, m_TrailSpecialAnimationParent.transform.position, Quaternion.identity);
        m_TrailSpecialAnimation.SetActive(false);
        m_TrailSpecialAnimation.transform.parent = null;
        // The special trail is unparented and held just below the water surface. Update then keeps
        // only its x in step with the parent.
        m_TrailSpecialAnimation.transform.position = new Vector3(0, PropsManager.m_SurfacePosition - 1.15f, transform.position.z);
        // Entering Water here runs the Water LOAD callback, registered in Awake as Splash.
        m_StateMachine.SetState((int)States.Water);

    }

    /// <summary>
    /// Stores the pointer info shared with the movement controller, which the handlers read on
    /// every frame, and the level limits used by HandleBounds.
    /// </summary>
    public void SetPosition(MovementController.PointerInfo refPointer, Vector3 levelBounds, GameObject lockZone)
    {
        m_PointerInfo = refPointer;
        m_LevelBounds = levelBounds;
    }

    /// <summary>
    /// Keeps the animal's data for CompileStats. Animals whose icon name contains that word get a
    /// doubled multiplier for the Speed animator parameter.
    /// </summary>
    public void SetData(SeaAnimalData data)
    {
        m_Data = data;

        if (data.m_3DIconAnimal.GetName().Contains("Unicorn"))
        {
            m_SpeedMultiplier = 2f;
        }
    }

    TouchInfo GetDelayedTouch()
    {
        int index = m_TouchIndex;
        float accumulated = Time.time;

        for (int count = 0; count < 20; count++)
        {
            accumulated -= (Time.time - m_TouchInfo[index].m_DeltaTime);
            if (accumulated < Time.time - m_InputDelay)
            {
                return m_TouchInfo[index];
            }
            index--;


            if (index < 0)
            {
                index = 19;
            }
        }

        return null;
    }

    public void LateUpdate()
    {
        m_StateMachine.OnLateUpdate();
    }

    /// <summary>
    /// Runs the Water or Air UPDATE handler, but only once pointer data exists and updates are not
    /// frozen. It also tracks the sign of horizontal velocity and applies stopping drag after the
    /// finger has been idle.
    /// </summary>
    public void Update()
    {
        // Only x follows the parent, so the special trail slides along a fixed height.
        Vector3 trailPos = m_TrailSpecialAnimation.transform.position;
        trailPos.x = m_TrailSpecialAnimationParent.transform.position.x;
        m_TrailSpecialAnimation.transform.position = trailPos;

        // Holding exactly five touches for 2 seconds sets FirstLevel to 1 and reloads the active
        // scene. Any other touch count resets the timer.
        if (Input.touchCount == 5)
        {
            debugTimer += Time.deltaTime;
            if (debugTimer >= 2)
            {
                m_Data.FirstLevel = 1;
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
        }
        else
        {
            debugTimer = 0f;
        }
        // Exactly four touches set FirstLevel to 10.
        if (Input.touchCount == 4)
        {
            m_Data.FirstLevel = 10;
        }
       
        if (m_PointerInfo.m_Data == null) return;
        if (m_FreezeUpdate) return;
        if (m_InvalidSplashTimer > 0)
        {
            m_InvalidSplashTimer -= Time.deltaTime;
            if (m_InvalidSplashTimer < 0) m_InvalidSplashTimer = 0;
        }

        // Zero velocity leaves the stored sign unchanged, so the last real direction is kept.
        if(m_RigidBody.velocity.x > 0f)
        {
            mLast_NotNull_VelocityX = 1f;
        }
        else if(m_RigidBody.velocity.x < 0f)
        {
            mLast_NotNull_VelocityX = - 1f;
        }

        m_StateMachine.OnUpdate();

        // OnPointerDrag resets this timer, so it measures the time since the last drag frame.
        m_TimerFingerHolding += Time.deltaTime;

        // FAIT POUR EMPECHER LES SANGLIERS MARINS DE FAIRE DES DOUBLE-JUMP APRES UNE REORIENTATION
        if (m_TimerFingerHolding > 0.2f && m_StateMachine.CurrentState == (int)States.Water)
        {
            if (m_MovementState != MovementStates.MoveToStartPosition && m_MovementState != MovementStates.MoveToSplashPosition) m_RigidBody.drag = PropsManager.m_Constants.DRAG_IN_WATER_STOP_MOVING;
        }
    }

    public float mDoubleJump_AddedVelocity = 20;

    public float mDoubleJump_MinVelocity = 20;

    private float m_SpeedMultiplier = 1f;

    /// <summary>
    /// Clearing the reached flag lets the scripted move routines run again for the new state. Only
    /// switching to Free unfreezes controls, and no other state sets FreezeControls.
    /// </summary>
    public void ChangeMovementState(MovementStates state)
    {
        m_MovementDestinationReached = false;

        if (state == MovementStates.Free)
        {
            FreezeControls = false;
        }

        m_MovementState = state;
    }

    /// <summary>
    /// The movement-state switch runs even when updates are frozen. SpecialInteraction depends on
    /// this, because it freezes updates itself and must keep counting its pause until it unfreezes.
    /// </summary>
    public void FixedUpdate()
    {
        if (!m_FreezeUpdate)
        {
            m_StateMachine.OnFixedUpdate();

            // Pins the character to the z = 0 plane after each physics step of the state machine.
            Vector3 pos = transform.position;
            pos.z = 0;
            transform.position = pos;
        }
        m_InputDelay = 0f;

        switch (m_MovementState)
        {
            case MovementStates.GestureFollowPath:
                MoveToGesturePoint();
                break;
            case MovementStates.MoveToGestureDefault:
                MoveToGestureDefaultPoint();
                break;
            case MovementStates.MoveToStartPosition:
                MoveToStartPosition();
                break;
            case MovementStates.MoveToSplashPosition:
                MoveToSplashPosition();
                break;
            case MovementStates.SpecialInteraction:
                SpecialInteraction();
                break;
        }

    }

    /// <summary>
    /// Runs in two phases, and only while in Water and not yet arrived. First it pushes with drag
    /// 10 and an impulse of 120 toward the return position until within 5 units. Then it pushes
    /// right for 15 physics ticks so the character ends up facing right, and marks the destination
    /// reached.
    /// </summary>
    public void MoveToStartPosition()
    {
        if (m_StateMachine.CurrentState == (int)States.Air || m_MovementDestinationReached) return;


        if (!m_FacingReorientation)
        {
            m_RigidBody.drag = 10f;
            m_RigidBody.AddForce((Singleton<PropsManager>.Instance.m_CharacterReturnPosition - m_RigidBody.position).normalized * 120f, ForceMode.Impulse);

            if (Vector3.Distance(m_RigidBody.position, Singleton<PropsManager>.Instance.m_CharacterReturnPosition) < 5f)
            {
                m_FacingReorientation = true;
            }
        }
        else
        {
            m_RigidBody.drag = 10f;
            m_RigidBody.AddForce(Vector3.right * 120f, ForceMode.Impulse);
            // The counter is raised before the check, so the count passes 14 on the 15th push. It
            // is then reset for the next run.
            m_PhysicTickCount++;
            if (m_PhysicTickCount > 14)
            {
                m_FacingReorientation = false;
                m_MovementDestinationReached = true;
                m_PhysicTickCount = 0;
            }
        }

    }

    /// <summary>
    /// Same two-phase travel as MoveToStartPosition, aimed at the splash position.
    /// </summary>
    public void MoveToSplashPosition()
    {
        if (m_StateMachine.CurrentState == (int)States.Air || m_MovementDestinationReached) return;

        if (!m_FacingReorientation)
        {
            m_RigidBody.drag = 10f;
            m_RigidBody.AddForce((Singleton<PropsManager>.Instance.m_SplashPosition - m_RigidBody.position).normalized * 120f, ForceMode.Impulse);

            if (Vector3.Distance(m_RigidBody.position, Singleton<PropsManager>.Instance.m_SplashPosition) < 5f)
            {
                m_FacingReorientation = true;
            }
        }
        else
        {
            m_RigidBody.drag = 10f;
            m_RigidBody.AddForce(Vector3.right * 120f, ForceMode.Impulse);
            m_PhysicTickCount++;
            if (m_PhysicTickCount > 14)
            {
                m_FacingReorientation = false;
                m_MovementDestinationReached = true;
                m_PhysicTickCount = 0;
            }
        }

    }

    private float m_PauseDelay = 0f;

    public delegate void onAcrobaticsStepReached();
    public event onAcrobaticsStepReached OnAcrobaticsStepReached;

    public delegate void onDrag();
    public event onDrag OnDrag;

    /// <summary>
    /// Steers toward the current acrobatics node. It waits for the node's pause delay, then applies
    /// impulses scaled by the node's speed and eases the time scale toward the node's value. When
    /// the node counts as reached, it fires OnAcrobaticsStepReached and applies the trail and
    /// animation settings of the node now current.
    /// </summary>
    public void MoveToGesturePoint()
    {
        if (m_AcrobaticsContainer != null)
        {
            m_PauseDelay += Time.deltaTime;
            if (m_PauseDelay < m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_PauseDelay)
            {
                return;
            }

            m_RigidBody.drag = m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_Drag;

            // Impulse size is 200 × node speed × m_GestureMoveSpeed along the unit direction to
            // the node. For example, a node speed of 1 gives 200 at full gesture speed and 40
            // after slowing.
            m_RigidBody.AddForce((m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].transform.position - m_RigidBody.position).normalized * 200f * m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_Speed * m_GestureMoveSpeed, ForceMode.Impulse);
            LerpTimeStep(m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_TimeStepModifier);

            // Inside 2.5 units the gesture speed is divided by 5 on each tick, with a floor of
            // 0.2. Starting from 1, it reaches 0.2 on the first tick, which keeps the character
            // from overshooting the node.
            if (Vector3.Distance(m_RigidBody.position, m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].transform.position) < 2.5f)
            {
                m_GestureMoveSpeed = Mathf.Clamp(m_GestureMoveSpeed / 5f, 0.2f, Mathf.Infinity);
            }

            // A node counts as reached when it lies above the water surface and the character has
            // risen past it, or when the character is within 1 unit of it.
            if (m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].transform.position.y > PropsManager.m_SurfacePosition && transform.position.y > m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].transform.position.y ||
                Vector3.Distance(m_RigidBody.position, m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].transform.position) < 1f)
            {
                if (OnAcrobaticsStepReached != null)
                {
                    OnAcrobaticsStepReached();
                }

                m_GestureMoveSpeed = 1f;

                // The event handler may clear the container or move the index, so both are checked
                // again before the node is read.
                if (m_AcrobaticsContainer == null) return;
                if (m_AcrobaticsContainer.m_NodeIndex >= m_AcrobaticsContainer.m_Nodes.Count) return;
                m_PauseDelay = 0f;
                // These settings are read from whatever node the index points at after the event,
                // not from the node that was just reached.
                if (m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_SetTrailOff)
                {
                    fx_Water_Trail.SetTrigger("OFF");
                }
                else
                {
                    fx_Water_Trail.SetTrigger("ON_NoBurst");
                }

                if (m_AcrobaticsContainer.m_NodeIndex < m_AcrobaticsContainer.m_Nodes.Count)
                {
                    // An empty animation name clears the bool of the last animation that was set.
                    // A non-empty name sets its bool and becomes the new last animation.
                    if (m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_AnimationToTrigger != string.Empty)
                    {
                        m_Animator.SetBool(m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_AnimationToTrigger, true);
                        m_AcrobaticsContainer.m_LastAnim = m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_AnimationToTrigger;
                    }
                    else
                    {
                        if (m_AcrobaticsContainer.m_LastAnim != string.Empty)
                        {
                            m_Animator.SetBool(m_AcrobaticsContainer.m_LastAnim, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Two-phase travel like MoveToStartPosition, aimed at the default gesture position with an
    /// impulse of 200. It also runs while airborne, and the right-facing phase leaves drag
    /// unchanged.
    /// </summary>
    public void MoveToGestureDefaultPoint()
    {
        if (m_MovementDestinationReached) return;

        if (!m_FacingReorientation)
        {
            m_RigidBody.drag = 10f;
            m_RigidBody.AddForce((Singleton<PropsManager>.Instance.m_ReturnPositionGesture - m_RigidBody.position).normalized * 200f, ForceMode.Impulse);

            if (Vector3.Distance(m_RigidBody.position, Singleton<PropsManager>.Instance.m_ReturnPositionGesture) < 5f)
            {
                m_FacingReorientation = true;
            }
        }
        else
        {
            m_RigidBody.AddForce(Vector3.right * 120f, ForceMode.Impulse);
            m_PhysicTickCount++;
            if (m_PhysicTickCount > 14)
            {
                m_FacingReorientation = false;
                m_MovementDestinationReached = true;
                m_PhysicTickCount = 0;
            }
        }
    }

    /// <summary>
    /// On the first tick it stops and freezes the character, snaps it to the current node's
    /// position and rotation, and starts the node's character and trainer animations. Once the
    /// node's pause delay has elapsed, it ends the interaction, drops the character below the
    /// surface, fires OnAcrobaticsStepReached and unfreezes updates.
    /// </summary>
    public void SpecialInteraction()
    {
        if (!m_SpecialInteration_init)
        {
            m_InvalidSplashTimer = 3f;
            fx_Water_Trail.SetTrigger("ON_NoBurst");
            m_PauseDelay = 0f;

            m_SpecialInteration_init = true;

            m_RigidBody.velocity = Vector3.zero;

            // Freezing stops the state machine's Update and FixedUpdate handlers, so
            // physics-driven steering does not pull the character off the snapped pose.
            m_FreezeUpdate = true;

            m_Animator.SetTrigger(m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_AnimationToTrigger);
            m_Animator.SetFloat("Variation", m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_AnimVariation);
            Singleton<PropsManager>.Instance.m_Trainer.m_Animator.SetFloat("Variation", m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_AnimVariation);
            Singleton<PropsManager>.Instance.m_Trainer.m_Animator.SetTrigger(m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_AnimationTrainerToTrigger);

            transform.position = m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].transform.position;
            transform.eulerAngles = m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].transform.eulerAngles;
        }

        m_PauseDelay += Time.deltaTime;

        if (m_PauseDelay > m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_PauseDelay)
        {
            // GERENCIANDO A INTERACAO CASO O PERSONAGEM QUEIRA PULAR LOGO APOS O PERSONAGEM ESTAR NO SPLASH BIG
            m_InvalidSplashTimer = 3f;

            m_Animator.SetTrigger("EndInteraction");

            // Places the character at y = -12, under the water, before normal updates resume.
            transform.position = new Vector3(transform.position.x, -12f, transform.position.z);

            if (OnAcrobaticsStepReached != null)
            {
                OnAcrobaticsStepReached();
            }

            m_FreezeUpdate = false;
        }
    }

    public void FixedUpdateWater()
    {

    }

    /// <summary>
    /// Water frame. It switches to Air once IsInWater is cleared, unless the current node forbids
    /// jumping. It also turns the model toward its velocity, clamps speed to m_MaxSpeed, sets the
    /// Speed animator parameter and advances the entry smoother and sound timer.
    /// </summary>
    public void UpdateWater()
    {

        HandleBounds();
        // Without a container, leaving the water always switches to Air. With one, the current
        // node's m_WillNotJump flag keeps the character in Water.
        if (m_AcrobaticsContainer == null || !m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_WillNotJump)
        {
            if (!IsInWater)
            {
                m_StateMachine.SetState((int)States.Air);
            }
        }

        // LOOK TO DIRECTION

        Vector3 delta = Vector3.zero;
        Vector3 currentSpeed = m_RigidBody.velocity;

        if (m_MovementState == MovementStates.Free)
        {
            m_FacingReorientation = false;

        }
        // With a velocity of (3, -1) the magnitude is 4, which is used as the turn rate. Anything
        // under 2 is raised to 2 so the turn never stalls.
        mSpeedMagnitude = Mathf.Abs(currentSpeed.x) + Mathf.Abs(currentSpeed.y);
        if(mSpeedMagnitude < 2f)
        {
            mSpeedMagnitude = 2f;
        }

        //Fix for Lookto function

        Vector3 lookVelocity = currentSpeed;
        // A nearly vertical velocity gets a small horizontal part, a tenth of the last sign. This
        // keeps LookRotation from twisting about the vertical axis.
        if(Mathf.Abs(lookVelocity.x) < 0.1f)
        {
            lookVelocity.x = mLast_NotNull_VelocityX / 10f;
        }

         // Turns the forward vector toward the velocity, or toward its reverse when the current
         // node asks for reversed rotation. With a container present the rate is halved.
         delta = Vector3.Slerp(transform.forward,   m_AcrobaticsContainer == null || !m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_RotationReversed ? lookVelocity       : lookVelocity * -1f  ,
            m_AcrobaticsContainer == null ? Time.deltaTime * mSpeedMagnitude  : Time.deltaTime * mSpeedMagnitude /2);

        


        m_UpTimer += Time.deltaTime;



        // After 1.5 seconds without drag frames, with controls free and speed below 1, the
        // velocity is zeroed and the model turns to face whichever side, left or right, it already
        // leans toward. The -2 in z tilts it slightly toward the camera.
        if (m_UpTimer > 1.5f && !m_FreezeControls && currentSpeed.sqrMagnitude < 1)
        {
            currentSpeed = m_RigidBody.velocity;
            m_RigidBody.velocity = Vector3.zero;
            float dot = Vector3.Dot(transform.forward, Vector3.left);
            if (dot > 0f)
            {
                delta = Vector3.Slerp(transform.forward, (transform.position + Vector3.left - transform.position + new Vector3(0, 0, -2)).normalized, Time.deltaTime * 2);
            }
            else
            {
                delta = Vector3.Slerp(transform.forward, (transform.position + Vector3.right - transform.position + new Vector3(0, 0, -2)).normalized, Time.deltaTime * 2);
            }
        }

        // LookRotation is applied before the roll correction below, because that correction reads
        // the resulting up vector.
        transform.rotation = Quaternion.LookRotation(delta);

        //Fix rotation

        if (Mathf.Abs(transform.up.x - mOldTransformUp.x) > 1f)

        {
            // A change of more than 1 in up.x between frames means the model half-turned, so 180
            // degrees of roll is added to hide the flip.
            mAddedRotation_z = 180f;
        }
        mOldTransformUp = transform.up;

        Vector3 localRot = transform.localEulerAngles;
        localRot.z +=  mAddedRotation_z ;

        transform.localEulerAngles = localRot;


        if (mSpeedMagnitude > 5f)
        {
            mSpeedMagnitude = 5f;
        }

        // The roll unwinds at 90 × mSpeedMagnitude degrees per second. At the cap of 5 that is 450
        // degrees per second, so 180 degrees is gone in 0.4 seconds.
        if (mAddedRotation_z > 0f)
        {
            mAddedRotation_z -= Time.deltaTime * 90 * mSpeedMagnitude;
            if (mAddedRotation_z < 0)
            {
                mAddedRotation_z = 0f;
            }
        }


        // END OF LOOK TO DIRECTION


        // CLAMP SPEED

        if (currentSpeed.sqrMagnitude > m_MaxSpeed * m_MaxSpeed)
        {
            // currentSpeed is refreshed so the animation below sees the clamped value.
            m_RigidBody.velocity = currentSpeed.normalized * m_MaxSpeed;
            currentSpeed = m_RigidBody.velocity;
        }

        // END OF CLAMP SPEED

        // ANIMATION HANDLER

        float angle = currentSpeed.sqrMagnitude / (m_MaxSpeed * m_MaxSpeed);
        // The base animation value is the squared speed ratio, so half of m_MaxSpeed gives 0.25.
        // It is raised to the absolute lean value when that is larger, and the nested checks may
        // then raise it further from the remaining flip roll.
        if (angle < Mathf.Abs(mCurrentAngle_y))
        {
            angle = Mathf.Abs(mCurrentAngle_y);
            if (angle < Mathf.Abs(mAddedRotation_z / 60))
            {
                angle = mAddedRotation_z / 60;
                if (angle > 1)
                {
                    angle = 1;
                    if (angle > 0.5f && m_UpTimer > 1.5f)
                    {
                        angle = 0.5f;
                    }
                }
            }
        }

        // Gambi no final pra forcar o mini player a ir mais rapido - Pegar do player de raiz
        float playerSpeed = angle * m_SpeedMultiplier;
           
        
        // With m_SpeedMultiplier at 2, a ratio of 0.3 becomes 0.6 and anything from 0.5 up is
        // capped at 1.
        if (playerSpeed > 1)
        {
            playerSpeed = 1;
        }
        m_Animator.SetFloat("Speed", playerSpeed);
        // END OF ANIMATION HANLDER

        if (m_EnteringWaterVelocitySmoother < 1)
        {
            // Grows by a third of a unit per second. From the 0.1 set in Splash it reaches 1 after
            // about 2.7 seconds.
            m_EnteringWaterVelocitySmoother += Time.deltaTime / 3f;
        }
        else
        {
            m_EnteringWaterVelocitySmoother = 1f;
        }

        m_TimerMoveSound -= Time.deltaTime;
    }

    /// <summary>
    /// Turns the current drag frame in water into an impulse. It only acts in Free with controls
    /// unfrozen and no acrobatics container. It records the frame in the current ring slot,
    /// advances the ring and clears the one-frame press and release flags.
    /// </summary>
    public void DragUpdateWater()
    {
        if (m_MovementState != MovementStates.Free)
        {
            return;
        }

        // Any drag frame, even one ignored below, restarts the idle timer used by UpdateWater.
        m_UpTimer = 0f;

        if (m_FreezeControls) return; // ADICIONADO TESTE
        if (m_AcrobaticsContainer != null) return; // ADICIONADO TESTE

        m_MovementDestinationReached = false;

        Vector3 lastPos = new Vector3();
        Vector3 pos = new Vector3();

        m_TouchInfo[m_TouchIndex].m_Position = m_PointerInfo.m_Data.position;

        m_RigidBody.drag = PropsManager.m_Constants.DRAG_IN_WATER;

        // On the press frame the stored last position is set to the current point, so the measured
        // delta is zero and the swipe starts cleanly.
        if (m_PointerDown)
        {
            AddLastPosition(m_PointerInfo.m_Data);
            m_LastPosition = m_PointerInfo.m_Data.position;
        }
        else
        {
           
            // Otherwise the delta is measured from this finger's last stored point. For an unknown
            // id, the current position is used and the delta is zero.
            m_LastPosition = GetLastPosition(m_PointerInfo.m_Data.pointerId);
        }

        if (m_LastPosition != Vector3.zero)
        {
            lastPos = m_PointerInfo.m_Data.position;
            lastPos.z = -Singleton<MinigameCamera>.Instance.m_MaxPosZ;
            m_LastPosition.z = -Singleton<MinigameCamera>.Instance.m_MaxPosZ;

            //Desactivate particle if finger changes (go 2 frames without trail)

            if (m_PointerInfo.m_Data.pointerId != mLastMoveFingerID)
            {
                // A different finger from the previous frame still gets its delta, but the trail
                // is hidden for two frames.
                m_TouchInfo[m_TouchIndex].m_Delta = Camera.main.ScreenToWorldPoint(lastPos) - Camera.main.ScreenToWorldPoint(m_LastPosition);
                mTrailEmission.enabled = false;
                mTrailParticle.gameObject.SetActive(false);
                mTrailParticle.Stop();
                mTrailParticle.Clear();
                mSkipFrame = 2;
            }
            else
            {
                m_TouchInfo[m_TouchIndex].m_Delta = Camera.main.ScreenToWorldPoint(lastPos) - Camera.main.ScreenToWorldPoint(m_LastPosition);
            }

            mLastMoveDelta = m_TouchInfo[m_TouchIndex].m_Delta.sqrMagnitude;

            // A squared world delta above 500, about 22.4 units, is dropped as a jump in input
            // rather than a swipe.
            if (mLastMoveDelta > mMaximumDelta)
            {
                m_TouchInfo[m_TouchIndex].m_Delta = Vector3.zero;
            }
        }
        else
        {
            m_TouchInfo[m_TouchIndex].m_Delta = Vector3.zero;
        }


        m_TouchInfo[m_TouchIndex].m_IsDragging = m_PointerInfo.m_Data.dragging;
        m_TouchInfo[m_TouchIndex].m_IsDown = m_PointerDown;
        m_TouchInfo[m_TouchIndex].m_DeltaTime = Time.time;
        m_TouchInfo[m_TouchIndex].m_IsUp = m_PointerLeave;
        m_TouchInfo[m_TouchIndex].m_IsHeld = m_PointerInfo.m_IsHeld;
        m_TouchInfo[m_TouchIndex].m_Data = m_PointerInfo.m_Data;

        mLastMoveFingerID = m_PointerInfo.m_Data.pointerId;

        // Measured before AddLastPosition updates the touch time. On a press frame, the earlier
        // AddLastPosition has already stamped the time, so this is 0 and no impulse is applied
        // that frame.
        mTimeSinceLastInput = Time.timeSinceLevelLoad - mLastTouchTime;


        AddLastPosition(m_PointerInfo.m_Data);

        pos = Camera.main.ScreenToWorldPoint(lastPos);
        pos.z = 0;

        TouchInfo touch = m_TouchInfo[m_TouchIndex];


        if (m_TimerMoveSound <= 0)
        {
         Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_move);
            m_TimerMoveSound = 1;
        }



        if (touch != null)
        {
            touch.m_Position.z = Singleton<MinigameCamera>.Instance.m_MaxPosZ * -1f;

            if (touch.m_Delta.magnitude != 0)
            {
                touch.m_Delta.z = 0;
                // The impulse grows faster than the swipe length. A world delta of 0.5 gives (0.5
                // × 2)^1.5 × 200 = 200 along the swipe, and a delta of 1 gives about 566.
                delta = Mathf.Pow(touch.m_Delta.magnitude * 2, 1.5f) * touch.m_Delta.normalized * 200;
            }
            else if (!touch.m_IsHeld)
            {
                delta = Vector3.zero;
            }

            m_UpTimer = 0f;

            // Only upward pushes are damped after a splash. At the splash value of 0.1, an upward
            // delta of 200 becomes 20.
            if (delta.y > 0)
            {
                delta *= m_EnteringWaterVelocitySmoother;
            }

            if (touch.m_IsDragging)
            {
                m_Animator.SetBool("JumpStop", true);
            }
            else
            {
                m_Animator.SetBool("JumpStop", false);
            }

            // Scaled by m_Speed / 5, then capped at m_Speed × 100. With m_Speed 5 the cap is 500.
            delta *= m_Speed /5;

            if (delta.sqrMagnitude >= Mathf.Pow(m_Speed * 100, 2))
            {
                delta = delta.normalized * m_Speed * 100;
            }

            // The time since the last input is capped at 0.025 seconds, so the impulse multiplier
            // is at most 0.025 × 50 = 1.25.
            if(mTimeSinceLastInput > 0.025f)
            {
                mTimeSinceLastInput = 0.025f;
            }

                   m_RigidBody.AddForce(delta * mTimeSinceLastInput* 50 , ForceMode.Impulse);


            // A release record clears the whole ring, so no stale deltas remain for the next
            // press.
            if (m_TouchInfo[m_TouchIndex].m_IsUp)
            {
                ResetTouchInfo();
            }
        }

        // Advances the ring. After this, the slot just written is m_TouchIndex - 1, which
        // OnPointerDrag reads for the trail.
        m_TouchIndex++;
        if (m_TouchIndex >= m_TouchInfo.Length)
        {
            m_TouchIndex = 0;
        }

        m_PointerDown = false;
        m_PointerLeave = false;

    }

    /// <summary>
    /// Eases Time.timeScale toward the given step. Each call closes Time.deltaTime × 5 of the gap,
    /// for example 10% when deltaTime is 0.02.
    /// </summary>
    private void LerpTimeStep(float step)
    {
        Time.timeScale = Mathf.Lerp(Time.timeScale, step, Time.deltaTime * 5);
    }

    /// <summary>
    /// Air frame. It switches back to Water when IsInWater is set, caps horizontal speed at 15 and
    /// vertical speed between -20 and 18, and turns the model smoothly toward its velocity.
    /// </summary>
    public void UpdateAir()
    {
        HandleBounds();
        Vector3 currentSpeed = m_RigidBody.velocity;

        m_TimerFix -= Time.deltaTime;




        // LIMIT SPEED
        m_Animator.SetBool("JumpStop", false);
        // The speed limits below still run in the frame that switches state.
        if (IsInWater)
        {
            m_StateMachine.SetState((int)States.Water);
        }

        if (Mathf.Abs(currentSpeed.x) > 15)
        {
            currentSpeed.x = 15 * Mathf.Sign(currentSpeed.x);
            m_RigidBody.velocity = currentSpeed;
        }

        if (currentSpeed.y < -20)
        {
            currentSpeed.y = -20f;
            m_RigidBody.velocity = currentSpeed;
        }

        if (currentSpeed.y > 18)
        {
            currentSpeed.y = 18;
            m_RigidBody.velocity = currentSpeed;
        }
        // END OF LIMIT SPEED

        if (currentSpeed != Vector3.zero)
        {
            Vector3 lookVelocity = currentSpeed;
            // A nearly vertical velocity takes the last horizontal sign at full size, so the model
            // keeps facing sideways while rising or falling.
            if(Mathf.Abs(lookVelocity.x) < 1f)
            {
                lookVelocity.x = mLast_NotNull_VelocityX;
            }

            Quaternion targetRotation = Quaternion.LookRotation(lookVelocity, Vector3.up);
            // The turn rate scales with speed: at 10 units per second it closes 6 × deltaTime of
            // the remaining rotation.
            Quaternion newRot = Quaternion.Slerp(transform.rotation, targetRotation, currentSpeed.magnitude * 0.6f * Time.deltaTime);
            m_RigidBody.MoveRotation(newRot);
        }
    }

    private bool mHaveDoubleJump = false;
    private bool mHaveReleaseInputInAir = false;

    /// <summary>
    /// Air physics step. It reapplies the jump velocity during the jump window and adds gravity as
    /// an impulse each step, doubled while falling so the descent is faster than the rise.
    /// </summary>
    public void FixedUpdateAir()
    {
        // The double jump needs the finger to be released once while airborne. This way the swipe
        // that launched the jump cannot also trigger the double jump.
        if (!m_TouchInfo[m_TouchIndex].m_IsDragging && Input.touchCount == 0)
        {
            mHaveReleaseInputInAir = true;
        }

        if (m_TimerFix >= 0)
        {
            m_RigidBody.velocity = m_JumpVelocity;
        }

        // With m_Floatiness 0.1 the impulse is about 0.98 per step going up and 1.96 coming down.
        if (m_RigidBody.velocity.y > 0)
        {
            m_RigidBody.AddForce(m_VectorGravity * m_Floatiness, ForceMode.Impulse);
        }
        else
        {
            m_RigidBody.AddForce(m_VectorGravity * 2f * m_Floatiness, ForceMode.Impulse);
        }

        m_PointerDown = false;
        m_PointerLeave = false;
    }

    /// <summary>
    /// Turns an air drag frame into sideways or downward impulses, and triggers the single double
    /// jump on a strong upward swipe. It records and advances the ring the same way as
    /// DragUpdateWater, but measures at a screen depth of 200.
    /// </summary>
    public void DragUpdateAir()
    {
        // No input is accepted during the 0.1-second jump window, or outside Free, or while
        // controls are frozen.
        if (m_TimerFix >= 0) return;
        if (m_MovementState != MovementStates.Free) return;
        if (m_FreezeControls) return;

        if (m_PointerDown)
        {
            AddLastPosition(m_PointerInfo.m_Data);
            m_LastPosition = m_PointerInfo.m_Data.position;
        }
        else
        {
            m_LastPosition = GetLastPosition(m_PointerInfo.m_Data.pointerId);
        }

        if (m_LastPosition != Vector3.zero)
        {
            Vector3 lastPos = m_PointerInfo.m_Data.position;
                // Both points share the same fixed depth, so their world-space difference depends
                // only on screen movement at that depth.
                lastPos.z = 200;
                m_LastPosition.z = 200f;

            //Desactivate particle if finger changes (go 2 frames without trail)

            if (m_PointerInfo.m_Data.pointerId != mLastMoveFingerID)
            {
               m_TouchInfo[m_TouchIndex].m_Delta = Camera.main.ScreenToWorldPoint(lastPos) - Camera.main.ScreenToWorldPoint(m_LastPosition);
                mTrailEmission.enabled = false;
                mTrailParticle.gameObject.SetActive(false);
                mTrailParticle.Stop();
                mTrailParticle.Clear();
                mSkipFrame = 2;
            }
            else
            {
                m_TouchInfo[m_TouchIndex].m_Delta = Camera.main.ScreenToWorldPoint(lastPos) - Camera.main.ScreenToWorldPoint(m_LastPosition);
            }

            mLastMoveDelta = m_TouchInfo[m_TouchIndex].m_Delta.sqrMagnitude;

            if (mLastMoveDelta > mMaximumDelta)
            {
                m_TouchInfo[m_TouchIndex].m_Delta = Vector3.zero;
            }
        }
        else
        {
            m_TouchInfo[m_TouchIndex].m_Delta = Vector3.zero;
        }


        m_TouchInfo[m_TouchIndex].m_IsDragging = m_PointerInfo.m_Data.dragging;
        m_TouchInfo[m_TouchIndex].m_IsDown = m_PointerDown;
        m_TouchInfo[m_TouchIndex].m_DeltaTime = Time.time;
        m_TouchInfo[m_TouchIndex].m_Position = m_PointerInfo.m_Data.position;
        m_TouchInfo[m_TouchIndex].m_IsUp = m_PointerLeave;
        m_TouchInfo[m_TouchIndex].m_IsHeld = m_PointerInfo.m_IsHeld;
        m_TouchInfo[m_TouchIndex].m_Data = m_PointerInfo.m_Data;

        mLastMoveFingerID = m_PointerInfo.m_Data.pointerId;

        mTimeSinceLastInput = Time.timeSinceLevelLoad - mLastTouchTime;

        AddLastPosition(m_PointerInfo.m_Data);

        bool drag = false;
        TouchInfo touch = m_TouchInfo[m_TouchIndex];

        if (m_TouchInfo != null)
        {
            drag = touch.m_IsDragging;

            // For example, a world delta of (1, 0.5) with m_SwipeAirSpeed 2 gives (60, 30).
            delta = touch.m_Delta * 30 * m_SwipeAirSpeed;

            if (drag)
            {
                
                // Needs an unused double jump, a release since take-off, and double jump being
                // enabled in PropsManager. It adds mDoubleJump_AddedVelocity to the vertical speed
                // and raises the result to at least mDoubleJump_MinVelocity.
                if (!mHaveDoubleJump && mHaveReleaseInputInAir && Singleton<PropsManager>.Instance.m_DoubleJump)
                {
                    if (delta.y > 20)
                    {
                        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_doublejump);
                        Singleton<MinigameFXManager>.Instance.Instantiate(Singleton<MinigameFXManager>.Instance.fx_DoubleJump, transform.position);
                        Vector3 tempVelocity = m_RigidBody.velocity;
                        tempVelocity.y += mDoubleJump_AddedVelocity;
                        if (tempVelocity.y < mDoubleJump_MinVelocity)
                        {
                            tempVelocity.y = mDoubleJump_MinVelocity;
                        }
                        m_RigidBody.velocity = tempVelocity;
                        mHaveDoubleJump = true;
                    }
                 
                }
                // After the double-jump check, any upward part of the swipe is dropped, so air
                // swipes can only steer sideways or down.
                if (delta.y >= 0)
                {
                    delta.y = 0;
                }

                // The whoosh plays once per air time for a push longer than 200. Splash re-arms
                // it.
                if (delta.sqrMagnitude > 200f * 200f && m_AirWooshSound)
                {
                    Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_whoosh);

                    m_AirWooshSound = false;
                }
                if (mTimeSinceLastInput > 0.025f)
                {
                    mTimeSinceLastInput = 0.025f;
                }

                m_RigidBody.AddForce(delta * mTimeSinceLastInput * 50, ForceMode.Impulse);
                // Besides the timed impulse, a fiftieth of the push is applied as a direct
                // velocity change. The 60 from the example above adds 1.2 units per second.
                m_RigidBody.AddForce(delta/50, ForceMode.VelocityChange); 

                if (m_TouchInfo[m_TouchIndex].m_IsUp)
                {
                    ResetTouchInfo();
                }
            }
        }

        m_TouchIndex++;
        if (m_TouchIndex >= m_TouchInfo.Length)
        {
            m_TouchIndex = 0;
        }

        m_PointerDown = false;
        m_PointerLeave = false;

    }

    /// <summary>
    /// Air LOAD callback. It resets the double-jump flags, stores the exit velocity for
    /// FixedUpdateAir to restore, switches to air drag, starts the jump animation, and spawns a
    /// small or big exit splash depending on the exit speed. It does nothing while moving to the
    /// gesture default point or when splashes are disabled.
    /// </summary>
    public void Jump()
    {
        if (m_MovementState == MovementStates.MoveToGestureDefault || m_DontSplash) return;
        mHaveDoubleJump = false;
        mHaveReleaseInputInAir = false;
        // Captured before the velocity is zeroed below. FixedUpdateAir puts it back for 0.1
        // seconds, which delays drag input without losing the exit speed.
        m_JumpVelocity = m_RigidBody.velocity;
        m_TimerFix = 0.1f;

        delta = Vector3.zero;
        m_RigidBody.velocity = Vector3.zero;
        m_RigidBody.drag = PropsManager.m_Constants.DRAG_IN_AIR;
        m_Animator.SetBool("Jump", true);
        m_UpTimer = 0f;

       
        // An upward speed under 12 gives the small splash, and 12 or more gives the big one.
        if (m_JumpVelocity.y < 12f)
        {
            Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_Out_Splash_Small, transform.position); // Splash Saindo   
        }
        else
        {
            Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_Out_Splash_Big, transform.position); // Splash Saindo   
        }

        

       m_Animator.SetFloat("SplashSpeed", 1f);
        m_LastPosition = Vector3.zero;
        fx_Water_Trail.SetTrigger("OFF");
        ResetTouchInfo();

        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_water_out);

    }

    /// <summary>
    /// Coroutine that speeds the character along its current direction once per frame. The boost
    /// starts at the configured constant and drops by deltaTime each frame, so a constant of 0.5
    /// lasts about half a second.
    /// </summary>
    public System.Collections.IEnumerator SplashVaccuum()
    {
        float currentVelocity = PropsManager.m_Constants.VACCUUM_MULTIPLIER_ON_ENTERING_WATER;

        while (currentVelocity > 0f)
        {
            m_RigidBody.velocity += m_RigidBody.velocity.normalized * currentVelocity;
            currentVelocity -= Time.deltaTime;
            yield return null;
        }
    }

    public delegate void onEnterWater();
    public event onEnterWater OnEnterWater;

    /// <summary>
    /// Water LOAD callback, also run when Start enters Water. It clears the flip roll, picks a
    /// splash size by falling speed, resets air animation bools and the touch ring, and starts the
    /// entry smoother at 0.1. It then fires OnEnterWater and plays the entry sound unless controls
    /// are frozen.
    /// </summary>
    public void Splash()
    {
        if (m_MovementState == MovementStates.MoveToGestureDefault || m_DontSplash) return;

        mOldTransformUp = transform.up;
        mAddedRotation_z = 0f;

        // Falling slower than 12 gives the small splash, for example -8. A value such as -15 gives
        // the big one.
        if (m_RigidBody.velocity.y > -12f)
        {
            Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_In_Splash_Small, transform.position); 
        }
        else
        {
            Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_In_Splash_Big, transform.position);
        }

        m_Animator.SetFloat("SplashSpeed", 3f);
        m_UpTimer = 0f;

        m_RigidBody.drag = PropsManager.m_Constants.DRAG_IN_WATER;

        m_Animator.SetBool("Jump", false);
        m_Animator.SetBool("FrontFlip", false);
        m_Animator.SetBool("BackFlip", false);
        m_Animator.SetBool("Vrille", false);
        m_LastPosition = Vector3.zero;
        fx_Water_Trail.SetTrigger("ON");
        ResetTouchInfo();

        // Damps upward pushes right after entry. UpdateWater raises this value back to 1.
        m_EnteringWaterVelocitySmoother = 0.1f;

        m_AirWooshSound = true;

        if (OnEnterWater != null)
        {
            OnEnterWater();
        }

        if (!m_FreezeControls)
        {
            Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_water_in);
        }
    }

    void OnGUI()
    {
    }



    public void OnDrawGizmos()
    {
        if (m_RigidBody == null) return;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * 5);
        Gizmos.DrawLine(transform.position, transform.position + m_RigidBody.velocity * 5);
    }

    /// <summary>
    /// Only changes the vector that FixedUpdateAir applies as an impulse.
    /// </summary>
    public void EnableGravity(bool enable)
    {
        if (enable)
        {
            m_VectorGravity.y = -9.81f;
        }
        else
        {
            m_VectorGravity.y = 0;
        }
    }

    /// <summary>
    /// Clamps the position to the left, right and bottom limits packed in m_LevelBounds. The top is
    /// left open so jumps are not cut off.
    /// </summary>
    void HandleBounds()
    {
        if (transform.position.x > m_LevelBounds.z)
        {
            transform.position = new Vector3(m_LevelBounds.z, transform.position.y, transform.position.z);
        }

        if (transform.position.y < m_LevelBounds.y)
        {
            transform.position = new Vector3(transform.position.x, m_LevelBounds.y, transform.position.z);
        }

        if (transform.position.x < m_LevelBounds.x)
        {
            transform.position = new Vector3(m_LevelBounds.x, transform.position.y, transform.position.z);
        }
    }

    /// <summary>
    /// Adds half of the given offset to the delta of the most recently written ring slot.
    /// </summary>
    public void AddCameraOffsetToCurrentDrag(float x, float y)
    {
        if (m_TouchIndex == 0)
        {
            m_TouchInfo[19].m_Delta.x += x * 0.5f;
            m_TouchInfo[19].m_Delta.y += y * 0.5f;

        }
        else
        {
            m_TouchInfo[m_TouchIndex - 1].m_Delta.x +=  x * 0.5f;
            m_TouchInfo[m_TouchIndex - 1].m_Delta.y +=  y * 0.5f;

        }
    }

    /// <summary>
    /// Copies the animal's computed stats into the speed, swipe and gravity fields. SetData must
    /// have been called first.
    /// </summary>
    public void CompileStats()
    {
        m_Data.CalculateStats();

        m_MaxSpeed = m_Data.stats.MaxSpeed;
        m_Speed = m_Data.stats.speed;
        m_SwipeAirSpeed = m_Data.stats.JumpSwipeSpeed;
        m_Floatiness = m_Data.stats.JumpFloatiness;
    }

    /// <summary>
    /// With freezeControls set, the current velocity is discarded so the given force alone sets the
    /// new motion.
    /// </summary>
    public void AddForce(Vector3 force, ForceMode forceMode, bool freezeControls = false, float airRedirectionTime = 0f)
    {
        if (freezeControls)
        {
            m_RigidBody.velocity = Vector3.zero;
        }
        m_RigidBody.AddForce(force, forceMode);
    }


    /// <summary>
    /// Spawns an entry splash at the special-animation point and re-arms the special trail's
    /// particles, leaving them stopped. It also turns the water trail back on.
    /// </summary>
    public void TriggerSplash(bool sizeSmall)
    {
        if (!sizeSmall)
        {
            Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_In_Splash_Big, m_SpecialAnimationTransformPosition.position);
        }
        else
        {
            Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_In_Splash_Small, m_SpecialAnimationTransformPosition.position);
        }

        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_water_in);

        ParticleSystem[] ps = m_TrailSpecialAnimation.GetComponentsInChildren<ParticleSystem>();

        // Toggling each particle object off and on resets it before it is stopped.
        foreach (var particle in ps)
        {
            particle.gameObject.SetActive(false);
            particle.gameObject.SetActive(true);
            particle.Stop();
        }

        fx_Water_Trail.SetTrigger("ON");

    }



    /// <summary>
    /// Spawns an exit splash at the special-animation point and turns off the water trail. When
    /// activateFx is set, it also shows the special trail and restarts its particles.
    /// </summary>
    public void LeaveWater(bool activateFx, bool sizeSmall)
    {
        if (!sizeSmall)
        {
            Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_Out_Splash_Big, m_SpecialAnimationTransformPosition.position); // Splash Saindo   
        }
        else
        {
            Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_Out_Splash_Small, m_SpecialAnimationTransformPosition.position); // Splash Saindo   
        }

        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_water_out);

        if (activateFx)
        {
            m_TrailSpecialAnimation.SetActive(true);

            ParticleSystem[] ps = m_TrailSpecialAnimation.GetComponentsInChildren<ParticleSystem>();

            foreach (var particle in ps)
            {
                particle.gameObject.SetActive(false);
                particle.gameObject.SetActive(true);
                particle.Play();
            }
        }

        fx_Water_Trail.SetTrigger("OFF");
    }

    /// <summary>
    /// Restarts the special trail's particles and either plays or stops them. Only the active case
    /// makes the trail object visible.
    /// </summary>
    public void ActivateFX(bool active)
    {
        if (active)
        {
            m_TrailSpecialAnimation.SetActive(true);

            ParticleSystem[] ps = m_TrailSpecialAnimation.GetComponentsInChildren<ParticleSystem>();

            foreach (var particle in ps)
            {
                particle.gameObject.SetActive(false);
                particle.gameObject.SetActive(true);
                particle.Play();
            }
        }
        else
        {
            ParticleSystem[] ps = m_TrailSpecialAnimation.GetComponentsInChildren<ParticleSystem>();

            foreach (var particle in ps)
            {
                particle.gameObject.SetActive(false);
                particle.gameObject.SetActive(true);
                particle.Stop();
            }
        }
        
    }

    /// <summary>
    /// Cached parameter hashes, so the Animator is not asked to hash strings on every frame.
    /// </summary>
    private static readonly int m_BlendID = Animator.StringToHash("Blend");
    private static readonly int m_DirectionAnimYID = Animator.StringToHash("DirectionAnimY");
    private static readonly int m_SpeedID = Animator.StringToHash("Speed");

    /// <summary>
    /// LATE_UPDATE handler for both states. It computes a lean value from how far the velocity
    /// points off the model's forward axis and along its up axis, then eases it into the
    /// DirectionAnimY and Blend parameters. It is skipped while controls are frozen.
    /// </summary>
    private void UpdateAdditive()
    {
        if (m_FreezeControls)
        {
            return;
        }

        float angle = 0f;
        float dot = 0f;

        // When the character is nearly still, it measures against the side it faces instead, with
        // the angle scaled by 0.2 so the idle lean stays small.
        if (m_RigidBody.velocity.sqrMagnitude > 0.1f)
        {
            angle = Vector3.Angle(m_RigidBody.velocity, transform.forward);
            dot = Vector3.Dot(m_RigidBody.velocity, transform.up);
        }
        else
        {
            float dotAux = Vector3.Dot(transform.forward, Vector3.left);
            if (dotAux > 0f)
            {
                angle = Vector3.Angle(-transform.right, transform.forward);
                dot = Vector3.Dot(-transform.right, transform.up);
            }
            else
            {
                angle = Vector3.Angle(transform.right, transform.forward);
                dot = Vector3.Dot(transform.right, transform.up);
            }

            angle *= 0.2f;
        }

        // For example, a 30-degree angle with a dot of 0.5 gives 1, while a dot of -0.2 gives
        // -0.4. Results are clamped to the range -1 to 1.
        float sensitivity = dot * angle / 15f;

        if (sensitivity > 1) sensitivity = 1f;
        else if (sensitivity < -1) sensitivity = -1f;


        // Closes deltaTime × 5 of the gap each frame, about 8% per frame at 60 frames per second.
        mCurrentAngle_y = Mathf.Lerp(mCurrentAngle_y, sensitivity, Time.deltaTime * 5f);
        
        m_Animator.SetFloat(m_DirectionAnimYID, mCurrentAngle_y);
        m_Animator.SetFloat(m_BlendID, mCurrentAngle_y);
    }

    /// <summary>
    /// Stores this finger's current screen point, at the camera's maximum depth, as its last
    /// position, and stamps mLastTouchTime. An unseen pointer id gets a new entry.
    /// </summary>
    private void AddLastPosition(PointerEventData _data)
    {
            mLastTouchTime = Time.timeSinceLevelLoad;
        

        bool addPos = false;

        mLastPos = new Vector3();

        mLastPos.x= _data.position.x;
        mLastPos.y = _data.position.y;
        mLastPos.z = Singleton<MinigameCamera>.Instance.m_MaxPosZ * -1f;


        for (int i = 0; i < mFingerInfoList.Count; i++)
        {
            
            if (mFingerInfoList[i].mFingerID == _data.pointerId)
            {
                addPos = true;
                mFingerInfoList[i].mLastPosition = mLastPos;
                // Setting the index to the count ends the loop after the first match.
                i = mFingerInfoList.Count;
            }
        }

        if (!addPos)
        {
            //Add Pos
            TouchFingerInfo _newFInfo = new TouchFingerInfo();
            _newFInfo.mFingerID = _data.pointerId;
            _newFInfo.mLastPosition = mLastPos;
            mFingerInfoList.Add(_newFInfo);

        }

    }

    /// <summary>
    /// Returns the stored point for this finger. For an unknown id it returns the current pointer
    /// position, which makes the caller's delta zero.
    /// </summary>
    private Vector3 GetLastPosition(int _id)
    {
        //Returns unique last position (dragging finger)

        for (int i = 0; i < mFingerInfoList.Count; i++)
        {
            if (mFingerInfoList[i].mFingerID == _id)
            {
                return mFingerInfoList[i].mLastPosition;
            }
        }
        return m_PointerInfo.m_Data.position;
    }

    /// <summary>
    /// Drops this finger's stored point when the pointer is released, so the next press of that id
    /// starts fresh.
    /// </summary>
    private void RemoveLastPosition(int _id)
    {
        for (int i = 0; i < mFingerInfoList.Count; i++)
        {
            if (mFingerInfoList[i].mFingerID == _id)
            {
                mFingerInfoList.RemoveRange(i, 1);
            }
        }
    }

}
