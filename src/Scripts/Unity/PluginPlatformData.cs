using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The settings of the plugins (purchases, Facebook, device functions) by section and key, from Resources/PluginPlatformData
/// (a JSON object of sections; a value that is not a string is given as its JSON text). An environment variable named
/// "<section>_<key>" sets a value in its place (for example the push notification server on this machine).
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

	/// <summary>The value of i_Key in i_Section (the environment variable "&lt;section&gt;_&lt;key&gt;" when set), or an empty string.</summary>
	public string GetData(string i_Section, string i_Key)
	{
		string l_Setting = System.Environment.GetEnvironmentVariable(i_Section + "_" + i_Key);
		if (!string.IsNullOrEmpty(l_Setting))
		{
			return l_Setting;
		}

		JToken l_Value = m_Data[i_Section]?[i_Key];
		if (l_Value == null)
		{
			return string.Empty;
		}
		return l_Value.Type == JTokenType.String ? (string)l_Value : l_Value.ToString(Formatting.None);
	}
}
