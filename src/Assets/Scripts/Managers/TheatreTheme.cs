/// <summary>
/// The theme of a show level, which names its scene.
/// </summary>
public enum TheatreTheme
{
	/// <summary>
	/// None is the zero value, so a field that was never set holds it.
	/// </summary>
	None,
	Tropical,
}
