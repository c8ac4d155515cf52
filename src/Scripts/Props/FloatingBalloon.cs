/*
 * A balloon that shows one randomly chosen visual and, after spawning, loops along a path prefab
 * loaded from Resources. It pops when a character or another prop touches it with a solid
 * collider. Its path name and speed can be overridden by timeline values.
 */
using UnityEngine;

public class FloatingBalloon : PropBase
{
	public string m_PathSource;
	public GameObject[] visualList;
	public PropPath m_Path;
	public int m_PathIndex = 0;

	int selectedVisual = 0;

	public float m_MoveSpeed = 1;

	[HandleProp]
	public string PathSource {
		get{
		// The timeline value is used only when it exists and is exactly a string; otherwise the
		// field is used.
		if (timelineObject != null && timelineObject.RetrieveValue("PathSource")!=null)
			{
				if(timelineObject.RetrieveValue("PathSource").GetType() == typeof(string))
					return (string)timelineObject.RetrieveValue("PathSource");
			}
			return m_PathSource;
		}
		set{
			m_PathSource = value;
		}
	}

	[HandleProp]
	public float MoveSpeed {
		get{
		if (timelineObject != null && timelineObject.RetrieveValue("MoveSpeed")!=null)
			{
				if(timelineObject.RetrieveValue("MoveSpeed").GetType() == typeof(float))
					return (float)timelineObject.RetrieveValue("MoveSpeed");
			}
			return m_MoveSpeed;
		}
		set{
			m_MoveSpeed = value;
		}
	}

	public override void Start ()
	{
		base.Start ();

		foreach (GameObject go in visualList) {
			go.SetActive (false);
		}
		// Integer Random.Range excludes the upper bound, so any index from 0 to Length - 1 can be
		// picked.
		selectedVisual = Random.Range (0, visualList.Length);
		visualList [selectedVisual].SetActive (true);

		if (PathSource != string.Empty) {
			// The path is spawned at m_EndSpawnPosition, and its node positions are read as world
			// targets.
			m_Path = Instantiate (Resources.Load (PathSource) as GameObject, m_EndSpawnPosition, Quaternion.identity).GetComponent<PropPath> ();
		}
	}

	public override void Update ()
	{
		base.Update ();

		if (!InSpawningPhase && m_Path != null) {
			// Within 1 unit of a node the balloon moves on to the next one and wraps to 0 after
			// the last, so it keeps circling. For example, 4 nodes are visited in the order 0, 1,
			// 2, 3, 0.
			if (Vector3.Distance (transform.position, m_Path.m_Nodes [m_PathIndex].position) < 1) {
				m_PathIndex++;
			}

			if (m_PathIndex >= m_Path.m_Nodes.Length) {
				m_PathIndex = 0;
			}

			transform.position = Vector3.MoveTowards (transform.position, m_Path.m_Nodes [m_PathIndex].position, MoveSpeed * Time.deltaTime);
		}

	}

	public override void OnTriggerEnter (Collider collider)
	{
		// Returns before the base call, so the base trigger handling also waits until spawning
		// ends.
		if(InSpawningPhase)
			return;
		
		base.OnTriggerEnter (collider);

		MinigameCharacter m_CharacterSeaAnimal = collider.gameObject.GetComponentInParent<MinigameCharacter> ();
		PropBase m_OtherProp = collider.gameObject.GetComponentInParent<PropBase> ();

		if (m_CharacterSeaAnimal != null || m_OtherProp != null) {
			
			// Touches by trigger colliders are ignored; only solid colliders pop the balloon.
			if (!collider.isTrigger) {
				MinigameFXManager.Instance.Instantiate(MinigameFXManager.Instance.fx_BaloonHit, visualList[selectedVisual].transform.position);
				Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sw_balloon_pop,null);

				// The path instance belongs to this balloon, so it is destroyed when the balloon
				// pops.
				if(m_Path != null)
					Destroy(m_Path.gameObject);
				CompleteProp (true, 0, false, true);
			}
		}
	}
}
