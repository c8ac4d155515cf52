/*
 * Hashes text as UTF-8 with SHA-256 and returns the 32-byte digest as 64 lowercase, zero-padded
 * hexadecimal characters.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class Hash
{
	public static string getHashSha256(string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text) ;
		SHA256Managed hasher = new SHA256Managed() ;
		byte[] hash = hasher.ComputeHash(bytes);
		string hashString = string.Empty;
		foreach (byte x in hash)
		{
			hashString += string.Format("{0:x2}", x);
		}
		return hashString;
	}
	
	
}
