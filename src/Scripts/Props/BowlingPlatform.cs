/*
 * Holds three pins and completes once all three have reported in. The pins are hidden in Awake,
 * shown and held kinematic in Start, and handed to physics only in SpawnCompleted, when the
 * platform itself turns kinematic.
 */
using UnityEngine;
using System.Collections.Generic;

public class BowlingPlatform : PropBase
{
	public BowlingPin m_Pin1;
	public BowlingPin m_Pin2;
	public BowlingPin m_Pin3;

	List<BowlingPin> m_CompletedPins = new List<BowlingPin> ();

	public bool NoPinWereHit {
		get{
			return !m_Pin1.m_Hit && !m_Pin2.m_Hit && !m_Pin3.m_Hit;
		}
	}


	public override void Awake ()
	{
		base.Awake ();

		m_Pin1.gameObject.SetActive (false);
		m_Pin2.gameObject.SetActive (false);
		m_Pin3.gameObject.SetActive (false);
	}

	public override void Start ()
	{
		base.Start ();

		m_Pin1.gameObject.SetActive (true);
		m_Pin2.gameObject.SetActive (true);
		m_Pin3.gameObject.SetActive (true);

		m_Pin1.IsKinematic = true;
		m_Pin2.IsKinematic = true;
		m_Pin3.IsKinematic = true;
	}

	public override void SpawnCompleted ()
	{
		base.SpawnCompleted ();

		m_Pin1.IsKinematic = false;
		m_Pin2.IsKinematic = false;
		m_Pin3.IsKinematic = false;

		m_RigidBody.isKinematic = true;
	}


	public void CompletePin (BowlingPin pin) {
		// Pins that fall while the platform is still spawning are not counted.
		if (InSpawningPhase)
			return;
		
		// The list ignores repeat reports, so three different pins are needed before the prop
		// completes with 1.5.
		if (!m_CompletedPins.Contains (pin)) {
			m_CompletedPins.Add (pin);
		}

		if (m_CompletedPins.Count >= 3)	{
			CompleteProp (true, 1.5f);
		}
	}

	public override void OnCollisionEnter (Collision collision)
	{
		base.OnCollisionEnter (collision);

		// Only fast enough hits from the SeaAnimal layer, after spawning, make a collision sound.
		if(collision.gameObject.layer == LayerMask.NameToLayer("SeaAnimal") && !InSpawningPhase){
			if (collision.relativeVelocity.magnitude > m_CollisionSoundThreshold)
			{
				HandleCollisionSound ();
			}
		}
	}
}
