/*
 * A gesture-minigame coin that is not a prop. Collect asks the parent MinigameGestures whether the
 * coin may be taken. If so, the coin flies to the corner, adds m_ScoreValue through ScoreManager
 * and deactivates itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoinGesture : MonoBehaviour
{
	MinigameGestures m_Gestures;
	[HideInInspector] public bool m_Collected = false;
	public int m_ScoreValue = 0;

	Vector3 screenPositionToReach = Vector3.zero;

	public void Start ()
	{
		m_Gestures = GetComponentInParent<MinigameGestures> ();

		screenPositionToReach.x = 50;
		screenPositionToReach.y = Screen.height - 40;
		screenPositionToReach.z = -Singleton<MinigameCamera>.Instance.m_MaxPosZ;
	}

	public void Update ()
	{
		transform.Rotate (0, Time.deltaTime * 100, 0);
	}

	public void Collect ()
	{
		if(!m_Collected){
			// A refused collect returns before m_Collected is set, so the same coin can be tried
			// again later.
			if (!m_Gestures.OnCollect (gameObject))
				return;

			Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_coin);

			StartCoroutine (CoinAnimation());
		}
		m_Collected = true;
	}


	public IEnumerator CoinAnimation () {

		MinigameFXManager.Instance.Instantiate (MinigameFXManager.Instance.fx_Coin_Collected, transform.position, false);

		float safeTimer = 1;

        // The flight stops within 40 pixels or after 1 s, moving 1200 pixels per second. Coins are
        // awarded only when the flight ends.
        while (Vector3.Distance(Camera.main.WorldToScreenPoint(transform.position), screenPositionToReach) > 40 && safeTimer > 0)
        {
            transform.position = Camera.main.ScreenToWorldPoint(Vector3.MoveTowards(Camera.main.WorldToScreenPoint(transform.position), screenPositionToReach, Time.deltaTime * 1200));
            safeTimer -= Time.deltaTime;
            yield return null;
        }

		Singleton<ScoreManager>.Instance.AddCoins (m_ScoreValue);

		gameObject.SetActive (false);
	}

}
