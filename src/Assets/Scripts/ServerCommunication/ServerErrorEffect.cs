/// <summary>
/// What a server error does once the player has read it.
/// </summary>
public enum ServerErrorEffect
{
	/// <summary>
	/// Quits when the popup closes; ErrorPopup only shows the message.
	/// </summary>
	QuitGame,
	ErrorPopup,
}
