/*
 * Drives one animal card in the animal selection window, along with its 3D model. A locked card
 * shows its store price, and an unlocked card shows level, energy, XP, and speed and jump stats.
 * InitPanel must run first: it stores the type and window, reads the animal from
 * ProgressionManager, builds the fixed content once through SetInfos and then calls UpdatePanel.
 * UpdatePanel can be rerun whenever the window's current animal or the ownership changes, and a
 * click asks the window to select this animal.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BE;

public class SelectAnimalPanel : MonoBehaviour
{
	[Header("Select Animal Panel")]
	public GameObject[] m_StatSpeed;
	public GameObject[] m_StatJump;
	public Transform m_3D;
	public Animator m_Animator;
	public Material m_MatActive;
	public Material m_MatInactive;
	public Material m_MatInactiveLock;
	[AnimatorParameter("m_Animator")]
	public string m_AnimatorOn;
	[AnimatorParameter("m_Animator")]
	public string m_AnimatorOff;
	public EventButton m_Button;
	public Color m_OriginalColor;
	public GameObject m_SelectObj;
	
	[Header("Locked")]
	public GameObject m_LockObj;
	public GameObject m_LockGlow;
	public GameObject m_LockGlowNew;
	public TextMeshProUGUI m_LockName;
	public TextMeshProUGUI m_LocNew;
	public TextMeshProUGUI m_LabelPrice;
	
	[Header("Unlocked")]
	public GameObject m_UnlockObj;
	public GameObject m_UnlockGlow;
	public TextMeshProUGUI m_UnlockName;
	public Image m_Energy;
	public TextMeshProUGUI m_Level;
	public Image m_XP;

	// ------------------------------------------------
	private AnimalType m_AnimalType;
	private SelectAnimalWindow m_Window;

	// Animal Type description
	private ProgressionManager.SeaAnimal m_SeaAnimal;
	private string m_StructureUniqueID;
	private bool m_Selected;
	private GameObject m_3DIcon;
	private GameObject m_HighlightGo; // for highlight purpose


	// ------------------------------------------------
	// Info Panel
	// ------------------------------------------------

	public ShopManager.ItemID PurchaseID
	{
		get
		{
			// Maps the animal type to its store item; any type not listed falls back to the shark
			// item.
			ShopManager.ItemID tID = ShopManager.ItemID.shark;
			switch( m_AnimalType )
			{
				case AnimalType.Mermaid:
					tID = ShopManager.ItemID.mermaid;
					break;
				case AnimalType.Shark:
					tID = ShopManager.ItemID.shark;
					break;
				case AnimalType.OrcaWhale:
					tID = ShopManager.ItemID.orca;
					break;
				case AnimalType.Mermaid2:
					tID = ShopManager.ItemID.mermaidblack;
					break;
				case AnimalType.Unicorn:
					tID = ShopManager.ItemID.unicorn;
					break;
			}
			return tID;
		}
	}

	public AnimalType AnimalType
	{
		get { return m_AnimalType; }
	}

	public string BuildingID
	{
		get { return m_StructureUniqueID; }
	}

	public ProgressionManager.SeaAnimal SeaAnimal
	{
		get { return m_SeaAnimal; }
	}
	

	public void InitPanel( AnimalType i_AnimalType , SelectAnimalWindow i_Window )
	{
		m_AnimalType = i_AnimalType;
		m_Window = i_Window;
		m_SeaAnimal = ProgressionManager.Instance.GetSeaAnimal( m_AnimalType );

		SetInfos();
		UpdatePanel();
	}

	private void SetInfos()
	{
		// Set infos
		m_UnlockGlow.SetActive( false );
		m_SelectObj.SetActive( false );
		m_LockGlow.SetActive( false );
		m_LockGlowNew.SetActive( false );

		// The GameObject is renamed after the animal type.
		name = m_AnimalType.ToString();

		PurchaseManager.ProductInformation tInfo = PurchaseManager.Instance.GetProductInformationByName( PurchaseID.ToString() );
		// Without product information the unavailable text is shown; otherwise character code 160
		// in the formatted price becomes a plain space.
		m_LabelPrice.text = ( tInfo == null ) ? LocalizationManager.Instance.GetString( LocID.id_ShopPopup_Unavailable ) : tInfo.GetFormattedPrice().Replace( System.Convert.ToChar(160).ToString() , " " );
		string tName = LocalizationManager.Instance.GetString( m_SeaAnimal.Data.m_NameLocID );
		m_LockName.text = tName;
		m_UnlockName.text = tName;

		m_Level.text = m_SeaAnimal.m_Level.ToString();

		// Stats
		int speed = m_SeaAnimal.Data.GetSpeedValue( m_SeaAnimal.m_Level );
		// Stats use the animal's current level. For example, a jump value of 2 activates the first
		// two jump objects and hides the rest.
		int jump = m_SeaAnimal.Data.GetJumpValue( m_SeaAnimal.m_Level );

		for( int i = 0 ; i < m_StatSpeed.Length ; i++ )
		{
			m_StatSpeed[ i ].SetActive( i < speed );
		}

		for( int i = 0 ; i < m_StatJump.Length ; i++ )
		{
			m_StatJump[ i ].SetActive( i < jump );
		}

		m_Energy.fillAmount= m_SeaAnimal.m_Energy;
		m_XP.fillAmount = m_SeaAnimal.LevelProgression(); 

		// Get the prefab
		m_3DIcon = m_SeaAnimal.Data.m_3DIconAnimal.Instantiate();
		GameItem tGameItem = m_3DIcon.GetComponent<GameItem>();
		m_HighlightGo = m_3DIcon.GetComponentInChildren<SkinnedMeshRenderer>().gameObject;
		tGameItem.AddInIcon( m_3D );

		if( m_AnimalType == AnimalType.Unicorn )
		{
			// For the Unicorn, m_3DIcon becomes the skinned mesh child instead of the model root,
			// and the card gets the new label and glow.
			m_3DIcon = m_3DIcon.GetComponentInChildren<SkinnedMeshRenderer>().gameObject;

			m_LocNew.text = LocalizationManager.Instance.GetString( LocID.id_AnimalSelector_New );
			m_LockGlowNew.SetActive( true );
		}
		else
			m_LocNew.text = string.Empty;

		if( m_AnimalType == AnimalType.Mermaid )
		{
			// The Mermaid card carries the tutorial action for selecting an animal in a custom
			// show.
			m_Button.m_TutorialAction = TutorialAction.PlayCustom_SelectAnimal;
		}
	}

	public void UpdatePanel()
	{
		// The locked and unlocked faces are refreshed on every call.
		bool tUnlocked = Unlocked();
		m_LockObj.SetActive( !tUnlocked );
		m_UnlockObj.SetActive( tUnlocked );

		bool tSelected = ( m_Window.CurrentAnimal == m_AnimalType );
		// Selection visuals only change when the selection flips. m_Selected starts false, so a
		// card that is not selected keeps the defaults that SetInfos set.
		if( m_Selected != tSelected )
		{
			m_Selected = tSelected;
			if( m_Selected )
			{
				m_UnlockGlow.SetActive( true );
				m_LockGlow.SetActive( true );
				m_Animator.SetTrigger( m_AnimatorOn );
				m_LockName.fontMaterial = m_MatActive;
				m_UnlockName.fontMaterial = m_MatActive;
			}
			else
			{
				m_UnlockGlow.SetActive( false );
				m_LockGlow.SetActive( false );
				m_LockName.fontMaterial = m_MatInactiveLock;
				m_UnlockName.fontMaterial = m_MatInactive;
				m_Animator.SetTrigger( m_AnimatorOff );
			}

			// The highlight goes onto m_3DIcon, which for the Unicorn is the skinned mesh child
			// and for every other animal is the model root.
			BEUtil.SetHighlight( m_Selected , m_3DIcon , "_MainColor" , true , m_OriginalColor , m_SeaAnimal.Data.m_ColorHighlight );
			
			m_SelectObj.SetActive( m_Selected );
		}
	}

	public bool Unlocked()
	{
		// A card counts as unlocked when the animal is unlocked or its building pool is owned.
		if( m_SeaAnimal.m_Unlock || PoolInInventory() )
			return true;
		
		return false;
	}
	
	public bool PoolInInventory()
	{
		if( m_SeaAnimal.m_BuildingPool )
			return true;
		
		return false;
	}

	// -------------------------------------------
	// Events
	// -------------------------------------------

	public void OnClickPanel()
	{
		m_Window.SelectAnimal( m_AnimalType );
	}
}
