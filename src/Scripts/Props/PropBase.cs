using System.Collections;
using UnityEngine;
using RenneVan;

/// <summary>
/// A prop of the show: it comes down along the spawn curve to its place in the pool, is held still until its wave has
/// spawned, splashes into the water, stays in the pool, and is completed through the PropsManager (score, fx, end of wave).
/// </summary>
public class PropBase : MonoBehaviour
{
	/// <summary>The pool edge a prop is placed on (None: where the level puts it).</summary>
	public enum PositionLock
	{
		None,
		Surface,
		Bottom,
		Left,
		Right,
	}

	#region Members
	private const float SPLASH_COOLDOWN = 0.5f;

	public PositionLock m_PositionLock = PositionLock.None;
	public bool m_IsAlwaysKinematic = false;
	public float m_CollisionSoundThreshold = 5f;
	[Enum(typeof(AudioID_Global), true, "")]
	public string m_CollisionSound = string.Empty;

	[System.NonSerialized]
	public Prop timelineObject = null;
	[HideInInspector]
	public bool m_IsPartOfAnotherProp = false;
	[HideInInspector]
	public bool isInWater = false;

	protected Rigidbody m_RigidBody;
	protected AnimationCurve m_SpawnCurve;
	protected float m_CurveTimer = 0f;
	protected Vector3 m_StartSpawnPosition;
	protected Vector3 m_EndSpawnPosition;
	protected Vector3 m_ObjectWantedPosition;
	protected bool m_StopSpawnAnim = false;
	protected bool m_IsFinishing = false;
	protected float timerStartWater = 0f;

	private bool m_InSpawningPhase = true;
	#endregion

	#region Access
	/// <summary>True while the prop comes to its place; its end tells the PropsManager that this timeline prop has spawned.</summary>
	public bool InSpawningPhase
	{
		get { return m_InSpawningPhase; }
		set
		{
			bool l_Ended = m_InSpawningPhase && !value;
			m_InSpawningPhase = value;
			if (l_Ended && timelineObject != null)
			{
				Singleton<PropsManager>.Instance.CompleteSpawn(timelineObject);
			}
		}
	}

	public virtual bool IsKinematic
	{
		set
		{
			if (m_RigidBody != null)
			{
				m_RigidBody.isKinematic = value || m_IsAlwaysKinematic;
			}
		}
	}

	/// <summary>Set by the WaterZone; a prop that falls into the water splashes.</summary>
	public bool IsInWater
	{
		get { return isInWater; }
		set
		{
			if (value && !isInWater && timerStartWater <= 0f)
			{
				Singleton<MinigameFXManager>.Instance.InstantiateOnWaterLevel(Singleton<MinigameFXManager>.Instance.fx_In_Splash_Small, transform.position);
				timerStartWater = SPLASH_COOLDOWN;
			}
			isInWater = value;
		}
	}
	#endregion

	#region Unity
	public virtual void Awake()
	{
		m_RigidBody = GetComponent<Rigidbody>();
	}

	public virtual void Start()
	{
		PropsManager l_Manager = Singleton<PropsManager>.Instance;
		l_Manager.OnWaveCompletion += WaveCompleted;
		if (m_IsPartOfAnotherProp)
		{
			l_Manager.OnAddedSpawnComplete += SpawnCompleted;
		}

		m_SpawnCurve = l_Manager.m_SpawningCurve;
		m_StartSpawnPosition = transform.position;
		m_EndSpawnPosition = timelineObject != null ? timelineObject.spawnPosition : transform.position;
		if (timelineObject != null || m_IsPartOfAnotherProp)
		{
			IsKinematic = true;
		}
	}

	public virtual void Update()
	{
		timerStartWater -= Time.deltaTime;

		if (InSpawningPhase && m_SpawnCurve != null)
		{
			transform.position = Vector3.LerpUnclamped(m_StartSpawnPosition, m_EndSpawnPosition, m_SpawnCurve.Evaluate(m_CurveTimer));
			if (m_StopSpawnAnim || m_SpawnCurve.length == 0 || m_CurveTimer >= m_SpawnCurve[m_SpawnCurve.length - 1].time)
			{
				m_ObjectWantedPosition = transform.position;
				InSpawningPhase = false;
			}
		}
		m_CurveTimer += Time.deltaTime;

		HandleBounds();
	}

	public virtual void FixedUpdate()
	{
	}

	public virtual void OnDestroy()
	{
		ClearReferences();
	}

	public virtual void OnTriggerEnter(Collider i_Collider)
	{
	}

	public virtual void OnTriggerExit(Collider i_Collider)
	{
	}

	public virtual void OnCollisionEnter(Collision i_Collision)
	{
	}
	#endregion

	#region Prop
	/// <summary>Every prop of the wave has spawned: the physics of the prop starts.</summary>
	public virtual void SpawnCompleted()
	{
		IsKinematic = false;
	}

	/// <summary>The wave of the prop is over.</summary>
	public virtual void WaveCompleted()
	{
		ClearReferences();
	}

	/// <summary>Stops listening to the PropsManager.</summary>
	public void ClearReferences()
	{
		if (Singleton<PropsManager>.Exists())
		{
			Singleton<PropsManager>.Instance.OnWaveCompletion -= WaveCompleted;
			Singleton<PropsManager>.Instance.OnAddedSpawnComplete -= SpawnCompleted;
		}
	}

	/// <summary>Completes the prop once: the PropsManager scores it and ends the wave when it was the last; the prop then
	/// shrinks away (scale) or is hidden or pooled by the PropsManager.</summary>
	public void CompleteProp(bool i_GiveScore = true, float i_TimeDestroy = 0.5f, bool i_Scale = true, bool i_DoNotPlayFX = false, bool i_DontApplyMultiplier = false, bool i_Pool = false)
	{
		if (m_IsFinishing)
		{
			return;
		}
		m_IsFinishing = true;

		PropsManager l_Manager = Singleton<PropsManager>.Instance;
		l_Manager.StartCoroutine(l_Manager.CompleteProp(gameObject, i_GiveScore, i_TimeDestroy, i_Scale, i_DoNotPlayFX, i_DontApplyMultiplier, i_Pool));
		if (i_Scale)
		{
			StartCoroutine(ScaleAndDestroy(i_TimeDestroy, i_Pool));
		}
	}

	/// <summary>Completes the prop at once and gives it back to its pool (a despawned one without fx).</summary>
	public void CompleteAndPoolProp(bool i_GiveScore)
	{
		CompleteProp(i_GiveScore, 0f, false, !i_GiveScore, false, true);
	}

	/// <summary>Shrinks the prop along the despawn curve, then destroys or pools it.</summary>
	public virtual IEnumerator ScaleAndDestroy(float i_TimeDestroy, bool i_Pool = false)
	{
		Vector3 l_Scale = transform.localScale;
		AnimationCurve l_Curve = Singleton<PropsManager>.Instance.m_DespawnCurve;

		for (float l_Time = 0f; l_Time < i_TimeDestroy; l_Time += Time.deltaTime)
		{
			float l_Ratio = l_Time / i_TimeDestroy;
			transform.localScale = l_Scale * (l_Curve != null ? l_Curve.Evaluate(l_Ratio) : 1f - l_Ratio);
			yield return null;
		}

		if (i_Pool)
		{
			transform.localScale = l_Scale;
			PoolManager.Instance.PoolObject(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>Keeps the prop inside the pool (between its side walls, above its bottom).</summary>
	protected virtual void HandleBounds()
	{
		Vector3 l_Position = transform.position;
		l_Position.x = Mathf.Clamp(l_Position.x, PropsManager.m_LeftPosition, PropsManager.m_RightPosition);
		l_Position.y = Mathf.Max(l_Position.y, PropsManager.m_BottomPosition);

		if (l_Position != transform.position)
		{
			transform.position = l_Position;
			if (m_RigidBody != null)
			{
				m_RigidBody.velocity = Vector3.zero;
			}
		}
	}

	protected void HandleCollisionSound()
	{
		Singleton<AudioManager>.Instance.Play(m_CollisionSound);
	}
	#endregion
}
