/*
 * A swinging fence that completes when a sea animal passes through its trigger from one side to
 * the other. FixedUpdate pushes the rigidbody back toward upright unless an animal is touching it,
 * and it clamps the tilt to 30 degrees either way. The trigger methods store the side the animal
 * entered from and compare it with the side on exit.
 */
using UnityEngine;

public class Fence : PropBase
{
	public float m_OnEnterSign = 0;
	public bool m_Finished = false;

	public Transform m_Trigger;

	public GameObject m_FenceVisual1;
	public GameObject m_FenceVisual2;

	public bool m_IsColliding = false;

	public override void Start ()
	{
		base.Start ();

		// Fences right of x = 0 show the first visual; all others, including x = 0, show the
		// second.
		if (transform.position.x > 0) {
			m_FenceVisual1.SetActive (true);
			m_FenceVisual2.SetActive (false);
		} else {
			m_FenceVisual2.SetActive (true);
			m_FenceVisual1.SetActive (false);
		}
	}

	public override void Update ()
	{
		base.Update ();
	}

	public override void FixedUpdate ()
	{
		base.FixedUpdate ();

		// Mathf.Sign returns 1 for zero, so z from 0 to 180 gives 1 and above 180 gives -1, and
		// the torque always turns toward 0. For example, z = 20 gives a torque of -1.
		float d = Mathf.Sign (180 - m_RigidBody.rotation.eulerAngles.z);

		if (!m_IsColliding) {
			if (d > 0) {
				m_RigidBody.AddTorque(0,0,-1,ForceMode.Acceleration);
			}else {
				m_RigidBody.AddTorque(0,0,1,ForceMode.Acceleration);
			}
		}

		if (isInWater) {
			
			Vector3 v_bueyancy =  Vector3.up *15;
			m_RigidBody.AddForce(v_bueyancy,ForceMode.Acceleration);

			m_RigidBody.drag = 3.0f;
			m_RigidBody.useGravity = false;
		}else {
			m_RigidBody.useGravity = true;	

			m_RigidBody.drag = 3.0f;
		}

		// This clamps the tilt: z = 300 reads as -60 degrees and is set to 330, and z = 50 is set
		// to 30.
		if (d == -1) {
			if (m_RigidBody.rotation.eulerAngles.z < 330) {
				var e = m_RigidBody.rotation.eulerAngles;
				e.z = 330;
				m_RigidBody.rotation = Quaternion.Euler(e);
			}
		}
		if (d == 1) {
			if (m_RigidBody.rotation.eulerAngles.z > 30) {
				var e = m_RigidBody.rotation.eulerAngles;
				e.z = 30;
				m_RigidBody.rotation = Quaternion.Euler(e);
			}
		}
	}

	public override void OnTriggerEnter (Collider collider)
	{
		base.OnTriggerEnter (collider);

		if(collider.gameObject.layer != LayerMask.NameToLayer("SeaAnimal"))
			return;

		// The sign of this value shows which side of the fence's right axis the animal entered
		// from.
		m_OnEnterSign = Vector3.Dot ((transform.position - collider.transform.position), transform.right);

	}

	public override void OnTriggerExit (Collider collider)
	{
		base.OnTriggerExit (collider);

		if (m_Finished)
			return;
		
		// A value of 0 means no entry is recorded; it is also reset to 0 when an animal leaves on
		// the side it entered.
		if(collider.gameObject.layer != LayerMask.NameToLayer("SeaAnimal") || m_OnEnterSign == 0)
			return;

		if (Mathf.Sign (m_OnEnterSign) != Mathf.Sign(Vector3.Dot ((transform.position - collider.transform.position), transform.right))) {
			Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_an_good);
			CompleteProp ();
			m_Finished = true;
		} else {
			m_OnEnterSign = 0;
		}
	}

	public override void OnCollisionEnter (Collision collision)
	{
		base.OnCollisionEnter (collision);

        if (collision.gameObject.layer == LayerMask.NameToLayer("SeaAnimal"))
        {
	       m_IsColliding = true;	
	    }
	    
        // m_IsColliding stays set until a sea animal leaves, so while one is touching, any
        // collision above the threshold plays the sound.
        if (m_IsColliding)
		{
			if (collision.relativeVelocity.magnitude > m_CollisionSoundThreshold)
			{
				HandleCollisionSound ();
			}
		}

    }


	public void OnCollisionExit (Collision collision)
	{
		if (collision.gameObject.layer == LayerMask.NameToLayer("SeaAnimal")) {
			m_IsColliding = false;
		}
	}

}
