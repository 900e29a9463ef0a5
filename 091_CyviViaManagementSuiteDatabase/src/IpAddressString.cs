/*
 * Converts dotted IP strings to and from a zero-padded form in which every dot-separated part is
 * left-padded to three digits.
 */
using System;

namespace CyviVia.ManagementSuite.Database
{
	public class IpAddressString
	{
		public IpAddressString()
		{
		
		}

		public static String Pad(String ip)
		{
			if(ip == null || ip.Trim().Equals(String.Empty))
				return null;
			
			System.Text.StringBuilder newIp = new System.Text.StringBuilder();
			foreach(String chunk in ip.Split('.'))
				newIp.AppendFormat("{0}.", chunk.PadLeft(3, '0'));
			
			newIp.Remove(newIp.Length-1, 1);
			
			return newIp.ToString();
		}

		public static String Unpad(String paddedAddress)
		{
			if(paddedAddress.Length == 0)
			{
				return "";
			}

			string finalAddress = "";
			foreach (string chunk in paddedAddress.Split('.'))
			{
				string trimmedChunk = chunk.TrimStart('0');
				// A part of all zeros, such as "000", trims to empty and is restored as "0".
				if (trimmedChunk.Length == 0)
				{
					trimmedChunk = "0";
				}

				finalAddress = finalAddress + trimmedChunk + "." ;
			}
			return finalAddress.TrimEnd('.');
		}
	}
}
