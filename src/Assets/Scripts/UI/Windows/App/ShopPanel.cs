/*
 * Fills one shop entry from a ShopManager element: the price from PurchaseManager, the localized
 * texts, and either a 3D animal with speed and jump stats or a 2D bundle icon. SetupPanel must be
 * called first. It stores the element and the popup, then runs InitPanel for the fixed content and
 * UpdatePanel for the bought state. UpdatePanel can be rerun on its own to refresh the buy button.
 * Buying is passed to the popup by item ID, and the info button toggles between two animator
 * triggers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BE;

public class ShopPanel : MonoBehaviour
{
	public TextMeshProUGUI m_NameLabel;
	public TextMeshProUGUI m_NameInfoLabel;
	public TextMeshProUGUI m_DescriptionLabel;
	public TextMeshProUGUI m_BoughtLabel;
	public TextMeshProUGUI m_PriceLabel;
	public Transform m_3DParent;
	public Image m_2DIcon;
	public GameObject m_BtnBuy;
	public Image m_IconAnimal;
	public GameObject m_Stats;
	public GameObject[] m_StatSpeed;
	public GameObject[] m_StatJump;

	[Header("Anim")]
	public Animator m_Anim;
	[AnimatorParameter("m_Anim")]
	public string m_TriggerPanel;
	[AnimatorParameter("m_Anim")]
	public string m_TriggerInfo;

	private ShopManager.ShopElement m_Element;
	private ShopPopup m_Popup;
	private GameObject m_Icon;
	private bool m_InfoShown;

	public void SetupPanel( ShopManager.ShopElement i_Item , ShopPopup i_Popup )
	{
		m_Popup = i_Popup;
		m_Element = i_Item;
		InitPanel();
		UpdatePanel();
	}


	public void InitPanel()
	{
		PurchaseManager.ProductInformation tInfo = PurchaseManager.Instance.GetProductInformationByName( m_Element.m_ItemID.ToString() );
		// Without product information the price shows the unavailable text; otherwise character
		// code 160 in the formatted price is replaced by a plain space.
		m_PriceLabel.text = ( tInfo == null ) ? LocalizationManager.Instance.GetString( LocID.id_ShopPopup_Unavailable ) : tInfo.GetFormattedPrice().Replace( System.Convert.ToChar(160).ToString() , " " );
		m_BoughtLabel.text = LocalizationManager.Instance.GetString( LocID.id_ShopPopup_PoolBought );
		// The description key is built from the item ID's name, so each item needs a matching
		// localization entry.
		m_DescriptionLabel.text = LocalizationManager.Instance.GetString( "id_ShopPopup_desc_"+m_Element.m_ItemID.ToString() );

		switch( m_Element.m_ElementType )
		{
			case ShopManager.ElementType.Animal:
				m_Icon = m_Element.m_Icon.Instantiate();
				m_Icon.GetComponent<GameItem>().AddInIcon( m_3DParent );
				
				// A single-animal entry only uses the first animal type in its list.
				ProgressionManager.SeaAnimal tAnimal = ProgressionManager.Instance.GetSeaAnimal( m_Element.m_AnimalType[0] );
        		m_NameLabel.text = LocalizationManager.Instance.GetString( tAnimal.Data.m_NameLocID );
				m_NameInfoLabel.text = m_NameLabel.text;
				m_IconAnimal.sprite = tAnimal.Data.m_IconBuildAnimal.Load<Sprite>();
				
				// Stats
				int speed = tAnimal.Data.GetSpeedValue( 1 );
				int jump = tAnimal.Data.GetJumpValue( 1 );
				
				for( int i = 0 ; i < m_StatSpeed.Length ; i++ )
				{
					m_StatSpeed[ i ].SetActive( i < speed );
				}
				for( int i = 0 ; i < m_StatJump.Length ; i++ )
				{
					m_StatJump[ i ].SetActive( i < jump );
				}
				m_2DIcon.gameObject.SetActive( false );
			break;

			case ShopManager.ElementType.AnimalBundle:
				m_Stats.SetActive( false );

				m_NameLabel.text = LocalizationManager.Instance.GetString( m_Element.m_NameLocID );
				m_NameInfoLabel.text = LocalizationManager.Instance.GetString( m_Element.m_NameLocID );
				m_IconAnimal.gameObject.SetActive( false );
				m_2DIcon.sprite = m_Element.m_Icon.Load<Sprite>();
			break;
		}
	}

	public void UpdatePanel()
	{
		bool tBought = false;
		switch( m_Element.m_ElementType )
		{
			case ShopManager.ElementType.Animal:
				ProgressionManager.SeaAnimal tAnimal = ProgressionManager.Instance.GetSeaAnimal( m_Element.m_AnimalType[0] );
				// A single animal counts as bought when it is unlocked or its building pool is
				// owned.
				tBought = tAnimal.m_Unlock || tAnimal.m_BuildingPool;
			break;

			case ShopManager.ElementType.AnimalBundle:
				// A bundle counts as bought only if every listed animal is unlocked; the building
				// pool is not checked here, and an empty list leaves it counted as bought.
				tBought = true;
				List<ProgressionManager.SeaAnimal> tAnimals = new List<ProgressionManager.SeaAnimal>();
				ProgressionManager.SeaAnimal tTempAnimal = null;
				for( int i = 0 ; i < m_Element.m_AnimalType.Count ; i++ )
				{
					tTempAnimal = ProgressionManager.Instance.GetSeaAnimal( m_Element.m_AnimalType[ i ] );
					tAnimals.Add(tTempAnimal);
					
					if( tTempAnimal.m_Unlock == false )
						tBought = false;
				}
			break;
		}
		if( tBought )
		{
			m_BoughtLabel.gameObject.SetActive( true );
			m_BtnBuy.SetActive( false );
		}
		else
		{
			m_BoughtLabel.gameObject.SetActive( false );
			m_BtnBuy.SetActive( true );
		}
	}

	public void OnClick_Buy()
	{
		m_Popup.OnBuyElement( m_Element.m_ItemID );
	}

	private void OnEnable()
	{
		// Each time the panel is enabled the info flag restarts as hidden, so the next info click
		// plays the info trigger.
		m_InfoShown = false;
	}

	public void OnClick_Info()
	{
		m_InfoShown = !m_InfoShown;

		if( m_InfoShown )
		{
			m_Anim.SetTrigger( m_TriggerInfo );
		}
		else
		{
			m_Anim.SetTrigger( m_TriggerPanel );
		}

	}
}
