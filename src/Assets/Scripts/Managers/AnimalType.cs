/// <summary>
/// The six sea animals of the game, 0 to 5 (lists of animals are indexed by them); None is no animal.
/// </summary>
public enum AnimalType
{
	/// <summary>
	/// None is -1, so it can never be used as an index into a list of animals.
	/// </summary>
	None = -1,
	Dolphin = 0,
	OrcaWhale,
	Shark,
	Mermaid,
	Mermaid2,
	Unicorn,
}
