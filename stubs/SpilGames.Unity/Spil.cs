// Stand-in of the SpilGames Unity SDK (ads and analytics): Spil.Instance is the SDK's one live object, made on first use
// and kept across scenes; a new world (Engine.Reset) makes a new one.
using UnityEngine;
using SpilGames.Unity.Implementations;

namespace SpilGames.Unity
{
	/// <summary>Entry of the SDK.</summary>
	public static class Spil
	{
		/// <summary>The live SDK object of this world: found, or made on a new GameObject "Spil" that survives scene loads.</summary>
		public static SpilImplementation Instance
		{
			get
			{
				SpilImplementation l_Instance = Object.FindObjectOfType<SpilImplementation>();
				if (l_Instance == null)
				{
					GameObject l_Object = new GameObject("Spil");
					Object.DontDestroyOnLoad(l_Object);
					l_Instance = l_Object.AddComponent<SpilImplementation>();
				}
				return l_Instance;
			}
		}
	}
}
