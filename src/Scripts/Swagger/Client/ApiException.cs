/*
 * Exception that carries a numeric error code, defaulting to -1, and optional error content.
 */
using System;

namespace IO.Swagger.Client
{
	public class ApiException : Exception
	{
		public int m_ErrorCode;
		public object m_ErrorContent;

		public ApiException(int i_ErrorCode = -1, string i_Message = "", object i_ErrorContent = null) : base(i_Message)
		{
			 m_ErrorCode = i_ErrorCode;
			m_ErrorContent = i_ErrorContent;
		}
	}
}
