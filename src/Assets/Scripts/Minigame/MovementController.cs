/*
 * Spawns the current sea animal at start and relays finger input to it. Start instantiates the
 * animal's linked object at the spawn point, turned 90 degrees about y, gives it its data and
 * hands it to the camera. It then builds a PointerInfo and passes it, with the level bounds and
 * lock zone, to the character. Input then flows from FingerInput through this class and
 * PointerInfo to the character's handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MovementController : MonoBehaviour
{
	public class PointerInfo
	{
		public delegate void onPointerEvent();

		public bool m_IsHeld;

		public int m_IdRelease;

		public PointerEventData m_Data;

		public event onPointerEvent OnPointerDown;

		public event onPointerEvent OnPointerLeave;

		public event onPointerEvent OnPointerDrag;

		/// <summary>
		/// Write-only trigger: assigning true raises OnPointerLeave, assigning false does nothing,
		/// and no value is kept.
		/// </summary>
		public bool PointerLeave
		{
			set
			{
				if (value && this.OnPointerLeave != null)
				{
					this.OnPointerLeave();
				}
			}
		}

		public bool PointerDown
		{
			set
			{
				if (value && this.OnPointerDown != null)
				{
					this.OnPointerDown();
				}
			}
		}

		public void UpdatePointer(PointerEventData i_data)
		{
			// Stored before raising the event so drag handlers read the new data.
			m_Data = i_data;
			if (this.OnPointerDrag != null)
			{
				this.OnPointerDrag();
			}
		}
	}

	public enum InteractionType
	{
		NONE,
		DOWN,
		UP,
		MOVING
	}

	public const string assetPath = "Minigame/SeaAnimals/";

	public MinigameCamera m_MinigameCamera;

	public FingerInput m_FingerInput;

	public GameObject m_LockZone;

	public Transform m_PositionSpawn;

	public float m_ZDistanceLookAt = 9f;

	private MinigameCharacter m_Character;

	private PointerInfo m_PointerInfo;

	private void Start()
	{
		SeaAnimalData data = Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType).Data;
		GameObject animal = data.linkedObject.Instantiate();
		animal.transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
		m_Character = animal.GetComponent<MinigameCharacter>();
		m_Character.transform.position = m_PositionSpawn.position;
		m_Character.SetData(data);
		data.ForceMinimumLevel(false);
		m_MinigameCamera.m_Character = m_Character;
		m_PointerInfo = new PointerInfo();
		m_Character.SetPosition(m_PointerInfo, Singleton<PropsManager>.Instance.m_LevelBounds, m_LockZone);
		m_PointerInfo.OnPointerDown += m_Character.OnPointerDown;
		m_PointerInfo.OnPointerLeave += m_Character.OnPointerLeave;
		m_PointerInfo.OnPointerDrag += m_Character.OnPointerDrag;
		m_FingerInput.Drag_Evt += OnDrag;
		m_FingerInput.Up_Evt += OnPointerLeave;
		m_FingerInput.Down_Evt += OnPointerDown;
	}

	private void OnDrag(PointerEventData i_Data)
	{
		m_PointerInfo.UpdatePointer(i_Data);
	}

	private void OnPointerLeave(PointerEventData i_Data)
	{
		m_PointerInfo.m_IdRelease = i_Data.pointerId;
		// The release id is set before the event and m_IsHeld is cleared after it, so leave
		// handlers see the id and still see the pointer held.
		m_PointerInfo.PointerLeave = true;
		m_PointerInfo.m_IsHeld = false;
	}

	private void OnPointerDown(PointerEventData i_Data)
	{
		m_PointerInfo.PointerDown = true;
		m_PointerInfo.m_IsHeld = true;
	}
}
