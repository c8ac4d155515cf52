using DaltaZo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Nurture
{
	/// <summary>
	/// The ball minigame: a ball falls toward the water to one side of the animal (a swipe hint on it until it is bounced), the
	/// animal, moved under it by the finger, bounces it back up and off to its other side. Each bounce fills the progression; a
	/// full progression gives experience; a ball that falls in the water starts it over. Home (MinigameBallWindow) ends it,
	/// but not while a bounced ball is in play.
	/// </summary>
	public class CharacterMinigameBallState : State
	{
		#region Members
		public int m_HitsToWin = 5;
		public int m_Experience = 100;

		private const float GRAVITY = 6.0f;
		private const float BOUNCE = 6.0f;
		private const float REACH = 1.5f;
		private const float HEAD_HEIGHT = 1.0f;
		private const float SPEED = 4.0f;
		private const float SIDE = 1.8f;

		private NurtureCharacter m_Character;
		private MinigameBallWindow m_Window;
		private GameObject m_Ball;
		private Vector3 m_BallVelocity;
		private int m_Hits;
		private bool m_Moving;
		private float m_GoalX;
		#endregion

		public CharacterMinigameBallState(GameObject i_Owner) : base(i_Owner)
		{
			m_Character = Owner.GetComponent<NurtureCharacter>();
		}

		#region State
		public override void OnEnter()
		{
			base.OnEnter();
			m_Character.LockControl = true;

			WindowManager.Instance.RemoveWindow(WindowID.ID.NurtureWindow);
			m_Window = WindowManager.Instance.AddWindow(WindowID.ID.MinigameBallWindow) as MinigameBallWindow;
			NurtureSystem.Instance.m_Controller.SetCameraInputState(NurtureController.State.Minigame_Ball);

			m_Ball = Object.Instantiate(Resources.Load<GameObject>("Nurture/MinigameBall"));
			DropBall();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			Vector3 l_Position = m_Character.transform.position;
			if (m_Moving)
			{
				l_Position.x = Mathf.MoveTowards(l_Position.x, m_GoalX, SPEED * Time.deltaTime);
				m_Character.transform.position = l_Position;
			}

			// The animal still follows the finger when there is no ball.
			if (m_Ball == null)
			{
				return;
			}

			m_BallVelocity.y -= GRAVITY * Time.deltaTime;
			m_Ball.transform.position += m_BallVelocity * Time.deltaTime;

			Vector3 l_Head = l_Position + Vector3.up * HEAD_HEIGHT;
			Vector3 l_Ball = m_Ball.transform.position;
			m_Window.ShowHand(m_Ball.transform, MinigameBallWindow.HandType.Swipe, m_Hits == 0);
			// A hit needs the ball falling, at or below the head, within REACH sideways, and the
			// game not yet won. With a gap of 3.6 the ball flies 2 s at 1.8 per second sideways.
			if (m_Hits < m_HitsToWin && m_BallVelocity.y < 0.0f && l_Ball.y <= l_Head.y && Mathf.Abs(l_Ball.x - l_Head.x) < REACH)
			{
				// up and off to the side: back at head height over SideX after its flight (2 * BOUNCE / GRAVITY)
				m_BallVelocity = new Vector3((SideX(l_Head.x) - l_Ball.x) * GRAVITY / (2.0f * BOUNCE), BOUNCE, 0.0f);
				m_Hits++;
				// Once a ball is bounced Home stays disabled until DropBall starts over.
				m_Window.HomeDisable(true);
				m_Window.SetProgression((float)m_Hits / m_HitsToWin);
				// After the win further contacts are ignored, so the ball falls and DropBall
				// resets the progression.
				if (m_Hits >= m_HitsToWin)
				{
					m_Window.SetExperience(m_Experience);
					m_Character.OnMinigameBallSuccessVo();
				}
			}
			else if (l_Ball.y < l_Head.y - 3.0f)
			{
				// More than 3 below the head, the ball is in the water: the round starts over.
				DropBall();
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			// Undoes OnEnter: ball, windows, camera input, animation and control.
			if (m_Ball != null)
			{
				Object.Destroy(m_Ball);
			}

			WindowManager.Instance.AddWindow(WindowID.ID.NurtureWindow);
			WindowManager.Instance.RemoveWindow(WindowID.ID.MinigameBallWindow);
			NurtureSystem.Instance.m_Controller.SetCameraInputState(NurtureController.State.Nurturing);
			m_Character.m_Animator.SetBool("Swimming", false);
			m_Moving = false;
			m_Character.LockControl = false;
		}

		private void DropBall()
		{
			Vector3 l_Position = m_Character.transform.position;
			// Dropped 4 above the head, on the side toward the middle of the screen; it falls for
			// about 1.15 s before reaching head height.
			m_Ball.transform.position = new Vector3(SideX(l_Position.x), l_Position.y + HEAD_HEIGHT + 4.0f, l_Position.z);
			m_BallVelocity = Vector3.zero;
			m_Hits = 0;
			m_Window.HideProgression();
			m_Window.HideExperience();
			m_Window.HomeDisable(false);
		}

		/// <summary>Where a ball goes from the animal at i_X: to one side, toward the middle of the screen.</summary>
		private float SideX(float i_X)
		{
			// An animal right of the camera sends the ball left, and otherwise right.
			return i_X + (i_X > NurtureSystem.Instance.m_Camera.transform.position.x ? -SIDE : SIDE);
		}
		#endregion

		#region Input
		public void OnStartMove(PointerEventData i_Data)
		{
			Camera l_Camera = NurtureSystem.Instance.m_Camera.GetComponent<Camera>();
			// The depth of the animal keeps the goal in its plane; only x is used.
			float l_Depth = l_Camera.WorldToScreenPoint(m_Character.transform.position).z;
			m_GoalX = l_Camera.ScreenToWorldPoint(new Vector3(i_Data.position.x, i_Data.position.y, l_Depth)).x;
			m_Moving = true;
			m_Character.m_Animator.SetBool("Swimming", true);
		}

		public void OnStopMove(PointerEventData i_Data)
		{
			m_Moving = false;
			m_Character.m_Animator.SetBool("Swimming", false);
		}
		#endregion
	}
}
