// Stand-in of the SpilGames Unity SDK (ads and analytics): one item change of a wallet/inventory event.
namespace SpilGames.Unity.Helpers
{
	public class TrackingItem
	{
		public int amount;
		public int delta;
		public string name;
		public int type;
	}
}
