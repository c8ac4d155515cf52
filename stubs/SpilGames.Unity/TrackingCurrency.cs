// Stand-in of the SpilGames Unity SDK (ads and analytics): one currency change of a wallet/inventory event.
namespace SpilGames.Unity.Helpers
{
	public class TrackingCurrency
	{
		/// <summary>Values of type.</summary>
		public static class Type
		{
			public const int Soft = 0;
		}

		public int currentBalance;
		public int delta;
		public string name;
		public int type;
	}
}
