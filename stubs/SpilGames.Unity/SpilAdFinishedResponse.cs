// Stand-in of the SpilGames Unity SDK (ads and analytics): what OnAdFinished hands over when an ad closes: its kind, and
// why it closed ("close": watched to the end, "dismiss": left before).
namespace SpilGames.Unity.Utils
{
	public class SpilAdFinishedResponse
	{
		public enumAdType type;
		public string reason;
	}
}
