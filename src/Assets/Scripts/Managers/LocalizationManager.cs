using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Gives the text of an id from the English strings file (Resources/Localization/English: a JSON object of id to text).
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
	#region Members
	private const string STRINGS_PATH = "Localization/English";

	private Dictionary<string, string> m_Strings;
	#endregion

	#region Unity
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();
		m_Strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>(STRINGS_PATH).text);
	}
	#endregion

	#region Strings
	public string GetString(LocID i_ID)
	{
		return GetString(i_ID.ToString());
	}

	/// <summary>The text of a key (a LocID name); an unknown key shows as itself.</summary>
	public string GetString(string i_Key)
	{
		string l_Text;
		return m_Strings.TryGetValue(i_Key, out l_Text) ? l_Text : i_Key;
	}
	#endregion
}
