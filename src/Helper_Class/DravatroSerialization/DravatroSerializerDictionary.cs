/*
 * Writes a dictionary as its Int32 count, then each key and its value through DravatroSerializer,
 * so keys and values must be of that class's supported types. Reading builds a new dictionary from
 * the count.
 */
using System.Collections.Generic;
using System.IO;

namespace DravatroSerialization
{
	/// <summary>
	/// Writes and reads a dictionary of values (its count, then each key and value).
	/// </summary>
	public static class DravatroSerializer<TDict, TKey, TValue> where TDict : Dictionary<TKey, TValue>, new()
	{
		public static void Write(BinaryWriter i_Writer, TDict i_Dictionary)
		{
			i_Writer.Write(i_Dictionary.Count);
			foreach (KeyValuePair<TKey, TValue> l_Pair in i_Dictionary)
			{
				DravatroSerializer<TKey>.Write(i_Writer, l_Pair.Key);
				DravatroSerializer<TValue>.Write(i_Writer, l_Pair.Value);
			}
		}

		public static void Read(BinaryReader i_Reader, ref TDict o_Dictionary)
		{
			int l_Count = i_Reader.ReadInt32();
			o_Dictionary = new TDict();
			for (int i = 0; i < l_Count; ++i)
			{
				TKey l_Key = default(TKey);
				TValue l_Value = default(TValue);
				DravatroSerializer<TKey>.Read(i_Reader, ref l_Key);
				DravatroSerializer<TValue>.Read(i_Reader, ref l_Value);
				// Unlike Add, the indexer lets a repeated key in the stream overwrite the earlier
				// value instead of throwing.
				o_Dictionary[l_Key] = l_Value;
			}
		}
	}
}
