/*
 * Shows one sea animal in the choose-animal popup with its localized name, energy bar, level and
 * icon, all read from ProgressionManager. SetPopup must come before UpdateElement, because
 * UpdateElement reads the popup's current animal to pick the name material and the selection
 * marker. A click passes the type to the popup, unless the element is locked for low energy, in
 * which case a no-energy message popup opens instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DaltaZo;

public class ChooseAnimalElement : MonoBehaviour
{
	public AnimalType m_Type;
	public GameObject m_SelectObj;
	public Image m_EnergyBar;
	public Image m_IconAnimal;
	public TextMeshProUGUI m_LevelDisplay;
	public TextMeshProUGUI m_NameDisplay;
	public Material m_NameSelect;
	public Material m_NameUnselect;

	// -----------------------------
	private ChooseAnimalPopup m_Popup;
	private bool m_Locked;


	// -----------------------------

	public void SetPopup( ChooseAnimalPopup popup)
	{
		m_Popup = popup;
		UpdateElement();
	}
	
	public void UpdateElement()
	{
		ProgressionManager.SeaAnimal tAnimal = ProgressionManager.Instance.GetSeaAnimal( m_Type );
		m_NameDisplay.text = LocalizationManager.Instance.GetString( tAnimal.Data.m_NameLocID );

		// Unlocked
		if( tAnimal.m_Unlock == false )
		{
			// An animal that is not unlocked hides the whole element; the name was already set
			// above, and the other visuals keep their previous values.
			gameObject.SetActive( false );
			return;
		}

		m_EnergyBar.fillAmount = tAnimal.m_Energy;
		m_LevelDisplay.text = tAnimal.m_Level.ToString();
		m_IconAnimal.sprite = tAnimal.Data.m_IconAnimal.Load<Sprite>();
		
		// The energy cost is the standard loss, or the custom loss when the popup's theme is
		// anything other than None.
		float tEnergyNeeded = Singleton<GameplayValues>.Instance.m_EnergyLost_Standard;
		if( ChooseAnimalPopup.m_Theme != TheatreTheme.None )
			tEnergyNeeded = Singleton<GameplayValues>.Instance.m_EnergyLost_Custom;
		
		// Energy
		m_Locked = false;
		// Low energy only locks the element in the level selector state or while the custom shows
		// popup is open; anywhere else any shown animal can be picked.
		if( Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.LevelSelector || WindowManager.Instance.GetWindow(WindowID.ID.CustomShowsPopup ) != null )
		{
			if( tAnimal.m_Energy < tEnergyNeeded )
			{
				m_Locked = true;
			}
		}

		m_NameDisplay.fontMaterial = ( m_Type == m_Popup.CurrentAnimal ) ? m_NameSelect : m_NameUnselect;
		m_SelectObj.SetActive( m_Type == m_Popup.CurrentAnimal );
	}

	public void OnClick_Element()
	{
		if( m_Locked == false )
		{
			m_Popup.SelectAnimal( m_Type );
		}
		else
		{
			MessagePopup.LoadPopup( OnEnergyMessageLoad );
		}
	}

	public void OnEnergyMessageLoad( MessagePopup i_Popup )
	{
		i_Popup.SetInfoPopup( LocalizationManager.Instance.GetString( LocID.id_NoEnergy_Title ) , LocalizationManager.Instance.GetString( LocID.id_NoEnergy_Message ) , string.Empty , true );
	}
}
