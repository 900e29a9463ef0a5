/*
 * Extension methods that convert between string and SecureString, passing null through unchanged
 * in both directions.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Mobile.Public {
	public static class SecureStringExtensions {

		/// <summary>
		/// Convert string to SecureString.
		/// </summary>
		public static SecureString ToSecureString(this string text) {
			if (text == null)
				return null;

			var SecString = new SecureString();
			foreach (char c in text)
				SecString.AppendChar(c);
			// Sealing the copy makes any later AppendChar or other change throw.
			SecString.MakeReadOnly();
			return SecString;
		}

		/// <summary>
		/// Convert SecureString to normal string.
		/// </summary>
		public static string ToUnsecureString(this SecureString secureString) {
			if (secureString == null)
				return null;
            
			IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
			try {
				return Marshal.PtrToStringUni(ptr);
			}
			finally {
				// Runs in finally so the unmanaged Unicode copy is zeroed and freed even if
				// reading it fails.
				Marshal.ZeroFreeGlobalAllocUnicode(ptr);
			}
		}
	}
}
