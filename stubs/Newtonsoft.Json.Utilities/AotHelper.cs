// Stand-in of Newtonsoft.Json.Utilities.AotHelper, which only the Unity (AOT) build of Json.NET has: it keeps generic types
// from being stripped on iOS/IL2CPP. On .NET there is nothing to keep, so it only touches the type.
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
	public static class AotHelper
	{
		public static void EnsureList<T>() { new List<T>(); }
	}
}
