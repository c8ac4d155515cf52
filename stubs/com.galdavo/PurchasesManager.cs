// Stand-in of the game's Android billing plugin com.galdavo.PurchasesManager (the store, reached through AndroidJavaClass): it answers
// as a store would for a player who has paid for nothing, and never takes money. Init answers each product of the list at $1.99 (USD);
// every purchase fails, every restore restores nothing and nothing is pending. The answers go by UnitySendMessage to the manager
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

		GameObject m_Manager;
		bool m_LoggedIn;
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
			Answer("TransactionFailed", ToJson("Reason", "Payment declined: the stand-in store takes no money (response: 6:Error)", "Transaction", i_ProductID));
			return true;
		}

		public bool ValnorexPurchaseManager_RestoreTransactions()
		{
			Answer("RestoreSuccess", string.Empty);
			return true;
		}

		public bool ValnorexPurchaseManager_HasPendingTransactions() { return false; }

		public bool ValnorexPurchaseManager_ProcessPendingTransactions()
		{
			Answer("PendingTransactionCompleted", string.Empty);
			return true;
		}

		/// <summary>Nothing was paid, so no receipt is there to finish.</summary>
		public bool ValnorexPurchaseManager_FinishTransaction(string i_Receipt) { return false; }

		public string ValnorexPurchaseManager_GetLocaleCountry() { return "US"; }
		#endregion

		#region Internals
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
