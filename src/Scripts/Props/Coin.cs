/*
 * A spinning coin collected through a separate trigger object that calls TriggerEnter.
 * CoinAnimation completes the prop at once, then plays the effect and sound and flies the coin
 * toward a screen corner for up to half a second.
 */
using UnityEngine;
using System.Collections;
using RenneVan;

public class Coin : PropBase, ITriggerable
{
	public PropsGenericTrigger m_Trigger;
	Vector3 screenPositionToReach = Vector3.zero;

	public override void Start ()
	{
		base.Start ();

		m_Trigger.m_Parent = this;

		screenPositionToReach.x = 60;
		screenPositionToReach.y = Screen.height - 50;
		screenPositionToReach.z = -Singleton<MinigameCamera>.Instance.m_MaxPosZ;
	}

	public override void FixedUpdate ()
	{
		base.FixedUpdate ();

		transform.Rotate (0, Time.deltaTime * 200, 0);
    }

	public override void OnDestroy ()
	{
		if (m_Trigger != null) {
			Destroy (m_Trigger.gameObject);
		}

		base.OnDestroy ();
	}

	public void TriggerEnter (Collider collider, PropsGenericTrigger trigger = null)
	{
		MinigameCharacter m_Character = collider.GetComponentInParent<MinigameCharacter> ();

		if (m_Character == null)
			return;
		
		// A coin touched while still spawning can still be collected; the spawn animation is told
		// to stop first.
		if (InSpawningPhase) {
			m_StopSpawnAnim = true;
		}
		
		StartCoroutine (CoinAnimation ());
	}

	public void TriggerExit (Collider collider, PropsGenericTrigger trigger = null)
	{

	}

    /// <summary>
    /// Left empty so the base bounds handling never applies to coins.
    /// </summary>
    protected override void HandleBounds()
    {
    }

    public IEnumerator CoinAnimation () {
		CompleteProp (true, 0.5f, false, true, true);
		MinigameFXManager.Instance.Instantiate (MinigameFXManager.Instance.fx_Coin_Collected, transform.position, false);

		float safeTimer = 0.5f;

		Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_coin);

		// The flight ends within 100 pixels of the target or after 0.5 s, moving 1300 pixels per
		// second in screen space.
		while (Vector3.Distance(Camera.main.WorldToScreenPoint (transform.position), screenPositionToReach) > 100 && safeTimer > 0) {
			transform.position = Camera.main.ScreenToWorldPoint (Vector3.MoveTowards (Camera.main.WorldToScreenPoint (transform.position), screenPositionToReach, Time.deltaTime * 1300));
			safeTimer -= Time.deltaTime;
			yield return null;
		}
    }


}
