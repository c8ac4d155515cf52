/*
 * Drives a minigame camera through a state machine whose per-state callbacks run from FixedUpdate
 * or LateUpdate. Depending on the state, the camera follows the character, closes in on an object,
 * holds a fixed overview point or slides toward a kiss target. Awake registers the states and
 * starts in Animation. Animation has no callback, so no state logic runs until EndOfIntro switches
 * to Normal. ChangeState writes the shared zoom, speed and bounds fields that the follow methods
 * read. A child Animator shows and hides black bars, and the cinematic events fire alongside it.
 */
using UnityEngine;

public class MinigameCamera : Singleton<MinigameCamera>
{
	[HideInInspector]
	public MinigameCharacter m_Character;

	public GameObject 		m_TrailCam;

	[HideInInspector]
	public Transform 		m_PositionZoom;
	public Vector3 			m_CenterPosition;

	public float 			m_DefaultFieldOfView = 6.95f;
	public float 			m_LookAtFieldOfView = 60f;

	private Camera 			m_ThisCamera;

	public float			m_GlobalCamPosition = -80f;

	public float			m_MoveSpeed = 10f;

	/// <summary>
	/// A value of -1 means no zoom override. ChangeState stores m_MaxPosZ + zoom, which Object uses
	/// directly as its target depth while Normal divides it by 100. For example, zoom 20 with
	/// m_MaxPosZ -200 gives -180: Object aims z at -180, while Normal aims at -200 + (-1.8) =
	/// -201.8.
	/// </summary>
	public float 			m_ZoomPercentage = -1f;

	public bool 			m_WaitForFadeOut = false;

	public bool				m_DontApplyBounds = false;

	/// <summary>
	/// When true, the next Normal update snaps field of view, rotation and position instead of
	/// lerping. The flag is cleared at the end of every Normal update.
	/// </summary>
	private bool 			m_LerpInstantly;
	[HideInInspector]
	public bool				m_InIntro = true;

	public float			m_MaxPosZ = -200f;

	public enum States
	{
		Normal = 0,
		Object = 1,
		Global = 2,
		Animation = 4,
		EndLevelOverview = 5,
		Kiss = 6,
	}

	private DRAVATRO_StateMachine.StateMachine m_StateMachine = new DRAVATRO_StateMachine.StateMachine();
	
	public delegate void CinematicMode();
	public event CinematicMode OnEnterCinematicMode;
	public event CinematicMode OnLeaveCinematicMode;

	private int m_CameraLayerMaskSaved;
    private Animator m_BarsAnimator;

	public override void Awake()
	{
		base.Awake ();

		m_StateMachine.AddState((int)States.Normal);
		// Normal and EndLevelOverview run on the fixed-update tick, and the other registered
		// states run in LateUpdate.
		m_StateMachine.AddCallback((int)States.Normal, DRAVATRO_StateMachine.StateMachine.CallbackType.FIXED_UPDATE , LateUpdateNormal);

		m_StateMachine.AddState((int)States.Kiss);
		m_StateMachine.AddCallback((int)States.Kiss, DRAVATRO_StateMachine.StateMachine.CallbackType.LATE_UPDATE , LateUpdateKiss);

		m_StateMachine.AddState((int)States.EndLevelOverview);
		m_StateMachine.AddCallback((int)States.EndLevelOverview, DRAVATRO_StateMachine.StateMachine.CallbackType.FIXED_UPDATE , LateUpdateEndLevelOverview);

		m_StateMachine.AddState((int)States.Object);
		m_StateMachine.AddCallback((int)States.Object, DRAVATRO_StateMachine.StateMachine.CallbackType.LATE_UPDATE , LateUpdateObject);

		m_StateMachine.AddState((int)States.Global);
		m_StateMachine.AddCallback((int)States.Global, DRAVATRO_StateMachine.StateMachine.CallbackType.LATE_UPDATE , LateUpdateGlobal);

		m_StateMachine.AddState((int)States.Animation);
		// Animation gets a state but no callback, so the camera logic stays idle while the intro
		// plays.
		m_StateMachine.SetState((int)States.Animation);

		m_ThisCamera = GetComponent<Camera>();

        m_BarsAnimator = GetComponentInChildren<Animator>();
        // Requires an Animator on this object or a child; the bar triggers and bools used below
        // all go to it.
        m_BarsAnimator.SetTrigger("IntroStart");
    }

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Y))
		{
			m_BarsAnimator.SetTrigger("LevelEndingStart");
		}
	}



	public void LevelEnd()
	{
		m_WaitForFadeOut = true;
		m_BarsAnimator.SetTrigger("LevelEndingStart");
	}

	public void EndOfIntro()
	{
		// Reset parent transform to be global camera object
		transform.SetParent(transform.root.parent);

		// Start new animation
		m_BarsAnimator.SetTrigger("IntroEnd");
		m_StateMachine.SetState((int)States.Normal);

		// Not in intro anymore
		m_InIntro = false;

		if(OnLeaveCinematicMode != null)
			OnLeaveCinematicMode();
	}

	public void AddBlackBars()
	{

        // Both bools are set together and with opposite values, so the animator never sees start
        // and end at once.
        m_BarsAnimator.SetBool("CutSceneStart", true);
        m_BarsAnimator.SetBool("CutSceneEnd", false);

        if (OnEnterCinematicMode != null)
			OnEnterCinematicMode();
	}

	public void RemoveBlackBars()
	{
		m_BarsAnimator.SetBool("CutSceneEnd", true);
        m_BarsAnimator.SetBool("CutSceneStart", false);

        if (OnLeaveCinematicMode != null)
			OnLeaveCinematicMode();
	}

	public void ChangeState(States state, float cameraSpeed = 2, float zoom = -1, bool dontApplyBounds = false)
	{	
		// -1 is the sentinel for "no zoom" and is passed through unchanged.
		if (zoom != -1)
		{
			m_ZoomPercentage = m_MaxPosZ + zoom;
		}
		else
		{
			m_ZoomPercentage = -1f;
		}

		// The speed is scaled down by ten, so the default 2 gives 0.2. Normal may later overwrite
		// it with 1.
		m_MoveSpeed = cameraSpeed / 10f;

		m_StateMachine.SetState((int)state);

		m_DontApplyBounds = dontApplyBounds;
	}

	public void FixedUpdate()
	{
		m_StateMachine.OnFixedUpdate();
    }

	public void LateUpdate()
	{
		m_StateMachine.OnLateUpdate();

		if (Input.GetKeyDown(KeyCode.H))
		{
			m_StateMachine.SetState((int)States.Object);
		}

		// Runs after the state callback so the trail camera matches this frame's final position.
		m_TrailCam.transform.position = transform.position;
	}

	public void LateUpdateKiss()
	{
		Vector3 target = transform.position;
		target.x = PropsManager.m_LeftPosition + 5;
		
		// Uses fixedDeltaTime as the lerp factor even though this runs in LateUpdate, so the
		// camera eases toward the target by a small fixed fraction each frame.
		transform.position = Vector3.Lerp(transform.position, target, Time.fixedDeltaTime);
	}


	private Quaternion mWantedRotation;
	private Vector3 mCamPosition;

	public void LateUpdateNormal()
	{
		if (m_Character == null)
		{
			m_Character = FindObjectOfType<MinigameCharacter>();
		}

		if (m_LerpInstantly == false) 
		{
			m_ThisCamera.fieldOfView = Mathf.Lerp(m_ThisCamera.fieldOfView, m_DefaultFieldOfView, Time.deltaTime * 20f);
		} 
		else
		{
			m_ThisCamera.fieldOfView = m_DefaultFieldOfView;
		}

		// Position camera in accordance with character position
		Vector3 target = m_Character.transform.position;

		if (m_ZoomPercentage == -1) 
		{
			target.z = m_MaxPosZ;
		} 
		else 
		{
			target.z = m_MaxPosZ + ((m_ZoomPercentage / 100) * 1);
		}

		// Check left and right barriers
		if (target.x > GetCameraBoundsRight()) 
		{
			target.x = GetCameraBoundsRight();
		}
		else if (target.x < GetCameraBoundsLeft()) 
		{
			target.x = GetCameraBoundsLeft();
		}				

		// Check bottom barrier
		if (target.y < GetCameraBoundsBottom())
		{
			target.y = GetCameraBoundsBottom();
		}

		float ang = m_Character.transform.position.x + 20f;
		float div = 40f;
		
		// For example, a z of -201 with max -200 gives 1, which resets the speed to 1. The check
		// also passes whenever the camera is nearer than the max depth, for example z -150 gives
		// -50.
		if (Mathf.Abs(transform.position.z) - Mathf.Abs(m_MaxPosZ) <= 2f)
		{
			m_MoveSpeed = 1f;
		}

		// A slight yaw follows the character's x. For example, x 0 gives 20/40*1.05-0.45 = 0.075
		// degrees, and the result is clamped to [-0.45, 0.6].
		mWantedRotation = Quaternion.Euler( 0, Mathf.Clamp((((ang / div) * 1.05f) - 0.45f), -0.45f, 0.6f), 0);			
		
		// Update character's touch according to camera offset
		m_Character.AddCameraOffsetToCurrentDrag(target.x - transform.position.x, target.y - transform.position.y);
		
		if (m_LerpInstantly == false) 
		{	
			transform.rotation = Quaternion.Lerp(transform.rotation, mWantedRotation, Time.deltaTime * 10);
			transform.position = Vector3.Lerp(transform.position, target, Time.fixedDeltaTime * 2.5f);		
		} 
		else
		{
			transform.rotation = mWantedRotation;			
			transform.position = target;
		}
		
		m_LerpInstantly = false;
	}
	
	public void LateUpdateEndLevelOverview()
	{
		Vector3 target = m_CenterPosition + Vector3.up * 23f;
		// Places the camera 23 units above the centre and 4 units behind the global depth.
		target.z = m_GlobalCamPosition - 4f;
		
		transform.rotation = Quaternion.Euler(7, 0.25f, 0f);
		transform.position = target;

	}

	public void LateUpdateGlobal()
	{	
		Vector3 target = m_CenterPosition + Vector3.down * 1.3f;
		target.z = m_GlobalCamPosition;

		// Time.fixedTime is the total elapsed time, so the step size grows the longer the game has
		// run.
		target = Vector3.MoveTowards(transform.position, target, m_MoveSpeed * Time.fixedTime * 0.22f);
		
		transform.rotation = Quaternion.Euler(0, 0.25f, 0f);
		transform.position = target;
	}

	public void LateUpdateObject()
	{
		if (m_PositionZoom == null) return;


		Vector3 target = m_PositionZoom.position;
		target.z = transform.position.z;
		
		// Aims one unit above the object, moving x, y and z by up to m_MoveSpeed * fixedTime each
		// frame.
		target = Vector3.MoveTowards(transform.position, target + Vector3.up, m_MoveSpeed * Time.fixedTime);

		if (m_ZoomPercentage == -1f) 
		{
			target.z = Mathf.MoveTowards(transform.position.z, m_MaxPosZ, m_MoveSpeed * Time.fixedTime);
		} 
		else 
		{
			target.z = Mathf.MoveTowards(transform.position.z, m_ZoomPercentage, m_MoveSpeed * Time.fixedTime);
		}

		if (m_DontApplyBounds == false)
		{
			// Inside the bounds the camera snaps to the object's x. Past an edge it moves toward
			// that edge instead.
			if (CameraZone(m_PositionZoom.gameObject) == 0) 
			{
				target.x = m_PositionZoom.transform.position.x;
			}
			else if (CameraZone(m_PositionZoom.gameObject) == -1) 
			{	
				target.x = Mathf.MoveTowards(transform.position.x, GetCameraBoundsLeft(), m_MoveSpeed * Time.fixedTime);
			}
			else 
			{
				target.x = Mathf.MoveTowards(transform.position.x, GetCameraBoundsRight(), m_MoveSpeed * Time.fixedTime);
			}


			// Check bottom barrier
			if (target.y < GetCameraBoundsBottom())
			{
				target.y = Mathf.MoveTowards(transform.position.y, GetCameraBoundsBottom(), m_MoveSpeed * Time.fixedTime);
			}
		}

		float ang = m_PositionZoom.position.x + 20f;
		float div = 20f;		

		// For example, object x 0 gives 20/20*5.6-5 = 0.6, which is already at the upper clamp.
		transform.rotation = Quaternion.Euler(0, Mathf.Clamp((((ang / div) * 5.6f) - 5f), -0.45f, 0.6f), 0);			
		transform.position = target;
	}

	/// <summary>
	/// Returns 1 at or past the right bound, -1 at or past the left bound and 0 between them. The
	/// right bound is checked first.
	/// </summary>
	public int CameraZone(GameObject target)
	{

		if (target.transform.position.x >= GetCameraBoundsRight())
		{
			return 1;
		}
		else if (target.transform.position.x <= GetCameraBoundsLeft())
		{
			return -1;
		}
		else 
		{
			return 0;
		}
	}

	private float GetCameraBoundsLeft()
	{
		// The x, y and z of the level bounds serve as the left, bottom and right limits, each
		// scaled by its own divisor.
		return Singleton<PropsManager>.Instance.m_LevelBounds.x / 2.1f;
	}

	private float GetCameraBoundsBottom()
	{
		return Singleton<PropsManager>.Instance.m_LevelBounds.y / 1.6f;
	}

	private float GetCameraBoundsRight()
	{
		return Singleton<PropsManager>.Instance.m_LevelBounds.z / 2.2f;
	}



}
