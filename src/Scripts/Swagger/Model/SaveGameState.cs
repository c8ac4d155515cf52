using System;
using System.Collections.Generic;

namespace IO.Swagger.Model
{
	/// <summary>
	/// Field names are the JSON keys. version is nullable, so an unset value stays distinct from 0.
	/// </summary>
	public class SaveGameState
	{
		/// <summary>
		/// Get or Sets gameData
		/// </summary>
		public Dictionary<string, object> gameData;
		/// <summary>
		/// Get or Sets version
		/// </summary>
		public Nullable<long> version;

	}
}
