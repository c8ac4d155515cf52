using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The wheel of the daily reward: once enabled, a press spins it; it turns a few times, slows down and stops on FinishAngle,
/// then tells its popup which slot won.
/// </summary>
public class DailyRewardWheel : MonoBehaviour, IPointerDownHandler
{
	#region Members
	public float m_SpinTime = 3.0f;
	public int m_Turns = 3;

	private float m_FinishAngle;
	private bool m_Enabled;
	private bool m_Spinning;
	private float m_Timer;
	private float m_StartAngle;
	private float m_TotalAngle;
	#endregion

	public float FinishAngle
	{
		set { m_FinishAngle = value; }
	}

	public bool WheelEnabled
	{
		set { m_Enabled = value; }
	}

	public void OnPointerDown(PointerEventData i_EventData)
	{
		if (!m_Enabled || !Singleton<TutorialManager>.Instance.IsCurrentAction(TutorialAction.DailySpin_Spin))
		{
			return;
		}

		m_Enabled = false;
		m_Spinning = true;
		m_Timer = 0.0f;
		m_StartAngle = transform.localEulerAngles.z;
		// Full turns plus the forward gap to FinishAngle, so the wheel always lands on it: start
		// 350, finish 10 and 3 turns give 1080 + 20 = 1100 degrees.
		m_TotalAngle = m_Turns * 360.0f + Mathf.Repeat(m_FinishAngle - m_StartAngle, 360.0f);
	}

	void Update()
	{
		if (!m_Spinning)
		{
			return;
		}

		m_Timer += Time.deltaTime;
		float l_Progress = Mathf.Clamp01(m_Timer / m_SpinTime);
		// Cubic ease-out: fast at first, slowing to a stop; at half the time the wheel has covered
		// 87.5% of the angle.
		float l_Eased = 1.0f - Mathf.Pow(1.0f - l_Progress, 3.0f);
		transform.localEulerAngles = new Vector3(0.0f, 0.0f, m_StartAngle + m_TotalAngle * l_Eased);

		if (l_Progress >= 1.0f)
		{
			m_Spinning = false;
			GetComponentInParent<DailyRewardPopup>().WheelDone();
			Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.DailySpin_Spin);
		}
	}
}
