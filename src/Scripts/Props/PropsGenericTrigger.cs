using UnityEngine;

/// <summary>
/// A trigger collider of a prop that hands the colliders entering and leaving it to its prop (m_Parent).
/// </summary>
public class PropsGenericTrigger : MonoBehaviour
{
	#region Members
	public ITriggerable m_Parent;
	#endregion

	#region Unity
	public void OnTriggerEnter(Collider i_Collider)
	{
		if (m_Parent != null)
		{
			m_Parent.TriggerEnter(i_Collider, this);
		}
	}

	public void OnTriggerExit(Collider i_Collider)
	{
		if (m_Parent != null)
		{
			m_Parent.TriggerExit(i_Collider, this);
		}
	}
	#endregion
}
