/*
 * A chest that opens when a character enters its trigger after spawning. It plays a sound and
 * fires the Open animation trigger, spawns its effect 0.7 s later and completes the prop at 1.5 s.
 */
using UnityEngine;

public class Chest : PropBase
{
	public Animator m_Animator;

	public override void OnTriggerEnter (Collider collider)
	{
		base.OnTriggerEnter (collider);

		if (InSpawningPhase)
			return;

		MinigameCharacter m_Character = collider.GetComponentInParent<MinigameCharacter> ();

		if (m_Character != null) {
			Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_chest_open);
			
			m_Animator.SetTrigger ("Open");
			Invoke ("SpawnFx", 0.7f);

			Invoke ("Complete", 1.5f);
            
		}
	}

	public void SpawnFx () {
		MinigameFXManager.Instance.Instantiate (MinigameFXManager.Instance.fx_Chest, transform.position, false);
	}

	public void Complete () {
		CompleteProp (true, 0, false, true);
	}
}
