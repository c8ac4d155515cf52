/// <summary>
/// The player's trainer.
/// </summary>
public enum Gender
{
	/// <summary>
	/// Saved as its int value, so Boy must stay 0 and Girl 1.
	/// </summary>
	Boy,
	Girl,
}
