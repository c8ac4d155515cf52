using UnityEngine;

/// <summary>
/// A prop tied by a rope to the place where it spawned: it never drifts farther than the rope's length.
/// </summary>
public class PropOnRope : PropBase
{
	#region Members
	public float m_RopeLength = 3f;
	#endregion

	#region Unity
	public override void FixedUpdate()
	{
		base.FixedUpdate();

		Vector3 l_Offset = transform.position - m_ObjectWantedPosition;
		if (!InSpawningPhase && l_Offset.magnitude > m_RopeLength)
		{
			transform.position = m_ObjectWantedPosition + l_Offset.normalized * m_RopeLength;
			m_RigidBody.velocity = Vector3.zero;
		}
	}
	#endregion
}
