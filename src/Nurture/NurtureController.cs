/*
 * Turns input from the camera's FingerInput into character commands according to the current input
 * mode. In Nurturing, a touch left or right of the input object sends the character three units
 * that way. In Minigame_Hunt the same goal goes to the hunt state, and in Minigame_Ball the raw
 * pointer data goes to the ball state. OnMoveStart latches m_IsMoving and the pointer data, and
 * Update reissues the goal every frame until OnMoveStop clears it. Fish dragging moves
 * NurtureSystem between IDLE and FEED, and the fashion camera move switches it between IDLE and
 * FASHION.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Nurture
{
    public class NurtureController : MonoBehaviour
    {
        public enum State
        {
            Nurturing,
            Minigame_Ball,
            Minigame_Hunt
        }

        public NurtureSystem m_System;
        public FingerInput m_CameraInput;
        /// <summary>
        /// While true, Update rebuilds the goal from m_LastData every frame.
        /// </summary>
        public bool m_IsMoving;
        /// <summary>
        /// Set when a second finger touches and cleared only once every finger is lifted, so
        /// movement cannot resume in the middle of a multi-touch gesture.
        /// </summary>
        public bool m_CancelMove;
        public PointerEventData m_LastData;

        /// <summary>
        /// True from OnFishTaken until OnFishRelease; while it is set, Nurturing touches do not
        /// start movement.
        /// </summary>
        public bool m_FishTaken = false;
        /// <summary>
        /// Set when a fish is eaten; while it is set, Nurturing OnMoveStart and OnMoveExecute
        /// ignore input.
        /// </summary>
        public bool m_FeedLock;

        private Vector3 m_CameraBeforeFashion;
        /// <summary>
        /// Scratch vector for screen-to-world conversion; the z of 3 set in Awake is the distance
        /// in front of the camera at which the dragged fish is placed.
        /// </summary>
        private Vector3 m_Position;
        private NurtureFeedingState m_NurtureFeedingState;
        private CharacterMinigameBallState m_MinigameBallState;
        private CharacterMinigameHuntState m_MinigameHuntState;
        [HideInInspector]
        public float m_MinigameMoveLock = 0.0f;
        private int m_State;

        public int CurrentState
        {
            get { return m_State; }
        }

        void Awake()
        {
            m_Position = Vector3.zero;
            m_Position.z = 3f;

            InitSM();
        }

        // Use this for initialization
        void Start()
        {
            // Down and Drag both route to OnMoveStart, so a drag can start movement just as a
            // press does.
            m_CameraInput.Down_Evt += OnMoveStart;
            m_CameraInput.Drag_Evt += OnMoveStart;
            m_CameraInput.Press_Evt += OnMoveExecute;
            m_CameraInput.Up_Evt += OnMoveStop;
        }

        void OnDestroy()
        {
            // Removes the same four handlers so the input object no longer calls into this
            // destroyed controller.
            m_CameraInput.Down_Evt -= OnMoveStart;
            m_CameraInput.Drag_Evt -= OnMoveStart;
            m_CameraInput.Press_Evt -= OnMoveExecute;
            m_CameraInput.Up_Evt -= OnMoveStop;
        }

        // Update is called once per frame
        void Update()
        {
            // The value may drop below zero; every check only tests whether it is above zero.
            if (m_MinigameMoveLock > 0.0f)
                m_MinigameMoveLock -= Time.deltaTime;

            switch (m_State)
            {
                case ((int)State.Nurturing):
                    {
                        // Recomputing from the character's current position keeps the goal three
                        // units ahead of the character for as long as the finger is held.
                        if (m_IsMoving && Input.touchCount <= 1 && !m_CancelMove)
                        {
                            Vector3 position = GetGoalPosition(m_LastData);

                            m_System.m_Context.m_Character.OnMoveStart(position);
                        }
                        break;
                    }
                case ((int)State.Minigame_Hunt):
                    {
                        if (m_IsMoving && Input.touchCount <= 1 && !m_CancelMove)
                        {
                            Vector3 position = GetGoalPosition(m_LastData);

                            if (m_System.m_Camera.InOffset(position))
                                m_MinigameHuntState.OnStartMove(position);
                        }

                        break;
                    }
            }

            // This runs after the switch. The touchCount checks above already skip the multi-touch
            // frame itself, and the flag keeps later frames skipped until all touches end.
            if (Input.touchCount > 1)
                m_CancelMove = true;

            if (m_CancelMove && Input.touchCount == 0)
                m_CancelMove = false;
        }

        /// <summary>
        /// Compares the pointer's screen x with the screen x of the FingerInput object as seen by
        /// the nurture camera. A character at x 2 touched left of that point gets goal x -1; right
        /// of it, or exactly on it, gives x 5. The character's y and z are kept.
        /// </summary>
        private Vector3 GetGoalPosition(PointerEventData i_Data)
        {
            Vector3 position = m_System.m_Context.m_Character.transform.position;
            Vector3 cameraPosition = m_CameraInput.transform.position;
            Camera cam = m_System.m_Camera.GetComponent<Camera>();
            Vector3 cameraPointPosition = cam.WorldToScreenPoint(cameraPosition);

            Vector3 result;
            Vector3 pos = i_Data.position;

            if (pos.x < cameraPointPosition.x)
                result = new Vector3(position.x - 3f, position.y, position.z);
            else
                result = new Vector3(position.x + 3f, position.y, position.z);

            if (m_System.m_DepthLock)
            {
                result.y = m_System.m_Context.m_Character.transform.position.y;
                result.z = m_System.m_Context.m_Character.transform.position.z;
            }

            return result;
        }

        /// <summary>
        /// Called from Awake, so the mode is set before Start subscribes to input.
        /// </summary>
        public void InitSM()
        {
            m_State = (int)State.Nurturing;
        }

        private void OnMoveStart(PointerEventData i_Data)
        {
            switch (m_State)
            {
                case ((int)State.Nurturing):
                    {
                        // pointerId above 0 means a second or later touch; the first touch (0) and
                        // mouse pointers (negative ids) pass.
                        if (i_Data.pointerId > 0 || m_FeedLock || m_MinigameMoveLock > 0.0f)
                            return;

                        Vector3 position = GetGoalPosition(i_Data);
                        // Movement starts only when no fish is held, the goal is inside the camera
                        // band, at most one touch is down and no multi-touch cancel is pending.
                        if (!m_FishTaken && m_System.m_Camera.InOffset(position) && Input.touchCount <= 1 && !m_CancelMove)
                        {
                            m_IsMoving = true;
                            m_LastData = i_Data;

                            m_System.m_Context.m_Character.OnMoveStart(position);
                        }

                        break;
                    }
                case ((int)State.Minigame_Ball):
                    {
                        // The character's minigame states are fetched on first use and cached; the
                        // casts rely on the character's GetState returning those types for these
                        // indices.
                        if (m_MinigameBallState == null)
                            m_MinigameBallState = (CharacterMinigameBallState)m_System.m_Context.m_Character.GetState((int)NurtureCharacter.States.MINIGAME_BALL);

                        m_MinigameBallState.OnStartMove(i_Data);

                        break;
                    }
                case ((int)State.Minigame_Hunt):
                    {
                        if (m_MinigameMoveLock > 0.0f)
                            return;

                        if (m_MinigameHuntState == null)
                            m_MinigameHuntState = (CharacterMinigameHuntState)m_System.m_Context.m_Character.GetState((int)NurtureCharacter.States.MINIGAME_HUNT);

                        Vector3 position = GetGoalPosition(i_Data);
                        // Hunt movement starts only while the hunt state is in Freeroam.
                        if (m_System.m_Camera.InOffset(position) && m_MinigameHuntState.CurrentState == (int)CharacterMinigameHuntState.State.Freeroam)
                        {
                            m_IsMoving = true;
                            m_LastData = i_Data;
                            m_MinigameHuntState.OnStartMove(position);
                        }

                        break;
                    }
            }
        }

        private void OnMoveExecute(PointerEventData i_Data)
        {
            switch (m_State)
            {
                case (int)State.Nurturing:
                    {
                        if (i_Data.pointerId > 0 || m_FeedLock)
                            return;

                        Vector3 position = GetGoalPosition(i_Data);
                        // Dragging the goal out of the camera band ends movement as if the finger
                        // had been lifted.
                        if (m_System.m_Camera.InOffset(position))
                            m_System.m_Context.m_Character.OnMoveExecute(position);
                        else
                            OnMoveStop(i_Data);
                        
                        break;
                    }
                case ((int)State.Minigame_Hunt):
                    {
                        Vector3 position = GetGoalPosition(i_Data);
                        if (m_MinigameHuntState == null)
                            m_MinigameHuntState = (CharacterMinigameHuntState)m_System.m_Context.m_Character.GetState((int)NurtureCharacter.States.MINIGAME_HUNT);

                        // Hunt drags go to the character's own OnMoveExecute rather than the hunt
                        // state, and only in Freeroam; the minigame lock is not checked here.
                        if (m_System.m_Camera.InOffset(position) && m_MinigameHuntState.CurrentState == (int)CharacterMinigameHuntState.State.Freeroam)
                            m_System.m_Context.m_Character.OnMoveExecute(position);

                        break;
                    }
            }
        }

        private void OnMoveStop(PointerEventData i_Data)
        {
            switch (m_State)
            {
                case ((int)State.Nurturing):
                    {
                        // Only the first pointer stops movement, matching the filter in
                        // OnMoveStart.
                        if (i_Data.pointerId > 0)
                            return;

                        m_IsMoving = false;
                        break;
                    }
                case ((int)State.Minigame_Ball):
                    {
                        if (m_MinigameBallState == null)
                            m_MinigameBallState = (CharacterMinigameBallState)m_System.m_Context.m_Character.GetState((int)NurtureCharacter.States.MINIGAME_BALL);

                        m_MinigameBallState.OnStopMove(i_Data);
                        break;
                    }
                case ((int)State.Minigame_Hunt):
                    {
                        if (i_Data.pointerId > 0)
                            return;

                        m_IsMoving = false;

                        break;
                    }
            }
        }

        public void OnFishTaken(PointerEventData i_Data)
        {
            // A fish can be picked up only while the character is not control-locked and
            // NurtureSystem is IDLE, so a fish already held or the fashion view blocks it.
            if (!m_System.m_Context.m_Character.LockControl && m_System.m_SM.CurrentState == (int)NurtureSystem.States.IDLE)
            {
                m_FishTaken = true;

                Vector3 pos = i_Data.position;
                m_Position.x = pos.x;
                m_Position.y = pos.y;
                // The pointer's screen x and y, at depth 3, become the world point where the fish
                // appears.
                Vector3 newPos = m_System.m_Camera.Camera.ScreenToWorldPoint(m_Position);

                ((NurtureFeedingState)m_System.GetState((int)NurtureSystem.States.FEED)).PointerPosition = newPos;

                if (m_System.m_Context.m_Character.m_SM.CurrentState == (int)NurtureCharacter.States.IDLE)
                    m_System.m_Context.m_Character.m_Animator.SetBool("Eager", true);

                // The pointer position was stored before this switch because the feeding state's
                // enter step places the fish at it.
                m_System.m_SM.SetState((int)NurtureSystem.States.FEED);
                // Cached so OnFishMoving can update the pointer without a lookup.
                m_NurtureFeedingState = (NurtureFeedingState)m_System.GetState((int)NurtureSystem.States.FEED);
                if (Singleton<TutorialManager>.Instance.InTutorial() && Singleton<TutorialManager>.Instance.m_CurrentAction == TutorialAction.Nurturing_Feed)
                {
                    TutorialPopup window = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup;
                    window.RemoveHandAnims();
                }
            }
        }

        public void OnFishMoving(PointerEventData i_Data)
        {
            if (m_System.m_SM.CurrentState == (int)NurtureSystem.States.FEED)
            {
                Vector3 pos = i_Data.position;
                m_Position.x = pos.x;
                m_Position.y = pos.y;
                Vector3 newPos = m_System.m_Camera.Camera.ScreenToWorldPoint(m_Position);

                m_NurtureFeedingState.PointerPosition = newPos;
            }
        }

        public void OnApplicationFocus(bool i_Focus)
        {
            // Losing focus while holding a fish releases it with no pointer data, which counts as
            // not eaten.
            if (!i_Focus && m_FishTaken)
                OnFishRelease(null);
        }

        public void OnFishRelease(PointerEventData i_Data)
        {
            if (m_System.m_SM.CurrentState == (int)NurtureSystem.States.FEED)
            {
                // The fish counts as eaten only when the release raycast hits the character's
                // input object. The flag is set before leaving FEED because the feeding state's
                // exit step reads it.
                if (i_Data != null && i_Data.pointerCurrentRaycast.gameObject == m_System.m_Context.m_Character.m_Input.gameObject)
                {
                    ((NurtureFeedingState)m_System.GetState((int)NurtureSystem.States.FEED)).IsFishEaten = true;
                    m_FeedLock = true;
                }
                else
                {
                    // A missed drop during the feed tutorial step shows again the hand hint that
                    // OnFishTaken removed.
                    if (Singleton<TutorialManager>.Instance.InTutorial() && Singleton<TutorialManager>.Instance.m_CurrentAction == TutorialAction.Nurturing_Feed)
                    {
                        TutorialPopup window = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup;
                        window.ShowHandAnim_NurtureFeed();
                    }
                }

                // Leaving FEED runs the feeding state's registered exit step, which either feeds
                // the character or plays the disappointed trigger.
                m_System.m_SM.SetState((int)NurtureSystem.States.IDLE);
                m_FishTaken = false;
            }
        }

        public void OnFashionEnter()
        {
            NurtureCharacter character = m_System.m_Context.m_Character;
            Vector3 charPos = character.transform.position;

            Camera cam = m_System.m_Camera.GetComponent<Camera>();
            m_CameraBeforeFashion = cam.transform.position;

            // Halving the screen position gives the point midway between the screen's bottom-left
            // corner and the character; a character at screen (800, 400) gives (400, 200). That
            // point goes back to world space at depth 3, and only its x is used.
            Vector3 charInScreenPos = cam.WorldToScreenPoint(charPos);
            Vector3 middleScreenPos = charInScreenPos / 2.0f;
            Vector3 scaledInScreenPos = new Vector3(middleScreenPos.x,middleScreenPos.y,3.0f);
            Vector3 pos = cam.ScreenToWorldPoint(scaledInScreenPos);

            Vector3 goal = new Vector3(pos.x, cam.transform.position.y, cam.transform.position.z);

            m_System.m_Camera.FadeIn(goal, (int)NurtureCamera.States.FASHION);
            // NurtureSystem's FASHION state locks character control while the camera fades toward
            // the goal.
            m_System.m_SM.SetState((int)NurtureSystem.States.FASHION);
        }

        public void OnFashionExit()
        {
            m_System.m_Camera.FadeIn(m_CameraBeforeFashion, (int)NurtureCamera.States.IDLE);
            // Leaving FASHION runs NurtureFashionState's exit, which unlocks control.
            m_System.m_SM.SetState((int)NurtureSystem.States.IDLE);
        }

        public void OnCameraFadeInEnd(int i_NextState)
        {
            // Only a fade that ends in camera IDLE unlocks control; the fade into FASHION keeps
            // the lock.
            if (i_NextState == (int)NurtureCamera.States.IDLE)
            {
                NurtureCharacter character = m_System.m_Context.m_Character;
                character.LockControl = false;
            }
        }

        public void SetCameraInputState(State _state)
        {
            // Switching modes leaves m_IsMoving and the cached minigame states as they are.
            m_State = (int)_state;
        }
    }
}
