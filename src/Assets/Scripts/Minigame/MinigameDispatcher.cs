/*
 * Component holding two object lists filled in the inspector, one for play mode and one for custom
 * mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class MinigameDispatcher : MonoBehaviour
{
	public List<GameObject> m_ObjectsToActivateInPlayMode = new List<GameObject>();

	public List<GameObject> m_ObjectsToActivateInCustomMode = new List<GameObject>();

	public void Awake()
	{
	}
}
