/*
 * Drives the trainer's animator: StartTrainer enables it with layer 1 muted, EndOfIntro brings
 * that layer to full weight, and the other public methods fire win, lose and fish triggers. Each
 * frame the head-tracking floats follow the current character, whose transform is fetched from
 * PropsManager once it exists.
 */
using System;
using UnityEngine;

public class MinigameTrainer : MonoBehaviour
{
	public Animator m_Animator;

	private Transform m_EyeTarget;

	private Transform _transform;

	public GameObject mFishHolder;

	private float mDist_EyeTargetFull = 7.5f;

	public void Awake()
	{
		_transform = transform;
	}

	public void StartTrainer()
	{
		m_Animator.SetLayerWeight(1, 0f);
		m_Animator.enabled = true;
	}

	public void PlayWin(int mWin = 0)
	{
		m_Animator.SetFloat("Variation", mWin);
		m_Animator.SetTrigger("Win");
	}

	public void EndOfIntro()
	{
		m_Animator.SetLayerWeight(1, 1f);
	}

	public void PlayLose()
	{
		m_Animator.SetTrigger("Lose");
	}

	public void GiveFish()
	{
		m_Animator.SetTrigger("GiveFish");
	}

	private void Update()
	{
		EyeFollowTarget();
	}

	private void EyeFollowTarget()
	{
		if (m_EyeTarget != null)
		{
			float sides = 0f;
			float height = 0f;
			float distanceX = m_EyeTarget.transform.position.x - _transform.position.x;
			float distanceY = m_EyeTarget.transform.position.y - _transform.position.y;
			// Offsets are divided by 7.5 units and clamped to ±1: a character 3 units right and 10
			// above gives sides 0.4 and height 1.
			sides = distanceX / mDist_EyeTargetFull;
			height = distanceY / mDist_EyeTargetFull;
			sides = Mathf.Clamp(sides, -1f, 1f);
			height = Mathf.Clamp(height, -1f, 1f);
			m_Animator.SetFloat("HeadTrackHeight", height);
			m_Animator.SetFloat("HeadTrackSides", sides);
		}
		else if (Singleton<PropsManager>.Instance.m_CurrentCharacter != null)
		{
			m_EyeTarget = Singleton<PropsManager>.Instance.m_CurrentCharacter.transform;
		}
	}

	public void RemoveTrainer(float mTimer)
	{
		UnityEngine.Object.Destroy(gameObject, mTimer);
	}
}
