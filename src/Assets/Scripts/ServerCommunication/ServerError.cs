/// <summary>
/// What went wrong with the server.
/// </summary>
public enum ServerError
{
	/// <summary>
	/// Names form localization keys, id_ServerError_ plus the name, so renaming one changes its
	/// text.
	/// </summary>
	ServerDisconnected,
	Generic,
	MultipleAcounts,
	SaveGame,
}
