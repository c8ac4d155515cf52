/*
 * A bowling pin that stands weightless on its BowlingPlatform until something other than that
 * platform hits it. Once it is hit and tipped past 45 degrees, it schedules Complete, which
 * reports to the platform and completes the prop.
 */
using UnityEngine;

public class BowlingPin : PropBase
{
	public override bool IsKinematic { 
		set {
			m_RigidBody.isKinematic = value;
		}
	}

	private BowlingPlatform m_Platform;

	private bool m_Completed = false;
	public bool m_Hit = false;

	public override void Awake ()
	{
		m_RigidBody = GetComponent<Rigidbody> ();
		m_Platform = GetComponentInParent<BowlingPlatform> ();

		m_RigidBody.useGravity = false;
	}

	public override void Update ()
	{
		HandleBounds();

		if (m_Hit && !m_Completed) {
			if (transform.rotation.eulerAngles.z > 45) {
				// m_Completed is set at once, so the delayed Complete is scheduled only one time.
				Invoke ("Complete", 1f);
				m_Completed = true;
			}
		}

		if(isInWater) {
			WaterZone.ApplyWaterForce(m_RigidBody,transform,0.25f);

			m_RigidBody.useGravity = false;
			m_RigidBody.drag = 2;
			m_RigidBody.angularDrag = 2;
		}else {
			if (m_Completed) {
				m_RigidBody.useGravity = true;

				// Once completed and out of water, upward speed is capped at 1 so the pin does not
				// fly up.
				Vector3 v_temp = m_RigidBody.velocity;
				if (v_temp.y > 1)
					v_temp.y = 1;
				m_RigidBody.velocity = v_temp;
			}

			m_RigidBody.drag = 0;
			m_RigidBody.angularDrag = 0;
		}
	}

	public override void OnCollisionEnter (Collision collision)
	{
		if (m_Platform.gameObject != collision.gameObject) {
			m_RigidBody.useGravity = true;
			// This is checked before m_Hit is set, so the sound plays only for the first pin
			// struck.
			if(m_Platform.NoPinWereHit){
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_bowling_hitKeel);
			}
			m_Hit = true;
		}
	}

	/// <summary>
	/// Left empty so the base class fixed-step behaviour does not run for pins.
	/// </summary>
	public override void FixedUpdate ()
	{
	}


	public void Complete () {
		Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_good);
		m_Platform.CompletePin (this);
		CompleteProp (false);
	}
}
