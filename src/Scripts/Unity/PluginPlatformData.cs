using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The settings of the plugins (purchases, Facebook, device functions) by section and key, from Resources/PluginPlatformData
/// (a JSON object of sections; a value that is not a string is given as its JSON text).
/// </summary>
public class PluginPlatformData
{
	#region Members
	private const string DATA_PATH = "PluginPlatformData";

	private static PluginPlatformData ms_Instance;

	private JObject m_Data;
	#endregion

	public static PluginPlatformData Instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = new PluginPlatformData();
				ms_Instance.m_Data = JObject.Parse(Resources.Load<TextAsset>(DATA_PATH).text);
			}
			return ms_Instance;
		}
	}

	/// <summary>The value of i_Key in i_Section, or an empty string.</summary>
	public string GetData(string i_Section, string i_Key)
	{
		JToken l_Value = m_Data[i_Section]?[i_Key];
		if (l_Value == null)
		{
			return string.Empty;
		}
		return l_Value.Type == JTokenType.String ? (string)l_Value : l_Value.ToString(Formatting.None);
	}
}
