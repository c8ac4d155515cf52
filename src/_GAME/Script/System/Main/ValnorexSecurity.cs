/// <summary>
/// The game's secret key, which signs what the game sends to be validated. No key ships with the game.
/// </summary>
public static class ValnorexSecurity
{
	#region Members
	private static string ms_GameSecretKey = string.Empty;
	#endregion

	public static void SetGameSecretKey(string i_Key)
	{
		ms_GameSecretKey = i_Key;
	}
}
