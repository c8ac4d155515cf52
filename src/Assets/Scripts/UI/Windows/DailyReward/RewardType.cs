/// <summary>
/// A reward that is not a resource.
/// </summary>
public enum RewardType
{
	None,
	Props,
}
