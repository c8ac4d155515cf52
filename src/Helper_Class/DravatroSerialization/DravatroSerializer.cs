/*
 * Writes one value of a fixed set of types to a binary stream and reads it back, picking the
 * branch by comparing typeof(T) at run time. No type tag is written, so a reader must call Read
 * with the same T, in the same order, as the writer called Write. Strings and arrays both start
 * with an Int32 count that is -1 for null, and the string and string[] branches share WriteString
 * and ReadString.
 */
using System;
using System.IO;

namespace DravatroSerialization
{
	/// <summary>
	/// Writes and reads a value of a save: int, long, uint, float, bool, string, int[] and string[].
	/// A string is its length then its UTF-16 chars, so a string of a given length always takes the same bytes;
	/// a null string or array is written as the length -1.
	/// </summary>
	public static class DravatroSerializer<T>
	{
		public static void Write(BinaryWriter i_Writer, T i_Value)
		{
			Type l_Type = typeof(T);
			// Boxing to object lets each branch cast back to its concrete type, and the typeof
			// checks make that cast match.
			object l_Value = i_Value;
			if (l_Type == typeof(string))
			{
				WriteString(i_Writer, (string)l_Value);
			}
			else if (l_Type == typeof(int[]) || l_Type == typeof(string[]))
			{
				Array l_Array = (Array)l_Value;
				i_Writer.Write(l_Array != null ? l_Array.Length : -1);
				if (l_Array != null)
				{
					foreach (object l_Item in l_Array)
					{
						// For string[] an element is never an int, so it goes to WriteString; a
						// null element is written as -1 and reads back as null.
						if (l_Item is int) i_Writer.Write((int)l_Item);
						else WriteString(i_Writer, (string)l_Item);
					}
				}
			}
			else if (l_Type == typeof(int)) i_Writer.Write((int)l_Value);
			else if (l_Type == typeof(long)) i_Writer.Write((long)l_Value);
			else if (l_Type == typeof(uint)) i_Writer.Write((uint)l_Value);
			else if (l_Type == typeof(float)) i_Writer.Write((float)l_Value);
			else if (l_Type == typeof(bool)) i_Writer.Write((bool)l_Value);
			else throw new NotSupportedException("DravatroSerializer: " + l_Type);
		}

		public static void Read(BinaryReader i_Reader, ref T o_Value)
		{
			Type l_Type = typeof(T);
			object l_Value;
			if (l_Type == typeof(string))
			{
				l_Value = ReadString(i_Reader);
			}
			else if (l_Type == typeof(int[]))
			{
				int l_Count = i_Reader.ReadInt32();
				// Any negative count, not only -1, gives a null array, and the loop then runs zero
				// times.
				int[] l_Array = l_Count >= 0 ? new int[l_Count] : null;
				for (int i = 0; i < l_Count; ++i) l_Array[i] = i_Reader.ReadInt32();
				l_Value = l_Array;
			}
			else if (l_Type == typeof(string[]))
			{
				int l_Count = i_Reader.ReadInt32();
				string[] l_Array = l_Count >= 0 ? new string[l_Count] : null;
				for (int i = 0; i < l_Count; ++i) l_Array[i] = ReadString(i_Reader);
				l_Value = l_Array;
			}
			else if (l_Type == typeof(int)) l_Value = i_Reader.ReadInt32();
			else if (l_Type == typeof(long)) l_Value = i_Reader.ReadInt64();
			else if (l_Type == typeof(uint)) l_Value = i_Reader.ReadUInt32();
			else if (l_Type == typeof(float)) l_Value = i_Reader.ReadSingle();
			else if (l_Type == typeof(bool)) l_Value = i_Reader.ReadBoolean();
			else throw new NotSupportedException("DravatroSerializer: " + l_Type);
			o_Value = (T)l_Value;
		}

		static void WriteString(BinaryWriter i_Writer, string i_Value)
		{
			i_Writer.Write(i_Value != null ? i_Value.Length : -1);
			if (i_Value != null)
			{
				// Each char takes two bytes, so "ab" is 4 bytes of length plus 4 bytes of chars, 8
				// in all.
				foreach (char l_Char in i_Value) i_Writer.Write((ushort)l_Char);
			}
		}

		static string ReadString(BinaryReader i_Reader)
		{
			int l_Length = i_Reader.ReadInt32();
			if (l_Length < 0)
			{
				return null;
			}
			char[] l_Chars = new char[l_Length];
			for (int i = 0; i < l_Length; ++i) l_Chars[i] = (char)i_Reader.ReadUInt16();
			return new string(l_Chars);
		}
	}
}
