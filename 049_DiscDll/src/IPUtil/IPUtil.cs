/*
 * Lays out IPv4 and ICMP headers as objects that pack into and unpack from byte buffers, plus two
 * small parameter holders. Format calls ConverToBuf for each field in order and copies the bytes
 * into pBUF at offsets taken from a per-field size table; unFormat reads the same offsets back
 * from a received buffer. Multi-byte fields go through BitConverter, so they are stored in the
 * machine's byte order and are not converted to network order.
 */
using System;
using System.Net.Sockets;
namespace IPUtil
{
    /*
     * IP header information
     */

    /// <summary>
    /// the struct of ip head
    /// </summary>
    public class IP_HEADER
    {
        //位域处理
        public byte h_lenAndVersion; 
        public byte tos;            
        public ushort total_len;        
        public ushort id;               
        public ushort frag_and_flags;  
        public byte ttl;               
        public byte proto;              
        public ushort checksum;       
        public uint sourceIP;
        public uint destIP;

        /// <summary>
        /// These hold the two halves that h_lenAndVersion packs: version in the high four bits,
        /// header length in the low four.
        /// </summary>
        public byte h_len;
        public byte version;

        /// <summary>
        /// Allocated on the first Format or unFormat and reused after that, so later calls
        /// overwrite it in place.
        /// </summary>
        public byte[] pBUF;
        /// <summary>
        /// nBufLen is the 20-byte packed size; nParaNum is the field count that ConverToBuf accepts
        /// and Format loops over.
        /// </summary>
        public int nBufLen;
        public int nParaNum;
        public int nHeaderLen;
        /// <summary>
        /// constructor of IP_HEADER
        /// </summary>
        public IP_HEADER(byte h_len1,
            byte Version1,
            byte tos1,
            ushort total_len1,
            ushort id1, 
            ushort frag_and_flags1, 
            byte ttl1, byte proto1, 
            ushort checksum1, 
            uint sourceIP1, uint destIP1)
        {
            h_len = h_len1;
            version = Version1;

            int version2 = Convert.ToUInt16(Version1);
            int h_len2 = Convert.ToUInt16(h_len1);
            // Example: version 4 and h_len 5 give 0x40 | 0x05 = 0x45; values above 15 lose their
            // upper bits to the masks.
            version2 <<= 4;

            version2 &= 0xf0;
            h_len2 &= 0x0f;
            version2 |= h_len2;
            byte temp = Convert.ToByte(version2);

            h_lenAndVersion = temp;

            tos = tos1;

            total_len = total_len1;
            id = id1;
            frag_and_flags = frag_and_flags1;

            ttl = ttl1;
            proto = proto1;

            checksum = checksum1;

            sourceIP = sourceIP1;
            destIP = destIP1;

            nBufLen = 20;
            nParaNum = 10;
            nHeaderLen = 10;
            pBUF = null;

        }
        /// <summary>
        /// Convert the every filled in member of
        /// IP_HEADER to byte[]
        /// </summary>
        public byte[] ConverToBuf(int index)
        {
            if (index < 0 || index >= nParaNum)
                throw new System.Exception();

            byte[] buf = new byte[1];
            if (index == 0)
            {
                // Widening to Int16 yields two bytes, with the value byte first on little-endian
                // hosts, so the value lands at the field's offset.
                buf = BitConverter.GetBytes((Int16)h_lenAndVersion);
            }
            if (index == 1)
            {
                buf = BitConverter.GetBytes((Int16)tos);
            }
            if (index == 2)
            {
                buf = BitConverter.GetBytes(total_len);
            }
            if (index == 3)
            {
                buf = BitConverter.GetBytes(id);
            }
            if (index == 4)
            {
                buf = BitConverter.GetBytes(frag_and_flags);
            }
            if (index == 5)
            {
                buf = BitConverter.GetBytes((Int16)ttl);
            }
            if (index == 6)
            {
                buf = BitConverter.GetBytes((Int16)proto);
            }
            if (index == 7)
            {
                buf = BitConverter.GetBytes(checksum);
            }

            if (index == 8)
            {
                buf = BitConverter.GetBytes(sourceIP);
            }
            if (index == 9)
            {
                buf = BitConverter.GetBytes(destIP);
            }

            return buf;
        }
        /// <summary>
        /// unFormat the every member
        /// of  IP_HEADER
        /// </summary>
        public void unFormat(byte[] buf)
        {
            if (pBUF == null)
            {
                pBUF = new byte[nBufLen];
            }
            // At most 20 bytes are copied, and a null buf throws. A shorter input leaves the rest
            // of pBUF with zeros or earlier contents, so its fields come out stale rather than
            // raising an error.
            Array.Copy(buf, pBUF, Math.Min(nBufLen, buf.Length));

            h_lenAndVersion = pBUF[0];
            tos = pBUF[1];

            total_len = BitConverter.ToUInt16(pBUF, 2);
            id = BitConverter.ToUInt16(pBUF, 4);
            frag_and_flags = BitConverter.ToUInt16(pBUF, 6);

            ttl = pBUF[8];
            proto = pBUF[9];

            checksum = BitConverter.ToUInt16(pBUF, 10);

            sourceIP = BitConverter.ToUInt32(pBUF, 12);
            destIP = BitConverter.ToUInt32(pBUF, 16);

            int version2 = Convert.ToUInt16(h_lenAndVersion);

            int h_len2 = version2;
            // Example: 0x45 splits into version 4 and h_len 5.
            version2 >>= 4;
            version2 &= 0x0f;
            h_len2 &= 0x0f;
            h_len = Convert.ToByte(h_len2);

            version = Convert.ToByte(version2);
        }
        /// <summary>
        /// Format the array of IP_HEADER
        /// </summary>
        public void Format()
        {
            if (pBUF == null)
            {
                pBUF = new byte[nBufLen];
            }
            byte[] pTemp;
            int pCount = 0;
            // Sizes follow the field order, so the offsets run 0, 1, 2, 4, 6, 8, 9, 10, 12, 16 and
            // end at 20, the buffer length.
            int[] pSize = new int[] { 1, 1, 2, 2, 2, 1, 1, 2, 4, 4 };
            for (int i = 0; i < nParaNum; i++)
            {
                pTemp = ConverToBuf(i);
                // CopyTo copies the whole array, which is two bytes for the widened one-byte
                // fields; advancing by the size table lets the next field overwrite the spare
                // byte, and the last field ends exactly at byte 20.
                pTemp.CopyTo(pBUF, pCount);
                pCount += pSize[i];
            }
        }
    }
    /*
    * ICMP head information
    */
    /// <summary>
    /// the struct of ICMP head 
    /// </summary>
    public class ICMP_HEADER
    {
        /// <summary>
        /// emnu of ICMP type when pinging
        /// </summary>
        public enum ICMP_TYPE
        {
            ECHOREPLY = 0,
            UNREACHABLE = 3,
            SOURCEQUENCH = 4,
            REDIRECT = 5,
            /// <summary>
            /// Several names share a value (ECHO and ECHOREQUEST are both 8), so turning a value
            /// back into a name may give either alias.
            /// </summary>
            ECHO = 8,
            ECHOREQUEST = 8,
            TIMEEXCEEDED = 11,
            PARAMETERPROBLEM = 12,
            TIMESTAMP = 13,
            TIMESTAMPREQUEST = 13,
            TIMESTAMPREPLY = 14,
            INFORMATIONREQUEST = 13,
            INFORMATIONREPLY = 14,
        }

        public byte i_type;                 
        public byte i_code;             
        public short i_cksum;             
        public short i_id;                 
        public short i_seq;            
        public uint timestamp;
        public byte[] pBUF;
        public int nBufLen;
        public int nParaNum;
        public int nHeaderLen;
        /// <summary>
        /// constructure of ICMP_HEADER
        /// </summary>
        public ICMP_HEADER(byte type, byte code, short cksum, short id, short seq)
        {

            i_type = type;
            i_code = code;
            i_cksum = cksum;
            i_id = id;
            i_seq = seq;
            timestamp = 0;

            nParaNum = 6;
            // The 44-byte buffer holds 12 packed header bytes, matching nHeaderLen; Format writes
            // only those 12, so the rest stays zero in a new buffer.
            nBufLen = 44;
            nHeaderLen = 12;
            pBUF = null;


        }
        /// <summary>
        /// Convert every para of ICMP_HEADER to byte[]
        /// </summary>
        public byte[] ConverToBuf(int index)
        {
            if (index < 0 || index >= nParaNum)
                throw new System.Exception();

            byte[] buf = null;

            if (index == 0)
            {
                buf = BitConverter.GetBytes((Int16)i_type);
            }
            if (index == 1)
                buf = BitConverter.GetBytes((Int16)i_code);
            if (index == 2)
            {
                buf = BitConverter.GetBytes(i_cksum);
            }
            if (index == 3)
            {
                buf = BitConverter.GetBytes(i_id);
            }
            if (index == 4)
            {
                buf = BitConverter.GetBytes(i_seq);
            }
            if (index == 5)
            {
                buf = BitConverter.GetBytes(timestamp);
            }

            return buf;

        }
        /// <summary>
        /// Pass the ICMP_HEADER information from byte[] to every para
        /// </summary>
        public void unFormat(byte[] buf)
        {
            if (pBUF == null)
            {
                pBUF = new byte[nBufLen];
            }
            // Copies up to 44 bytes, but only the first 12 are decoded; a buffer shorter than 12
            // bytes yields stale or zero fields.
            Array.Copy(buf, pBUF, Math.Min(nBufLen, buf.Length));
            i_type = pBUF[0];
            i_code = pBUF[1];
            i_cksum = BitConverter.ToInt16(pBUF, 2);
            i_id = BitConverter.ToInt16(pBUF, 4);
            i_seq = BitConverter.ToInt16(pBUF, 6);
            timestamp = BitConverter.ToUInt32(pBUF, 8);

        }
        /// <summary>
        /// Format the array of current ICMP_HEADER
        /// </summary>
        public void Format()
        {
            if (pBUF == null)
            {
                pBUF = new byte[nBufLen];
            }
            byte[] pTemp;
            int pCount = 0;
            // Offsets run 0, 1, 2, 4, 6, 8, and the timestamp ends at byte 12; as in the IP
            // header, the widened type and code bytes have their spare byte overwritten by the
            // next field.
            int[] pSize = new int[] { 1, 1, 2, 2, 2, 4 };
            for (int i = 0; i < nParaNum; i++)
            {
                pTemp = ConverToBuf(i);
                pTemp.CopyTo(pBUF, pCount);
                pCount += pSize[i];
            }
        }
    }
    /// <summary>
    /// struct of parameter passed in ping function
    /// </summary>
    public class PingParameter
    {
        public string target;
        public string subnet;
        public byte ttl;
        public uint uTimeout;
        public int nPacketSize;
        public PingParameter()
        {
            // The fields are public and start from these defaults, so callers set only the ones
            // they need.
            ttl = 128;
            uTimeout = 800000;
            nPacketSize = 64;
        }
    }
    public class Oper
    {
        public int nOper;
        public Boolean bPDS2;
        
        public Oper()
        {
            nOper = 1;
            bPDS2 = false;
        }
    }
}
