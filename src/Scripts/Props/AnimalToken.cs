/*
 * A collectible token that only counts when the current animal type equals m_AnimalTypeNeeded.
 * Start links the separate trigger object back to this prop, then picks the on or off texture and
 * hides the bling if the token is inactive. The trigger calls TriggerEnter, which plays a sound
 * for the animal and starts CoinAnimation. CoinAnimation flies the token toward a screen corner,
 * completes the prop and destroys it.
 */
using UnityEngine;
using System.Collections;
using RenneVan;

public class AnimalToken : PropBase, ITriggerable
{
	public PropsGenericTrigger m_Trigger;
    public AnimalType m_AnimalTypeNeeded;
    public bool bActive;
    public GameObject mCoinGo;
    public Texture mTextureOn;
    public Texture mTextureOff;
    public MeshRenderer mMeshRenderer;
    public GameObject m_Bling;
    Vector3 screenPositionToReach = Vector3.zero;

	public override void Start ()
	{
		base.Start ();

		m_Trigger.m_Parent = this;

		// The target is in screen pixels: 60 from the left and 50 below the top, because screen y
		// grows upward from the bottom. The z value is the depth that ScreenToWorldPoint uses as
		// distance from the camera.
		screenPositionToReach.x = 60;
		screenPositionToReach.y = Screen.height - 50;
		screenPositionToReach.z = -Singleton<MinigameCamera>.Instance.m_MaxPosZ;

        //check for token activation
        bActive = false;
        if(ProgressionManager.m_CurrentAnimalType == m_AnimalTypeNeeded)
        {
            bActive = true;
            mMeshRenderer.material.mainTexture =  mTextureOn;
        }
        else
        {
            mMeshRenderer.material.mainTexture = mTextureOff;
            m_Bling.SetActive(false);
        }
	}

	public override void FixedUpdate ()
	{
		base.FixedUpdate ();

		transform.Rotate (0, Time.deltaTime * 100, 0);

	}

	public override void OnDestroy ()
	{
		if (m_Trigger != null)
        {
			// The trigger lives on its own object, so it has to be destroyed together with the
			// token.
			Destroy (m_Trigger.gameObject);
		}

		base.OnDestroy ();
	}

	public void TriggerEnter (Collider collider, PropsGenericTrigger trigger = null)
	{
		MinigameCharacter m_Character = collider.GetComponentInParent<MinigameCharacter> ();

		if (m_Character == null || !bActive)
        {
			return;
		}

        // Only Shark and OrcaWhale have a pickup sound; other animal types collect silently.
        if(ProgressionManager.m_CurrentAnimalType == AnimalType.Shark)
        {
            AudioManager.Instance.Play(AudioID_Global.sw_shark_coin);
        }
        else if(ProgressionManager.m_CurrentAnimalType == AnimalType.OrcaWhale)
        {
            AudioManager.Instance.Play(AudioID_Global.sw_orca_coin);
        }


        StartCoroutine(CoinAnimation());
	}

	public void TriggerExit (Collider collider, PropsGenericTrigger trigger = null)
	{

	}

	public IEnumerator CoinAnimation () {
		
		MinigameFXManager.Instance.Instantiate (MinigameFXManager.Instance.fx_Coin_Collected, transform.position, false);

		float safeTimer = 0.5f;
        
            // The flight stops within 100 pixels of the target or after 0.5 s. At 60 fps each
            // frame moves about 1300 × 0.0167 ≈ 22 pixels, so the timer caps the flight at about
            // 30 frames. The distance and the step both include the depth component.
            while (Vector3.Distance(Camera.main.WorldToScreenPoint(transform.position), screenPositionToReach) > 100 && safeTimer > 0)
            {
                transform.position = Camera.main.ScreenToWorldPoint(Vector3.MoveTowards(Camera.main.WorldToScreenPoint(transform.position), screenPositionToReach, Time.deltaTime * 1300));
                safeTimer -= Time.deltaTime;
                yield return null;
            }
        

        CompleteProp(true, 0, false);
        Destroy (gameObject, 0.1f);
    }


}
