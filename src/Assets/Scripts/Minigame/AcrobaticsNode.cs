using UnityEngine;

/// <summary>
/// A point of acrobatics: how the animal goes there (speed, drag, time scale, facing, jump), the animations it and the
/// trainer play, the pause there and whether the camera zooms on the animal.
/// </summary>
public class AcrobaticsNode : MonoBehaviour
{
	public float m_Speed = 1f;
	public float m_Drag = 0f;
	public float m_TimeStepModifier = 1f;
	/// <summary>
	/// This is the number of seconds SetNextAcrobaticStep waits once the animal reaches this node,
	/// using scaled time.
	/// </summary>
	public float m_PauseDelay = 0f;
	public bool m_FocusCamera = false;
	public bool m_SetTrailOff = false;
	public bool m_WillNotJump = false;
	public bool m_RotationReversed = false;
	public string m_AnimationToTrigger = string.Empty;
	public float m_AnimVariation = 0f;
	public string m_AnimationTrainerToTrigger = string.Empty;
}
