using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds an HTTP request (url, method, headers, body) and makes the WWW that sends it.
/// A GET sends no body.
/// </summary>
public class ValnorexHttp
{
	#region Members
	public string m_Url;
	public string m_Method;
	public Dictionary<string, string> m_Headers = new Dictionary<string, string>();
	public byte[] m_Body;
	#endregion

	public static ValnorexHttp Request(string i_Url, string i_Method)
	{
		ValnorexHttp l_Request = new ValnorexHttp();
		l_Request.m_Url = i_Url;
		l_Request.m_Method = i_Method;
		return l_Request;
	}

	public ValnorexHttp Url(string i_Url)
	{
		m_Url = i_Url;
		return this;
	}

	public ValnorexHttp Method(string i_Method)
	{
		m_Method = i_Method.ToUpperInvariant();
		return this;
	}

	public ValnorexHttp Headers(Dictionary<string, string> i_Headers)
	{
		foreach (KeyValuePair<string, string> l_Header in i_Headers)
		{
			m_Headers[l_Header.Key] = l_Header.Value;
		}
		return this;
	}

	public ValnorexHttp Body(byte[] i_Body)
	{
		m_Body = i_Body;
		return this;
	}

	/// <summary>
	/// The bytes that go on the wire.
	/// </summary>
	public byte[] SentBody
	{
		get { return m_Method == "GET" ? new byte[0] : m_Body; }
	}

	public WWW ToWWW()
	{
		return new WWW(m_Url, m_Method == "GET" ? null : m_Body, m_Headers);
	}
}
