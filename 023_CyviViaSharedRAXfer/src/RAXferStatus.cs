/*
 * Maps the numeric status codes from the RAXfer wrappers to readable messages. The codes are
 * offsets from a base of 1800. The message table is built on first use and then reused.
 * GetStatusString masks an incoming value to its low 16 bits before the lookup.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

namespace CyviVia.Shared.RAXfer
{
	/// <summary>
	/// Summary description for RAXferStatus.
	/// </summary>
	[ComVisible(true)]
	public class RAXferStatus
	{
		#region Codes
		public const int Success		= 0;
		/// <summary>
		/// Offsets 15 through 92 have no constant and no message, so those codes fall through to
		/// the generic text.
		/// </summary>
		public const int ErrorBase		= 1800;
		public const int Timeout		= ErrorBase + 1;
		public const int ParamError		= ErrorBase + 2;
		public const int IOError		= ErrorBase + 3;
		public const int Closed			= ErrorBase + 4;
		public const int ProtocolError	= ErrorBase + 5;
		public const int ResolveError	= ErrorBase + 6;
		public const int ProxyAuthRequired = ErrorBase + 7;
		public const int ProxyFailure	= ErrorBase + 8;
		public const int SSLCreationError = ErrorBase + 9;
		public const int SSLHandshakeFailed	= ErrorBase + 10;
		public const int CertNotYetValid	= ErrorBase + 11;
		public const int CertExpired		= ErrorBase + 12;
		public const int SelfSignedCert		= ErrorBase + 13;
		public const int SSLNameMismatch	= ErrorBase + 14;
		public const int AccessError	= ErrorBase + 93;
		public const int InternalError	= ErrorBase + 94;
		public const int Unauthorized	= ErrorBase + 95;
		public const int AppHasTerminated = ErrorBase + 96;
		public const int InitializationErr = ErrorBase + 97;
		public const int HeartbeatFailed   = ErrorBase + 98;
		public const int NoCertsOnServer   = ErrorBase + 99;

		#endregion
		/// <summary>
		/// Stays null until ErrorStrings is first read. The keys are boxed int codes, so lookups
		/// must use int values.
		/// </summary>
		private static HybridDictionary _codes;
		private static readonly object _codesLock = new object();
		private static HybridDictionary ErrorStrings
		{
			get
			{
				lock(_codesLock)
				{
				// Built on first access and kept for the life of the process. Add throws on a
				// duplicate key, so every listed code must be distinct.
				if(_codes == null)
				{
					_codes = new HybridDictionary();
					_codes.Add(Success , "Request was successfully completed.");
					_codes.Add(Timeout , "The operation could not be completed because the specified timeout was reached.");
					_codes.Add(ParamError, "At least one of the parameters passed into the method was incorrect.");
					_codes.Add(IOError, "Unable to contact the remote agent.");
					_codes.Add(Closed , "The connection to the remote client was lost.");
					_codes.Add(ProtocolError , "An unspecified error in the protocol occured.");
					_codes.Add(ResolveError , "Failed to resolve the address for the remote agent.");
					_codes.Add(ProxyAuthRequired , "The connection was using a proxy server, and an error occured authenticating to the proxy server.");
					_codes.Add(ProxyFailure , "An error occured at the proxy server.");
					_codes.Add(SSLCreationError , "Failed to load and initialize the SSL libraries.");
					_codes.Add(SSLHandshakeFailed , "The remote agent rejected the certificate or the SSL handshake.");
					_codes.Add(CertNotYetValid , "The client rejected the certificate, it is not yet valid.");
					_codes.Add(CertExpired , "The client has rejected the ceritifcate, it has expired.");
					_codes.Add(SelfSignedCert , "The client rejected the certifcate because it was self signed.");
					_codes.Add(SSLNameMismatch , "The cerificate was rejected by the remote client because the SSL name did not match.");
					_codes.Add(AccessError , "An attempt was made to access the resource using anonymous credentials, this attempt has failed.");
					_codes.Add(InternalError , "An internal error has occured inside of the CBA 8 library.");
					_codes.Add(Unauthorized , "The requested method failed because an authorized connection could not be established.");
					_codes.Add(AppHasTerminated , "The connection to the remote computer was lost.  Another connection was successfull made to the client, but the remotely exeucted application has already terminated.  No status for the remote application is available.");
					_codes.Add(InitializationErr , "An error has occured initializing the certificate store.");
					_codes.Add(HeartbeatFailed , "A heartbeat message was not returned within the specified timeout, the conneciton with the remote machine was lost and no more informaiton is available.");
					_codes.Add(NoCertsOnServer , "The remote operation could not be performed because no credentials are available for use.");
				}
				return _codes;
				}
			}
		}
		#region public API
		/// <summary>
		/// Example: 0x80040709 masks to 0x0709, which is 1801, and gives the Timeout text, while a
		/// plain 1805 passes through unchanged. For a code not in the table, the message shows the
		/// original unmasked status rather than the masked code.
		/// </summary>
		[ComVisible(false)]
		public static string GetStatusString(int status)
		{
			int code = 0;

			// the code is just the lsb, the status code is actually an HRESULT..
			code = (status & 0xFFFF);

			// now convert this into a string
			if(ErrorStrings.Contains(code))
			{
				return ErrorStrings[code] as string;
			}

			// fall through to the default
			return string.Format("Unexpected error {0}" , status);
		}
		#endregion
	}
}
