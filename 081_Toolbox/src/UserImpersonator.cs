/*
 * Signs a Windows account in with a user name, an optional domain and a SecureString password,
 * then impersonates that account as soon as the object is built. The constructors call Initialize.
 * Initialize copies the password into an unmanaged string, calls LogonUser to get a token, wipes
 * the password copy, then builds a WindowsIdentity and keeps its impersonation context. Dispose,
 * or the finalizer, undoes that context and closes the token, so the caller must dispose the
 * object to return to the original identity.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security;
using System.Linq;

namespace Toolbox
{
    public class UserImpersonator : IDisposable
    {
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool LogonUser(string username, string domain, string password, int logonType, int logonProvider, out IntPtr token);
        /// <summary>
        /// 关闭指定对象 的句柄
        /// </summary>
        /// <param name="handle">关闭的内核对象</param>
        [DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);
        /// <summary>
        /// The token from LogonUser, owned by this object. It is closed if Initialize fails after
        /// logon, or on disposal.
        /// </summary>
        IntPtr _logonToken = IntPtr.Zero;
        WindowsImpersonationContext _impersonationContext;
        WindowsIdentity _windowsIdentity;
        /// <summary>
        /// Guards Dispose so that Undo and CloseHandle run at most once.
        /// </summary>
        bool _disposed = false;

        private void Initialize(string domain, string username, SecureString password)
        {
            // An empty user name skips logon entirely. The context then stays null, so Dispose has
            // nothing to undo.
            if (username.Count() == 0)
            {

                return;
            }
            // Allocate a block of memory unmanaged by .NET for the password and then
            // have the CLR copy and convert it from a .NET SecureString to a classic
            // Windows C-style string (null-terminated array of 2-byte Unicode chars),
            // then return a pointer to it so it can be used in further Win32 calls.
            IntPtr unmanagedPassword = Marshal.SecureStringToBSTR(password);
            try
            {
                // set the magic numbers:
                // logonType = 2 = LOGON32_LOGON_INTERACTIVE
                // logonProvider = 0 = LOGON32_PROVIDER_DEFAULT

                if (!LogonUser(username, (domain == null || domain.Length == 0) ? null : domain, Marshal.PtrToStringBSTR(unmanagedPassword), 2, 0, out _logonToken))
                {
                    // The Win32 error code is read straight after LogonUser, which works because
                    // SetLastError is set on its import.
                    throw new Exception("Logon user failed with Win32 error code " + Marshal.GetLastWin32Error()
                        + ". Domain: " + (domain == null ? "null" : domain)+"; User: "+username);
                }
            }
            finally
            {
                // Runs whether or not logon succeeded, so the unmanaged password copy is always
                // zeroed and freed.
                Marshal.ZeroFreeBSTR(unmanagedPassword);
            }
            try
            {
                _windowsIdentity = new WindowsIdentity(_logonToken);
                _impersonationContext = _windowsIdentity.Impersonate();
            }
            catch
            {
                // If Impersonate throws, the identity already exists and is released along with
                // the token before the exception is rethrown.
                if (_windowsIdentity != null)
                {
                    _windowsIdentity.Dispose();
                    _windowsIdentity = null;
                }
                CloseHandle(_logonToken);
                throw;
            }
        }

        public UserImpersonator(string domain, string username, SecureString password)
        {
            Initialize(domain, username, password);
        }

        public UserImpersonator(string username, SecureString password)
        {
            Initialize(null, username, password);
        }

        ~UserImpersonator()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is true when called from Dispose and false from the finalizer. Managed objects
        /// are disposed only in the first case.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed == false)
            {
                //释放非托管资源
                if (_impersonationContext != null)
                {
                    // Undo runs even from the finalizer, so the thread returns to its original
                    // identity either way.
                    _impersonationContext.Undo();
                    if (disposing)
                    {
                        _impersonationContext.Dispose();
                        _windowsIdentity.Dispose();

                    }
                 
                    // The token is closed only when impersonation had started. Setting it to zero
                    // marks it as released.
                    CloseHandle(_logonToken);
                    _logonToken = IntPtr.Zero;
                 

                }
                _disposed = true;
            }
        }
    }
}
