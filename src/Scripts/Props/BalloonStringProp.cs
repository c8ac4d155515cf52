/*
 * A balloon on a rope that floats: gravity is switched off after each base physics step, and its
 * height is held at or above the water surface. It pops when a character touches it or when an
 * already finishing balloon hits it, so one pop can set off its neighbours.
 */
using UnityEngine;

public class BalloonStringProp : PropOnRope
{
	public override void FixedUpdate ()
	{
		base.FixedUpdate ();

		m_RigidBody.useGravity = false;

		if (transform.position.y <= PropsManager.m_SurfacePosition)
        {
			Vector3 v_temp = transform.position;
			v_temp.y = PropsManager.m_SurfacePosition;
			transform.position = v_temp;
		}
	}

	public override void OnCollisionEnter (Collision collision)
	{
		base.OnCollisionEnter (collision);

		MinigameCharacter m_Character = collision.collider.gameObject.GetComponentInParent<MinigameCharacter> ();
		BalloonStringProp extraBalloon = collision.collider.gameObject.GetComponentInParent<BalloonStringProp> ();

		if (!m_IsFinishing)
        {
			if (m_Character != null || (extraBalloon != null && extraBalloon.m_IsFinishing)) {

				MinigameFXManager.Instance.Instantiate (MinigameFXManager.Instance.fx_BaloonHit, transform.position, false);
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_beach_ballon);

				CompleteProp (true, 1, true, true, false, false);
			}
		}
	}

}
