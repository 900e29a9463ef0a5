/*
 * Parses the fixed 16-byte start of an RPM header section from a byte array and works out where
 * its index entries and data store lie. The constructor reads from mainOffset, but all reported
 * offsets are based on realOffset. Index entries and store bytes are not read here: callers assign
 * them through IndexEntries and StoreData, and GetDependencies and GetProvides then search that
 * list by tag.
 */
using System.IO;
using System.Collections;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// A header section of an RPM package.
	/// </summary>
	partial class RPMHeaderSection
	{
		byte [] magic = new byte[3];
		byte [] storeData;
		byte version;
		int reserved;
		int num_index_entries;
		int header_bytes;
		int totalHeaderSize;

		// Location of the section in the rpm
		private int _mainOffset;
		private int _length;
		private int _storeOffset;
		private bool _valid;

		public RPMHeaderSection(byte [] rawData, int length, int mainOffset, int realOffset)
		{
			// _mainOffset takes realOffset, not mainOffset: the stream reads from mainOffset, but
			// StoreOffset is computed from realOffset.
			_mainOffset = realOffset;
			_length = length;
			// Starts at the section length passed in; DecodePacket adds the padded store size and
			// 16 bytes per index entry.
			totalHeaderSize = length;
			
			// Get hold of the section
			MemoryStream packet = new MemoryStream(rawData, mainOffset, length);
			BinaryReader br = new BinaryReader(packet);

			DecodePacket(br, _mainOffset, rawData);

			// Cleanup
			packet.Close();

		}
		#region Getters/Setters
		public int TotalHeaderLength
		{
			get { return totalHeaderSize; }
		}
		public int NumIndexEntries
		{
			get { return num_index_entries; }
		}

		public int StoreOffset
		{
			get {return _storeOffset;}
		}

		public bool IsValid
		{
            get {return _valid;}
		}

		public int StoreLength			  
        {
			get {return header_bytes;}
		}

		public ArrayList IndexEntries 
		{
			get {return entries;}
			set {entries = value;}
		}

		public byte [] StoreData 
		{
			get {return storeData;}
			set {storeData = value;}
		}
		#endregion

		private ArrayList entries = new ArrayList();

		private void DecodePacket(BinaryReader packet, int continueOffset, byte[]rawData)
		{
			// Do some basic validity checking
            magic = packet.ReadBytes(3);
			// IsValid becomes true only when the three magic bytes match; parsing goes on either
			// way.
			if (magic[0]==0x8e && magic[1] == 0xad && magic[2]==0xe8)
				_valid = true;
			version = packet.ReadByte(); // Who cares
			// These 32-bit fields are stored big-endian and converted with NetworkToHostOrder; the
			// three fields after the magic and version bytes bring the start of the section to 16
			// bytes.
			reserved = System.Net.IPAddress.NetworkToHostOrder(packet.ReadInt32()); // Wonder what these are
			num_index_entries = System.Net.IPAddress.NetworkToHostOrder(packet.ReadInt32());
			header_bytes = System.Net.IPAddress.NetworkToHostOrder(packet.ReadInt32());
			
			// If header_bytes is not a multiple
			// of 8, round it up.
			float roundCheck = ((float)header_bytes/8f) - (header_bytes/8);
			if (roundCheck > 0)
				header_bytes = ((header_bytes/8)+1)*8;

			totalHeaderSize += header_bytes;
			
			// Calculate base of index entry in rpm file	
			int newOffset = continueOffset + 16;

			// Where the metadata for the headers starts in the file
			int storeOffset = newOffset + (0x10 * num_index_entries);
			
			// Compute the total size of the header
			totalHeaderSize += (16*num_index_entries);
			
			// Example: realOffset 100 and 3 index entries give a store start of 100 + 16 + 48 =
			// 164, and totalHeaderSize becomes length + padded header_bytes + 48.
			_storeOffset = storeOffset;
		}
		
		public RPMIndexEntry GetDependencies()
		{
			foreach (RPMIndexEntry currentEntry in entries)
			{
				// Returns the first entry whose tag is 1049, or null if there is none; GetProvides
				// does the same for tag 1047.
				if (currentEntry.IndexTag == 1049)
				{
					return currentEntry;
				}
			}
			return null;
		}

		public RPMIndexEntry GetProvides()
		{
			foreach (RPMIndexEntry currentEntry in entries)
			{
				if (currentEntry.IndexTag == 1047)
				{
					return currentEntry;
				}
			}
			return null;
		}
	}

}
