/*
 * Drives a touch-controlled sea character through an eight-state machine, with animator
 * parameters, particle effects and per-animal sounds alongside. Awake builds the state objects and
 * registers their enter, update and exit methods, and Update ticks the machine every frame. The
 * finger-input handlers and the public On… methods switch states; most of them are gated by open
 * windows, the tutorial's current action and LockControl. m_CurrentIdleState records whether the
 * character is resting or moving, so short states such as poke, happy and feed hand control back
 * to the right one.
 */
using System;
namespace Nurture
{
	public class NurtureCharacter : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Each value doubles as the integer id registered with m_SM and as the index into
		/// m_States, so the order here must match the array size of eight.
		/// </summary>
		public enum States
		{
			IDLE,
			POKE,
			RUB,
			FEED,
			MOVE,
			HAPPY,
			MINIGAME_BALL,
			MINIGAME_HUNT
		}
		public delegate void OnMoveStarted(Nurture.NurtureCharacter i_Character);
		public delegate void OnMove(Nurture.NurtureCharacter i_Character);
		public delegate void OnMoveEnded(Nurture.NurtureCharacter i_Character);
		public delegate void OnSwimStateEnd();
		public delegate void OnPoke();
		public delegate void OnRub();
		public delegate void OnEatFinish();
		public delegate void OnItemEquipped();
		/// <summary>
		/// m_Input and m_InputTail are used in Start and OnDestroy without null checks and must be
		/// assigned; the two body inputs are optional.
		/// </summary>
		public FingerInput m_Input;
		public FingerInput m_InputTail;
		public FingerInput m_InputBody;
		public FingerInput m_InputBody2;
		public UnityEngine.Animator m_Animator;
		[UnityEngine.Header("FX")]
		public UnityEngine.GameObject m_SplashInFX;
		public UnityEngine.GameObject m_SplashOutFX;
		public UnityEngine.GameObject m_PokeFX;
		public UnityEngine.GameObject m_MoveFX;
		public UnityEngine.GameObject m_RubFX;
		public UnityEngine.GameObject m_FeedFX;
		public UnityEngine.GameObject m_EquipFX;
		public UnityEngine.GameObject m_TrailFX;
		/// <summary>
		/// Original parent of m_TrailFX, kept after the trail is detached so Update can keep the
		/// trail's x aligned with it.
		/// </summary>
		private UnityEngine.GameObject m_TrailParent;
		/// <summary>
		/// Countdown in seconds between tail-move sounds while a rub drag continues; reset by
		/// OnRubStart and OnRubExecute.
		/// </summary>
		private float m_TimerTailSound;
		[UnityEngine.HideInInspector]
		public int m_CurrentIdleState;
		[UnityEngine.HideInInspector]
		public float m_CurrentSpeed;
		private ProgressionManager.SeaAnimal m_SeaAnimal;
		/// <summary>
		/// When true, new pokes, rubs, moves, feeds and minigames are ignored; WaitForRotation,
		/// OnHappyStart, OnRubAnimationEnd and OnSwimEnd set or clear it.
		/// </summary>
		private bool m_IsControlLocked;
		private UnityEngine.Transform m_ObjectToLook;
		public bool LockControl
		{
			get
			{
				return this.m_IsControlLocked;
			}
			set
			{
				this.m_IsControlLocked = value;
			}
		}
		public ProgressionManager.SeaAnimal SeaAnimal
		{
			get
			{
				return this.m_SeaAnimal;
			}
			set
			{
				this.m_SeaAnimal = value;
			}
		}
		public UnityEngine.Transform ObjectToLook
		{
			get
			{
				return this.m_ObjectToLook;
			}
			set
			{
				this.m_ObjectToLook = value;
			}
		}
		[UnityEngine.Header("Attributes")]
		public float SwimSpeed = 1f;
		public float RotationSpeed = 1f;
		public float FacingRotationSpeed = 1f;
		[UnityEngine.Tooltip("Time is in seconds")]
		public float m_SwimStandingTime = 1f;
		public float m_Acceleration = 1f;
		public float m_Decceleration = 1f;
		public bool m_IsMoving;
		public bool m_IsMoveStarting;
		public UnityEngine.Vector3 m_LastGoalPosition;
		[UnityEngine.Header("MiniGame Hunt TreasurePos")]
		public UnityEngine.GameObject m_Placement_Link;
		public UnityEngine.Vector3 m_Placement_Offset;
		public Nurture.NurtureCharacter.OnMoveStarted m_OnMoveStart;
		public Nurture.NurtureCharacter.OnMove m_OnMove;
		public Nurture.NurtureCharacter.OnMoveEnded m_OnMoveEnd;
		public Nurture.NurtureCharacter.OnSwimStateEnd m_OnSwimStateEnd;
		public Nurture.NurtureCharacter.OnPoke m_OnPoke;
		public Nurture.NurtureCharacter.OnRub m_OnRub;
		public Nurture.NurtureCharacter.OnEatFinish m_OnEatFinish;
		public Nurture.NurtureCharacter.OnItemEquipped m_OnItemEquipped;
		/// <summary>
		/// Must exist before Awake runs InitSM, which is why it is created in the field
		/// initializer.
		/// </summary>
		public DRAVATRO_StateMachine.StateMachine m_SM = new DRAVATRO_StateMachine.StateMachine();
		/// <summary>
		/// Indexed by the States values; the casts elsewhere assume each slot holds the concrete
		/// state class created in InitSM.
		/// </summary>
		private State[] m_States = new State[8];
		/// <summary>
		/// Euler angles the character must reach before eating starts; compared in WaitForRotation.
		/// </summary>
		private UnityEngine.Vector3 m_FacingCameraAngle = new UnityEngine.Vector3(354f, 180f, 0f);
		/// <summary>
		/// The state machine is built here rather than in Start so it is ready before any other
		/// component's Start or an input event can call SetState.
		/// </summary>
		private void Awake()
		{
			this.InitSM();
		}
		/// <summary>
		/// Every input area routes to the same four handlers, so tapping or dragging the head, tail
		/// or body behaves alike.
		/// </summary>
		private void Start()
		{
			// Detached so the move effect stays where it was triggered instead of following the
			// character; OnDestroy destroys it for that reason.
			this.m_MoveFX.transform.SetParent(null);
			this.m_Input.Tap_Evt += new FingerInput.CallbackEvent(this.OnPokeStart);
			this.m_Input.BeginDrag_Evt += new FingerInput.CallbackEvent(this.OnRubStart);
			this.m_Input.Drag_Evt += new FingerInput.CallbackEvent(this.OnRubExecute);
			this.m_Input.EndDrag_Evt += new FingerInput.CallbackEvent(this.OnRubEnd);
			this.m_InputTail.Tap_Evt += new FingerInput.CallbackEvent(this.OnPokeStart);
			this.m_InputTail.BeginDrag_Evt += new FingerInput.CallbackEvent(this.OnRubStart);
			this.m_InputTail.Drag_Evt += new FingerInput.CallbackEvent(this.OnRubExecute);
			this.m_InputTail.EndDrag_Evt += new FingerInput.CallbackEvent(this.OnRubEnd);
			if (this.m_InputBody != null)
			{
				this.m_InputBody.Tap_Evt += new FingerInput.CallbackEvent(this.OnPokeStart);
				this.m_InputBody.BeginDrag_Evt += new FingerInput.CallbackEvent(this.OnRubStart);
				this.m_InputBody.Drag_Evt += new FingerInput.CallbackEvent(this.OnRubExecute);
				this.m_InputBody.EndDrag_Evt += new FingerInput.CallbackEvent(this.OnRubEnd);
			}
			if (this.m_InputBody2 != null)
			{
				this.m_InputBody2.Tap_Evt += new FingerInput.CallbackEvent(this.OnPokeStart);
				this.m_InputBody2.BeginDrag_Evt += new FingerInput.CallbackEvent(this.OnRubStart);
				this.m_InputBody2.Drag_Evt += new FingerInput.CallbackEvent(this.OnRubExecute);
				this.m_InputBody2.EndDrag_Evt += new FingerInput.CallbackEvent(this.OnRubEnd);
			}
			// Gives the scene camera a reference back to this character; a NurtureCamera must
			// exist in the scene or this line throws.
			UnityEngine.Object.FindObjectOfType<NurtureCamera>().m_Character = this;
			this.m_TrailParent = this.m_TrailFX.transform.parent.gameObject;
			// The trail is detached so its rotation and y and z position no longer follow the
			// character; Update copies only the parent's x each frame.
			this.m_TrailFX.transform.SetParent(null);
			this.m_TrailFX.SetActive(false);
			Singleton<FashionManager>.Instance.EquipCurrentAnimal();
		}
		/// <summary>
		/// Ticks the current state first, then keeps the detached trail unrotated and locked to its
		/// former parent's x while keeping its own y and z.
		/// </summary>
		private void Update()
		{
			this.m_SM.OnUpdate();
			UnityEngine.Vector3 position = this.m_TrailFX.transform.position;
			this.m_TrailFX.transform.rotation = UnityEngine.Quaternion.identity;
			position.x = this.m_TrailParent.transform.position.x;
			this.m_TrailFX.transform.position = position;
		}
		/// <summary>
		/// Unsubscribes the same handlers Start added, then destroys the two effects that were
		/// detached from this object and would otherwise outlive it.
		/// </summary>
		private void OnDestroy()
		{
			this.m_Input.Tap_Evt -= new FingerInput.CallbackEvent(this.OnPokeStart);
			this.m_Input.BeginDrag_Evt -= new FingerInput.CallbackEvent(this.OnRubStart);
			this.m_Input.Drag_Evt -= new FingerInput.CallbackEvent(this.OnRubExecute);
			this.m_Input.EndDrag_Evt -= new FingerInput.CallbackEvent(this.OnRubEnd);
			this.m_InputTail.Tap_Evt -= new FingerInput.CallbackEvent(this.OnPokeStart);
			this.m_InputTail.BeginDrag_Evt -= new FingerInput.CallbackEvent(this.OnRubStart);
			this.m_InputTail.Drag_Evt -= new FingerInput.CallbackEvent(this.OnRubExecute);
			this.m_InputTail.EndDrag_Evt -= new FingerInput.CallbackEvent(this.OnRubEnd);
			if (this.m_InputBody != null)
			{
				this.m_InputBody.Tap_Evt -= new FingerInput.CallbackEvent(this.OnPokeStart);
				this.m_InputBody.BeginDrag_Evt -= new FingerInput.CallbackEvent(this.OnRubStart);
				this.m_InputBody.Drag_Evt -= new FingerInput.CallbackEvent(this.OnRubExecute);
				this.m_InputBody.EndDrag_Evt -= new FingerInput.CallbackEvent(this.OnRubEnd);
			}
			if (this.m_InputBody2 != null)
			{
				this.m_InputBody2.Tap_Evt -= new FingerInput.CallbackEvent(this.OnPokeStart);
				this.m_InputBody2.BeginDrag_Evt -= new FingerInput.CallbackEvent(this.OnRubStart);
				this.m_InputBody2.Drag_Evt -= new FingerInput.CallbackEvent(this.OnRubExecute);
				this.m_InputBody2.EndDrag_Evt -= new FingerInput.CallbackEvent(this.OnRubEnd);
			}
			UnityEngine.Object.Destroy(this.m_MoveFX);
			UnityEngine.Object.Destroy(this.m_TrailFX);
		}
		/// <summary>
		/// Creates one state object per enum value, registers each id, wires its OnEnter, OnUpdate
		/// and OnExit as the LOAD, UPDATE and UNLOAD callbacks, and finally enters IDLE. Every
		/// state must be added before SetState is called.
		/// </summary>
		private void InitSM()
		{
			this.m_States[(int)States.IDLE] = new CharacterIdleState(gameObject);
			this.m_States[(int)States.POKE] = new CharacterPokingState(gameObject);
			this.m_States[(int)States.RUB] = new CharacterRubbingState(gameObject);
			this.m_States[(int)States.FEED] = new CharacterFeedingState(gameObject);
			this.m_States[(int)States.MOVE] = new CharacterMovingState(gameObject);
			this.m_States[(int)States.HAPPY] = new CharacterHappyState(gameObject);
			this.m_States[(int)States.MINIGAME_BALL] = new CharacterMinigameBallState(gameObject);
			this.m_States[(int)States.MINIGAME_HUNT] = new CharacterMinigameHuntState(gameObject);
			this.m_SM.AddState((int)States.IDLE);
			this.m_SM.AddState((int)States.POKE);
			this.m_SM.AddState((int)States.RUB);
			this.m_SM.AddState((int)States.FEED);
			this.m_SM.AddState((int)States.MOVE);
			this.m_SM.AddState((int)States.HAPPY);
			this.m_SM.AddState((int)States.MINIGAME_BALL);
			this.m_SM.AddState((int)States.MINIGAME_HUNT);
			this.m_SM.AddCallback((int)States.IDLE, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.IDLE].OnEnter));
			this.m_SM.AddCallback((int)States.IDLE, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.IDLE].OnUpdate));
			this.m_SM.AddCallback((int)States.IDLE, DRAVATRO_StateMachine.StateMachine.CallbackType.UNLOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.IDLE].OnExit));
			this.m_SM.AddCallback((int)States.POKE, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.POKE].OnEnter));
			this.m_SM.AddCallback((int)States.POKE, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.POKE].OnUpdate));
			this.m_SM.AddCallback((int)States.POKE, DRAVATRO_StateMachine.StateMachine.CallbackType.UNLOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.POKE].OnExit));
			this.m_SM.AddCallback((int)States.RUB, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.RUB].OnEnter));
			this.m_SM.AddCallback((int)States.RUB, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.RUB].OnUpdate));
			this.m_SM.AddCallback((int)States.RUB, DRAVATRO_StateMachine.StateMachine.CallbackType.UNLOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.RUB].OnExit));
			this.m_SM.AddCallback((int)States.MOVE, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.MOVE].OnEnter));
			this.m_SM.AddCallback((int)States.MOVE, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.MOVE].OnUpdate));
			this.m_SM.AddCallback((int)States.MOVE, DRAVATRO_StateMachine.StateMachine.CallbackType.UNLOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.MOVE].OnExit));
			this.m_SM.AddCallback((int)States.FEED, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.FEED].OnEnter));
			this.m_SM.AddCallback((int)States.FEED, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.FEED].OnUpdate));
			this.m_SM.AddCallback((int)States.FEED, DRAVATRO_StateMachine.StateMachine.CallbackType.UNLOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.FEED].OnExit));
			this.m_SM.AddCallback((int)States.HAPPY, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.HAPPY].OnEnter));
			this.m_SM.AddCallback((int)States.HAPPY, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.HAPPY].OnUpdate));
			this.m_SM.AddCallback((int)States.HAPPY, DRAVATRO_StateMachine.StateMachine.CallbackType.UNLOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.HAPPY].OnExit));
			this.m_SM.AddCallback((int)States.MINIGAME_BALL, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.MINIGAME_BALL].OnEnter));
			this.m_SM.AddCallback((int)States.MINIGAME_BALL, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.MINIGAME_BALL].OnUpdate));
			this.m_SM.AddCallback((int)States.MINIGAME_BALL, DRAVATRO_StateMachine.StateMachine.CallbackType.UNLOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.MINIGAME_BALL].OnExit));
			this.m_SM.AddCallback((int)States.MINIGAME_HUNT, DRAVATRO_StateMachine.StateMachine.CallbackType.LOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.MINIGAME_HUNT].OnEnter));
			this.m_SM.AddCallback((int)States.MINIGAME_HUNT, DRAVATRO_StateMachine.StateMachine.CallbackType.UPDATE, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.MINIGAME_HUNT].OnUpdate));
			this.m_SM.AddCallback((int)States.MINIGAME_HUNT, DRAVATRO_StateMachine.StateMachine.CallbackType.UNLOAD, new DRAVATRO_StateMachine.StateMachine.StateMachineCallback(this.m_States[(int)States.MINIGAME_HUNT].OnExit));
			this.m_SM.SetState((int)States.IDLE);
		}
		/// <summary>
		/// No range check: i_State must be a valid States value (0 to 7).
		/// </summary>
		public State GetState(int i_State)
		{
			return this.m_States[i_State];
		}
		/// <summary>
		/// Turns toward ObjectToLook at a frame-rate independent pace; does nothing while it is
		/// null.
		/// </summary>
		public void SmoothFaceCamera()
		{
			if (this.m_ObjectToLook != null)
			{
				// The factor is divided by RotationSpeed because SmoothFace multiplies it back in,
				// leaving a step of FacingRotationSpeed × 60 × deltaTime radians; with
				// FacingRotationSpeed 1 at 60 fps that is 1 radian per frame.
				this.SmoothFace(this.m_ObjectToLook.position, this.FacingRotationSpeed / this.RotationSpeed * 60f * UnityEngine.Time.deltaTime);
			}
		}
		/// <summary>
		/// Rotates the forward vector at most RotationSpeed × factor radians toward the target; the
		/// magnitude delta of 0 keeps forward a unit vector.
		/// </summary>
		public void SmoothFace(UnityEngine.Vector3 positionToLook, float factor = 1f)
		{
			UnityEngine.Vector3 direction = positionToLook - transform.position;
			UnityEngine.Vector3 newDirection = UnityEngine.Vector3.RotateTowards(transform.forward, direction, this.RotationSpeed * factor, 0f);
			transform.rotation = UnityEngine.Quaternion.LookRotation(newDirection);
		}
		/// <summary>
		/// Eases m_CurrentSpeed toward a cap of 0.6 at m_Acceleration units per second; with
		/// m_Acceleration 1 it takes 0.6 seconds from rest.
		/// </summary>
		public void Accelerate()
		{
			this.m_CurrentSpeed = UnityEngine.Mathf.MoveTowards(this.m_CurrentSpeed, 0.6f, this.m_Acceleration * UnityEngine.Time.deltaTime * 1f);
			this.m_Animator.SetFloat("Speed", this.m_CurrentSpeed);
		}
		/// <summary>
		/// Eases m_CurrentSpeed toward 0 five times faster than the m_Decceleration value. While
		/// the animator is in its swimming flag, playback speed is scaled instead of the Speed
		/// parameter.
		/// </summary>
		public void Deccelerate()
		{
			this.m_CurrentSpeed = UnityEngine.Mathf.MoveTowards(this.m_CurrentSpeed, 0f, this.m_Decceleration * UnityEngine.Time.deltaTime * 5f);
			if (!this.m_Animator.GetBool("Swimming"))
			{
				this.m_Animator.SetFloat("Speed", this.m_CurrentSpeed);
			}
			else
			{
				// Twice the speed clamped to 0.3..1: speed 0.6 gives 1, speed 0.1 gives 0.3, so
				// the animation never fully stops.
				this.m_Animator.speed = UnityEngine.Mathf.Clamp(this.m_CurrentSpeed * 2f, 0.3f, 1f);
			}
		}
		/// <summary>
		/// Starts or retargets movement toward i_GoalPosition. Returns early during the tutorial
		/// unless the current action is Nurturing_Move, Nurturing_Stats or TutorialNext, and
		/// returns whenever control is locked.
		/// </summary>
		public void OnMoveStart(UnityEngine.Vector3 i_GoalPosition)
		{
			this.m_Animator.SetBool("Customize", false);
			if (Singleton<TutorialManager>.Instance.InTutorial() && Singleton<TutorialManager>.Instance.m_CurrentAction != TutorialAction.Nurturing_Move && Singleton<TutorialManager>.Instance.m_CurrentAction != TutorialAction.Nurturing_Stats && Singleton<TutorialManager>.Instance.m_CurrentAction != TutorialAction.TutorialNext)
			{
				return;
			}
			if (this.LockControl)
			{
				return;
			}
			// Remembered so OnPokeEnd can resume heading to the same goal after a poke interrupts
			// the move.
			this.m_LastGoalPosition = i_GoalPosition;
			((CharacterMovingState)this.m_States[(int)States.MOVE]).GoalPosition = i_GoalPosition;
			this.m_TrailFX.SetActive(true);
			// Resets playback speed that Deccelerate may have lowered while swimming.
			this.m_Animator.speed = 1f;
			// From rest the turn animation and move sound start; when already in another state the
			// moving state is told to take the new goal via SetPosition.
			if (this.m_SM.CurrentState == (int)States.IDLE)
			{
				this.m_Animator.SetTrigger("Turning");
				// Toggling off then on restarts the trail effect.
				this.m_TrailFX.SetActive(false);
				this.m_TrailFX.SetActive(true);
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_water_move, null);
			}
			else
			{
				((CharacterMovingState)this.m_States[(int)States.MOVE]).SetPosition();
			}
			this.m_IsMoving = true;
			this.m_SM.SetState((int)States.MOVE);
			// Marks the character as moving so short states return to MOVE rather than IDLE.
			this.m_CurrentIdleState = (int)States.MOVE;
		}
		public void OnSwimStarted()
		{
		}
		/// <summary>
		/// Restarts the move effect by toggling it; during the tutorial this happens only when the
		/// current action is Nurturing_Move.
		/// </summary>
		public void OnMoveExecute(UnityEngine.Vector3 i_GoalPosition)
		{
			if (!Singleton<TutorialManager>.Instance.InTutorial() || Singleton<TutorialManager>.Instance.m_CurrentAction == TutorialAction.Nurturing_Move)
			{
				this.m_MoveFX.SetActive(false);
				this.m_MoveFX.SetActive(true);
			}
		}
		/// <summary>
		/// Returns to rest, clears the resume target in m_CurrentIdleState and stops each particle
		/// system under the trail so its particles fade out.
		/// </summary>
		public void OnMoveEnd(UnityEngine.Vector3 i_GoalPosition)
		{
			this.m_SM.SetState((int)States.IDLE);
			this.m_CurrentIdleState = (int)States.IDLE;
			UnityEngine.ParticleSystem[] componentsInChildren = this.m_TrailFX.GetComponentsInChildren<UnityEngine.ParticleSystem>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].Stop();
				Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.Nurturing_Move, 0f);
			}
		}
		/// <summary>
		/// Ignored while the fashion or either minigame window is returned by the window manager,
		/// or during the tutorial unless the action is Nurturing_Poke.
		/// </summary>
		private void OnPokeStart(UnityEngine.EventSystems.PointerEventData i_Data)
		{
			this.m_Animator.SetBool("Customize", false);
			FashionWindow fashionWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FashionWindow) as FashionWindow;
			MinigameBallWindow minigameBallWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MinigameBallWindow) as MinigameBallWindow;
			MinigameHuntWindow minigameHuntWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MinigameHuntWindow) as MinigameHuntWindow;
			if (fashionWindow != null || minigameBallWindow != null || minigameHuntWindow != null || (Singleton<TutorialManager>.Instance.InTutorial() && Singleton<TutorialManager>.Instance.m_CurrentAction != TutorialAction.Nurturing_Poke))
			{
				return;
			}
			if (!this.LockControl)
			{
				((CharacterPokingState)this.m_States[(int)States.POKE]).m_TouchPosition = i_Data.pointerCurrentRaycast.worldPosition;
				this.m_SM.SetState((int)States.POKE);
				// The poke voice plays only when the character is resting, not while it is moving.
				if (this.m_CurrentIdleState == (int)States.IDLE)
				{
					StartCoroutine(this.PlayIdleSound(true));
				}
				if (this.m_OnPoke != null)
				{
					this.m_OnPoke();
				}
			}
		}
		public void OnDrawGizmos()
		{
		}
		/// <summary>
		/// Acts only if still poking. The moving state is told to keep its last direction and is
		/// given the saved goal, so returning to MOVE continues the interrupted move.
		/// </summary>
		public void OnPokeEnd()
		{
			if (this.m_SM.CurrentState == (int)States.POKE)
			{
				((CharacterMovingState)this.m_States[(int)States.MOVE]).m_KeepLastDirection = true;
				((CharacterMovingState)this.m_States[(int)States.MOVE]).GoalPosition = this.m_LastGoalPosition;
				this.m_SM.SetState(this.m_CurrentIdleState);
				Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.Nurturing_Poke, 0f);
			}
		}
		/// <summary>
		/// Only meaningful during the hunt minigame; other states ignore it.
		/// </summary>
		public void OnDiveOut()
		{
			if (this.m_SM.CurrentState == (int)States.MINIGAME_HUNT)
			{
				((CharacterMinigameHuntState)this.m_States[(int)States.MINIGAME_HUNT]).SpawnObject();
			}
		}
		public void OnDiveResultEnd()
		{
			if (this.m_SM.CurrentState == (int)States.MINIGAME_HUNT)
			{
				((CharacterMinigameHuntState)this.m_States[(int)States.MINIGAME_HUNT]).RemoveObject();
			}
		}
		/// <summary>
		/// Reads the direction from the moving state; the value's meaning is defined there.
		/// </summary>
		public float GetDirection()
		{
			return ((CharacterMovingState)this.m_States[(int)States.MOVE]).GetDirection();
		}
		/// <summary>
		/// Same gating as OnPokeStart but for the Nurturing_Rub tutorial action. The tail-sound
		/// timer is reset even when control is locked.
		/// </summary>
		private void OnRubStart(UnityEngine.EventSystems.PointerEventData i_Data)
		{
			FashionWindow fashionWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FashionWindow) as FashionWindow;
			MinigameBallWindow minigameBallWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MinigameBallWindow) as MinigameBallWindow;
			MinigameHuntWindow minigameHuntWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MinigameHuntWindow) as MinigameHuntWindow;
			if (fashionWindow != null || minigameBallWindow != null || minigameHuntWindow != null || (Singleton<TutorialManager>.Instance.InTutorial() && Singleton<TutorialManager>.Instance.m_CurrentAction != TutorialAction.Nurturing_Rub))
			{
				return;
			}
			this.m_TimerTailSound = 0.6f;
			if (!this.LockControl)
			{
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_gratify_animals_prog, null);
				((CharacterRubbingState)this.m_States[(int)States.RUB]).m_TouchPosition = i_Data.pointerCurrentRaycast.worldPosition;
				this.m_SM.SetState((int)States.RUB);
				if (this.m_OnRub != null)
				{
					this.m_OnRub();
				}
				// Movement listeners are told the move has ended, since entering RUB replaces any
				// MOVE state.
				if (this.m_OnMoveEnd != null)
				{
					this.m_OnMoveEnd(this);
				}
			}
		}
		/// <summary>
		/// Runs on every drag event without checking state or lock. The timer only advances on
		/// frames that deliver a drag: the first tail sound follows about 0.6 s of dragging, later
		/// ones roughly every 0.8 s.
		/// </summary>
		private void OnRubExecute(UnityEngine.EventSystems.PointerEventData i_Data)
		{
			((CharacterRubbingState)this.m_States[(int)States.RUB]).m_TouchPosition = i_Data.pointerCurrentRaycast.worldPosition;
			if (this.m_TimerTailSound < 0f)
			{
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_animal_water_tail_move, null);
				this.m_TimerTailSound = 0.8f;
			}
			this.m_TimerTailSound -= UnityEngine.Time.deltaTime;
		}
		/// <summary>
		/// i_Data is not read, which lets OnApplicationFocus call this with null. Speed and the
		/// swimming flag are reset so the rest animation plays at once.
		/// </summary>
		private void OnRubEnd(UnityEngine.EventSystems.PointerEventData i_Data)
		{
			if (this.m_SM.CurrentState == (int)States.RUB)
			{
				Singleton<RenneVan.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.nu_gratify_animals_prog);
				this.m_CurrentSpeed = 0f;
				this.m_Animator.SetFloat("Speed", this.m_CurrentSpeed);
				this.m_Animator.SetBool("Swimming", false);
				this.m_SM.SetState((int)States.IDLE);
			}
		}
		/// <summary>
		/// Unless the happy reaction took over, stops the mermaid gratify loops (other animals have
		/// none here) and releases control.
		/// </summary>
		public void OnRubAnimationEnd()
		{
			if (this.m_SM.CurrentState != (int)States.HAPPY)
			{
				if (ProgressionManager.m_CurrentAnimalType == AnimalType.Mermaid)
				{
					Singleton<RenneVan.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.nu_mermaid_idlegratify);
				}
				if (ProgressionManager.m_CurrentAnimalType == AnimalType.Mermaid2)
				{
					Singleton<RenneVan.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.nu_mermaid2_idlegratify);
				}
				this.LockControl = false;
			}
		}
		/// <summary>
		/// Guarded so repeated calls do not re-enter HAPPY. Mermaids are skipped here because
		/// OnRubAnimStart already plays their sound.
		/// </summary>
		public void OnHappyStart()
		{
			if (this.m_SM.CurrentState == (int)States.HAPPY)
			{
				return;
			}
			this.m_Animator.SetFloat("Speed", 0f);
			this.m_SM.SetState((int)States.HAPPY);
			Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.Nurturing_Rub, 0f);
			if (ProgressionManager.m_CurrentAnimalType != AnimalType.Mermaid && ProgressionManager.m_CurrentAnimalType != AnimalType.Mermaid2)
			{
				StartCoroutine(this.PlayIdleSound(false));
			}
			this.LockControl = false;
		}
		/// <summary>
		/// Returns to rest or movement, whichever m_CurrentIdleState holds.
		/// </summary>
		public void OnHappyEnd()
		{
			if (this.m_SM.CurrentState == (int)States.HAPPY)
			{
				this.m_SM.SetState(this.m_CurrentIdleState);
			}
		}
		/// <summary>
		/// Stops any movement, then waits for the character to face the camera before eating.
		/// </summary>
		public void StartFeed()
		{
			((CharacterMovingState)this.m_States[(int)States.MOVE]).ForceEndMovement();
			StartCoroutine(this.WaitForRotation());
		}
		/// <summary>
		/// Only waits; it does not rotate the character. Vector3.Angle is applied to the
		/// Euler-angle triple treated as a vector, and waiting ends once that is within 0.5 degrees
		/// of m_FacingCameraAngle. Control is locked after each waiting frame, but never if the
		/// first check already passes.
		/// </summary>
		public System.Collections.IEnumerator WaitForRotation()
		{
			while (UnityEngine.Vector3.Angle(transform.rotation.eulerAngles, this.m_FacingCameraAngle) > 0.5f)
			{
				yield return null;
				this.LockControl = true;
			}
			this.LockControl = false;
			this.m_Animator.SetBool("Eating", true);
			yield break;
		}
		/// <summary>
		/// Mermaid sounds start here rather than in OnHappyStart; playback speed is reset in case
		/// swimming lowered it.
		/// </summary>
		public void OnRubAnimStart()
		{
			if (ProgressionManager.m_CurrentAnimalType == AnimalType.Mermaid || ProgressionManager.m_CurrentAnimalType == AnimalType.Mermaid2)
			{
				StartCoroutine(this.PlayIdleSound(false));
			}
			this.m_Animator.speed = 1f;
		}
		/// <summary>
		/// Resets the resume target to IDLE and the speed to 0 even when control is locked; FEED is
		/// entered only when unlocked.
		/// </summary>
		public void OnFeedStart()
		{
			this.m_CurrentIdleState = (int)States.IDLE;
			this.m_CurrentSpeed = 0f;
			if (!this.LockControl)
			{
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_eating_nurtur_section, null);
				this.m_SM.SetState((int)States.FEED);
			}
		}
		public void OnMinigameBallStart()
		{
			if (!this.LockControl)
			{
				this.m_SM.SetState((int)States.MINIGAME_BALL);
			}
		}
		public void OnMinigameHuntStart()
		{
			if (!this.LockControl)
			{
				this.m_SM.SetState((int)States.MINIGAME_HUNT);
			}
		}
		/// <summary>
		/// Leaves either minigame without checking the current state and resets the scene camera.
		/// </summary>
		public void OnMinigameEnd()
		{
			this.m_SM.SetState((int)States.IDLE);
			Singleton<NurtureSystem>.Instance.m_Camera.SetIdleCam();
		}
		/// <summary>
		/// Only completes when still feeding, so the achievement, tutorial step and m_OnEatFinish
		/// fire once per meal.
		/// </summary>
		public void OnFeedEnd()
		{
			if (this.m_SM.CurrentState == (int)States.FEED)
			{
				this.m_SM.SetState(this.m_CurrentIdleState);
				Singleton<AchievementManager>.Instance.SetAchievement(AchievementManager.AchievementType.FeedAnimal, 1);
				Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.Nurturing_Feed, 0f);
				if (this.m_OnEatFinish != null)
				{
					this.m_OnEatFinish();
				}
			}
		}
		/// <summary>
		/// Picks a voice clip for the current animal type; types not listed play nothing.
		/// </summary>
		public void OnMinigameHuntFailVo()
		{
			switch (ProgressionManager.m_CurrentAnimalType)
			{
			case AnimalType.Mermaid:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_mermaid_vo_idle, null);
				break;
			case AnimalType.Mermaid2:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_mermaid2_vo_idle, null);
				break;
			case AnimalType.Dolphin:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_dol_vo_idle4, null);
				break;
			case AnimalType.OrcaWhale:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_orca_idlegratify, null);
				break;
			case AnimalType.Shark:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_shark_idlegratify, null);
				break;
			case AnimalType.Unicorn:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_unicorn_idlegratify, null);
				break;
			}
		}
		/// <summary>
		/// Both mermaid types share one success clip.
		/// </summary>
		public void OnMinigameHuntSuccessVo()
		{
			switch (ProgressionManager.m_CurrentAnimalType)
			{
			case AnimalType.Mermaid:
			case AnimalType.Mermaid2:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_mermaid_hunt_success, null);
				break;
			case AnimalType.Dolphin:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_dol_vo_idle4, null);
				break;
			case AnimalType.OrcaWhale:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_orca_idlegratify, null);
				break;
			case AnimalType.Shark:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_shark_idlegratify, null);
				break;
			case AnimalType.Unicorn:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_unicorn_idlegratify, null);
				break;
			}
		}
		public void OnMinigameBallSuccessVo()
		{
			switch (ProgressionManager.m_CurrentAnimalType)
			{
			case AnimalType.Mermaid:
			case AnimalType.Mermaid2:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_mermaid_balloon_success, null);
				break;
			case AnimalType.Dolphin:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_dol_vo_idle, null);
				break;
			case AnimalType.OrcaWhale:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_orca_vo_idle, null);
				break;
			case AnimalType.Shark:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_shark_vo_idle, null);
				break;
			case AnimalType.Unicorn:
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_unicorn_vo_idle, null);
				break;
			}
		}
		/// <summary>
		/// The zero-second wait defers the sound to a later frame. Uses m_SeaAnimal, which must be
		/// set before this runs, not ProgressionManager's current type. fromPoke picks the idle
		/// voice; otherwise the gratify clip plays (dolphin uses its fourth idle voice).
		/// </summary>
		public System.Collections.IEnumerator PlayIdleSound(bool fromPoke)
		{
			yield return new UnityEngine.WaitForSeconds(0f);
			switch (this.m_SeaAnimal.m_AnimalType)
			{
			case AnimalType.Dolphin:
				if (!fromPoke)
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_dol_vo_idle4, null);
				}
				else
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_dol_vo_idle, null);
				}
				break;
			case AnimalType.Shark:
				if (!fromPoke)
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_shark_idlegratify, null);
				}
				else
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_shark_vo_idle, null);
				}
				break;
			case AnimalType.OrcaWhale:
				if (!fromPoke)
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_orca_idlegratify, null);
				}
				else
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_orca_vo_idle, null);
				}
				break;
			case AnimalType.Mermaid:
				if (!fromPoke)
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_mermaid_idlegratify, null);
				}
				else
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_mermaid_vo_idle, null);
				}
				break;
			case AnimalType.Mermaid2:
				if (!fromPoke)
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_mermaid2_idlegratify, null);
				}
				else
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_mermaid2_vo_idle, null);
				}
				break;
			case AnimalType.Unicorn:
				if (!fromPoke)
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_unicorn_idlegratify, null);
				}
				else
				{
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_unicorn_vo_idle, null);
				}
				break;
			}
			yield break;
		}
		/// <summary>
		/// Acts only while the fashion window is open and idle: sets the customize flag and
		/// restarts the equip effect.
		/// </summary>
		public void OnCustomizeAnimationStart()
		{
			FashionWindow fashionWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FashionWindow) as FashionWindow;
			if (fashionWindow != null && fashionWindow.CurrentState == DaltaZo.Window.WindowState.Idle)
			{
				this.m_Animator.SetBool("Customize", true);
				this.m_EquipFX.SetActive(false);
				this.m_EquipFX.SetActive(true);
			}
		}
		/// <summary>
		/// Clears the customize flag and notifies m_OnItemEquipped listeners.
		/// </summary>
		public void OnCustomizeAnimationEnd()
		{
			this.m_Animator.SetBool("Customize", false);
			if (this.m_OnItemEquipped != null)
			{
				this.m_OnItemEquipped();
			}
		}
		/// <summary>
		/// Spawns an unparented splash at the character's position with unit scale and no rotation;
		/// this method does not destroy it.
		/// </summary>
		public void PlaySplashInFx()
		{
			UnityEngine.Transform splash = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.m_SplashInFX).transform;
			splash.position = transform.position;
			splash.localScale = UnityEngine.Vector3.one;
			splash.rotation = UnityEngine.Quaternion.identity;
			Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_water_in, null);
		}
		/// <summary>
		/// Delegates to the hunt state's own effect.
		/// </summary>
		public void PlayHiddenItemFx()
		{
			((CharacterMinigameHuntState)this.m_States[(int)States.MINIGAME_HUNT]).PlayHiddenItemFx();
		}
		public void PlaySplashOutFx()
		{
			UnityEngine.Transform splash = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.m_SplashOutFX).transform;
			splash.position = transform.position;
			splash.localScale = UnityEngine.Vector3.one;
			splash.rotation = UnityEngine.Quaternion.identity;
			Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_water_out, null);
		}
		/// <summary>
		/// Releases control after a swim except during a minigame, where the minigame state keeps
		/// it locked.
		/// </summary>
		public void OnSwimEnd()
		{
			if (this.m_SM.CurrentState != (int)States.MINIGAME_HUNT && this.m_SM.CurrentState != (int)States.MINIGAME_BALL)
			{
				this.LockControl = false;
			}
		}
		/// <summary>
		/// Losing focus mid-rub ends the rub, since the drag-end event may not arrive.
		/// </summary>
		public void OnApplicationFocus(bool i_Focus)
		{
			if (!i_Focus && this.m_SM.CurrentState == (int)States.RUB)
			{
				this.OnRubEnd(null);
			}
		}
	}
}
