// Stand-in of the SpilGames Unity SDK (ads and analytics): the object behind Spil.Instance. Analytics: each Track* call is
// kept in StandInTracked (event name and parameters), as it would be sent. Ads: it never shows an ad. An ad is there only
// after the stand-in-only StandInMakeAdAvailable(type); a request answers at once with OnAdAvailable or OnAdNotAvailable,
// and playing an ad that is there uses it up and raises OnAdStarted then OnAdFinished (else OnAdNotAvailable).
using System;
using System.Collections.Generic;
using UnityEngine;
using SpilGames.Unity.Helpers;
using SpilGames.Unity.Utils;

namespace SpilGames.Unity.Implementations
{
	public class SpilImplementation : MonoBehaviour
	{
		/// <summary>One tracked event: its name and its parameters by name.</summary>
		public class StandInEvent
		{
			public string name;
			public Dictionary<string, object> parameters = new Dictionary<string, object>();
		}

		#region Members
		public event Action OnAdStarted;
		public event Action<SpilAdFinishedResponse> OnAdFinished;
		public event Action<enumAdType> OnAdAvailable;
		public event Action<enumAdType> OnAdNotAvailable;

		/// <summary>Stand-in only: every tracked event of this world, oldest first.</summary>
		public readonly List<StandInEvent> StandInTracked = new List<StandInEvent>();

		private readonly List<enumAdType> m_AvailableAds = new List<enumAdType>();
		#endregion

		#region Analytics
		public void TrackLevelStartEvent(string i_Level, bool i_FromScene)
		{
			Track("levelStart", "level", i_Level, "fromScene", i_FromScene);
		}

		public void TrackLevelUpEvent(string i_Level, string i_ObjectID)
		{
			Track("levelUp", "level", i_Level, "objectId", i_ObjectID);
		}

		public void TrackWalletInventoryEvent(string i_Reason, string i_Location, List<TrackingCurrency> i_Currencies, List<TrackingItem> i_Items = null)
		{
			Track("walletInventory", "reason", i_Reason, "location", i_Location, "currencies", i_Currencies, "items", i_Items);
		}

		public void TrackIAPPurchasedEvent(string i_SkuID, string i_TransactionID)
		{
			Track("iapPurchased", "skuId", i_SkuID, "transactionId", i_TransactionID);
		}

		public void TrackIAPFailedEvent(string i_Error, string i_SkuID)
		{
			Track("iapFailed", "error", i_Error, "skuId", i_SkuID);
		}

		public void TrackIAPRestoredEvent(string i_SkuID, string i_TransactionID, string i_TransactionTime)
		{
			Track("iapRestored", "skuId", i_SkuID, "transactionId", i_TransactionID, "transactionTime", i_TransactionTime);
		}

		private void Track(string i_Name, params object[] i_NamesAndValues)
		{
			StandInEvent l_Event = new StandInEvent { name = i_Name };
			for (int l_Index = 0; l_Index < i_NamesAndValues.Length; l_Index += 2)
			{
				l_Event.parameters[(string)i_NamesAndValues[l_Index]] = i_NamesAndValues[l_Index + 1];
			}
			StandInTracked.Add(l_Event);
		}
		#endregion

		#region Ads
		/// <summary>Stand-in only: one ad of this type is there for the next play.</summary>
		public void StandInMakeAdAvailable(enumAdType i_Type)
		{
			m_AvailableAds.Add(i_Type);
		}

		public void RequestMoreApps() { Request(enumAdType.MoreApps); }
		public void PlayMoreApps() { Play(enumAdType.MoreApps); }
		public void RequestRewardVideo() { Request(enumAdType.RewardVideo); }
		public void PlayVideo() { Play(enumAdType.RewardVideo); }

		private void Request(enumAdType i_Type)
		{
			if (m_AvailableAds.Contains(i_Type))
			{
				OnAdAvailable?.Invoke(i_Type);
			}
			else
			{
				OnAdNotAvailable?.Invoke(i_Type);
			}
		}

		/// <summary>An ad that is there plays to its end (the response says it was watched: reason "close").</summary>
		private void Play(enumAdType i_Type)
		{
			if (!m_AvailableAds.Remove(i_Type))
			{
				OnAdNotAvailable?.Invoke(i_Type);
				return;
			}
			OnAdStarted?.Invoke();
			OnAdFinished?.Invoke(new SpilAdFinishedResponse { type = i_Type, reason = "close" });
		}
		#endregion
	}
}
