using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared art and names: the icon of each reward (Resources Icons/ResourceType/&lt;type&gt;, Icons/RewardType/&lt;type&gt;)
/// and the names a guest trainer gets.
/// </summary>
public class AssetManager : Singleton<AssetManager>
{
	#region Members
	/// <summary>
	/// GenerateGuestName picks one of these at random, so an empty list makes it read past the end.
	/// </summary>
	public List<string> m_BoyNames = new List<string> { "Leo", "Max", "Noah", "Finn", "Hugo", "Oscar", "Theo", "Marco" };
	public List<string> m_GirlNames = new List<string> { "Mia", "Lea", "Emma", "Zoe", "Chloe", "Luna", "Nina", "Marina" };
	#endregion

	public Sprite GetResourceTypeIcon(ResourceType i_Type)
	{
		// The path is built from the enum name, so renaming a value loses its icon, and
		// Resources.Load then returns null.
		return Resources.Load<Sprite>("Icons/ResourceType/" + i_Type);
	}

	public Sprite GetRewardTypeIcon(RewardType i_Type)
	{
		return Resources.Load<Sprite>("Icons/RewardType/" + i_Type);
	}
}
