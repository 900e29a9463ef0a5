/*
 * Reads the IPX address block of an agent reply: a 4-byte network number followed by a 6-byte node
 * address, 10 bytes in all.
 */
using System;



namespace IPUtil
{
	public class CBA_IPX
	{
		public UInt32 ipxNet;
		public byte[] ipxNode;
		
		public int nBufLen; 
		public byte[] pBUF;

        public int nParaNum = 2;
		public int nHeaderLen=10;

        public CBA_IPX()
        {
            ipxNode = new byte[6];
        }

		/// <summary>
		/// The buffer is padded to at least nHeaderLen (10) bytes, so a shorter input reads zeros
		/// for the missing fields instead of throwing.
		/// </summary>
		public void UnFormat(byte [] buf)
		{
			nBufLen = buf.Length;
			if(pBUF==null || pBUF.Length < Math.Max(nBufLen, nHeaderLen))
				pBUF = new byte[Math.Max(nBufLen, nHeaderLen)];
			Array.Clear(pBUF,0,pBUF.Length);
			buf.CopyTo(pBUF,0);
			int nOffset=0;
			this.ipxNet = BitConverter.ToUInt32(pBUF,nOffset);
			nOffset += 4;
			Array.Copy(pBUF,nOffset,this.ipxNode,0,6);
			nOffset += 6;
		}
	}
}
