using System.Collections.Generic;
using DaltaZo;
using UnityEngine;

/// <summary>
/// The store: a panel per element of the shop, with its price; Buy purchases the element, Restore restores the purchases.
/// </summary>
public class ShopPopup : Window
{
	#region Members
	[Header("Shop Popup")]
	public ShopPanel m_PanelPrefab;
	public Transform m_PanelsRoot;

	private List<ShopPanel> m_Panels = new List<ShopPanel>();
	#endregion

	protected override void Start()
	{
		base.Start();

		foreach (ShopManager.ShopElement l_Element in Singleton<ShopManager>.Instance.m_ShopElements)
		{
			ShopPanel l_Panel = Instantiate(m_PanelPrefab, m_PanelsRoot);
			l_Panel.SetupPanel(l_Element, this);
			m_Panels.Add(l_Panel);
		}
		ShopManager.OnPurchaseSuccess += InitShopItem;
	}

	void OnDestroy()
	{
		ShopManager.OnPurchaseSuccess -= InitShopItem;
	}

	/// <summary>
	/// Shows again which elements are bought.
	/// </summary>
	public void InitShopItem()
	{
		foreach (ShopPanel l_Panel in m_Panels)
		{
			l_Panel.UpdatePanel();
		}
	}

	public void OnBuyElement(ShopManager.ItemID i_ItemID)
	{
		Singleton<ShopManager>.Instance.BuyItem(i_ItemID.ToString());
	}

	public void OnClick_Restore()
	{
		Singleton<ShopManager>.Instance.RestoreTranstactions();
	}
}
