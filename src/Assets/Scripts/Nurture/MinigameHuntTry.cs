/*
 * Holds fail and success icons, an animator, and trigger names for a hunt attempt.
 */
using UnityEngine;

public class MinigameHuntTry : MonoBehaviour
{
	public GameObject m_Icon_Fail;

	public GameObject m_Icon_Success;

	public Animator m_Anim;

	[AnimatorParameter("m_Anim")]
	public string m_TriggerFail;

	[AnimatorParameter("m_Anim")]
	public string m_TriggerSuccess;
}
