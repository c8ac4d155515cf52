/// <summary>
/// A prop that hears the contacts of its PropsGenericTrigger (a trigger collider apart from its body).
/// </summary>
public interface ITriggerable
{
	void TriggerEnter(UnityEngine.Collider i_Collider, PropsGenericTrigger i_Trigger = null);
	void TriggerExit(UnityEngine.Collider i_Collider, PropsGenericTrigger i_Trigger = null);
}
