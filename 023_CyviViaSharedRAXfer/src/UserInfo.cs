/*
 * Packs sets of domain, user name and password into one protected string through raxfer.dll, and
 * unpacks them again as string arrays or raw byte arrays. Every public method except
 * SecureUserList runs its native call inside a RAXferInitialization scope. That scope initialises
 * the library with the default key pair path and shuts it down afterwards. Any unmanaged result is
 * copied into a managed array before the matching free export releases it.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.Shared.RAXfer
{
	/// <summary>
	/// Summary description for UserInfo.
	/// </summary>
	[ComVisible(false)]
	public class UserInfo
	{
		#region External Methods
		/// <summary>
		/// A nonzero return means success here, the reverse of the status-code convention in
		/// RAXfer. The three arrays are parallel BSTR arrays whose shared length is passed in
		/// users.
		/// </summary>
		[DllImport("raxfer.dll", EntryPoint="RAXferSecureUserList", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferSecureUserList(
			[Out, MarshalAs(UnmanagedType.BStr)]out string securedUserList,
			int users,
			[In, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.BStr)]string[] domains,
			[In, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.BStr)]string[] usernames,
			[In, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.BStr)]string[] passwords
			);
		/// <summary>
		/// On success each out pointer refers to a native array of users BSTR pointers.
		/// MarshalBSTRArray copies each array and releases it with RAXferFreeBSTRArray.
		/// </summary>
		[DllImport("raxfer.dll", EntryPoint="RAXferGetUserList", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]		
		internal static extern int RAXferGetUserList(
			[In, MarshalAs(UnmanagedType.BStr)]string securedUserList,
			out int users,
			out IntPtr domains,
			out IntPtr usernames,
			out IntPtr passwords
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferFreeBSTRArray", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]		
		internal static extern void RAXferFreeBSTRArray(IntPtr array);

		[DllImport("raxfer.dll", EntryPoint="RAXferSecureUser", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]		
		internal static extern int RAXferSecureUser(
			[Out, MarshalAs(UnmanagedType.BStr)]out string securedUserList,
			[In, MarshalAs(UnmanagedType.LPArray)]byte[] domain,
			int domainLength,
			[In, MarshalAs(UnmanagedType.LPArray)]byte[] username,
			int usernameLength,
			[In, MarshalAs(UnmanagedType.LPArray)]byte[] password,
			int passwordLength
			);
		/// <summary>
		/// Each out pointer refers to a native byte buffer of the paired length. MarshalByteArray
		/// copies the buffer and releases it with RAXferFreeUserData.
		/// </summary>
		[DllImport("raxfer.dll", EntryPoint="RAXferGetUser", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]		
		internal static extern int RAXferGetUser(
			[In, MarshalAs(UnmanagedType.BStr)]string securedUserList,
			out IntPtr domain,
			out int domainLength,
			out IntPtr username,
			out int usernameLength,
			out IntPtr password,
			out int passwordLength
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferFreeUserData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]		
		internal static extern void RAXferFreeUserData(IntPtr data);

		#endregion

		/// <summary>
		/// The arrays are parallel, so entry i of each one describes one user. Null or mismatched
		/// arrays throw ArgumentException instead of returning false.
		/// </summary>
		public static bool SecureUserList(out string list , string[] domains , string[] usernames , string[] passwords)
		{
			
			// sanity
			if(domains == null || usernames == null || passwords == null)
			{
				throw new ArgumentException("The arrays for the domains, usernames, and passwords must not be null");
			}
			if(domains.Length != usernames.Length || domains.Length != passwords.Length)
			{
				throw new ArgumentException("The arrays for the domains, usernames, and passwords must all be the same length");
			}

			
			return 0 != RAXferSecureUserList(out list , domains.Length , domains , usernames , passwords);
		}

		#region private helper methods
		/// <summary>
		/// Reads size pointer-sized slots and converts each BSTR before freeing the native array,
		/// because reading after the free would touch released memory. Example: with size 3 in a
		/// 64-bit process, the slots are read at offsets 0, 8 and 16.
		/// </summary>
		internal static string[] MarshalBSTRArray(IntPtr array , int size)
		{
			string[] tmp;
			tmp = new string[size];
			for(int i = 0 ; i < size; i++)
			{
				int offset = IntPtr.Size * i;
				IntPtr item = Marshal.ReadIntPtr(array , offset);
				tmp[i] = Marshal.PtrToStringBSTR(item);
			}
			RAXferFreeBSTRArray(array);
			return tmp;
		}
		#endregion

		#region private helper classes
		/// <summary>
		/// Ties native initialisation and shutdown to a using block, so Terminate runs even if the
		/// wrapped call throws.
		/// </summary>
		internal class RAXferInitialization : IDisposable
		{
			public RAXferInitialization()
			{
				RAXfer.Initialize();
			}
			public void Dispose()
			{
				RAXfer.Terminate();
			}
		}
		#endregion
		
		/// <summary>
		/// The outputs start as empty arrays, so every false result still leaves non-null arrays. A
		/// zero status or a count that is not positive returns false. Otherwise all three arrays
		/// are marshalled with the same count.
		/// </summary>
		public static bool GetUsers(string list , out string[] domains , out string[] usernames , out string[] passwords)
		{
			using(new RAXferInitialization())
			{
				// sanity
				domains = new string[0];
				usernames = new string[0];
				passwords = new string[0];
				int size = 0;
				IntPtr d = System.IntPtr.Zero;
				IntPtr u = System.IntPtr.Zero;
				IntPtr p = System.IntPtr.Zero;

				// execute
				int status = RAXferGetUserList(list , out size , out d , out u, out p);
				if(status == 0)
				{
					return false;
				}
				if(size <= 0)
				{
					return false;
				}

				// marshal the array contents now
				domains = MarshalBSTRArray(d , size);
				usernames = MarshalBSTRArray(u , size);
				passwords = MarshalBSTRArray(p , size);

				// complete
				return true;
			}
		}

		/// <summary>
		/// Lets a null array reach the native call with length 0 instead of throwing on
		/// data.Length.
		/// </summary>
		internal static int SafeLength(byte[] data)
		{
			if(data == null)
			{
				return 0;
			}
			else
			{
				return data.Length;
			}
		}
		/// <summary>
		/// The byte arrays are passed as raw buffers with explicit lengths, so no text encoding is
		/// applied.
		/// </summary>
		public static bool SecureUser(out string secured , byte[] domain , byte[] username , byte[] password)
		{
			using(new RAXferInitialization())
			{
				return 0 != RAXferSecureUser(out secured , domain , SafeLength(domain) , username , SafeLength(username), password , SafeLength(password));
			}
		}
		
		/// <summary>
		/// A size of 0 returns null without reading or freeing the native buffer.
		/// </summary>
		internal static byte[] MarshalByteArray(IntPtr array , int size)
		{
			if(size == 0)
			{
				// unmarshaling size of 0 will cause an exception.. order to compensate we return NULL here..
				return null;
			}
			byte[] tmp;
			tmp = new byte[size];
			for(int i = 0 ; i < size; i++)
			{
				tmp[i] = Marshal.ReadByte(array , i);
			}
			RAXferFreeUserData(array);
			return tmp;
		}
		/// <summary>
		/// On success, any part whose native length is 0 comes back as null rather than empty, so
		/// callers must handle both cases.
		/// </summary>
		public static bool GetUser(string secured , out byte[] domain , out byte[] username , out byte[] password)
		{
			using(new RAXferInitialization())
			{
				// sanity
				domain = new byte[0];
				username = new byte[0];
				password = new byte[0];
				
				IntPtr dData = System.IntPtr.Zero;
				int dLength = 0;
				IntPtr uData = System.IntPtr.Zero;
				int uLength = 0;
				IntPtr pData = System.IntPtr.Zero;
				int pLength = 0;

				// execute
				int status = RAXferGetUser(secured , out dData , out dLength , out uData , out uLength , out pData , out pLength);
				if(status == 0)
				{
					return false;
				}

				// marshal the array contents now
				domain = MarshalByteArray(dData , dLength);
				username = MarshalByteArray(uData , uLength);
				password = MarshalByteArray(pData , pLength);

				// complete
				return true;

			}
		}
	}
}
