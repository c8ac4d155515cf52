/*
 * Popup for buying one shop item. SetupPopup fills in the localized name, the store price and a 3D
 * preview for the given item ID. Buy subscribes to ShopManager's static purchase-success event and
 * starts the purchase; on success the popup closes, saves all data and unsubscribes. m_CallbackEnd
 * runs when the window is destroyed.
 */
using UnityEngine;
using DaltaZo;
using TMPro;

public class PurchaseItemPopup : Window
{
	public TextMeshProUGUI		m_NameItem;
	public TextMeshProUGUI		m_Price;
	public Transform 			m_3D;

	public CallbackEnd			m_CallbackEnd;

	private ShopManager.ItemID m_ItemID;

	public delegate void		LoadedCallback(PurchaseItemPopup ao_Popup);
	
	static LoadedCallback	m_LoadedCallback = null;

	public delegate void CallbackEnd();

	protected override void Start()
	{
		base.Start();
		
		if(m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}

	void OnDestroy()
	{
		if(m_CallbackEnd != null)
		{
			m_CallbackEnd();
		}
	}

	public void SetupPopup(ShopManager.ItemID i_ItemID)
	{
		m_ItemID = i_ItemID;

		ShopManager.ShopElement l_Element = Singleton<ShopManager>.Instance.GetShopElement (m_ItemID);

		PurchaseManager.ProductInformation l_ProductInformation =  Singleton<PurchaseManager>.Instance.GetProductInformationByName(m_ItemID.ToString(), false);

		// Code point 160 is a no-break space, which is swapped for a plain space. With no product
		// information, the localized unavailable text is shown.
		m_Price.text = (l_ProductInformation != null) ? l_ProductInformation.GetFormattedPrice().Replace(char.ConvertFromUtf32(160), " ") : Singleton<LocalizationManager>.Instance.GetString(LocID.id_ShopPopup_Unavailable);
		// The key is built from the enum name: an item ID named X reads id_ShopPopup_X.
		m_NameItem.text = Singleton<LocalizationManager>.Instance.GetString("id_ShopPopup_"+ m_ItemID.ToString());

		GameObject l_Prefab = l_Element.m_Icon.Instantiate ();

		l_Prefab.GetComponent<GameItem>().AddInIcon(m_3D);
	}

	public void OnClick_Buy()
	{
		// Subscribed before BuyItem, so a success raised during the call still reaches
		// PurchaseCallback.
		ShopManager.OnPurchaseSuccess += PurchaseCallback;

		Singleton<ShopManager>.Instance.BuyItem(m_ItemID.ToString());
	}

	private void PurchaseCallback()
	{
		Close();
		Singleton<SaveServerManager>.Instance.SaveAll();
		ShopManager.OnPurchaseSuccess -= PurchaseCallback;
	}
	
	public void OnClick_Cancel()
	{
		Close();
	}
	
	public static bool		LoadPopup(LoadedCallback ao_Callback)
	{
		if(m_LoadedCallback == null && Singleton<WindowManager>.Exists())
		{
			m_LoadedCallback = ao_Callback;
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.PurchaseItemPopup);
			return true;
		}
		return false;
	}
}
