/*
 * Reads and writes one 18-byte name entry of a node status reply: a 16-byte NetBIOS name followed
 * by a 2-byte flags word at offset 16.
 */
using System;
using System.Text;

namespace IPUtil
{
	public class name_array
	{

		public Byte[] nb_name = new Byte[16];
		public UInt16 name_flags;
		public byte [] pBUF;
		public int nBufLen=18;
		public int nParaNum =1;

		/// <summary>
		/// Copies buf into the 18-byte buffer, so buf must be at most 18 bytes and at least 18 for
		/// the flags read at offset 16.
		/// </summary>
		public void unFormat(byte [] buf)
		{
			if(pBUF==null)
				pBUF = new byte[nBufLen];
			buf.CopyTo(pBUF,0);
			Array.Copy(pBUF,0,this.nb_name,0,16);
			this.name_flags = BitConverter.ToUInt16(pBUF,16);
		}

		/// <summary>
		/// Writes the name into bytes 0 to 15, then the single flags parameter from offset 16.
		/// </summary>
		public void Format()
		{
			if(pBUF==null)
				pBUF = new byte[nBufLen];
			this.nb_name.CopyTo(pBUF,0);
			byte[] p;
			int idx=16;
			for(int i=0;i<nParaNum;i++)
			{
				p=ConverToBuf(i);
				p.CopyTo(pBUF,idx);
				idx+= p.Length;			
			}		
		}
		public byte[] ConverToBuf(int index)
		{
			if(index<0 || index>= this.nParaNum)
				throw new System.Exception();
			byte [] buf = new byte[1];
			if(index == 0)
				buf = BitConverter.GetBytes(name_flags);
			return buf;
		}
	}
}
