/*
 * Helps with text in Chinese and Japanese locales. One method checks whether the current culture
 * uses a multibyte character set. The other re-decodes a string whose characters each hold one raw
 * byte, using the system's default code page.
 */
using System.Globalization;
using System.Text;

namespace IPUtil
{
	public class MBCConvertor
	{
		public MBCConvertor()
		{
		}
		/// <summary>
		/// Caches the current culture's three-letter Windows language name in _lan on the first
		/// call; later culture changes are not seen. It returns true only for CHS, CHT and JPN.
		/// </summary>
		public static bool IsMultiBytesCharSetUsed()
		{			
			if(MBCConvertor._lan.Length <= 0)
            {
                CultureInfo documentCulture;
                documentCulture = CultureInfo.CurrentCulture;
                MBCConvertor._lan = documentCulture.ThreeLetterWindowsLanguageName;
            }
            switch(MBCConvertor._lan)
			{
				case "CHS":
				case "CHT":
				case "JPN":
					return true;
			}
			return false;
		}
		/// <summary>
		/// Keeps only the low byte of each char, then decodes the bytes with the default ANSI code
		/// page (code page 0). This undoes a byte-to-char widening, so two chars holding the bytes
		/// of one double-byte character come back as one character.
		/// </summary>
		public static string ConvertUnicodeStringToDefaultEncodedString(string unicodeString)
		{
			if(unicodeString.Length <= 0)
			{
				return "";
			}

			byte[] unicodeBytes = new byte[unicodeString.Length];
			for(int i=0;i<unicodeString.Length;i++)
			{
				unicodeBytes[i] = (byte)(unicodeString[i]);
			}
			
			Encoding enc = Encoding.GetEncoding(0);
			return enc.GetString(unicodeBytes);
		}
		private static string _lan="";
	}

}
