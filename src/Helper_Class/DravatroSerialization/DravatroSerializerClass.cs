/*
 * Writes a list as its Int32 count, then each item's WriteBinary output; reading builds a new list
 * with that many entries.
 */
using System.Collections.Generic;
using System.IO;

namespace DravatroSerialization
{
	/// <summary>
	/// Writes and reads a list of classes that serialize themselves.
	/// </summary>
	public static class DravatroSerializerClass<TList, TItem> where TList : List<TItem>, new() where TItem : IDravatroSerializable, new()
	{
		public static void Write(BinaryWriter i_Writer, TList i_List)
		{
			i_Writer.Write(i_List.Count);
			foreach (TItem l_Item in i_List)
			{
				l_Item.WriteBinary(i_Writer);
			}
		}

		public static void Read(BinaryReader i_Reader, out TList o_List)
		{
			int l_Count = i_Reader.ReadInt32();
			o_List = new TList();
			for (int i = 0; i < l_Count; ++i)
			{
				// The object that ReadBinary returns is what gets added, cast to TItem.
				o_List.Add((TItem)new TItem().ReadBinary(i_Reader));
			}
		}
	}
}
