/*
 * A prop that lifts a minigame character while they are inside its trigger, sizing its box
 * collider and particle speed to a configured height. Entering the trigger stores the character,
 * sets a push flag and starts a 1.5 second cap. FixedUpdate then turns off that character's
 * gravity and pushes along the prop's up axis while the particles play. Gravity comes back on
 * trigger exit, disable, wave completion or when the cap runs out. Update moves the prop along its
 * spawn curve until the last key's value is reached.
 */
using System.Collections;
using UnityEngine;

public class WaterJet : PropBase
{
	private BoxCollider m_Collider;

	private MinigameCharacter character;

	private float timer;

	public ParticleSystem m_ParticleSystem;

	private float m_MaxCollideTime;

	private bool m_PushPlayer;

	[SerializeField]
	private float jetStrength = 1f;

	[SerializeField]
	private float maximumHeight = 1f;

	private float m_TimerMoveSound = 0.2f;

	[HandleProp]
	public float JetStrength
	{
		get
		{
			if (this.timelineObject != null)
			{
				// A timeline value wins only when it is stored as a float; any other type or null
				// falls back to the serialized field.
				object levelValue = this.timelineObject.RetrieveValue("JetStrength");
				if (levelValue != null && levelValue.GetType() == typeof(float))
				{
					return (float)levelValue;
				}
			}
			return this.jetStrength;
		}
		set
		{
			this.jetStrength = value;
		}
	}

	[HandleProp]
	public float MaximumHeight
	{
		get
		{
			if (this.timelineObject != null)
			{
				object levelValue = this.timelineObject.RetrieveValue("MaximumHeight");
				if (levelValue != null && levelValue.GetType() == typeof(float))
				{
					return (float)levelValue;
				}
			}
			return this.maximumHeight;
		}
		set
		{
			this.maximumHeight = value;
		}
	}

	public override void Start()
	{
		base.Start();
		this.m_Collider = this.GetComponent<BoxCollider>();
		// The box is grown upward with its bottom face kept in place: with size.y 2 and
		// MaximumHeight 1, the new height is 5 and the center rises by (5 - 2) / 2 = 1.5.
		float centerShift = (4f + this.MaximumHeight - this.m_Collider.size.y) / 2f;
		Vector3 size = this.m_Collider.size;
		size.y = 4f + this.MaximumHeight;
		this.m_Collider.size = size;
		Vector3 center = this.m_Collider.center;
		center.y += centerShift;
		this.m_Collider.center = center;
		// Speed rises by 9 per unit of height, so MaximumHeight 1 gives -10 + 5 * 9 = 35.
		this.m_ParticleSystem.startSpeed = -10f + (4f + this.MaximumHeight) * 9f;
	}

	public void OnDisable()
	{
		if (this.character != null)
		{
			this.character.EnableGravity(true);
			this.character = null;
		}
	}

	public override void WaveCompleted()
	{
		base.WaveCompleted();
		if (this.m_PushPlayer)
		{
			// Gravity is restored on the manager's current character, which may not be the one
			// stored on entry.
			this.character = Singleton<PropsManager>.Instance.m_CurrentCharacter;
			this.character.EnableGravity(true);
			this.character = null;
			this.m_PushPlayer = false;
		}
	}

	public override void SpawnCompleted()
	{
		base.SpawnCompleted();
	}

	public override IEnumerator ScaleAndDestroy(float timeDestroy, bool pool = false)
	{
		// Pooling is forced off here. Stopping the particles also ends the push, because
		// FixedUpdate needs isPlaying.
		this.StartCoroutine(base.ScaleAndDestroy(timeDestroy, false));
		this.m_ParticleSystem.Stop();
		yield return null;
	}

	public override void Update()
	{
		this.timerStartWater -= Time.deltaTime;
		if (this.InSpawningPhase && this.m_SpawnCurve != null)
		{
			Vector3 position = this.transform.position;
			position.y = this.m_StartSpawnPosition.y + this.m_SpawnCurve.Evaluate(this.m_CurveTimer) * 10f;
			this.transform.position = position;
			// Spawning ends only when the curve value exactly equals the value of its last key.
			if (this.m_SpawnCurve.Evaluate(this.m_CurveTimer) == this.m_SpawnCurve.keys[this.m_SpawnCurve.keys.Length - 1].value)
			{
				if (this.m_RigidBody != null && !this.m_IsAlwaysKinematic)
				{
					this.m_RigidBody.isKinematic = false;
				}
				this.InSpawningPhase = false;
				this.m_ObjectWantedPosition = this.transform.position;
			}
		}
		this.m_CurveTimer += Time.deltaTime;
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (!this.InSpawningPhase && this.m_ParticleSystem.isPlaying && this.character != null)
		{
			this.character.EnableGravity(false);
			this.character.AddForce(this.JetStrength * this.transform.up, ForceMode.Force, false, 1f);
			// The looping sound restarts at most every 0.2 seconds while pushing. The timer counts
			// down every step.
			if (this.m_TimerMoveSound <= 0f)
			{
				Singleton<RenneVan.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.sw_water_canon);
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_water_canon, null);
				this.m_TimerMoveSound = 0.2f;
			}
		}
		// Clears a push flag left set after the character reference was dropped, for example by
		// OnDisable.
		if (this.character == null && this.m_PushPlayer)
		{
			this.character = Singleton<PropsManager>.Instance.m_CurrentCharacter;
			this.character.EnableGravity(true);
			this.character = null;
			this.m_PushPlayer = false;
		}
		// Once the 1.5 second cap runs out, the push stops even if the character is still inside
		// the trigger.
		if (this.m_MaxCollideTime > 0f)
		{
			this.m_MaxCollideTime -= Time.deltaTime;
			if (this.m_MaxCollideTime <= 0f && this.m_PushPlayer)
			{
				this.character = Singleton<PropsManager>.Instance.m_CurrentCharacter;
				this.character.EnableGravity(true);
				this.character = null;
				this.m_PushPlayer = false;
			}
		}
		this.m_TimerMoveSound -= Time.deltaTime;
	}

	public override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		MinigameCharacter enteringCharacter = collider.gameObject.GetComponentInParent<MinigameCharacter>();
		if (enteringCharacter != null)
		{
			// Each new entry resets the cap.
			this.m_MaxCollideTime = 1.5f;
			this.character = enteringCharacter;
			this.m_PushPlayer = true;
		}
	}

	public override void OnTriggerExit(Collider collider)
	{
		base.OnTriggerExit(collider);
		if (this.character != null)
		{
			this.character.EnableGravity(true);
			this.character = null;
			this.m_PushPlayer = false;
		}
	}
}
