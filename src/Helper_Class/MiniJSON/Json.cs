using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DRAVATRO.MiniJSON
{
	/// <summary>
	/// Reads JSON into plain objects: objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;,
	/// whole numbers as long, other numbers as double, and bool, string or null. Text that is not JSON gives null.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string i_Json)
		{
			if (i_Json == null)
			{
				return null;
			}
			try
			{
				using (JsonTextReader l_Reader = new JsonTextReader(new StringReader(i_Json)))
				{
					l_Reader.DateParseHandling = DateParseHandling.None;
					l_Reader.FloatParseHandling = FloatParseHandling.Double;
					JToken l_Token = JToken.ReadFrom(l_Reader);
					if (l_Reader.Read())
					{
						return null;
					}
					return ToObject(l_Token);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JToken i_Token)
		{
			switch (i_Token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> l_Object = new Dictionary<string, object>();
					foreach (JProperty l_Property in ((JObject)i_Token).Properties())
					{
						l_Object[l_Property.Name] = ToObject(l_Property.Value);
					}
					return l_Object;
				case JTokenType.Array:
					List<object> l_Array = new List<object>();
					foreach (JToken l_Item in (JArray)i_Token)
					{
						l_Array.Add(ToObject(l_Item));
					}
					return l_Array;
				case JTokenType.Integer:
					return i_Token.Value<long>();
				case JTokenType.Float:
					return i_Token.Value<double>();
				case JTokenType.Null:
					return null;
				default:
					return ((JValue)i_Token).Value;
			}
		}
	}
}
