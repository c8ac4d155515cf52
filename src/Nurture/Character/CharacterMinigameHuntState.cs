/*
 * Runs the hunt minigame with two nested state machines. The outer machine goes from treasure
 * selection and free roaming to swimming to a dive spot, diving, showing the retrieved object, and
 * then a fail or success ending. The inner idle/move machine advances only while an outer update
 * calls it. OnEnter replaces the nurture window with the hunt window, locks control and starts at
 * SelectTreasure. OnExit restores the window and camera input and clears any carried object.
 * Outside callers steer it through OnStartMove, OnEndMove, OnSetState and OnDiveAtPosition, while
 * the goal position and current speed are shared with the character component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO_StateMachine;
using DaltaZo;
using RenneVan;

namespace Nurture
{
	/// <summary>
	/// Because the class declares its own nested enum named State, the base type is qualified with
	/// global:: to name it.
	/// </summary>
	public class CharacterMinigameHuntState : global::State
	{
		/// <summary>
		/// Outer phases, cast to int as the keys under which each state and its callbacks are
		/// registered in m_SM.
		/// </summary>
		public enum State
		{
			SelectTreasure,
			Freeroam,
			GoToDivePos,
			Dive,
			ShowObject,
			Fail,
			Success
		}

		/// <summary>
		/// Inner movement states; these are ticked only through Freeroam and GoToDivePos.
		/// </summary>
		public enum StateFreeroam
		{
			Idle, Move
		}

		// -- working variables
		private StateMachine m_SM 						= new StateMachine();
		/// <summary>
		/// This machine has no update of its own and only advances when OnFreeroamUpdate or
		/// OnGoToDivePosUpdate calls its OnUpdate.
		/// </summary>
		private StateMachine m_SM_Freeroam 				= new StateMachine();
		private NurtureCharacter m_Character;
		private MinigameHuntWindow m_MinigameWindow;

		/// <summary>
		/// Point OnMoveUpdate swims toward; SetPosition pushes it 3.2 units further along x in the
		/// direction of travel.
		/// </summary>
		private Vector3 m_GoalPosition;
		/// <summary>
		/// Smoothed turn value fed to DirectionAnimY, kept between updates so it eases instead of
		/// jumping.
		/// </summary>
		private float m_CurrentDir;

		private bool m_ForcedEndMovement;

		// -- state / delegates variables
		private Vector3 m_DivePosition;
		private GameObject m_RetreiveObject_Original;
		private GameObject m_RetreiveObject;
		/// <summary>
		/// Counts down while swimming; a sharp-turn splash plays only once it drops below zero, and
		/// it then resets to 0.5 seconds.
		/// </summary>
		private float m_WantedSoundCooldown = 0.5f;
		private Vector3 m_ObjectOffset;
		private Vector3 m_ObjectRotation;
		private float m_ObjectScale = 0.15f;
		private MinigameTreasure m_Treasure;
		/// <summary>
		/// Layer index assigned to the spawned copy in SpawnObject.
		/// </summary>
		private int m_SEA_ANIMAL_LAYER = 14;

		/// <summary>
		/// Chooses the DiveWin or DiveFail animator flag, is passed to the window when the treasure
		/// is picked, and decides whether ShowObject ends in Success or Fail.
		/// </summary>
		private bool m_DiveSuccess;
		private bool m_ObjectSpawn;

		private float m_DiveTime_Done;
		/// <summary>
		/// Only used as the delay in ResetToZeroDirection.
		/// </summary>
		private float m_DiveTime_ToDo = 2.5f;

		/// <summary>
		/// Destroyed and cleared in OnExit if still present.
		/// </summary>
		private GameObject m_MouthTreasure;

		private float m_MinigameMoveLock;

		private float m_ShowObjectTime_Done;
		/// <summary>
		/// The object is removed at 3 seconds, and the state leaves at this 4 second mark.
		/// </summary>
		private float m_ShowObjectTime_ToDo = 4.0f;

		private float m_FailTime_Done;
		private float m_FailTime_ToDo = 0.5f;

		private bool m_FailReport = false;

		private float m_WinTime_Done;
		private float m_WinTime_ToDo = 0.5f;

		private bool m_WinReport = false;
		/// <summary>
		/// Destroyed once more than 2 seconds have passed in Fail or Success.
		/// </summary>
		private GameObject m_ObjDestroyFx;

		/* -------------------------------------------------------------------------------------------------------- */
		public CharacterMinigameHuntState(GameObject i_Owner) : base(i_Owner) 
		{
			// Requires a NurtureCharacter on the owner. Only LOAD and UPDATE callbacks are
			// registered, so no state has exit logic; cleanup happens in the next state's enter or
			// in OnExit.
			m_Character = Owner.GetComponent<NurtureCharacter>();
			m_SM.AddState((int)State.SelectTreasure);
			m_SM.AddState((int)State.Freeroam);
			m_SM.AddState((int)State.GoToDivePos);
			m_SM.AddState((int)State.Dive);
			m_SM.AddState((int)State.ShowObject);
			m_SM.AddState((int)State.Fail);
			m_SM.AddState((int)State.Success);


			m_SM.AddCallback((int)State.SelectTreasure, StateMachine.CallbackType.LOAD, OnSelectTreasureEnter);
			m_SM.AddCallback((int)State.SelectTreasure, StateMachine.CallbackType.UPDATE, OnSelectTreasureUpdate);

			m_SM.AddCallback((int)State.Freeroam, StateMachine.CallbackType.LOAD, OnFreeroamEnter);
			m_SM.AddCallback((int)State.Freeroam, StateMachine.CallbackType.UPDATE, OnFreeroamUpdate);

			m_SM.AddCallback((int)State.GoToDivePos, StateMachine.CallbackType.LOAD, OnGoToDivePosEnter);
			m_SM.AddCallback((int)State.GoToDivePos, StateMachine.CallbackType.UPDATE, OnGoToDivePosUpdate);

			m_SM.AddCallback((int)State.ShowObject, StateMachine.CallbackType.LOAD, OnShowObjectEnter);
			m_SM.AddCallback((int)State.ShowObject, StateMachine.CallbackType.UPDATE, OnShowObjectUpdate);

			m_SM.AddCallback((int)State.Dive, StateMachine.CallbackType.LOAD, OnDiveEnter);
			m_SM.AddCallback((int)State.Dive, StateMachine.CallbackType.UPDATE, OnDiveUpdate);

			m_SM.AddCallback((int)State.Fail, StateMachine.CallbackType.LOAD, OnFailEnter);
			m_SM.AddCallback((int)State.Fail, StateMachine.CallbackType.UPDATE, OnFailUpdate);

			m_SM.AddCallback((int)State.Success, StateMachine.CallbackType.LOAD, OnSuccessEnter);
			m_SM.AddCallback((int)State.Success, StateMachine.CallbackType.UPDATE, OnSuccessUpdate);

			m_SM_Freeroam.AddState((int)StateFreeroam.Idle);
			m_SM_Freeroam.AddState((int)StateFreeroam.Move);

			m_SM_Freeroam.AddCallback((int)StateFreeroam.Idle, StateMachine.CallbackType.LOAD, OnIdleEnter);
			m_SM_Freeroam.AddCallback((int)StateFreeroam.Idle, StateMachine.CallbackType.UPDATE, OnIdleUpdate);

			m_SM_Freeroam.AddCallback((int)StateFreeroam.Move, StateMachine.CallbackType.LOAD, OnMoveEnter);
			m_SM_Freeroam.AddCallback((int)StateFreeroam.Move, StateMachine.CallbackType.UPDATE, OnMoveUpdate);
		}

		public NurtureCharacter Character
		{
			get { return m_Character; }
		}

		/// <summary>
		/// Outer state as an int; cast State values to int to compare against it.
		/// </summary>
		public int CurrentState
		{
			get { return m_SM.CurrentState; }
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnEnter()
		{
			base.OnEnter();

			// Locked for the whole minigame and released only in OnExit.
			m_Character.LockControl = true;

			WindowManager.Instance.RemoveWindow(WindowID.ID.NurtureWindow);
			WindowManager.Instance.AddWindow(WindowID.ID.MinigameHuntWindow);
			// Cached because RemoveObject and OnShowObjectUpdate use it for the exit effect and
			// the pick callback.
			m_MinigameWindow = WindowManager.Instance.GetWindow(WindowID.ID.MinigameHuntWindow) as MinigameHuntWindow;

			m_SM.SetState((int)State.SelectTreasure);
			m_SM_Freeroam.SetState((int)StateFreeroam.Idle);

			m_Character.m_Animator.speed = 1.0f;
			NurtureSystem.Instance.m_Controller.SetCameraInputState(NurtureController.State.Minigame_Hunt);

			// Stops any leftover swim: direction floats are zeroed, a moving character gets speed
			// 0 and the OUT trigger, and the Speed float is cleared 0.2 seconds later.
			m_Character.m_Animator.SetFloat("DirectionAnimY", 0.0f);
			m_Character.m_Animator.SetFloat("Direction", 0.0f);
			if(m_Character.m_CurrentSpeed > 0.0f)
			{
				m_Character.m_CurrentSpeed = 0.0f;
				m_Character.m_Animator.SetTrigger("OUT");
			}
			m_Character.StartCoroutine(ResetToZeroDelay());
			m_Character.m_Animator.SetBool("Swimming", false);

			// Goal starts at the current spot, so a Move update before the first OnStartMove does
			// not swim anywhere.
			m_GoalPosition = m_Character.transform.position;

			NurtureSystem.Instance.m_Camera.SetIdleCam();
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnUpdate()
		{
			base.OnUpdate();
			m_SM.OnUpdate();

		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnExit()
		{
			base.OnExit();

			// The bubble loop is stopped only if it is still playing.
			if(AudioManager.Instance.IsPlaying(AudioID_Global.mg_hunt_surfacebubble_loop))
			{
				AudioManager.Instance.Stop(AudioID_Global.mg_hunt_surfacebubble_loop);
			}

			WindowManager.Instance.AddWindow(WindowID.ID.NurtureWindow);
			WindowManager.Instance.RemoveWindow(WindowID.ID.MinigameHuntWindow);
			NurtureSystem.Instance.m_Controller.SetCameraInputState(NurtureController.State.Nurturing);
			NurtureSystem.Instance.m_Controller.m_IsMoving = false;


			// Only these two states can leave the character mid-swim, so the swim animation is
			// reset only for them.
			if(((State)m_SM.CurrentState == State.Freeroam) || ((State)m_SM.CurrentState == State.GoToDivePos))
			{
				m_Character.m_Animator.SetFloat("DirectionAnimY", 0.0f);
				m_Character.m_Animator.SetFloat("Direction", 0.0f);
				if(m_Character.m_CurrentSpeed > 0.0f)
				{
					m_Character.m_CurrentSpeed = 0.0f;
					m_Character.m_Animator.SetTrigger("OUT");
				}
				m_Character.StartCoroutine(ResetToZeroDelay());
				m_Character.m_Animator.SetBool("Swimming", false);
			}

			m_Character.LockControl = false;

			if(m_MouthTreasure != null)
			{
				Object.Destroy(m_MouthTreasure);
				m_MouthTreasure = null;
			}

			// Dive flags are cleared so the next minigame starts neutral; RemoveObject also spawns
			// the exit effect if an object is still held.
			m_Character.m_Animator.SetBool("DiveWin", false);
			m_Character.m_Animator.SetBool("DiveFail", false);
			RemoveObject();
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public void OnStartMove(Vector3 i_GoalPosition)
		{
			m_GoalPosition = i_GoalPosition;
			// Example: character at x=0 and goal at x=10 gives GetDirection 1, so the goal becomes
			// x=13.2.
			SetPosition();

			// Turning and the move sound play only when starting from idle, so retargeting
			// mid-swim does not replay them.
			if((StateFreeroam)m_SM_Freeroam.CurrentState == StateFreeroam.Idle)
			{
				m_Character.m_TrailFX.SetActive(false);
				m_Character.m_Animator.SetTrigger("Turning");
				AudioManager.Instance.Play(AudioID_Global.nu_water_move);
			}
			m_SM_Freeroam.SetState((int)StateFreeroam.Move);
			// Setting the trail inactive when idle and then active restarts it; while already
			// moving it simply stays on.
			m_Character.m_TrailFX.SetActive(true);
			m_Character.m_Animator.speed = 1.0f;
		}

		public void OnEndMove(Vector3 i_GoalPosition)
		{
			m_SM_Freeroam.SetState((int)StateFreeroam.Idle);
		}

		public void OnSetState(State _state)
		{
			m_SM.SetState((int)_state);
		}

		/// <summary>
		/// The win or fail animator flag is set before moving. GoToDivePos then calls OnStartMove
		/// with the dive position, and m_RetreiveObject_Original and m_Treasure must be set here
		/// before SpawnObject or PlayHiddenItemFx run.
		/// </summary>
		public void OnDiveAtPosition(Vector3 _target, bool _success, GameObject _itemOriginal, Vector3 _Orientation, MinigameTreasure _treasure)
		{
			m_DivePosition  = _target;
			m_DiveSuccess = _success;
			m_Treasure = _treasure;
			if(m_DiveSuccess == false)
			{
				m_Character.m_Animator.SetBool("DiveFail", true);
			}
			else
			{
				m_Character.m_Animator.SetBool("DiveWin", true);
			}

			m_RetreiveObject_Original = _itemOriginal;
			m_ObjectRotation = _Orientation;
			m_SM.SetState((int)State.GoToDivePos);

		}

		/// <summary>
		/// Clones the stored original under the placement link with unit local scale and the
		/// orientation given to OnDiveAtPosition. It then switches to ShowObject, halts the swim
		/// animation and turns toward ObjectToLook.
		/// </summary>
		public void SpawnObject()
		{
			m_ObjectSpawn = true;
			m_RetreiveObject = Object.Instantiate(m_RetreiveObject_Original);
			m_RetreiveObject.transform.SetParent(m_Character.m_Placement_Link.transform);
			m_RetreiveObject.transform.localPosition = m_Character.m_Placement_Offset;
			m_RetreiveObject.transform.localScale = Vector3.one;
			m_RetreiveObject.transform.localEulerAngles = m_ObjectRotation;
			m_RetreiveObject.layer = m_SEA_ANIMAL_LAYER;
			m_RetreiveObject.SetActive(true);


			m_SM.SetState((int)State.ShowObject);

			m_Character.m_Animator.SetFloat("Direction", 0);
			m_Character.m_Animator.SetBool("Swimming", false);
			m_Character.m_CurrentSpeed = 0.0f;
			m_Character.m_Animator.SetFloat("Speed", 0.0f);

			m_Character.SmoothFace(m_Character.ObjectToLook.position, 180);
		}

		/// <summary>
		/// Safe to call with nothing spawned. The exit effect is placed at the object's position
		/// moved 2 units down z, and the reference is always cleared afterwards.
		/// </summary>
		public void RemoveObject()
		{
			if(m_RetreiveObject != null)
			{
				var fx = Object.Instantiate(m_MinigameWindow.m_FxTreasure_Out);
				var pos = m_RetreiveObject.transform.position;
				pos.z -= 2;
				fx.transform.position = pos;
				fx.transform.localEulerAngles = Vector3.zero;

				Object.Destroy(m_RetreiveObject);
			}
			m_RetreiveObject = null;
			m_ObjectSpawn=false;
		}

		public void PlayHiddenItemFx()
		{
			// Needs m_Treasure from an earlier OnDiveAtPosition.
			m_Treasure.DiveAnimator();
		}

		/* STATE SELECT TREASURE @@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ */
		private void OnSelectTreasureEnter()
		{
			m_SM_Freeroam.SetState((int)StateFreeroam.Idle);
		}
		/* ------------------------------------------------------------------------------------------------------ */
		private void OnSelectTreasureUpdate()
		{
			// Inner machine is idle here and not ticked, so only facing the camera runs.
			m_Character.SmoothFaceCamera();
		}

		/* STATE FREEROAM @@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ */
		private void OnFreeroamEnter()
		{
			// Clears the flags left from the last dive so roaming animations are not overridden.
			m_Character.m_Animator.SetBool("DiveWin", false);
			m_Character.m_Animator.SetBool("DiveFail", false);
			m_Character.m_Animator.SetBool("ObjectPresented", false);
		}

		/* ------------------------------------------------------------------------------------------------------ */
		private void OnFreeroamUpdate()
		{
			m_SM_Freeroam.OnUpdate();
		}

		/* STATE GO TO DIVE POS @@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ */
		private void OnGoToDivePosEnter()
		{
			OnStartMove(m_DivePosition);
		}

		/* ------------------------------------------------------------------------------------------------------ */
		private void OnGoToDivePosUpdate()
		{

			// Arrival radius of 4 matches OnMoveUpdate's stop distance, so the dive starts before
			// the inner Move update would begin slowing down.
			if(Vector3.Distance(m_GoalPosition, m_Character.transform.position) < 4)
			{
				// Cleared because the inner Move update will not run again to close out this swim.
				bSwim = false;
				m_SM.SetState((int)State.Dive);
				m_Character.m_Animator.SetFloat("Direction", 0.0f);
			}
			else
			{
					m_SM_Freeroam.OnUpdate();
			}

		}


		/* DIVE STATE @@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ */
		private void OnDiveEnter()
		{
			m_DiveTime_Done = 0;
			m_ObjectSpawn = false;

			// Going idle runs OnIdleEnter, which clears bSwim and the Direction float.
			m_SM_Freeroam.SetState((int)StateFreeroam.Idle);

			// Movement lock on the controller; ShowObject, Fail and Success each overwrite it with
			// their own duration.
			NurtureSystem.Instance.m_Controller.m_MinigameMoveLock = 5.0f;

			m_Character.m_Animator.speed = 1.0f;
			m_Character.m_TrailFX.SetActive(false);
			m_Character.m_Animator.SetTrigger("Dive");
			m_Character.m_Animator.SetFloat("DirectionAnimY", 0.0f);
			m_Character.m_Animator.SetBool("Swimming", false);
			m_Character.m_CurrentSpeed = 0.0f;
		}

		/*  ------------------------------------------------------------------------------------------------------ */
		private void OnDiveUpdate()
		{
			m_Character.SmoothFaceCamera();
		}

		/* STATE SHOW OBJECT @@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ */
		private void OnShowObjectEnter()
		{
			NurtureSystem.Instance.m_Controller.m_MinigameMoveLock = 1.5f;
			m_ShowObjectTime_Done = 0.0f;

		}


		/* ----------------------------------------------------------------------------------------------------- */
		private void OnShowObjectUpdate()
		{
			m_ShowObjectTime_Done += Time.deltaTime;

			// The null check makes the pick report and removal happen once, on the first frame
			// past 3 seconds.
			if(m_RetreiveObject != null && m_ShowObjectTime_Done > 3.0f)
			{
				m_MinigameWindow.OnPickTreasure(m_DiveSuccess);
				RemoveObject();
			}

			// Example: with m_DiveSuccess false, the first frame past 4 seconds sets
			// ObjectPresented and enters Fail.
			if(m_ShowObjectTime_Done > m_ShowObjectTime_ToDo)
			{

				m_Character.m_Animator.SetBool("ObjectPresented", true);
				if(m_DiveSuccess)
				{
					m_SM.SetState((int)State.Success);
				}
				else
				{
					m_SM.SetState((int)State.Fail);
				}
			}

		}

		/* STATE FAIL @@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ */
		private void OnFailEnter()
		{
		NurtureSystem.Instance.m_Controller.m_MinigameMoveLock = 2.5f;
			m_FailTime_Done = 0.0f;
			m_FailReport = false;
		}
		/* ------------------------------------------------------------------------------------------------------ */
		private void OnFailUpdate()
		{
			m_FailTime_Done += Time.deltaTime;

			// Neither Fail nor Success changes the outer state itself; they only destroy the
			// effect after 2 seconds.
			if( m_FailTime_Done > 2.0f ) 
			{
				if (m_ObjDestroyFx != null)
				{
					Object.Destroy(m_ObjDestroyFx);
					m_ObjDestroyFx=null;					
				}
			}
		}

		/* STATE SUCCESS @@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ */
		private void OnSuccessEnter()
		{
			NurtureSystem.Instance.m_Controller.m_MinigameMoveLock = 3.5f;
			m_WinTime_Done = 0.0f;
			m_WinReport = false;

			// Both mermaid types get a longer lock of 5.5 seconds instead of 3.5.
			if(ProgressionManager.m_CurrentAnimalType == AnimalType.Mermaid || ProgressionManager.m_CurrentAnimalType == AnimalType.Mermaid2)
			{
				NurtureSystem.Instance.m_Controller.m_MinigameMoveLock = 5.5f;
			}

		}
		/* ------------------------------------------------------------------------------------------------------ */
		private void OnSuccessUpdate()
		{
			m_WinTime_Done += Time.deltaTime;

			if( m_WinTime_Done > 2.0f ) 
			{
				if (m_ObjDestroyFx != null)
				{
					Object.Destroy(m_ObjDestroyFx);
					m_ObjDestroyFx=null;					
				}
			}
		}


		/*  FREEROAM @@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@ */

		private void OnIdleEnter()
		{
			bSwim = false;
			m_Character.m_Animator.SetFloat("Direction", 0.0f);
			m_Character.m_Animator.speed = 1.0f;
		}

		private void OnIdleUpdate()
		{
			m_Character.SmoothFaceCamera();
		}

		private void OnMoveEnter()
		{
			// Notifies the character's move-start listeners whenever the inner machine enters
			// Move.
			m_Character.m_OnMoveStart(m_Character);
		}


		private bool bSwim;

		private void OnMoveUpdate()
		{
			// Vector to the goal, used both to rotate toward it and to measure the turn angle.
			Vector3 direction = m_GoalPosition - Owner.transform.position;
			UpdateDirection();
			
			// Outside 4 units: turn and accelerate. Inside: decelerate and finish once speed
			// reaches exactly zero.
			if(Vector3.Distance(m_GoalPosition, m_Character.transform.position) > 4.0f)
			{
				bSwim = true;
				m_Character.m_Animator.SetBool("Swimming", true);
				var singleStep = m_Character.RotationSpeed;
				// RotateTowards turns the forward vector by at most RotationSpeed radians per
				// second toward the goal.
				Vector3 newDirection = Vector3.RotateTowards(Owner.transform.forward, direction, singleStep * Time.deltaTime, 0.0f);
				Owner.transform.rotation = Quaternion.LookRotation(newDirection);
				
				m_Character.Accelerate();
				// Turn angle scaled so 90° is 1, with its sign set by travel direction. Example:
				// facing away (180°) while heading right gives -2, which exceeds 1.92 and plays
				// the splash if the cooldown is below zero.
				float dir = ((Vector3.Angle(Owner.transform.forward, direction))/ 90.0f) * Mathf.Sign(GetDirection()) * -1;
				
				if(Mathf.Abs(dir) > 1.92f && m_WantedSoundCooldown < 0)
				{
					AudioManager.Instance.Play(AudioID_Global.nu_water_move);
					m_WantedSoundCooldown = 0.5f;
				}
				
				m_WantedSoundCooldown -= Time.deltaTime;
				m_CurrentDir = Mathf.Lerp(m_CurrentDir, dir, Time.deltaTime * 7.0f);
				
				// Keeps the eased value from overshooting the target magnitude; the animator still
				// receives it clamped to [-1, 1].
				if(Mathf.Abs(m_CurrentDir) > Mathf.Abs(dir))
				{
					m_CurrentDir = dir;
				}
				
				m_Character.m_Animator.SetFloat("DirectionAnimY", Mathf.Clamp(m_CurrentDir, -1, 1));
				
			}
			else
			{
				
				m_Character.Deccelerate();


				if(m_Character.m_CurrentSpeed == 0)
				{
					m_Character.m_CurrentSpeed = 0.0f;
					if(m_Character.m_OnMoveEnd!=null)
						m_Character.m_OnMoveEnd(m_Character);

					// OUT fires only if this swim actually moved and the outer state is Freeroam;
					// GoToDivePos arrivals are handled by the dive instead.
					if(bSwim && m_SM.CurrentState == (int)State.Freeroam)
					{
						m_Character.m_Animator.SetTrigger("OUT");
					}
					bSwim = false;
					m_Character.m_Animator.SetBool("Swimming", false);
					m_Character.m_Animator.speed = 1.0f;
					m_Character.StartCoroutine(ResetToZeroDelay());
					// Returns the inner machine to Idle, which stops this update from running.
					OnEndMove(m_GoalPosition);

				}
			}
			
			// MoveTowards never overshoots the goal, so the distance closes to zero as speed
			// decays.
			float moveSpeed = m_Character.SwimSpeed * m_Character.m_CurrentSpeed * 2.0f;
			Owner.transform.position = Vector3.MoveTowards(Owner.transform.position, m_GoalPosition, moveSpeed * Time.deltaTime );

			if(m_Character.m_OnMove!=null)
				m_Character.m_OnMove(m_Character);


		}


		public void SetPosition()
		{
			// Pushes the goal 3.2 units further along x in the direction GetDirection reports.
			m_GoalPosition = new Vector3(m_GoalPosition.x + GetDirection() * 3.2f, m_GoalPosition.y, m_GoalPosition.z);
		}

		public float GetDirection()
		{
			float direction = -1;
			// Example: goal x=10 and character x=10.05 gives 10.1 > 10.05, so the result is 1
			// (right); otherwise it is -1.
			if(m_GoalPosition.x * 1.01f > m_Character.transform.position.x)
				direction = 1;
			return direction;
		}

		/* ---------------------------------------------------------------------------------------------------------*/
		private void UpdateDirection()
		{
			float direction = GetDirection();
			
			float currentDir = m_Character.m_Animator.GetFloat("Direction");
			
			// Moves the Direction float toward ±1 by at most SwimSpeed × deltaTime per frame.
			direction = Mathf.MoveTowards(currentDir, direction, m_Character.SwimSpeed * Time.deltaTime);
			
			m_Character.m_Animator.SetFloat("Direction", direction);
		}

		/* ---------------------------------------------------------------------------------------------------------*/
		public IEnumerator ResetToZeroDelay()
		{
			// Zeroes the Speed float 0.2 seconds after it is started.
			yield return new WaitForSeconds(0.2f);
			m_Character.m_Animator.SetFloat("Speed", 0);
			
		}
		/* ---------------------------------------------------------------------------------------------------------*/
		public IEnumerator ResetToZeroDirection()
		{
			// After m_DiveTime_ToDo (2.5 seconds), it clears direction, swim and speed on both the
			// animator and the character.
			yield return new WaitForSeconds(m_DiveTime_ToDo);
			m_Character.m_Animator.SetFloat("Direction", 0);
			m_Character.m_Animator.SetBool("Swimming", false);
			m_Character.m_CurrentSpeed = 0.0f;
			m_Character.m_Animator.SetFloat("Speed", 0.0f);
		}
	}
}
