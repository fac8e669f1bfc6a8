/*
 * Logs on with a user name, domain and password, impersonates the resulting token on the current
 * thread until Dispose, and reports a failed logon as ImpersonatorException with the Win32 error
 * inside.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Helpers.Extensions
{
    /// <summary>
    /// Runs the code inside a using block as another Windows user; disposing ends it.
    /// </summary>
    public sealed class Impersonator : IDisposable
    {
        private const int LogonInteractive = 2;
        private WindowsImpersonationContext _context;

        public Impersonator(string domainName, string userName, string password)
        {
            IntPtr token;
            if (!LogonUser(userName, domainName, password, LogonInteractive, (int)LogOnProvider.Default, out token))
            {
                // GetLastWin32Error holds LogonUser's error because the import sets SetLastError.
                throw new ImpersonatorException("Unable to log on as " + domainName + "\\" + userName + ".", new Win32Exception(Marshal.GetLastWin32Error()));
            }
            try
            {
                _context = WindowsIdentity.Impersonate(token);
            }
            finally
            {
                // Runs whether or not Impersonate throws, so the token handle is closed on both
                // paths.
                CloseHandle(token);
            }
        }

        public void Dispose()
        {
            // A second Dispose finds _context null and does nothing.
            if (_context != null)
            {
                _context.Undo();
                _context = null;
            }
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
