/*
 * Reads one 16-byte RPM index entry from a byte array at mainOffset: four big-endian 32-bit
 * values, in the order tag, type, offset and count, exposed read-only. RPMHeaderSection searches a
 * list of these by IndexTag.
 */
using System.IO;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// An index entry of an RPM header section.
	/// </summary>
	class RPMIndexEntry
	{
		// Location of the index entries in the rpm
		private int _mainOffset;
		private int _length;

		// The section fields
		private int tag;
		private int type;
		private int offset;
		private int count;

		#region Getters/Setters
		public int IndexType
		{
			get {return type;}
		}

		public int IndexTag
		{
			get {return tag;}
		}

		public int IndexOffset
		{
			get {return offset;}
		}

		public int IndexCount
		{
			get {return count;}
		}
		#endregion

		public RPMIndexEntry(byte [] rawData, int length, int mainOffset)
		{
			_mainOffset = mainOffset;
			_length = length;
			
			// Get hold of the section
			MemoryStream packet = new MemoryStream(rawData, mainOffset, length);
			BinaryReader br = new BinaryReader(packet);
			
			DecodePacket(br);

			// Cleanup
			packet.Close();
		}

		private void DecodePacket(BinaryReader packet)
		{
			// The order matters: each ReadInt32 advances the stream by four bytes, so the fields
			// must be read in this layout order.
			tag = System.Net.IPAddress.NetworkToHostOrder(packet.ReadInt32());
			type = System.Net.IPAddress.NetworkToHostOrder(packet.ReadInt32());
			offset = System.Net.IPAddress.NetworkToHostOrder(packet.ReadInt32());
			count = System.Net.IPAddress.NetworkToHostOrder(packet.ReadInt32());
		}


	}
}
