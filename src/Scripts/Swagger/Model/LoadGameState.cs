using System;
using System.Collections.Generic;

namespace IO.Swagger.Model
{
	/// <summary>
	/// version is nullable so an absent value can be told apart from 0. gameData values are
	/// untyped.
	/// </summary>
	public class LoadGameState
	{

		/// <summary>
		/// Get or Sets userId
		/// </summary>
		public string userId;
		/// <summary>
		/// Get or Sets version
		/// </summary>
		public Nullable<long> version;
		/// <summary>
		/// Get or Sets gameData
		/// </summary>
		public Dictionary<string, object> gameData;

	}
}
