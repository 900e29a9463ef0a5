/*
 * Parses a NetBIOS node status reply: a fixed 57-byte header followed by 18-byte name entries,
 * each read through name_array. It then pulls the machine name, group name, logged-on users and
 * MAC address out of those entries. unFormat must run before the Get methods, because they read
 * namearray and num_names. The reply is read one byte past its last name entry, and GetMACAddress
 * takes its bytes from that extra slot.
 */
using System;

using System.Text;

namespace IPUtil
{
	public class NS_RESP
	{
		#region "Constants"
		/// <summary>
		/// A NetBIOS name is 16 bytes: 15 name characters and a type suffix in the last byte, at
		/// NB_NAMETYPE_OFF (15).
		/// </summary>
		protected const int MAX_NB_NAME_LEN = 16;
		protected const int NB_NAMETYPE_OFF = MAX_NB_NAME_LEN - 1;
		protected const Byte NAME_TYPE_DOMAIN = 0;
		protected const Byte NAME_TYPE_MESSENGER = 3;
		/// <summary>
		/// Tests the high bit of the first flag byte; BitConverter on little-endian hosts puts that
		/// byte in the low half, so it shows up as 0x0080.
		/// </summary>
		protected const UInt16 GROUP_NAME_FLAG = 0x0080;
		#endregion

		#region "public variables"
		public UInt16 trn_id;
		public UInt16 flags1;
		public UInt16 flags2;
		public UInt16 flags3;
		public UInt16 flags4;
		public UInt16 flags5;
		public char[] rr_name = new char[34];
		public UInt16 nbstat;
		public UInt16 inx;
		public UInt32 zilch;
		public UInt16 rd_length;
		public Byte num_names;
		public name_array[] namearray;
		public byte [] pBUF;
		public int nHeader;
		public int nBufLen;
		public int nParaNum = 13;
		#endregion


		/// <summary>
		/// Sizes the buffer for serializing, e.g. 3 names give 57 + 54 = 111 bytes; unFormat
		/// replaces nBufLen with the received length.
		/// </summary>
		public NS_RESP(byte num_names1)
		{
			num_names = num_names1;
			// 57 = six 2-byte words (12) + 34-byte name + nbstat, inx (4) + zilch (4) + rd_length
			// (2) + the 1-byte name count.
			nHeader = 57;
			nBufLen = 57 + 18*num_names;
		}
	
		/// <summary>
		/// Returns -1 if the buffer is shorter than the header or cannot hold num_names + 1
		/// entries; e.g. 3 names need 57 + 4 * 18 = 129 bytes. The extra entry is the slot after
		/// the last name.
		/// </summary>
		public int unFormat(byte [] buf)
		{
			nBufLen = buf.Length;
			if(nBufLen<nHeader)
				return -1;
			if(pBUF==null || pBUF.Length < nBufLen)
					pBUF = new byte[nBufLen];
			// The copy goes into the reused buffer, which only grows, so bytes past nBufLen may
			// remain from an earlier, longer reply.
			Array.Copy(buf,pBUF,Math.Min(nBufLen,buf.Length));
			int nOffset=0;
			this.trn_id = BitConverterToUInt16(pBUF,ref nOffset);
			this.flags1 = BitConverterToUInt16(pBUF,ref nOffset);
			this.flags2 = BitConverterToUInt16(pBUF,ref nOffset);
			this.flags3 = BitConverterToUInt16(pBUF,ref nOffset);
			this.flags4 = BitConverterToUInt16(pBUF,ref nOffset);
			this.flags5 = BitConverterToUInt16(pBUF,ref nOffset);
			Array.Copy(pBUF,nOffset,this.rr_name,0,34);
			nOffset += 34;
			this.nbstat = BitConverterToUInt16(pBUF,ref nOffset);
			this.inx = BitConverterToUInt16(pBUF,ref nOffset);
			this.zilch = BitConverter.ToUInt32(pBUF,nOffset);
			nOffset += 4;
			this.rd_length = BitConverterToUInt16(pBUF,ref nOffset);
			this.num_names = pBUF[nOffset];
			nOffset++;
			if(nBufLen < nHeader + (num_names+1)*18)
				return -1;
			namearray = new name_array[num_names+1];
			int size=18;
			for(int i=0;i<=num_names;i++)
			{
				byte[] abuf = new byte[size];
				Array.Copy(pBUF,nOffset,abuf,0,size);
				namearray[i]=new name_array();
				namearray[i].unFormat(abuf);
				nOffset+=size;
			}
			return 0;
		}

		/// <summary>
		/// Reads a little-endian word and advances the offset by 2; on an out-of-range read it
		/// returns 0 and leaves the offset where it was.
		/// </summary>
		private UInt16 BitConverterToUInt16(byte[] buf,ref int offset)
		{
			UInt16 n=0;
			try
			{
				n= BitConverter.ToUInt16(buf,offset);
				offset= offset+2;
			}
			catch
			{}
			return n;
		}
		/// <summary>
		/// Serializes the 13 parameters in the same order unFormat reads them, each at the offset
		/// where the previous one ended.
		/// </summary>
		public void Format()
		{
			if(pBUF==null)
				pBUF = new byte[nBufLen];
			byte[] p;
			int idx=0;
			for(int i=0;i<nParaNum;i++)
			{
				p = ConverToBuf(i);
				p.CopyTo(pBUF,idx);
				idx+= p.Length;			
			}
		}
		/// <summary>
		/// Returns the bytes of one parameter by index (0 to 12), and throws for any other index.
		/// </summary>
		public byte[] ConverToBuf(int index)
		{
			if(index<0 || index>= this.nParaNum)
				throw new System.Exception();
			byte[] buf = new byte[1];
			if(index == 0)
				buf=BitConverter.GetBytes(this.trn_id);
			if(index == 1)
				buf=BitConverter.GetBytes(this.flags1);
			if(index == 2)
				buf=BitConverter.GetBytes(this.flags2);
			if(index == 3)
				buf=BitConverter.GetBytes(this.flags3);
			if(index == 4)
				buf=BitConverter.GetBytes(this.flags4);
			if(index == 5)
				buf=BitConverter.GetBytes(this.flags5);
			if(index == 6)
			{
				buf = new byte[34];
				for(int c=0;c<Math.Min(34,rr_name.Length);c++)
					buf[c]=(byte)rr_name[c];
			}
			if(index == 7)
				buf=BitConverter.GetBytes(this.nbstat);
			if(index == 8)
				buf=BitConverter.GetBytes(this.inx);
			if(index == 9)
				buf=BitConverter.GetBytes(this.zilch);
			if(index == 10)
				buf=BitConverter.GetBytes(this.rd_length);
			if(index == 11)
				buf=new byte[]{this.num_names};
			if(index == 12)
			{
				int num =18;
				buf = new byte[num*this.num_names];
				for(int i=0;i<this.num_names;i++)
				{
					name_array aname=(namearray!=null && i<namearray.Length && namearray[i]!=null) ? namearray[i] : new name_array();
					aname.Format();
					Array.Copy(aname.pBUF,0,buf,num*i,num);
				}
			}
					
			return buf;
		}
		/// <summary>
		/// Decodes the first 15 bytes with the system's default ANSI code page, leaving out the
		/// type suffix. It cuts at the first NUL past position 0 and trims the space padding; a
		/// shorter array is decoded whole.
		/// </summary>
		protected static String GetNBNameFromByteArray( byte [] nameBuf )
		{
			String deviceName = String.Empty;
			int size = NB_NAMETYPE_OFF;
			if(nameBuf.Length < size)
				size = nameBuf.Length;
			if( size > 0 )
			{
				byte [] buf = new byte[size];
				Array.Copy( nameBuf, buf, size );	

				Encoding enc = Encoding.GetEncoding( Encoding.Default.CodePage );
				Char [] chars = enc.GetChars( buf );

				deviceName = new string( chars );

				int idxNull = deviceName.IndexOf("\0");
				if( idxNull > 0 )
					deviceName = deviceName.Substring(0, idxNull);
			}
			return deviceName.Trim();
		}

		/// <summary>
		/// Returns the first entry with type suffix 0 whose group flag equals findGroup, or an
		/// empty string when none matches. With findGroup false that entry is the unique machine
		/// name; with true it is the group or domain name.
		/// </summary>
		protected string GetDeviceAndDomainHelper( bool findGroup )
		{
			String deviceName = String.Empty;
			int nameCount1 = (int)num_names;
			for( int i = 0; i < nameCount1 ; i ++ )
			{
				byte [] nameBuf = namearray[i].nb_name;
				if( nameBuf[NB_NAMETYPE_OFF] == NAME_TYPE_DOMAIN )
				{
	
					bool isGroupName = ( ( namearray[i].name_flags & GROUP_NAME_FLAG ) != 0 );
					if( findGroup == isGroupName )
					{
						deviceName = GetNBNameFromByteArray( nameBuf );

						break;
					}
				}
			}
			return deviceName;
		}

		public string GetDeviceName()
		{
			return GetDeviceAndDomainHelper( false );
		}

		public string GetDeviceGroupName()
		{
			return GetDeviceAndDomainHelper( true );
		}

		/// <summary>
		/// Example: if the suffix-3 entries in order are HOST1 and USER1$, the result is
		/// "USER1/HOST1", since '$' and everything after it are dropped.
		/// </summary>
		public string GetUserName()
		{
			StringBuilder sb = new StringBuilder();

			// start at the end	because the last name is usually the interesting one
			// and we want the node name and domain/group name at the end of the string
			for( int i = num_names - 1; i >= 0 ; i-- )
			{
				byte [] nameBuf = namearray[i].nb_name;
				if( nameBuf[NB_NAMETYPE_OFF] == NAME_TYPE_MESSENGER )
				{
					String name = GetNBNameFromByteArray( nameBuf );
					if (name != null && name.Length > 0)
					{
						if (sb.Length > 0)
							sb.Append("/");
						int d = name.IndexOf ('$');
						if(d>=0)
							name = name.Substring(0,d);
						sb.Append(name.Trim());
					}
				}
			}

			String userName = sb.ToString();

			return userName.Trim();
		}

		/// <summary>
		/// Formats the first 6 bytes of the slot after the last name as 12 uppercase hex digits; a
		/// single hex digit is padded, so 0x0A becomes "0A".
		/// </summary>
		public string GetMACAddress()
		{
			int num=6;
			StringBuilder sb = new StringBuilder();
			byte [] nameBuf = namearray[num_names].nb_name;
			for(int i=0;i<num;i++)
			{
				string tmp =Convert.ToString(nameBuf[i],MAX_NB_NAME_LEN);
				if(tmp.Length<2)
					sb.Append("0");
				sb.Append(tmp);
			}
			return sb.ToString().ToUpper();
		}
	}
}
