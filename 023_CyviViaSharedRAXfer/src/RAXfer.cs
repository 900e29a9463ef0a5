/*
 * Wraps the raxfer.dll exports that reach a remote agent: running a program, pinging, deleting and
 * copying files, and sending raw or HTTP requests. Each remote call turns an IP string and host
 * name into a packed RAXferTarget with BuildRAXferTarget and passes it by reference. It then
 * returns the native status unchanged, where 0 means success and RAXferStatus.GetStatusString
 * gives the text for other values. The Initialize overloads set the key pair path and optional
 * NTLM users, and Terminate shuts the library down. Response buffers are copied into managed
 * arrays and released with RAXferFreeResponse.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.Shared.RAXfer
{
	/// <summary>
	/// Wrapper for the VI RAXfer library
	/// </summary>
	[ComVisible(false)]
	public class RAXfer
	{
		#region structures
		/// <summary>
		/// Sequential layout with Pack=1 places the fields back to back in declared order, which
		/// must match the structure the native side reads. Reordering or adding fields shifts the
		/// offsets it sees.
		/// </summary>
		[StructLayout(LayoutKind.Sequential , Pack=1)]
		internal struct RAXferTarget
		{
			// 0 = ip address , 1 = NetBIOS or Hostname
			internal int osType;

			// friendly hostname used for access checks
			[MarshalAs(UnmanagedType.LPStr)]
			internal string pszHostName;

			// ip address
			internal uint ipAddress;

			// Extended certificate match using actual peer certificate for SSL handshake
			internal int certHint;
		}

		#endregion
		#region external DLL methods
		/// <summary>
		/// Initialize treats any return other than 0 as failure.
		/// </summary>
		[DllImport("raxfer.dll", EntryPoint="RAXferSetKeyPairPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferSetKeyPairPath(
			[In, MarshalAs(UnmanagedType.LPStr)]string pszKeyPairPath
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferShutdown", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern void RAXferShutdown();

		[DllImport("raxfer.dll", EntryPoint="RAXferSetNTLMUsers", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferSetNTLMUsers(
			string pszNTLMUserInfo
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferSetNTLMUser", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferSetNTLMUser(
			[In, MarshalAs(UnmanagedType.LPStr)]string domain , 
			[In, MarshalAs(UnmanagedType.LPStr)]string user , 
			[In, MarshalAs(UnmanagedType.LPStr)]string password
			);
		[DllImport("raxfer.dll", EntryPoint="RAXferEnableNTLM", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferEnableNTLM(
			int bEnableNTLMAuth
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferEnableNTRPC", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferEnableNTRPC(
			int bEnableNTRPC
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferEnableNTRPC", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferEnableSSH(
			int bEnableSSH
			);
		/// <summary>
		/// secWaitTimeOut receives the shared ExecuteTimeout. The standard output arrives as a BSTR
		/// that the runtime converts to a managed string.
		/// </summary>
		[DllImport("raxfer.dll", EntryPoint="RAXferExecute", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferExecute(
			ref RAXferTarget pTarget , 
			[In, MarshalAs(UnmanagedType.LPStr)]string pszAppPathname , 
			[In, MarshalAs(UnmanagedType.LPStr)]string pszCmdLineParameters , 
			int bWaitForAppToExit , 
			int secWaitTimeOut , 
			out int pdwExitCode , 
			[Out, MarshalAs(UnmanagedType.BStr)] out string bstrStdOutput
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferHTTPPing", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferHTTPPing(
			ref RAXferTarget pTarget , 
			[In, MarshalAs(UnmanagedType.LPStr)]string pszPingOptions , 
			[Out, MarshalAs(UnmanagedType.BStr)] out string bstrPongData
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferDeleteFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferDeleteFile(
			ref RAXferTarget pTarget , 
			[In, MarshalAs(UnmanagedType.LPStr)]string pszRemotePathname
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferGetFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferGetFile(
			ref RAXferTarget pTarget , 
			[In, MarshalAs(UnmanagedType.LPStr)]string pszSourcePathname ,
			[In, MarshalAs(UnmanagedType.LPStr)]string pszDestPathname
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferPutFile", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferPutFile(
			ref RAXferTarget pTarget , 
			[In, MarshalAs(UnmanagedType.LPStr)]string pszSourcePathname ,
			[In, MarshalAs(UnmanagedType.LPStr)]string pszDestPathname
			);

		/// <summary>
		/// On success responseBody points to a native buffer of responseLength bytes, which must be
		/// copied and then handed to RAXferFreeResponse.
		/// </summary>
		[DllImport("raxfer.dll", EntryPoint="RAXferRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferRequest(
			ref RAXferTarget pTarget , 
			[In, MarshalAs(UnmanagedType.LPStr)]string requestVerb ,
			[In, MarshalAs(UnmanagedType.LPStr)]string requestPath ,
			[In, MarshalAs(UnmanagedType.LPStr)]string requestHeaders , 
			[In, MarshalAs(UnmanagedType.LPArray)]byte[] requestBody ,
			[Out, MarshalAs(UnmanagedType.BStr)]out string bstrResponseHeaders ,
			out int responseLength ,
			out IntPtr responseBody
			);
		/// <summary>
		/// Same as RAXferRequest, but it also reports the HTTP status code of the response.
		/// </summary>
		[DllImport("raxfer.dll", EntryPoint="RAXferHTTPRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferHTTPRequest(
			ref RAXferTarget pTarget , 
			[In, MarshalAs(UnmanagedType.LPStr)]string requestVerb ,
			[In, MarshalAs(UnmanagedType.LPStr)]string requestPath ,
			[In, MarshalAs(UnmanagedType.LPStr)]string requestHeaders , 
			[In, MarshalAs(UnmanagedType.LPArray)]byte[] requestBody ,
			out int httpStatus ,
			[Out, MarshalAs(UnmanagedType.BStr)]out string bstrResponseHeaders ,
			out int responseLength ,
			out IntPtr responseBody
			);

		[DllImport("raxfer.dll", EntryPoint="RAXferFreeResponse", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]	
		internal static extern int RAXferFreeResponse(IntPtr responseBody);

		#endregion

		#region static members
		/// <summary>
		/// Shared by every caller through ExecuteTimeout. It starts at -1 and is passed unchanged
		/// as the execute wait timeout.
		/// </summary>
		internal static int _timeout = -1;
        #endregion
        #region static helper methods

        /// <summary>
        /// Builds the default key pair folder by appending a fixed relative keys path to the
        /// Program Files folder the runtime reports. In a 32-bit process on 64-bit Windows, that
        /// folder is the x86 one.
        /// </summary>
        internal static string GetKeyPairPath()
        {
            // All files are installed under Program Files (x86)
            String pf = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);

            String path = pf + "\\CyviVia\\Shared Files\\keys";
            return path;
        }
		/// <summary>
		/// For some reason we (at one time?) encoded everything in UTF-8. This function will 
		/// take the data received over the wire and unencode it into a managed string
		/// </summary>
		/// <param name="utf8Str"></param>
		/// <returns></returns>
		internal static string UnencodeUTF8(string utf8Str)
		{
			// convert to a byte array
			char[] chars = utf8Str.ToCharArray();
			// Each character of the input carries one byte of UTF-8 data, so the characters are
			// mapped back to bytes one to one and then decoded. Example: U+00C3 and U+00A9 become
			// the bytes C3 A9, which decode to é. A character above 255 makes Convert.ToByte throw
			// OverflowException, and a null input throws.
			byte[] bytes = new byte[chars.Length];
			for(int i = 0 ; i < chars.Length ; i++)
			{
				bytes[i] = System.Convert.ToByte(chars[i]);
			}
			// use the UTF-8 encoding to get a string back
			return System.Text.Encoding.UTF8.GetString(bytes);
		}
		internal static uint IPAddressToUInt32(System.Net.IPAddress address)
		{
			byte[] bytes = null;
			bytes = address.GetAddressBytes();
			if(4 != bytes.Length)
			{
				return 0;
			}
			// construct an unsigned integer out of the bytes.
			uint i = System.Convert.ToUInt32(bytes[0]);
			i += System.Convert.ToUInt32(bytes[1]) << 8;
			i += System.Convert.ToUInt32(bytes[2]) << 16;
			i += System.Convert.ToUInt32(bytes[3]) << 24;
			return i;
		}
        /// <summary>
        /// A null address leaves ipAddress at 0, so the host name is all that identifies the
        /// target. A malformed address makes IPAddress.Parse throw FormatException. Request and
        /// HTTPRequest turn that into ParamError, and the other callers let it propagate.
        /// </summary>
        internal static RAXferTarget BuildRAXferTarget(string ipAddress , string hostName)
		{
			RAXferTarget t = new RAXferTarget();
			// force these both to be 0
			t.osType = 0;

			// some layer here can still work with a 0 ip
			if(ipAddress == null)
			{
				t.ipAddress = 0;
			}
			else
			{
				t.ipAddress = IPAddressToUInt32(System.Net.IPAddress.Parse(ipAddress));
			}
			t.pszHostName = hostName;
			t.certHint = 0;

			// complete
			return t;
		}
		#endregion
		#region public API

        
		/// <summary>
		/// RemoteExeucte reads this on every call, so a change affects all later executions in the
		/// process.
		/// </summary>
		public static int ExecuteTimeout
		{
			get
			{
				return _timeout;
			}
			set
			{
				_timeout = value;
			}
		}
		public static bool Initialize()
		{
			return RAXfer.Initialize(GetKeyPairPath());
		}
		/// <summary>
		/// A null path is sent as an empty string. Returns true only when the native status is 0.
		/// </summary>
		public static bool Initialize(string ppkPathname)
		{
			if(ppkPathname == null)
			{
				ppkPathname = "";
			}
			return (0 == RAXferSetKeyPairPath(ppkPathname));
		}
		/// <summary>
		/// Stops at the first failure, so the NTLM user list is sent only after the key pair path
		/// was accepted.
		/// </summary>
		public static bool Initialize(string ppkPathname , string userinfo)
		{
			if(!Initialize(ppkPathname))
			{
				return false;
			}
			return (0 == RAXferSetNTLMUsers(userinfo));
		}
		/// <summary>
		/// Passes a null path, which becomes an empty string, instead of the default key pair
		/// folder, then registers a single NTLM user.
		/// </summary>
		public static bool Initialize(string domain , string user , string password)
		{
			if(!Initialize(null))
			{
				return false;
			}
			return (0 == RAXferSetNTLMUser(domain , user , password));
		}
		/// <summary>
		/// UserInfo calls this when each of its scoped operations ends, through
		/// RAXferInitialization.Dispose.
		/// </summary>
		public static void Terminate()
		{
			RAXfer.RAXferShutdown();
		}
		#endregion
		/// <summary>
		/// Method used to query a remote server
		/// </summary>
		/// <param name="ipAddress"></param>
		/// <param name="hostname"></param>
		/// <param name="xmlPongData"></param>
		/// <returns></returns>
		public static int HTTPPing(string ipAddress , string hostname , out string xmlPongData)
		{
			// default the output params
			xmlPongData = null;

			// build the remote transfer structure
			string data;
			// The target is built from the address with an empty host name, and empty ping options
			// are sent.
			RAXferTarget target = BuildRAXferTarget(ipAddress , "");

			// execute the remote method
			int status = RAXferHTTPPing(ref target , "" , out data);
			// A nonzero status is returned as is, with xmlPongData left null. A successful call
			// with no data is reported as IOError.
			if(status != 0)
			{
				return status;
			}
			if(data == null)
			{
				return RAXferStatus.IOError;
			}

			// UTF-8 data is receiving on the COM boundary (high-order bits stripped), let's remake it into something usable.
			xmlPongData = RAXfer.UnencodeUTF8(data);

			return 0;
		}
		/// <summary>
		/// bWait becomes 1 or 0 for the native flag. The exit code and output are whatever the
		/// native call writes.
		/// </summary>
		public static int RemoteExeucte(string ipAddress , string hostname , string app , string cmdLine , bool bWait , out int exitcode , out string appStdOut)
		{
			RAXferTarget target = BuildRAXferTarget(ipAddress , hostname);
			return RAXferExecute(ref target , app , cmdLine , System.Convert.ToInt32(bWait) , ExecuteTimeout , out exitcode , out appStdOut);
		}
		/// <summary>
		/// Returns the native status directly; 0 means success.
		/// </summary>
		public static int DeleteFile(string ipAddress , string hostname , string pathname)
		{
			RAXferTarget target = BuildRAXferTarget(ipAddress , hostname);
			return RAXferDeleteFile(ref target , pathname);
		}
		/// <summary>
		/// GetFile and PutFile differ only in the export they call. Both paths are passed as ANSI
		/// strings.
		/// </summary>
		public static int GetFile(string ipAddress , string hostname , string sourcePathname , string destPathname)
		{
			RAXferTarget target = BuildRAXferTarget(ipAddress , hostname);
			return RAXferGetFile(ref target , sourcePathname , destPathname);
		}
		public static int PutFile(string ipAddress , string hostname , string sourcePathname , string destPathname)
		{
			RAXferTarget target = BuildRAXferTarget(ipAddress , hostname);
			return RAXferPutFile(ref target , sourcePathname , destPathname);
		}

		#region public request methods
		
		/// <summary>
		/// Joins each header and value as "name:value\r\n" in order, then appends Content-Length
		/// with the body length unless the caller already supplied one. The match is exact and
		/// case-sensitive, so a caller's "content-length" produces a second header. Example:
		/// headers {"Host"}, values {"agent"} and a 5-byte body give
		/// "Host:agent\r\nContent-Length:5\r\n". A null body gives Content-Length:0.
		/// </summary>
		internal static string BuildHTTPHeaderString(string[] headers , string[] values , byte[] requestBody)
		{
			string s = "";
			bool bContentLength = false;

			if(headers != null)
			{
				// A missing or differently sized values array throws ArgumentException, which the
				// request methods report as ParamError.
				if(values == null || headers.Length != values.Length)
				{
					throw new ArgumentException("The headers and values array must be the same size.");
				}
				for(int i = 0 ; i < headers.Length; i++)
				{
					// looking for this header
					if("Content-Length" == headers[i])
					{
						bContentLength = true;
					}

					// add header and line terminator
					s += headers[i];
					s += ":";
					s += values[i];
					s += "\r\n";
				}
			}
			else if(values != null)
			{
				throw new ArgumentException("Values array specified, but no headers array.");
			}
			
			// damn special case . .
			if(bContentLength == false)
			{
				// default the body to length of 0
				int length = 0;
				if(requestBody != null)
				{
					length = requestBody.Length;
				}

				// add the header
				s += "Content-Length";
				s += ":";
				s += length.ToString();
				s += "\r\n";
			}
			return s;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="ipAddress"></param>
		/// <param name="hostname"></param>
		/// <param name="verb">The HTTP Method Name ex: "GET" or "PUT"</param>
		/// <param name="path">A file or endpoint name, specified relative to the current local directory. ex: "index.html"</param>
		/// <param name="headers">Additonal HTTP headers to send with the request.</param>
		/// <param name="values">Submit this to have your own Content-Length header returned in the response.  You will need to specify the exact size of the request body and of the response body to expect.</param>
		/// <param name="requestBody">The data to include in the HTTP request body.  This will not have any additional encoding, MIME types, etc. applied beyond what the Request method forms into an HTTP document.  When issuing an HTTP X-GET or X-PUT, the data will be encrypted, when using a normal X-GET or X-PUT the data will be encoded in HEX format and in the clear.</param>
		/// <param name="responseHeaders">The headers returned from the remote system.</param>
		/// <param name="responseBody">The raw response body.  Additional encoding or MIME types will not have been applied to this data.</param>
		/// <returns></returns>
		public static int Request(string ipAddress , string hostname , string verb , string path , string[] headers , string[] values , byte[] requestBody , out string responseHeaders ,out byte[] responseBody)
		{
			// default the outputs
			responseBody = new byte[0];
			// The outputs are set before the try block, so a parameter failure still leaves an
			// empty body and empty headers.
			responseHeaders = "";
			IntPtr ptr = System.IntPtr.Zero;
			int length = 0;

			// build the local method params
			try
			{
				// Only ArgumentException from header building and FormatException from address
				// parsing become ParamError; any other exception propagates.
				RAXferTarget target = BuildRAXferTarget(ipAddress , hostname);

				// default the body and response header to stuff we're going to use a lot..
				string s = BuildHTTPHeaderString(headers , values , requestBody);

				// execute the local boundary method
				int success = RAXferRequest(ref target , verb , path , s , requestBody , out responseHeaders , out length , out ptr);
				// The body is copied only when the call succeeded and returned a non-empty buffer.
				// The copy must finish before RAXferFreeResponse releases the memory.
				if(success == 0 && length != 0 && IntPtr.Zero != ptr)
				{
					responseBody = new byte[length];

					// marshal the byte stuff over .  .this is really annoying..
					Marshal.Copy(ptr , responseBody , 0 , length);
					RAXferFreeResponse(ptr);
				}
				return success;
			}
			catch(ArgumentException)
			{

			}
			catch(FormatException)
			{
			}
			// eat the exception and fall through to the exit below.
			return RAXferStatus.ParamError;
		}
		/// <summary>
		/// Works like Request through the HTTP export. httpStatus stays -1 when a parameter failure
		/// stops the call before it reaches the native side.
		/// </summary>
		public static int HTTPRequest(string ipAddress , string hostname , string verb , string path , string[] headers , string[] values , byte[] requestBody , out int httpStatus , out string responseHeaders ,out byte[] responseBody)
		{
			// default the outputs
			httpStatus = -1;
			responseBody = new byte[0];
			responseHeaders = "";
			IntPtr ptr = System.IntPtr.Zero;
			int length = 0;

			// build the local method params
			try
			{
				RAXferTarget target = BuildRAXferTarget(ipAddress , hostname);

				// default the body and response header to stuff we're going to use a lot..
				string s = BuildHTTPHeaderString(headers , values , requestBody);

				// execute the local boundary method
				int success = RAXferHTTPRequest(ref target , verb , path , s , requestBody , out httpStatus , out responseHeaders , out length , out ptr);
				if(success == 0 && length != 0 && IntPtr.Zero != ptr)
				{
					responseBody = new byte[length];

					// marshal the byte stuff over .  .this is really annoying..
					Marshal.Copy(ptr , responseBody , 0 , length);
					RAXferFreeResponse(ptr);
				}
				return success;
			}
			catch(ArgumentException)
			{

			}
			catch(FormatException)
			{
			}
			// eat the exception and fall through to the exit below.
			return RAXferStatus.ParamError;
		}
		

		#endregion

		#region technology specific configuration methods
		
		/// <summary>
		/// Nonzero from the native enable call counts as success here, unlike the status-code
		/// methods where 0 means success.
		/// </summary>
		public static bool EnableNTLM(bool bEnable)
		{
			return (0 != RAXferEnableNTLM(System.Convert.ToInt32(bEnable)));
		}
		public static bool EnableNTRPC(bool bEnable)
		{
			return (0 != RAXferEnableNTRPC(System.Convert.ToInt32(bEnable)));
		}
		public static bool EnableSSH(bool bEnable)
		{
			return (0 != RAXferEnableSSH(System.Convert.ToInt32(bEnable)));
		}
		#endregion
	}
}
