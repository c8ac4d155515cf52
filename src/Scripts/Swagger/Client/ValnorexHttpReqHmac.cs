using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Signs a request for the save server: an HMAC-SHA256, under the client's private key, of the method, the path and query,
/// the time and the SHA-256 of the body, in the X-Hmac-Client, X-Hmac-Date and X-Hmac-Signature headers.
/// </summary>
public static class ValnorexHttpReqHmac
{
	public static ValnorexHttp Hmac(ValnorexHttp i_Request, string i_ClientName, string i_PrivateKey, DateTime i_UtcTime)
	{
		string l_Date = i_UtcTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
		string l_Message = i_Request.m_Method + "\n" + new Uri(i_Request.m_Url).PathAndQuery + "\n" + l_Date + "\n" +
			Convert.ToBase64String(SHA256.HashData(i_Request.SentBody));

		using (HMACSHA256 l_Hmac = new HMACSHA256(Encoding.UTF8.GetBytes(i_PrivateKey ?? string.Empty)))
		{
			i_Request.m_Headers["X-Hmac-Client"] = i_ClientName;
			i_Request.m_Headers["X-Hmac-Date"] = l_Date;
			i_Request.m_Headers["X-Hmac-Signature"] = Convert.ToBase64String(l_Hmac.ComputeHash(Encoding.UTF8.GetBytes(l_Message)));
		}
		return i_Request;
	}
}
