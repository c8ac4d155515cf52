// Stand-in of the SpilGames Unity SDK (ads and analytics): the kinds of ad that the ad events name.
namespace SpilGames.Unity.Utils
{
	public enum enumAdType
	{
		MoreApps,
		RewardVideo,
	}
}
