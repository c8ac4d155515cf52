// Stand-in of the game's Android billing plugin com.galdavo.PurchasesManager (the store, reached through AndroidJavaClass): it answers
// as a store would but never takes money. Init answers each product of the list at $1.99 (USD); every purchase fails, every restore
// restores nothing and nothing is pending, unless a test's own stand-in-only call says otherwise (StandInPayNext, StandInAddRestorable,
// StandInAddPending; StandInClear forgets them; nothing resets them by itself). The answers go by UnitySendMessage to the manager
// object named at Init, at the start of the next frame (as Unity delivers a plugin's messages), after the call has returned.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Galdavo.Plugins
{
	[AndroidJavaPlugin("com.galdavo.PurchasesManager")]
	public class PurchasesManager
	{
		#region Members
		static readonly PurchasesManager ms_Instance = new PurchasesManager();

		static readonly List<string> ms_PayNext = new List<string>();
		/// <summary>Owned products, as their RestoredTransaction message.</summary>
		static readonly List<string> ms_Restorable = new List<string>();
		/// <summary>Paid purchases not finished (consumed) yet, as their TransactionSuccess message, by receipt.</summary>
		static readonly Dictionary<string, string> ms_Unfinished = new Dictionary<string, string>();
		static int ms_Orders;

		GameObject m_Manager;
		bool m_LoggedIn;
		#endregion

		#region Stand-in only
		/// <summary>The next purchase of this product is answered as paid.</summary>
		public static void StandInPayNext(string i_ProductID) { ms_PayNext.Add(i_ProductID); }
		/// <summary>The player owns this product: every restore answers it.</summary>
		public static void StandInAddRestorable(string i_ProductID)
		{
			string l_Data = NewOrder(i_ProductID, out string l_OrderID, out string l_Token);
			ms_Restorable.Add(ToJson("ProductID", i_ProductID, "TransactionID", l_OrderID, "OS_Data", l_Data));
		}
		/// <summary>A paid purchase of this product waits to be processed (finished).</summary>
		public static void StandInAddPending(string i_ProductID) { Pay(i_ProductID, 1); }
		public static void StandInClear() { ms_PayNext.Clear(); ms_Restorable.Clear(); ms_Unfinished.Clear(); }
		#endregion

		#region Plugin
		public static PurchasesManager GetInstance() { return ms_Instance; }

		public bool ValnorexPurchaseManager_Init(string i_ManagerObjName, string i_ClientID, string i_JSONProductIDList)
		{
			m_Manager = GameObject.Find(i_ManagerObjName);
			m_LoggedIn = true;
			Answer("NewProductListState", "START");
			foreach (JToken l_Product in JArray.Parse(i_JSONProductIDList))
			{
				Answer("NewProductInformation", ToJson("ID", (string)l_Product["ID"], "Name", (string)l_Product["Name"], "Description", (string)l_Product["Name"],
					"Price", 1.99, "Currency", "$", "CurrencyCode", "USD", "FormattedCurrency", "$1.99"));
			}
			Answer("NewProductListState", "END");
			return true;
		}

		public bool ValnorexPurchaseManager_IsEnabled() { return true; }
		public bool ValnorexPurchaseManager_IsLoggedIn() { return m_LoggedIn; }
		public bool ValnorexPurchaseManager_Disconnect() { m_LoggedIn = false; return true; }

		public bool ValnorexPurchaseManager_PurchaseProduct(string i_ProductID, int i_Quantity)
		{
			if (ms_PayNext.Remove(i_ProductID))
			{
				Answer("TransactionSuccess", Pay(i_ProductID, i_Quantity));
			}
			else
			{
				Answer("TransactionFailed", ToJson("Reason", "Payment declined: the stand-in store takes no money (response: 6:Error)", "Transaction", i_ProductID));
			}
			return true;
		}

		public bool ValnorexPurchaseManager_RestoreTransactions()
		{
			foreach (string l_Restored in ms_Restorable) Answer("RestoredTransaction", l_Restored);
			Answer("RestoreSuccess", string.Empty);
			return true;
		}

		public bool ValnorexPurchaseManager_HasPendingTransactions() { return ms_Unfinished.Count > 0; }

		public bool ValnorexPurchaseManager_ProcessPendingTransactions()
		{
			foreach (string l_Purchase in ms_Unfinished.Values) Answer("TransactionSuccess", l_Purchase);
			Answer("PendingTransactionCompleted", string.Empty);
			return true;
		}

		/// <summary>Consumes the purchase of that receipt.</summary>
		public bool ValnorexPurchaseManager_FinishTransaction(string i_Receipt) { return ms_Unfinished.Remove(i_Receipt); }

		public string ValnorexPurchaseManager_GetLocaleCountry() { return "US"; }
		#endregion

		#region Internals
		/// <summary>A new paid purchase, unfinished until its receipt is finished; returns its TransactionSuccess message.</summary>
		static string Pay(string i_ProductID, int i_Quantity)
		{
			string l_Data = NewOrder(i_ProductID, out string l_OrderID, out string l_Token);
			string l_Message = ToJson("ProductID", i_ProductID, "Quantity", i_Quantity, "Receipt", l_Token, "TransactionID", l_OrderID,
				"JSON", l_Data, "Signature", "standin-signature", "Response", 0);
			ms_Unfinished[l_Token] = l_Message;
			return l_Message;
		}

		/// <summary>The store's purchase data (JSON text) of a new order.</summary>
		static string NewOrder(string i_ProductID, out string o_OrderID, out string o_Token)
		{
			ms_Orders++;
			o_OrderID = "GPA.0000-0000-0000-" + ms_Orders.ToString("D5");
			o_Token = "standin-token-" + ms_Orders;
			return ToJson("orderId", o_OrderID, "productId", i_ProductID, "purchaseTime", System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				"purchaseState", 0, "purchaseToken", o_Token);
		}

		static string ToJson(params object[] i_KeysAndValues)
		{
			Dictionary<string, object> l_Object = new Dictionary<string, object>();
			for (int i = 0; i < i_KeysAndValues.Length; i += 2) l_Object[(string)i_KeysAndValues[i]] = i_KeysAndValues[i + 1];
			return JsonConvert.SerializeObject(l_Object);
		}

		/// <summary>Answers the manager at the start of the next frame (dropped if the manager is gone by then, a new world).</summary>
		void Answer(string i_Method, string i_Message) { AndroidJavaPluginAttribute.UnitySendMessageNextFrame(m_Manager, i_Method, i_Message); }
		#endregion
	}
}
