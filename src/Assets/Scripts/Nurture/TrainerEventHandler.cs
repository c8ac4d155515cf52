/*
 * Spawns a splash at m_Anchor's position through MinigameFXManager's water-level placement and
 * plays a water sound. The TriggerSplash methods play the entry sound and the LeaveWater methods
 * play the exit sound. Entry and exit of the same size use the same splash prefab.
 */
using UnityEngine;

public class TrainerEventHandler : MonoBehaviour 
{
	public Transform m_Anchor;
	
	public void TriggerSplash()
	{
		MinigameFXManager.Instance.InstantiateOnWaterLevel(MinigameFXManager.Instance.fx_In_Splash_Big, m_Anchor.transform.position);
		RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.sw_an_water_in,null);
	}

	public void LeaveWater()
	{
		MinigameFXManager.Instance.InstantiateOnWaterLevel(MinigameFXManager.Instance.fx_In_Splash_Big, m_Anchor.transform.position);
		RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.sw_an_water_out,null);
	}


	public void TriggerSplashSmall()
	{
		MinigameFXManager.Instance.InstantiateOnWaterLevel(MinigameFXManager.Instance.fx_In_Splash_Small, m_Anchor.transform.position);
		RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.sw_an_water_in,null);
	}

	public void LeaveWaterSmall()
	{
		MinigameFXManager.Instance.InstantiateOnWaterLevel(MinigameFXManager.Instance.fx_In_Splash_Small, m_Anchor.transform.position);
		RenneVan.AudioManager.Instance.Play(RenneVan.AudioID_Global.sw_an_water_out,null);
	}
}
