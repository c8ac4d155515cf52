/*
 * Swims the character toward GoalPosition while it is in the move state. OnEnter shifts the goal
 * sideways, locks control, notifies move-start listeners and restarts the swim sound. Each
 * OnUpdate turns and accelerates the character while it is more than 4 units away, and decelerates
 * inside that radius or after ForceEndMovement. Once stopped, it fires end callbacks and reports
 * the goal to the character. Nearing either horizontal edge of the camera's range forces the end,
 * and OnExit unlocks control and stops the swim sound half a second later unless the character is
 * moving again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO_StateMachine;
using DaltaZo;
using RenneVan;

namespace Nurture
{
    public class CharacterMovingState : State
	{
		// -- working variables
		private NurtureCharacter m_Character;

		/// <summary>
		/// One-shot: when true, the next SetPosition reuses the direction cached by the last
		/// GetDirection call, and it is then reset to false.
		/// </summary>
		public bool m_KeepLastDirection;

		private float m_CurrentDir;

		// -- state / delegates variables
		private Vector3 m_GoalPosition = Vector3.zero;
		public MoveType m_Type = MoveType.Manual;
		public enum MoveType{Auto, Manual};

		/// <summary>
		/// Written by every GetDirection call; locals in OnUpdate and UpdateDirection share this
		/// name and shadow it.
		/// </summary>
		private float direction;
		public float m_WantedSoundCooldown = 0.5f;

		private bool m_ForcedEndMovement;

		/* -------------------------------------------------------------------------------------------------------- */
		public CharacterMovingState(GameObject i_Owner) : base(i_Owner) 
		{
			m_Character = Owner.GetComponent<NurtureCharacter>();
		}

		public Vector3 GoalPosition
		{
			get { return m_GoalPosition; }
			set { m_GoalPosition = value; }
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnEnter()
		{
			base.OnEnter();

			
			m_ForcedEndMovement = false;
			m_Character.m_Animator.speed = 1.0f;

			// Goal is shifted before the first update, using the goal set through GoalPosition by
			// the caller.
			SetPosition();
			m_Character.LockControl = true;

			if(m_Character.m_OnMoveStart != null)
				m_Character.m_OnMoveStart(m_Character);

			UpdateDirection();

			AudioManager.Instance.Stop(AudioID_Global.nu_animal_swim);
			AudioManager.Instance.Play(AudioID_Global.nu_animal_swim);
		}

		public void SetPosition()
		{
			if(!m_KeepLastDirection)
				GoalPosition = new Vector3(GoalPosition.x + GetDirection() * 3.2f, GoalPosition.y, GoalPosition.z);
			else
				GoalPosition = new Vector3(GoalPosition.x + direction * 3.2f, GoalPosition.y, GoalPosition.z);

			m_KeepLastDirection = false;
		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnUpdate()
		{
			base.OnUpdate();

			Vector3 direction = GoalPosition - Owner.transform.position;
			UpdateDirection();

			// Either arriving within 4 units or a forced end switches to deceleration.
			if(Vector3.Distance(GoalPosition, m_Character.transform.position) > 4.0f && m_ForcedEndMovement == false)
			{
				m_Character.m_Animator.SetBool("Swimming", true);

				var singleStep = m_Character.RotationSpeed;
				Vector3 newDirection = Vector3.RotateTowards(Owner.transform.forward, direction, singleStep * Time.deltaTime, 0.0f);
				Owner.transform.rotation = Quaternion.LookRotation(newDirection);
				
				m_Character.Accelerate();

				float dir = ((Vector3.Angle(Owner.transform.forward, direction))/ 90.0f) * Mathf.Sign(GetDirection()) * -1;

				if(Mathf.Abs(dir) > 1.92f && m_WantedSoundCooldown < 0)
				{
					AudioManager.Instance.Play(AudioID_Global.nu_water_move);
					m_WantedSoundCooldown = 0.5f;
				}

				m_WantedSoundCooldown -= Time.deltaTime;
				m_CurrentDir = Mathf.Lerp(m_CurrentDir, dir, Time.deltaTime * 7.0f);

				if(Mathf.Abs(m_CurrentDir) > Mathf.Abs(dir))
				{
					m_CurrentDir = dir;
				}

				m_Character.m_Animator.SetFloat("DirectionAnimY", Mathf.Clamp(m_CurrentDir, -1, 1));

				// Control stays locked while dir is positive and is released otherwise; with the
				// sign flip, that happens when heading left (GetDirection -1) and not yet aligned.
				if(dir > 0)
				{
					m_Character.LockControl = true;
				}
				else
				{
					m_Character.LockControl = false;
				}
			}
			else
			{
				m_Character.Deccelerate();
				
				// A forced end finishes at once without waiting for the speed to reach zero.
				if(m_Character.m_CurrentSpeed == 0 || m_ForcedEndMovement == true)
				{
					if(m_Character.m_OnMoveEnd!=null)
						m_Character.m_OnMoveEnd(m_Character);

					m_Character.m_Animator.SetTrigger("OUT");
					m_Character.m_Animator.SetBool("Swimming", false);
					m_Character.m_Animator.speed = 1.0f;
					m_Character.StartCoroutine(ResetToZeroDelay());
					m_Character.OnMoveEnd(GoalPosition);
				
				}
			}
			float moveSpeed = m_Character.SwimSpeed * m_Character.m_CurrentSpeed * 2.0f;
			Owner.transform.position = Vector3.MoveTowards(Owner.transform.position, GoalPosition, moveSpeed * Time.deltaTime );

			if(m_Character.m_OnMove!=null)
				m_Character.m_OnMove(m_Character);

			// The limits are the camera's StartPosition plus or minus m_MaxOffset on x; coming
			// within 4 units of the limit in the direction of travel forces the end.
			if(GetDirection() == -1)
			{
				if(Vector3.Distance(m_Character.transform.position,
				                    NurtureSystem.Instance.m_Camera.StartPosition - NurtureSystem.Instance.m_Camera.m_MaxOffset * Vector3.right) < 4)
				{
					ForceEndMovement();
				}
			}
			else
			{
				if(Vector3.Distance(m_Character.transform.position,
				                    NurtureSystem.Instance.m_Camera.StartPosition + NurtureSystem.Instance.m_Camera.m_MaxOffset * Vector3.right) < 4)
				{
					ForceEndMovement();
				}
			}
		}

		public void OnDrawGizmos()
		{
			// Marks the goal with a sphere of radius 1.
			Gizmos.DrawSphere(GoalPosition, 1.0f);
		}

		/* ---------------------------------------------------------------------------------------------------------*/
		public IEnumerator ResetToZeroDelay()
		{
			yield return new WaitForSeconds(0.2f);
			m_Character.m_Animator.SetFloat("Speed", 0);

		}

		/* -------------------------------------------------------------------------------------------------------- */
		public override void OnExit()
		{
			base.OnExit();

			UpdateDirection();
			m_Character.LockControl = false;

			// A delayed check lets the sound continue if the character re-enters MOVE within half
			// a second.
			ProfileManager.Instance.StartCoroutine(StopSwimSound());
		}

		/* ---------------------------------------------------------------------------------------------------------*/
		public IEnumerator StopSwimSound()
		{
			yield return new WaitForSeconds(0.5f);
			// The character's own state machine decides whether the sound stops.
			if(m_Character.m_SM.CurrentState != (int)NurtureCharacter.States.MOVE)
				AudioManager.Instance.Stop(AudioID_Global.nu_animal_swim);
		}
		/* ---------------------------------------------------------------------------------------------------------*/
		public float GetDirection()
		{
			direction = -1;

			// Example: goal x=10 and character x=10.05 gives 10.1 > 10.05, so the result is 1;
			// otherwise it is -1.
			if(GoalPosition.x * 1.01f > m_Character.transform.position.x)
				direction = 1;

			return direction;
		}

		public void ForceEndMovement()
		{
			m_ForcedEndMovement = true;
		}

		/* ---------------------------------------------------------------------------------------------------------*/
		private void UpdateDirection()
		{
			float direction = GetDirection();

			float currentDir = m_Character.m_Animator.GetFloat("Direction");

			// Steps the Direction float toward ±1 by at most SwimSpeed × deltaTime.
			direction = Mathf.MoveTowards(currentDir, direction, m_Character.SwimSpeed * Time.deltaTime);

			m_Character.m_Animator.SetFloat("Direction", direction);
		}
	}
}
