/*
 * Runs one coin-tracing gesture: each frame, line renderer point i follows uncollected coin i
 * while a 0.2 second start delay counts down. OnCollect refuses coins during that delay. The last
 * counted coin spawns the big effect, and one second later, via Invoke, GestureEnded starts
 * acrobatics, stops the props timer, awards XP once and shrinks the gesture away.
 */
using System;
using System.Collections;
using UnityEngine;

public class MinigameGestures : MonoBehaviour
{
	public GestureType m_GestureType;

	public CoinGesture[] m_Coins;

	public LineRenderer m_LineRenderer;

	private int m_CollectedCoins;

	[HideInInspector]
	public bool mXpAwarded;

	private float m_DelayTimer = 0.2f;

	public int mPropsCompleted_RewardXP = 5;

	public void Update()
	{
		for (int i = 0; i < m_Coins.Length; i++)
		{
			if (!m_Coins[i].m_Collected)
			{
				m_LineRenderer.SetPosition(i, m_Coins[i].transform.position + Vector3.forward * 1.2f);
			}
		}
		m_DelayTimer -= Time.deltaTime;
	}

	public bool OnCollect(GameObject obj)
	{
		if (m_DelayTimer > 0f)
		{
			return false;
		}
		m_CollectedCoins++;
		if (m_CollectedCoins == m_Coins.Length)
		{
			Singleton<MinigameFXManager>.Instance.Instantiate(Singleton<MinigameFXManager>.Instance.fx_Coin_Collected_LastBig, obj.transform.position);
			Invoke("GestureEnded", 1f);
		}
		return true;
	}

	public IEnumerator ScaleAndDestroy()
	{
		while (transform.localScale.magnitude > 0.1f)
		{
			// Shrinks by 0.8 per frame: from unit scale, magnitude about 1.73, it takes 13 frames
			// to drop below 0.1.
			transform.localScale *= 0.8f;
			yield return null;
		}
		UnityEngine.Object.Destroy(gameObject);
		foreach (CoinGesture coin in m_Coins)
		{
			UnityEngine.Object.Destroy(coin);
		}
	}

	public void GestureEnded()
	{
		Singleton<PropsManager>.Instance.BeginAcrobatics();
		Singleton<PropsManager>.Instance.m_TimerStopped = true;
		ProgressionManager.SeaAnimal seaAnimal = Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType);
		if (seaAnimal != null && !mXpAwarded)
		{
			mXpAwarded = true;
			seaAnimal.mCurrent_XP_Progression += mPropsCompleted_RewardXP;
		}
		StartCoroutine(ScaleAndDestroy());
	}
}
