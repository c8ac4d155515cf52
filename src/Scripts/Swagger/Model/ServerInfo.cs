using System;

namespace IO.Swagger.Model
{
	/// <summary>
	/// Numeric fields are nullable longs, so a missing ts or minClientVersion reads as null rather
	/// than 0.
	/// </summary>
	public class ServerInfo
	{
		/// <summary>
		/// Get or Sets version
		/// </summary>
		public string version;
		/// <summary>
		/// Get or Sets env
		/// </summary>
		public string env;
		/// <summary>
		/// Get or Sets ts
		/// </summary>
		public Nullable<long> ts;
		/// <summary>
		/// Get or Sets minClientVersion
		/// </summary>
		public Nullable<long> minClientVersion;

	}
}
