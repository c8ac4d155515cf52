/// <summary>
/// The shapes of the gestures; each one has its acrobatics (AcrobaticsHandler).
/// </summary>
public enum GestureType
{
	/// <summary>
	/// Each value needs an AcrobaticsContainer of the same type under the AcrobaticsHandler, or
	/// GetTypeContainer returns null.
	/// </summary>
	Line,
	Circle,
	Triangle,
	Star,
}
