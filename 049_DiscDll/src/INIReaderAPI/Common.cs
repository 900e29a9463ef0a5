/*
 * Packs a string as one length byte followed by its text, and reads such a field back from a
 * buffer. Because the reader advances a shared offset, several fields can be laid end to end and
 * read in turn.
 */
using System;
using IPUtil;

namespace INIReaderAPI
{
	public class Common
	{
		public const int MAXLEN=255;
		public byte[] myGetBytes(string input)
		{
			return EncodingASCIIGetBytes(input);
		}
		public static byte[] EncodingASCIIGetBytes(string input)
		{
			try
			{
				// The length has to fit in the single prefix byte, so text longer than 255
				// characters is cut to its first 255, and its encoded bytes to at most 255.
				if (input.Length > MAXLEN)
					input = input.Substring(0, MAXLEN);
				byte[] encoded = System.Text.Encoding.Default.GetBytes(input);
				byte temp = Convert.ToByte(Math.Min(encoded.Length, MAXLEN));
				byte[] ret = new byte[temp+1];
                ret[0] = temp;
                Array.Copy(encoded, 0, ret, 1, temp);
                return ret;
			}
			catch {}
			// Any exception, such as a null input, ends with a null result rather than a thrown
			// error.
			return null;
		}
		public static string ConvertToString(byte[] buf, ref int offset)
		{
			byte temp = buf[offset];
			offset++;
			byte[] buftemp = new byte[temp];
			Array.Copy(buf, offset, buftemp, 0, temp);
            string tempstr = System.Text.Encoding.Default.GetString(buftemp, 0, temp);
			offset += temp;
			return tempstr;
		}
	}
}
