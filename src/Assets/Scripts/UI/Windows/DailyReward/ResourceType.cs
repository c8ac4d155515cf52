/// <summary>
/// What a reward gives.
/// </summary>
public enum ResourceType
{
	None,
	Gold,
	Food,
	Tokens,
}
