using UnityEngine;

/// <summary>
/// The path a moving prop follows: its nodes in order, looped.
/// </summary>
public class PropPath : MonoBehaviour
{
	public Transform[] m_Nodes;
}
