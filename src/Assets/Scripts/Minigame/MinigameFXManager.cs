/*
 * Spawns minigame visual effects from prefab references set in the inspector, all at identity
 * rotation, through one shared singleton instance. Instantiate and InstantiateOnWaterLevel
 * schedule destruction three seconds after spawning. InstantiateOnWaterLevel first moves the spawn
 * height to the water surface, and a persistent Instantiate skips the timer.
 * InstantiateWithParticleStop instead hands the object to a coroutine on this manager, which ends
 * emission after a delay and destroys everything two seconds later.
 */
using System;
using System.Collections;
using UnityEngine;

public class MinigameFXManager : Singleton<MinigameFXManager>
{
	public GameObject fx_Goal_Left;

	public GameObject fx_Goal_Right;

	public GameObject fx_In_Splash_Small;

	public GameObject fx_In_Splash_Big;

	public GameObject fx_Out_Splash_Small;

	public GameObject fx_Out_Splash_Big;

	public GameObject fx_Prop_Complete;

	public GameObject fx_Confetti_Cone;

	public GameObject fx_Coin_Collected;

	public GameObject fx_Coin_Collected_LastBig;

	public GameObject fx_Crowd_Splash_L;

	public GameObject fx_Crowd_Splash_R;

	public GameObject fx_Spectator_Pop;

	public GameObject fx_Spectator_DePop;

	public GameObject fx_TrainerKiss;

	public GameObject fx_Pinata_Hit1;

	public GameObject fx_Pinata_Hit2;

	public GameObject fx_Chest;

	public GameObject fx_BaloonHit;

	public GameObject fx_DoubleJump;

	/// <summary>
	/// With persistant set, no destroy timer is scheduled, so the caller must remove the returned
	/// object.
	/// </summary>
	public GameObject Instantiate(GameObject obj, Vector3 position, bool persistant = false)
	{
		GameObject fx = UnityEngine.Object.Instantiate(obj, position, Quaternion.identity);
		if (!persistant)
		{
			UnityEngine.Object.Destroy(fx, 3f);
		}
		return fx;
	}

	public GameObject InstantiateOnWaterLevel(GameObject obj, Vector3 position)
	{
		position.y = PropsManager.m_SurfacePosition;
		GameObject fx = UnityEngine.Object.Instantiate(obj, position, Quaternion.identity);
		UnityEngine.Object.Destroy(fx, 3f);
		return fx;
	}

	/// <summary>
	/// Cleanup runs as a coroutine on this manager, so disabling or destroying the manager before
	/// delay plus two seconds leaves the effect alive.
	/// </summary>
	public GameObject InstantiateWithParticleStop(GameObject obj, Vector3 position, float delay)
	{
		GameObject go = UnityEngine.Object.Instantiate(obj, position, Quaternion.identity);
		StartCoroutine(ParticleStopDelay(go, delay));
		return go;
	}

	private IEnumerator ParticleStopDelay(GameObject go, float delay)
	{
		yield return new WaitForSeconds(delay);
		ParticleSystem[] parentSystems = go.GetComponents<ParticleSystem>();
		ParticleSystem[] childSystems = go.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem system in parentSystems)
		{
			system.Stop();
		}
		foreach (ParticleSystem system in childSystems)
		{
			system.Stop();
		}
		yield return new WaitForSeconds(2f);
		foreach (ParticleSystem system in parentSystems)
		{
			UnityEngine.Object.Destroy(system.gameObject);
		}
		foreach (ParticleSystem system in childSystems)
		{
			UnityEngine.Object.Destroy(system.gameObject);
		}
		UnityEngine.Object.Destroy(go);
	}
}
