using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The game's and the system's secret keys, which sign what the game sends to be validated (a purchase).
/// No key ships with the game: without both, nothing can be validated.
/// </summary>
public static class ValnorexSecurity
{
	#region Members
	private static string ms_GameSecretKey = string.Empty;
	private static string ms_SystemSecretKey = string.Empty;
	#endregion

	public static void SetGameSecretKey(string i_Key)
	{
		ms_GameSecretKey = i_Key;
	}

	public static bool IsGameSecretKeySet()
	{
		return !string.IsNullOrEmpty(ms_GameSecretKey);
	}

	public static bool IsSystemSecretKeySet()
	{
		return !string.IsNullOrEmpty(ms_SystemSecretKey);
	}

	/// <summary>
	/// The data's HMAC-SHA256 under both keys, in hexadecimal.
	/// </summary>
	public static string CreateValidation(string i_Data)
	{
		// The HMAC key is the game key followed directly by the system key, so swapping their
		// order changes every signature.
		using (HMACSHA256 l_Hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ms_GameSecretKey + ms_SystemSecretKey)))
		{
			// Lowercase hex, 64 characters for the 32-byte digest, the same format as
			// Hash.getHashSha256.
			return Convert.ToHexString(l_Hmac.ComputeHash(Encoding.UTF8.GetBytes(i_Data))).ToLowerInvariant();
		}
	}
}
