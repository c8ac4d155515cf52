/*
 * A pooled fish that is thrown into the water and eaten by the character. InitHandIntro makes the
 * trajectory reference follow the trainer hand for 0.6 s. Update then moves that reference toward
 * m_PointToReach while m_SpawningCurve sets its height, and the fish copies it until it reaches
 * water. After that, physics pulls the fish down until it is eaten through its detached trigger or
 * despawns below the level bounds. PoolOnStart and FrameDelay reset all state each time the fish
 * is reused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FishProp : PropBase, ITriggerable
{
	public AnimationCurve m_SpawningCurve;
	public float z_Position;
	public Vector3 m_PointToReach;

	public Transform m_TrajectoryRotationRef;
	public PropsGenericTrigger m_Trigger;
	public GameObject m_FishObject;

    GameObject mHandTarget;
    float mTimer_Done = 0f;
    Animator mAnimator;
	Vector3 m_InitialPosition;
	bool m_InSpawningPhase=true;
	public float fallingSpeed = 2f;
	public float inWaterSpeed = 1f;
	public float m_TimeDespawn = 1.5f;
	bool m_Despawning = false;
    Vector3 m_TriggerPosition;

    bool bFollowHand = true;
    float mTimer_ToDo = 0.6f;

    public override void Awake()
    {
        base.Awake();

        // Saved once so the trigger can be put back under the fish every time it leaves the pool.
        m_TriggerPosition = m_Trigger.transform.localPosition;
    }

    public void PoolOnStart () {
		m_TrajectoryRotationRef.SetParent (transform);
		m_TrajectoryRotationRef.localPosition = Vector3.zero;
		
		isInWater = false;
		m_RigidBody.useGravity = false;
        m_RigidBody.isKinematic = false;

        m_Trigger.transform.SetParent(transform);
        m_Trigger.transform.localPosition = m_TriggerPosition;
        StartCoroutine (FrameDelay());
    }

	public IEnumerator FrameDelay() {

		yield return null;
		z_Position = transform.position.z - 15;

		m_InSpawningPhase = true;
        m_IsFinishing = false;
        
        m_Despawning = false;
		m_CurveTimer = 0;
		mTimer_Done = 0f;
        mTimer_ToDo = 0.6f;

        //select anim 
        int mAnimRandom =  0;
        // Integer Random.Range excludes 100, so 0–32 gives variation 0, 33–65 gives 1 and 66–99
        // gives 2.
        int mRandomNumber = Random.Range(0, 100);
        if (mRandomNumber >= 66)
            mAnimRandom = 2;
        else if (mRandomNumber >= 33)
            mAnimRandom = 1;

        mAnimator = GetComponent<Animator>();
        mAnimator.SetFloat("Variation", mAnimRandom);

		// thirdAngle is 90 minus the angle between the reference's forward and -Z. Its tangent
		// scales the sideways landing offset.
		float forwardAngle = Vector3.Angle (m_TrajectoryRotationRef.transform.forward, Vector3.forward*-1);
		float thirdAngle = 180 - forwardAngle - 90;

		float rad = Mathf.Tan (thirdAngle * Mathf.Deg2Rad);
        // Keeps the divisor at least 0.01 in size; a zero tangent becomes 0.01 because
        // Mathf.Sign(0) is 1.
        if (Mathf.Abs(rad) < 0.01f) rad = 0.01f * Mathf.Sign(rad);

		// Example: a forward 45 degrees from -Z gives a tangent of 1, so with a y rotation of 181
		// the target x lands 15 units left of the reference.
		m_PointToReach.x = m_TrajectoryRotationRef.transform.position.x - 15 / rad* (transform.eulerAngles.y-180);
		m_PointToReach.z = z_Position;

		m_Trigger.m_Parent = this;
        // The trigger is detached, so Update copies the fish position to it each frame.
        m_Trigger.transform.SetParent(null);
        m_Trigger.transform.rotation = Quaternion.Euler(Vector3.forward *90);
        m_Trigger.gameObject.SetActive(true);
        m_TrajectoryRotationRef.gameObject.SetActive(true);
    }

	public override void Update ()
	{
		m_Trigger.transform.position = transform.position;
		if (isInWater)
		{
			m_RigidBody.drag = 3.5f;
		}
		else
		{
			m_RigidBody.drag = 0;
		}
        if (!bFollowHand)
        {
			// The spawn curve is cleared so the base update sees none; this class drives its own
			// curve below.
			m_SpawnCurve = null;
			base.Update();

			if (m_InSpawningPhase) {
				Vector3 t_Temp = m_TrajectoryRotationRef.transform.position;
				t_Temp.x = m_PointToReach.x;
				t_Temp.z = m_PointToReach.z;
				t_Temp.y =  m_TrajectoryRotationRef.transform.position.y;
				// The reference moves horizontally at 16 units per second, and its height is the
				// initial y plus 5 times the curve value.
				m_TrajectoryRotationRef.transform.position = Vector3.MoveTowards(m_TrajectoryRotationRef.transform.position, t_Temp, Time.deltaTime*16);
				
				t_Temp.x = m_TrajectoryRotationRef.transform.position.x;
				t_Temp.z = m_TrajectoryRotationRef.transform.position.z;
				t_Temp.y = m_InitialPosition.y + m_SpawningCurve.Evaluate(m_CurveTimer)*5;

				m_TrajectoryRotationRef.transform.position= t_Temp;

                
				// Touching water ends the spawn phase, tells PropsManager that spawning is done,
				// and plays the splash and sound.
				if(isInWater){
					m_InSpawningPhase = false;
					Singleton<PropsManager>.Instance.m_SpawningPhaseComplete = true;

					Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_In_Splash_Small, transform.position);
					Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_water_in);
                }
			}

			// m_Despawning makes sure only one despawn wait starts.
			if (!m_IsFinishing && !m_Despawning) {
				if(transform.position.y <= Singleton<PropsManager>.Instance.m_LevelBounds.y){
					m_Despawning = true;
					StartCoroutine(WaitForDespawn());
				}
			}
		}else {
            m_TrajectoryRotationRef.transform.position = mHandTarget.transform.position;
            mTimer_Done += Time.deltaTime;
            // After 0.6 s the hand is released, and its last position becomes the base height for
            // the curve.
            if (mTimer_Done > mTimer_ToDo)
            {
                bFollowHand = false;
                m_InitialPosition = m_TrajectoryRotationRef.transform.position;
            }
            
		}

		// While spawning, the fish is placed directly on the reference, which overrides physics
		// motion.
		if (m_InSpawningPhase) {
			transform.position = m_TrajectoryRotationRef.position;
			transform.rotation = m_TrajectoryRotationRef.rotation;
		}
	}

    public override void FixedUpdate()
    {
        base.FixedUpdate();
 		// After spawning, the fish gets a constant downward acceleration of inWaterSpeed × 5,
 		// which is 5 units/s² at the default value.
 		if (!bFollowHand && !m_InSpawningPhase) {
            m_RigidBody.AddForce(inWaterSpeed*5 *Vector2.down, ForceMode.Acceleration);
        }

    }

    public IEnumerator WaitForDespawn() {
		yield return new WaitForSeconds(m_TimeDespawn);
		// Skipped if the fish was eaten during the wait.
		if (!m_IsFinishing) {
			CompleteAndPoolProp (false);
			m_TrajectoryRotationRef.transform.SetParent(transform);
		}
	}

    public void InitHandIntro(GameObject mTrainerHand, Quaternion _rotation)
    {
        bFollowHand = true;
        mHandTarget = mTrainerHand;
        mTimer_Done = 0f;
        m_TrajectoryRotationRef.SetParent(null);
        m_TrajectoryRotationRef.rotation = _rotation;
        // With no parent, localPosition is the world position, so the reference sits at the origin
        // until Update moves it to the hand.
        m_TrajectoryRotationRef.localPosition = Vector3.zero;
     }

	public void TriggerEnter (Collider collider, PropsGenericTrigger trigger = null)
	{
		MinigameCharacter m_Character = collider.gameObject.GetComponentInParent<MinigameCharacter> ();
		if (!m_IsFinishing && m_Character != null) {
			// Energy is not changed while the game is in the custom-minigame test state.
			if(Singleton<Gameflow>.Instance.CurrentState != Gameflow.GameState.TestCustomMinigame)
				Singleton<ProgressionManager>.Instance.ModifySeaAnimalEnergy(ProgressionManager.m_CurrentAnimalType, Singleton<GameplayValues>.Instance.m_EnergyGain_Fish);
			
			Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.nu_eating_sound);
            m_Trigger.gameObject.SetActive(false);
            m_TrajectoryRotationRef.gameObject.SetActive(false);
            CompleteAndPoolProp(true);
		}
    }

	public void TriggerExit (Collider collider, PropsGenericTrigger trigger = null)
	{

	}

}
