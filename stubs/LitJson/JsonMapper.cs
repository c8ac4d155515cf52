// Stand-in of LitJson (JSON to and from objects): hands on to Newtonsoft.Json, which writes and reads public fields by their
// declared names, null fields included.
using Newtonsoft.Json;

namespace LitJson
{
	public static class JsonMapper
	{
		public static string ToJson(object i_Object)
		{
			return JsonConvert.SerializeObject(i_Object);
		}

		public static T ToObject<T>(string i_Json)
		{
			return JsonConvert.DeserializeObject<T>(i_Json);
		}
	}
}
