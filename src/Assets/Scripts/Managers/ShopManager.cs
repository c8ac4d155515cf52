/*
 * Runs in-app purchases and restores through PurchaseManager and turns each confirmed product into
 * unlocked sea animals. BuyItem starts a purchase, and PurchaseCallback later receives the result,
 * sends analytics and hands success to PurchaseItem, which unlocks animals, raises
 * OnPurchaseSuccess and saves. RestoreTranstactions subscribes CallbackRestoreProduct to the
 * per-product restore event; that handler counts products and re-grants the locked ones, and
 * CallbackRestore unsubscribes and compares the counts to choose the result message. Store product
 * names must equal ItemID member names, since they are parsed with Enum.Parse or compared with
 * ToString().
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DRAVATRO;
using SpilGames.Unity.Utils;

public class ShopManager : Singleton<ShopManager> 
{
	public enum ElementType
	{
		Animal = 0,
		AnimalBundle = 1,
	}

	[System.Serializable]
	public class ShopElement
	{
		public ItemID m_ItemID;
		public ElementType m_ElementType;
		/// <summary>
		/// Animals granted by a bundle; PurchaseItem and CallbackRestoreProduct walk this list for
		/// bundle IDs.
		/// </summary>
		public List<AnimalType> m_AnimalType;
		public ResourcesAsset m_Icon;
		[Enum(typeof(LocID), true, "/")]	public string m_NameLocID;
	}

	/// <summary>
	/// Member names double as store product names: Enum.Parse throws for any name not listed here.
	/// </summary>
	public enum ItemID
	{
		None = 0,
		orca = 1,
		shark = 2,
		mermaid = 3,
		mermaidblack = 4,
		unicorn = 5,
		bundle3v1 = 6,
		bundle5v1 = 7,
	}

	/// <summary>
	/// Bundle IDs need an entry here, because PurchaseItem and CallbackRestoreProduct read its
	/// m_AnimalType through GetShopElement.
	/// </summary>
	public List<ShopElement> m_ShopElements;

	/// <summary>
	/// Name of the purchase in flight, kept so PurchaseCallback can still look up the product when
	/// the purchase record gives none; cleared at the end of every callback.
	/// </summary>
	private string m_LatestItem;
	/// <summary>
	/// Restore result text chosen in CallbackRestore and read later by OnRestoreLoad, because the
	/// popup is filled in its own load callback.
	/// </summary>
	private string m_CurrentMessage;

	/// <summary>
	/// Every product reported during a restore, whether it was re-granted or not.
	/// </summary>
	private int m_TotalRestoreItems;
	/// <summary>
	/// Products actually re-granted during the restore; CallbackRestore compares this with
	/// m_TotalRestoreItems.
	/// </summary>
	private int m_RestoreItems;
	
	/// <summary>
	/// False for the silent restore from PlayerLogin, which then shows neither the wait popup nor
	/// the result popup.
	/// </summary>
	private bool m_RestorePopups;
	
	public bool m_GetFromRestoreTransaction = true;

	public delegate void Callback();
	/// <summary>
	/// Raised by PurchaseItem after unlocking, for purchases and for restores alike.
	/// </summary>
	public static event Callback OnPurchaseSuccess;

	/// <summary>
	/// Set when BuyItem starts and cleared in PurchaseCallback.
	/// </summary>
	public static bool m_ShopBusy = false;

	public override void Awake()
	{
		// Assigned ahead of base.Awake, so the flag is already set when the Singleton base runs
		// its Awake.
		m_DontDestroyOnLoad = true;
		base.Awake();
	}

    public void Start()
    {
    }

    /// <summary>
    /// Transactions left pending are completed through PurchaseCallback first; only when none
    /// remain does a restore run, with popups off.
    /// </summary>
    public void PlayerLogin()
    {
        if( Singleton<PurchaseManager>.Instance.HasPendingTransactions() )
        {
            Singleton<PurchaseManager>.Instance.ProcessPendingTransactions(PurchaseCallback);
        }
        else
        {
            RestoreTranstactions(false);
        }
    }

	/// <summary>
	/// Linear search; with duplicate IDs the first match wins, and null is returned when nothing
	/// matches.
	/// </summary>
	public ShopElement GetShopElement(ItemID i_ID)
	{
		foreach(var shopElem in m_ShopElements)
		{
			if( shopElem.m_ItemID == i_ID )
			{
				return shopElem;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Returns true only when PurchaseManager accepted the request and the wait popup was shown;
	/// the actual outcome arrives later in PurchaseCallback.
	/// </summary>
	public bool BuyItem(string i_Item )
    {
		m_ShopBusy				= true;
		m_GetFromRestoreTransaction = false;
		
        if ( Singleton<PurchaseManager>.Instance.IsBusy() == false )
        {
			// Pending transactions take precedence: they are processed instead and i_Item is not
			// bought, so the method returns false and the caller must buy again.
			if( Singleton<PurchaseManager>.Instance.HasPendingTransactions() )
			{
				Singleton<PurchaseManager>.Instance.ProcessPendingTransactions(PurchaseCallback);
			}
			else
			{
				// Stored before Purchase so that a failing callback can still find the product by
				// name.
				m_LatestItem = i_Item;
				if( Singleton<PurchaseManager>.Instance.Purchase( i_Item, 1,PurchaseCallback) )
				{
					Singleton<DaltaZo.WindowManager>.Instance.AddWindow( DaltaZo.WindowID.ID.WaitPopup, null);
					return true;
				}
				
				// Cleared when Purchase refuses, so a later failure callback does not pick up this
				// stale name.
				m_LatestItem			=string.Empty;
			}
		}

		return false;
    }

	/// <summary>
	/// Returns false when PurchaseManager refuses to start; the handler is only attached on
	/// acceptance, and CallbackRestore detaches it again. PurchaseCallback also schedules this
	/// method by name.
	/// </summary>
	public bool RestoreTranstactions(bool i_Popups = true)
	{
		m_RestorePopups = i_Popups;

		m_TotalRestoreItems = 0;
		m_RestoreItems = 0;
		
		m_GetFromRestoreTransaction = true;
		
        // Counters were reset above so each restore run starts counting from zero.
        if( Singleton<PurchaseManager>.Instance.RestoreTransactions( CallbackRestore ) )
        {
            Singleton<PurchaseManager>.Instance.m_RestoreProductEvent += CallbackRestoreProduct;

			if( m_RestorePopups )
			{
				Singleton<DaltaZo.WindowManager>.Instance.AddWindow( DaltaZo.WindowID.ID.WaitPopup, null);
			}
			return true;
        }
        
		return false;
	}

	/// <summary>
	/// Closes the wait popup, then resolves the product: from the purchase record on SUCCESS,
	/// otherwise by m_LatestItem, which leaves it null when no name is stored.
	/// </summary>
	void PurchaseCallback(PurchaseManager.OPERATION_STATE ao_State, string ao_Information, string ao_SndMsg )
	{
		Singleton<DaltaZo.WindowManager>.Instance.RemoveWindow( DaltaZo.WindowID.ID.WaitPopup );
		var purchase							= Singleton<PurchaseManager>.Instance.GetPurchaseInformation(ao_Information);
		PurchaseManager.ProductInformation product	= null;
		if( ao_State == PurchaseManager.OPERATION_STATE.SUCCESS )
		{
			product								= purchase.GetAssociatedProduct();
		}
		else if( string.IsNullOrEmpty(m_LatestItem) == false )
		{
			product								= Singleton<PurchaseManager>.Instance.GetProductInformationByName(m_LatestItem);
		}

		if( ao_State == PurchaseManager.OPERATION_STATE.SUCCESS )
		{
			// Defaults to the device transaction ID; on Google Android it is replaced by the
			// "orderId" from the purchase JSON when that key exists.
			var transactionIdentifier = purchase.GetDeviceTransactionID();
            if (ApplicationSettings.GetPlatformType() == ApplicationSettings.PlatformType.Type_Android_Google)
            {
                try
                {
                    var originalJson = purchase.GetJSON();
                    if (string.IsNullOrEmpty(originalJson) == false)
                    {
                        var grandparentDictionary = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(originalJson);
                        if (grandparentDictionary.ContainsKey("orderId") == true)
                            transactionIdentifier = grandparentDictionary["orderId"].ResultToString();
                    }
                }
                catch (Exception) {} //Just eat the error and then hope for the best
            }
            SpilGames.Unity.Spil.Instance.TrackIAPPurchasedEvent(purchase.GetProductID(), transactionIdentifier);
			
			// The product name must parse as an ItemID in both calls.
			SendWalletUpdateEvent(product.GetName(), purchase);
			PurchaseItem(product.GetName());
		}
        else if (ao_State == PurchaseManager.OPERATION_STATE.FAILED)
        {
            if (product != null)
            {
                SpilGames.Unity.Spil.Instance.TrackIAPFailedEvent(ao_SndMsg, product.GetID());
            }
            // Instead of an error popup, a restore runs 0.5 s later, so the owned item is granted
            // through CallbackRestoreProduct.
            if( ao_Information.IndexOf( "response: 7" ) != -1 ) //Item already bought
            {
                Invoke("RestoreTranstactions", 0.5f );
            }
            else
            {
                MessagePopup.LoadPopup( OnFailedPopupLoad );
            }
        }
        else
		{
			// This branch covers every state other than SUCCESS and FAILED, and shows the cancel
			// popup.
			if( ao_Information.IndexOf( "response: 7" ) != -1 ) //Item already bought
			{
				Invoke("RestoreTranstactions", 0.5f );
			}
			else
			{
				MessagePopup.LoadPopup( OnCancelPopupLoad );
			}
		}

		// Reached in every branch, so the shop is never left marked busy after a callback.
		m_ShopBusy	= false;
		m_LatestItem = string.Empty;
	}

	/// <summary>
	/// Only orca, shark and mermaid send an inventory event, each with one item of amount 1 and
	/// delta 1; every other ID sends nothing.
	/// </summary>
	void SendWalletUpdateEvent(string i_ID, PurchaseManager.PurchaseInformation purchase)
	{
		ItemID id				= (ItemID)Enum.Parse( typeof( ItemID ), i_ID );
		
		var currencies								= new List<SpilGames.Unity.Helpers.TrackingCurrency>();
		var items									= new List<SpilGames.Unity.Helpers.TrackingItem>();

		// Currency changes
		switch( id )
		{
		case ItemID.orca:
			// orca pool
			items.Add(new SpilGames.Unity.Helpers.TrackingItem());
			items [0].amount = 1;
			items [0].delta = 1;
			items [0].name = "orca pool";
			items [0].type = 2;

			SpilGames.Unity.Spil.Instance.TrackWalletInventoryEvent( "Bought Gems", "Shop Screen", null, items);
			break;
		case ItemID.shark:
			// shark pool
			items.Add(new SpilGames.Unity.Helpers.TrackingItem());
			items [0].amount = 1;
			items [0].delta = 1;
			items [0].name = "shark pool";
			items [0].type = 2;

			SpilGames.Unity.Spil.Instance.TrackWalletInventoryEvent( "Bought Gems", "Shop Screen", null, items);
			break;
		case ItemID.mermaid:
			// mermaid pool
			items.Add(new SpilGames.Unity.Helpers.TrackingItem());
			items [0].amount = 1;
			items [0].delta = 1;
			items [0].name = "mermaid pool";
			items [0].type = 2;

			SpilGames.Unity.Spil.Instance.TrackWalletInventoryEvent( "Bought Gems", "Shop Screen", null, items);
			break;
		}
	}

	/// <summary>
	/// The generic failure texts are swapped for the server-disconnected texts when there is no
	/// internet connection.
	/// </summary>
	void OnFailedPopupLoad( MessagePopup i_Popup )
    {
        string title = Singleton<LocalizationManager>.Instance.GetString( LocID.id_ShopPopup_PurchaseFail );
        string message = Singleton<LocalizationManager>.Instance.GetString( LocID.id_ShopPopup_PurchaseFailMessage );
        if (!Singleton<ServerManager>.Instance.InternetConnected())
        {
            title = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ServerError_Title);
            message = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ServerError_ServerDisconnected);
        }
        i_Popup.SetInfoPopup( title,message  );
	}

	void  OnCancelPopupLoad( MessagePopup i_Popup )
	{
		i_Popup.SetInfoPopup( Singleton<LocalizationManager>.Instance.GetString( LocID.id_ShopPopup_PurchaseCancel )
		     ,  Singleton<LocalizationManager>.Instance.GetString( LocID.id_ShopPopup_PurchaseCancelMessage ) );
	}

	/// <summary>
	/// A single animal gets its pool and unlock flags set and becomes the current animal; a bundle
	/// unlocks every animal in its list but leaves the current animal as it was. For example,
	/// bundle3v1 listing [Shark, Unicorn] unlocks both. Every path then raises OnPurchaseSuccess,
	/// saves locally and sends the save to the server.
	/// </summary>
	void PurchaseItem(string i_ID)
	{
		AnimalType value 		= AnimalType.None;
		ItemID id				= (ItemID)Enum.Parse( typeof( ItemID ), i_ID );
		switch( id )
		{
		case ItemID.orca:
			value				= AnimalType.OrcaWhale;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_BuildingPool	= true;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_Unlock		= true;
			ProgressionManager.m_CurrentAnimalType = value;
			break;
		case ItemID.shark:
			value				= AnimalType.Shark;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_BuildingPool	= true;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_Unlock		= true;
			ProgressionManager.m_CurrentAnimalType = value;
			break;
		case ItemID.mermaid:
			value				= AnimalType.Mermaid;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_BuildingPool	= true;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_Unlock		= true;
			ProgressionManager.m_CurrentAnimalType = value;
			break;
		case ItemID.mermaidblack:
			value				= AnimalType.Mermaid2;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_BuildingPool	= true;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_Unlock		= true;
			ProgressionManager.m_CurrentAnimalType = value;
			break;
		case ItemID.unicorn:
			value				= AnimalType.Unicorn;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_BuildingPool	= true;
			Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_Unlock		= true;
			ProgressionManager.m_CurrentAnimalType = value;
			break;
		case ItemID.bundle3v1:
		case ItemID.bundle5v1:
		{
			var item									= GetShopElement(id);
			for( int i = 0; i < item.m_AnimalType.Count; i++ )
			{
				value									= item.m_AnimalType[i];
				Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_BuildingPool	= true;
				Singleton<ProgressionManager>.Instance.GetSeaAnimal(value).m_Unlock		= true;
			}
		}
			break;
		}

		if(OnPurchaseSuccess!= null)													OnPurchaseSuccess();
		Singleton<SaveServerManager>.Instance.SaveAll();
		Singleton<SaveServerManager>.Instance.SendSaveToServer();    
	}

	/// <summary>
	/// Called once per restored product; m_TotalRestoreItems always rises, while m_RestoreItems
	/// rises only when something was still locked. Restoring orca (locked) and shark (already
	/// unlocked) gives 2 total and 1 restored, so CallbackRestore shows the no-item message.
	/// </summary>
	void CallbackRestoreProduct(Dictionary<string, object> i_Data )
	{
		m_TotalRestoreItems++;

		string productName = i_Data["name"].ResultToString();
		string productIdentifier = i_Data["sku"].ResultToString();
		string transactionTimeIOS8601 = string.Empty;
        string transactionIdentifier = string.Empty;
		// purchaseTime is taken as milliseconds since 1970-01-01 and formatted as an ISO 8601
		// string; on any parse error, the values set before the exception are kept and the rest
		// stay empty.
		if (i_Data.ContainsKey("original_data"))
		{
			try
			{
				var grandparentDictionary = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(i_Data["original_data"].ResultToString());
				var timestamp = new DateTime(1970, 1, 1).AddMilliseconds(grandparentDictionary["purchaseTime"].ResultToDouble());
				transactionTimeIOS8601 = timestamp.ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffffffzzz");
                if (grandparentDictionary.ContainsKey("orderId") == true)
                    transactionIdentifier = grandparentDictionary["orderId"].ToString();
			}
			catch (Exception){}
		}

		PurchaseManager.ProductInformation info			= Singleton<PurchaseManager>.Instance.GetProductInformationByName(productName);

        // Used as the identifier for every product except orca, which sends the sku; it stays
        // empty when the product is unknown.
        string receiptCustomData = string.Empty;
        if (info != null)
        {
            receiptCustomData = info.m_ID;
        }

        // The checks are separate ifs, but a product name can match only one ItemID, so at most
        // one of them grants.
        if ( productName == ItemID.orca.ToString() && !Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.OrcaWhale).m_Unlock)
		{
			m_RestoreItems++;

            SpilGames.Unity.Spil.Instance.TrackIAPRestoredEvent(productIdentifier, transactionIdentifier, transactionTimeIOS8601);
			PurchaseItem(productName);
		}
		if( productName == ItemID.shark.ToString() && !Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Shark).m_Unlock)
		{
			m_RestoreItems++;
			
			SpilGames.Unity.Spil.Instance.TrackIAPRestoredEvent(receiptCustomData, transactionIdentifier, transactionTimeIOS8601);
			PurchaseItem(productName);
		}
		if( productName == ItemID.mermaid.ToString() && !Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Mermaid).m_Unlock)
		{
			m_RestoreItems++;
			
			SpilGames.Unity.Spil.Instance.TrackIAPRestoredEvent(receiptCustomData, transactionIdentifier, transactionTimeIOS8601);
			PurchaseItem(productName);
		}
		if( productName == ItemID.mermaidblack.ToString() && !Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Mermaid2).m_Unlock)
		{
			m_RestoreItems++;
			
			SpilGames.Unity.Spil.Instance.TrackIAPRestoredEvent(receiptCustomData, transactionIdentifier, transactionTimeIOS8601);
			PurchaseItem(productName);
		}
		if( productName == ItemID.unicorn.ToString() && !Singleton<ProgressionManager>.Instance.GetSeaAnimal(AnimalType.Unicorn).m_Unlock)
		{
			m_RestoreItems++;
			
			SpilGames.Unity.Spil.Instance.TrackIAPRestoredEvent(receiptCustomData, transactionIdentifier, transactionTimeIOS8601);
			PurchaseItem(productName);
		}
		// A bundle counts once if any of its animals is still locked, and PurchaseItem then
		// unlocks the whole list; the break stops it from being granted again.
		if( productName == ItemID.bundle3v1.ToString() )
		{
			var item									= GetShopElement(ItemID.bundle3v1);
			for( int i = 0; i < item.m_AnimalType.Count; i++ )
			{
				if( !Singleton<ProgressionManager>.Instance.GetSeaAnimal(item.m_AnimalType[i]).m_Unlock)
				{
					m_RestoreItems++;
					
					SpilGames.Unity.Spil.Instance.TrackIAPRestoredEvent(receiptCustomData, transactionIdentifier, transactionTimeIOS8601);
					PurchaseItem(productName);
					break;
				}
			}
		}
		if( productName == ItemID.bundle5v1.ToString() )
		{
			var item									= GetShopElement(ItemID.bundle5v1);
			for( int i = 0; i < item.m_AnimalType.Count; i++ )
			{
				if( !Singleton<ProgressionManager>.Instance.GetSeaAnimal(item.m_AnimalType[i]).m_Unlock)
				{
					m_RestoreItems++;
					
					SpilGames.Unity.Spil.Instance.TrackIAPRestoredEvent(receiptCustomData, transactionIdentifier, transactionTimeIOS8601);
					PurchaseItem(productName);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Detaches the per-product handler first, so a later restore does not attach it twice.
	/// </summary>
	void CallbackRestore(PurchaseManager.OPERATION_STATE _state, string _infos, string i_SndInfo )
	{
		Singleton<PurchaseManager>.Instance.m_RestoreProductEvent -= CallbackRestoreProduct;
		if( m_RestorePopups )
		{
			Singleton<DaltaZo.WindowManager>.Instance.RemoveWindow( DaltaZo.WindowID.ID.WaitPopup );
		}

		if( _state == PurchaseManager.OPERATION_STATE.SUCCESS )
		{
			// Success needs every reported product to be re-granted and at least one reported: 3
			// of 3 succeeds, while 2 of 3 or 0 of 0 gives the no-item message.
			if( m_TotalRestoreItems != m_RestoreItems || m_TotalRestoreItems == 0 )
			{
				m_CurrentMessage	= Singleton<LocalizationManager>.Instance.GetString( LocID.id_ShopPopup_RestoreNoItem );
			}
			else
			{
				m_CurrentMessage	= Singleton<LocalizationManager>.Instance.GetString( LocID.id_ShopPopup_RestoreSuccess );
			}

			// shop popup
			if( Singleton<DaltaZo.WindowManager>.Instance.GetWindow( DaltaZo.WindowID.ID.ShopPopup ) != null )
			{
				(Singleton<DaltaZo.WindowManager>.Instance.GetWindow( DaltaZo.WindowID.ID.ShopPopup ) as ShopPopup).InitShopItem();
			}
		}
		else if( _state == PurchaseManager.OPERATION_STATE.CANCELLED )
		{
			m_CurrentMessage	= Singleton<LocalizationManager>.Instance.GetString( LocID.id_ShopPopup_RestoreCancel );
		}
		else
		{
			m_CurrentMessage	= Singleton<LocalizationManager>.Instance.GetString( LocID.id_ShopPopup_RestoreFail );
		}

		if( m_RestorePopups )
		{
			MessagePopup.LoadPopup( OnRestoreLoad );
		}

		// Runs for every state, even when popups are off.
		Singleton<SaveServerManager>.Instance.SendSaveToServer();
	}

	void OnRestoreLoad( MessagePopup i_Popup )
	{
		i_Popup.SetInfoPopup( Singleton<LocalizationManager>.Instance.GetString( LocID.id_ShopPopup_RestoreTtile) , m_CurrentMessage);
	}
}
