/*
 * Reads an RPM package's lead and header sections from a stream opened through WebClient and
 * collects the names, flags and versions of its requires and provides entries. ReadRPMHeader skips
 * the 96-byte lead, then repeatedly reads a 16-byte section header, that section's index entries
 * and its data store, and passes the relevant entries to ParseHeaderStore. ParseHeaderStore
 * appends values to six parallel lists chosen by tag. MergeData then pairs each name with the flag
 * and version at the same position into RPMDependency objects. The constructor only records the
 * path, so ReadRPMHeader must run before Provides or Requires hold anything.
 */
using System;
using System.Net;
using System.IO;
using System.Collections;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	
	/// <summary>
	///this class is used to parse an rpm file for specific header elements.
	///this is used to determine requires and provides obligations.
	/// </summary>
	
	public class RPMFile
	{		
		/// <summary>
		/// Filled only by MergeData at the end of ReadRPMHeader; stays empty before that call or if
		/// reading threw.
		/// </summary>
		public ArrayList Provides
		{
			get {return finalpro;}		
		}
		public ArrayList Requires
		{
			get {return finalreq;}	
		}			

		/// <summary>
		/// Raw names in the order the header stores them, filled during parsing even if MergeData
		/// never ran.
		/// </summary>
		public ArrayList RequiresNames
		{
			get {return requires;}	
		}

		public ArrayList ProvidesNames
		{
			get {return provides;}	
		}

		private ArrayList requires = new ArrayList();
		private ArrayList provides = new ArrayList();
		/// <summary>
		/// The token and version lists run parallel to requires and provides: position i in each
		/// describes the same dependency, and MergeData relies on this.
		/// </summary>
		private ArrayList requiresTokens = new ArrayList();
		private ArrayList requiresVersions = new ArrayList();
		private ArrayList finalreq = new ArrayList();
		private ArrayList finalpro = new ArrayList();
		private ArrayList providesTokens = new ArrayList();
		private ArrayList providesVersions = new ArrayList();
		private string _fileName;
		/// <summary>
		/// Byte offset reached in the stream; it starts past the 96-byte lead and is handed to each
		/// RPMHeaderSection as the section's start.
		/// </summary>
		int _readPosition = 96;

		public RPMFile(string fileName)
		{
			_fileName = fileName;		
		}	
		
		public void ReadRPMHeader()
		{
			try
			{
				bool initalized = true;
				byte[] headerSectionBytes = new byte[16];
				byte[] indexEntryBytes = new byte[16];
				byte[] leadSectionBytes = new byte[96];
        WebClient wc = new WebClient();

        // WebClient.OpenRead accepts any URI that WebClient supports, and the using block closes
        // the stream even when parsing stops early.
        using (Stream stream = wc.OpenRead(_fileName))
        {        
  				// ReadFully returns the number of bytes actually read, so a file shorter than the
  				// lead gets no full section header afterwards and the loop ends at once.
  				_readPosition = ReadFully(stream, leadSectionBytes, 0, 96);

  				while (initalized) 
  				{
  					int rpmSectionReadPosition = ReadFully(stream, headerSectionBytes, 0, 16);
  					// A partial section header means the stream has ended, so parsing stops and
  					// MergeData runs on what was gathered so far.
  					if (rpmSectionReadPosition < 16)
  						break;
  					// Built from the 16 bytes just read and the offset where they began; its
  					// IsValid result decides whether the loop goes on.
  					RPMHeaderSection headerSection = new RPMHeaderSection(headerSectionBytes, 16, 0, _readPosition);
  					_readPosition += rpmSectionReadPosition;
					
  					initalized = headerSection.IsValid;
					
  					if (initalized)
  					{			
  						for (int x = 0; x < headerSection.NumIndexEntries; x++)
  						{
  							// Each index entry takes 16 bytes; a short read means the header is
  							// cut off and ends all parsing.
  							int indexRead = ReadFully(stream, indexEntryBytes, 0, 16);
  							_readPosition += indexRead;
  							if (indexRead < 16)
  							{
  								initalized = false;
  								break;
  							}
  							headerSection.IndexEntries.Add(new RPMIndexEntry(indexEntryBytes, 16, 0));
  						}
  						if (!initalized)
  							break;
						
  						// A negative store length is rejected before anything is allocated; a
  						// store that comes back shorter than StoreLength is treated as truncated
  						// and also ends parsing.
  						if (headerSection.StoreLength < 0)
  							break;
  						byte[] storeData = ReadStore(stream, headerSection.StoreLength);
  						if (storeData.Length < headerSection.StoreLength)
  							break;
  						headerSection.StoreData = storeData;
						
  						foreach (RPMIndexEntry entry in headerSection.IndexEntries)
  						{
  							// Only tags from RPMTAG_PROVIDES through RPMTAG_REQUIREVERSION
  							// inclusive, plus the two provide tags outside that range, are parsed;
  							// all other entries are ignored.
  							if ((entry.IndexTag >= (uint)RPMIndexEntryType.RPMTAG_PROVIDES 
  								&& entry.IndexTag <= (uint)RPMIndexEntryType.RPMTAG_REQUIREVERSION)
  								|| (entry.IndexTag == (uint)RPMIndexEntryType.RPMTAG_PROVIDEFLAGS)
  								|| (entry.IndexTag == (uint)RPMIndexEntryType.RPMTAG_PROVIDEVERSION))
  							{
  								ParseHeaderStore(entry, headerSection);
  							}
  						}
  					}
  				}
        }
				// Runs after the stream is closed; if anything above throws, the catch below skips
				// it and Provides and Requires stay empty.
				MergeData();
			}
			catch (Exception e)
			{
				// Errors are written to the console and not rethrown, so the method returns
				// normally either way.
				System.Console.WriteLine(e.ToString());
			}
		}

		/// <summary>
		/// Stream.Read may return fewer bytes than asked, as network streams often do, so this
		/// loops until count bytes arrive or Read returns zero at end of stream. The result is the
		/// total read; for example, asking for 16 bytes with 10 left returns 10.
		/// </summary>
		private static int ReadFully(Stream stream, byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				int read = stream.Read(buffer, offset + total, count - total);
				if (read <= 0)
					break;
				total += read;
			}
			return total;
		}

		/// <summary>
		/// Copies up to length bytes in chunks of at most 4096; for a 10000-byte store the reads
		/// ask for 4096, 4096 and 1808 bytes. The array is shorter than length only if the stream
		/// ended first.
		/// </summary>
		private static byte[] ReadStore(Stream stream, int length)
		{
			MemoryStream store = new MemoryStream();
			byte[] buffer = new byte[4096];
			while (store.Length < length)
			{
				int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, length - store.Length));
				if (read <= 0)
					break;
				store.Write(buffer, 0, read);
			}
			return store.ToArray();
		}

		private void MergeData()
		{
			// Walks the names and takes the token and version at the same index; if either list is
			// shorter, the indexer throws and the catch in ReadRPMHeader reports it.
			int x = 0;
			foreach(string str in requires)		
			{
				finalreq.Add(new RPMDependency((string)requiresVersions[x], 
					(int)requiresTokens[x], str));
				
				x++;
			}
			x = 0;
			foreach(string str in provides)		
			{
				finalpro.Add(new RPMDependency((string)providesVersions[x], 
					(int)providesTokens[x], str));
				
				x++;
			}
		}
		
		/// <summary>
		/// Reads one index entry's values from the section's store, starting at the entry's offset,
		/// and appends each value to the list that matches the entry's tag. The entry's type
		/// decides how many bytes each of its IndexCount values takes.
		/// </summary>
		private void ParseHeaderStore(RPMIndexEntry entry, RPMHeaderSection header)
		{
			// An offset outside the store would make the MemoryStream constructor throw, so such
			// entries are skipped; an offset equal to the length is allowed and gives an empty
			// stream.
			if (header.StoreData == null || entry.IndexOffset < 0 || entry.IndexOffset > header.StoreData.Length)
				return;
			// Position 0 of the reader is the entry's offset within the store.
			MemoryStream storeOffset = new MemoryStream(header.StoreData, entry.IndexOffset, (header.StoreData.Length - entry.IndexOffset));
			BinaryReader reader = new BinaryReader(storeOffset);
						
			int x = 0;
			
			if (entry.IndexType == (int)RPMHeaderSection.RpmType.RPM_STRING_ARRAY_TYPE)
			{
				// Counts NUL terminators from the offset until IndexCount strings are found,
				// leaving z just past the last one. With a count of 2 and the bytes "abc\0de\0" at
				// the offset, z ends 7 bytes further on.
				int z = entry.IndexOffset;
				byte b;
				while(x < (int)entry.IndexCount && z < header.StoreData.Length)
				{		
					b = header.StoreData[z++];										
					if (b == (byte)0)
						x++;
				}
				// Too few terminators before the store ends means the array is cut off, so the
				// entry is ignored.
				if (x < (int)entry.IndexCount)
					return;

				byte[] data = new byte[z - entry.IndexOffset - 1];
				// Reads everything except the final terminator, so splitting on NUL yields exactly
				// IndexCount strings: "abc\0de" splits into "abc" and "de". An empty string in the
				// array becomes an empty item.
				data = reader.ReadBytes(z - entry.IndexOffset - 1);

				// ASCII decoding turns any byte above 127 into '?'.
				string fullString = System.Text.Encoding.ASCII.GetString(data);
            
				foreach (string str in fullString.Split((char)0))
				{
					if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIRENAME)
					{
						requires.Add(str);							
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDES)
					{
						provides.Add(str);							
					}						
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREFLAGS)
					{
						requiresTokens.Add(str);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREVERSION)
					{
						requiresVersions.Add(str);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEFLAGS)
					{
						providesTokens.Add(str);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEVERSION)
					{
						providesVersions.Add(str);
					}
				}
			}
			else if (entry.IndexType == (int)RPMHeaderSection.RpmType.RPM_INT32_TYPE)
			{								
				int y;
				while(x < (int)entry.IndexCount)
				{											
					// Values are stored big-endian, so each four-byte integer is converted to host
					// order and only its low four bits are kept; a stored value of 0x4C becomes
					// 12.
					y = IPAddress.NetworkToHostOrder(reader.ReadInt32()) & 0x0F;
					
					if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIRENAME)
					{
						requires.Add(y);							
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDES)
					{
						provides.Add(y);							
					}						
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREFLAGS)
					{
						requiresTokens.Add(y);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREVERSION)
					{
						requiresVersions.Add(y);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEFLAGS)
					{
						providesTokens.Add(y);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEVERSION)
					{
						providesVersions.Add(y);
					}
					x++;
				}					
			}
			else if (entry.IndexType == (int)RPMHeaderSection.RpmType.RPM_CHAR_TYPE)
			{                
				char z;
				while(x < (int)entry.IndexCount)
				{ 
					z = Convert.ToChar(reader.ReadSByte());
					if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIRENAME)
					{
						requires.Add(z);							
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDES)
					{
						provides.Add(z);							
					}						
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREFLAGS)
					{
						requiresTokens.Add(z);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREVERSION)
					{
						requiresVersions.Add(z);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEFLAGS)
					{
						providesTokens.Add(z);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEVERSION)
					{
						providesVersions.Add(z);
					}
					x++;
				}										
			}
			else if (entry.IndexType == (int)RPMHeaderSection.RpmType.RPM_INT8_TYPE)
			{
				int z;
				while(x < (int)entry.IndexCount)
				{
					z = IPAddress.NetworkToHostOrder(Convert.ToInt16(reader.ReadSByte())) & 0x0F;
					
					if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIRENAME)
					{
						requires.Add(z);							
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDES)
					{
						provides.Add(z);							
					}						
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREFLAGS)
					{
						requiresTokens.Add(z);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREVERSION)
					{						
						requiresVersions.Add(z);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEFLAGS)
					{
						providesTokens.Add(z);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEVERSION)
					{
						providesVersions.Add(z);
					}
					x++;
				}
			}
			else if (entry.IndexType == (int)RPMHeaderSection.RpmType.RPM_INT16_TYPE)
			{
				int z;
				while(x < (int)entry.IndexCount)
				{
					// Same as the 32-bit case with two-byte values: big-endian to host order, then
					// the low four bits only.
					z = IPAddress.NetworkToHostOrder(reader.ReadInt16()) & 0x0F;	
					if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIRENAME)
					{
						requires.Add(z);							
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDES)
					{
						provides.Add(z);							
					}						
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREFLAGS)
					{
						requiresTokens.Add(z);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_REQUIREVERSION)
					{						
						requiresVersions.Add(z);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEFLAGS)
					{
						providesTokens.Add(z);
					}
					else if (entry.IndexTag == (int)RPMIndexEntryType.RPMTAG_PROVIDEVERSION)
					{						
						providesVersions.Add(z);
					}
					x++;
				}
			}			
		}
	}
}
