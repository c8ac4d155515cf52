using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game data loaded from Resources (levels, fashion items, prop unlocks), and the quantity of each prop that the player
/// can place in a custom show, saved on the save server.
/// </summary>
public class DataManager : Singleton<DataManager>
{
	#region Members
	private const string PROPS_PATH = "Minigame/Props/";

	public Dictionary<string, int> m_CustomQtyRef = new Dictionary<string, int>();
	#endregion

	#region Properties
	public LevelProgressionDatas LevelProgressionDatas { get; private set; }
	public FashionDatas FashionDatas { get; private set; }
	public PropUnlockDatas PropUnlockDatas { get; private set; }
	#endregion

	#region Unity
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();
		LevelProgressionDatas = Resources.Load<LevelProgressionDatas>("Data/LevelProgressionDatas");
		FashionDatas = Resources.Load<FashionDatas>("Data/FashionDatas");
		PropUnlockDatas = Resources.Load<PropUnlockDatas>("Data/PropUnlockDatas");
	}

	private void Start()
	{
		// The type name is the registration key, and the save, load and reset callbacks are this
		// object's own methods.
		Singleton<SaveServerManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData, SaveServerManager.SwitchReaction.KeepsSave);
	}
	#endregion

	#region Save
	/// <summary>No prop of the custom show yet.</summary>
	public void ResetData()
	{
		m_CustomQtyRef = new Dictionary<string, int>();
		// Every PropData under PROPS_PATH starts at 0, keyed by its asset name, so renaming an
		// asset orphans its saved quantity.
		foreach (PropData l_Prop in Resources.LoadAll<PropData>(PROPS_PATH))
		{
			m_CustomQtyRef[l_Prop.name] = 0;
		}
	}

	public void SaveGame(BinaryWriter ao_OutputStream)
	{
		// The format must match LoadGame exactly, since the two are read back from the same
		// stream.
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Write(ao_OutputStream, m_CustomQtyRef);
	}

	public void LoadGame(BinaryReader ao_InputStream)
	{
		// The read goes through ref, so the dictionary read from the save takes the place of the
		// one ResetData built.
		DravatroSerialization.DravatroSerializer<Dictionary<string, int>, string, int>.Read(ao_InputStream, ref m_CustomQtyRef);
	}
	#endregion
}
