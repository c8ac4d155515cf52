using UnityEngine;

/// <summary>
/// Holds the acrobatics of the level, one AcrobaticsContainer (among its children) per gesture type.
/// </summary>
public class AcrobaticsHandler : MonoBehaviour
{
	public AcrobaticsContainer GetTypeContainer(GestureType i_Type)
	{
		// The search includes inactive children. The first container with the type wins; with
		// none, the result is null.
		foreach (AcrobaticsContainer l_Container in GetComponentsInChildren<AcrobaticsContainer>(true))
		{
			if (l_Container.m_GestureType == i_Type)
			{
				return l_Container;
			}
		}
		return null;
	}
}
