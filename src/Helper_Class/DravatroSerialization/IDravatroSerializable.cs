using System.IO;

namespace DravatroSerialization
{
	/// <summary>
	/// A class that writes itself to a save and reads itself back.
	/// </summary>
	public interface IDravatroSerializable
	{
		IDravatroSerializable ReadBinary(BinaryReader i_Reader);
		void WriteBinary(BinaryWriter i_Writer);
	}
}
