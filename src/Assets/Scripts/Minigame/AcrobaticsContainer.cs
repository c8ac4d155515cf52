using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The acrobatics the animal performs after a gesture: the nodes it goes through in order (m_NodeIndex: the node it goes
/// to), or a special interaction with the trainer; its coins and text when done.
/// </summary>
public class AcrobaticsContainer : MonoBehaviour
{
	#region Members
	public GestureType m_GestureType;
	public List<AcrobaticsNode> m_Nodes = new List<AcrobaticsNode>();
	public bool m_SpecialInteraction = false;
	public int m_ScoreValue = 0;
	public string m_Text = string.Empty;

	/// <summary>
	/// These fields hold run-time state. BeginAcrobatics sets m_NodeIndex to 0, and
	/// SetNextAcrobaticStep advances it and clears m_LastSign.
	/// </summary>
	[HideInInspector]
	public int m_NodeIndex = 0;
	[HideInInspector]
	public int m_LastSign = 0;
	[HideInInspector]
	public string m_LastAnim = string.Empty;
	#endregion
}
