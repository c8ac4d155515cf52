// Stand-in of the SpilGames Unity SDK (ads and analytics): what OnAdFinished hands over when an ad closes; the game reads
// nothing from it.
namespace SpilGames.Unity.Utils
{
	public class SpilAdFinishedResponse
	{
	}
}
