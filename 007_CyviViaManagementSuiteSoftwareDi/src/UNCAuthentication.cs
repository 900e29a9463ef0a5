/*
 * Checks access to UNC shares and looks up share credentials, using a native library. Initialize
 * must run before Authenticate or GetCredentials, which otherwise throw
 * UNCAuthenticationNotInitialized. Cleanup releases the native side and resets the flag, so it
 * takes effect once per Initialize.
 */
using System;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Data;
using CyviVia.Scheduler.Interfaces;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class UNCAuthentication : IUNCAuthentication
    {
		protected bool _bInitialized = false;

        public bool Authenticate(string uncpath, string username, string password)
        {
			// validate init
			if (!_bInitialized)
			{
				throw new UNCAuthenticationNotInitialized();
			}

            // The native call returns a byte, and any non-zero value counts as success.
            return 0 != UNCAuthenticationWin32.AuthenticateWithUser(uncpath, username, password);
        }

		public Boolean GetCredentials(String server, out String username, out String password)
		{
			// validate init
			if (!_bInitialized)
			{
				throw new UNCAuthenticationNotInitialized();
			}

			// load the preferred server record from the database
			System.Collections.Generic.List<Exportable> exportables = 
				Exportable.LoadFromDBByColumn(typeof(PreferredServer), "ServerName", server);

			// Credentials come from the first PreferredServer record whose ServerName matches.
			// With no match, both outputs are null and the result is false.
			if (exportables.Count > 0)
			{
				username = ((PreferredServer)exportables[0]).Username;
				password = ((PreferredServer)exportables[0]).Password;
				return true;
			}

			username = null;
			password = null;
			return false;
		}

		public void Initialize()
		{
			UNCAuthenticationWin32.Initialize();
			_bInitialized = true;
		}

		public void Cleanup()
		{
			if (_bInitialized)
			{
				UNCAuthenticationWin32.Cleanup();
				_bInitialized = false;
			}
		}

        internal class UNCAuthenticationWin32
        {
            #region Win32 Dependent Methods
            [DllImport("uncauthentication.dll", CharSet = CharSet.Ansi, EntryPoint = "Initialize", CallingConvention = CallingConvention.Cdecl)]
			internal static extern byte Initialize();

			[DllImport("uncauthentication.dll", CharSet = CharSet.Ansi, EntryPoint = "Cleanup", CallingConvention = CallingConvention.Cdecl)]
			internal static extern void Cleanup();

			[DllImport("uncauthentication.dll", CharSet = CharSet.Ansi, EntryPoint = "AuthenticateWithUser", CallingConvention = CallingConvention.Cdecl)]
            internal static extern byte AuthenticateWithUser(string uncpath, string username, string password);
            #endregion
        }
    }
}
