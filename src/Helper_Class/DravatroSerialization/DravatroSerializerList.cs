using System.Collections.Generic;
using System.IO;

namespace DravatroSerialization
{
	/// <summary>
	/// Writes and reads a list of values (its count, then each item as DravatroSerializer writes it).
	/// </summary>
	public static class DravatroSerializer<TList, TItem> where TList : List<TItem>, new()
	{
		public static void Write(BinaryWriter i_Writer, TList i_List)
		{
			i_Writer.Write(i_List.Count);
			foreach (TItem l_Item in i_List)
			{
				DravatroSerializer<TItem>.Write(i_Writer, l_Item);
			}
		}

		public static void Read(BinaryReader i_Reader, ref TList o_List)
		{
			int l_Count = i_Reader.ReadInt32();
			o_List = new TList();
			for (int i = 0; i < l_Count; ++i)
			{
				TItem l_Item = default(TItem);
				DravatroSerializer<TItem>.Read(i_Reader, ref l_Item);
				o_List.Add(l_Item);
			}
		}
	}
}
