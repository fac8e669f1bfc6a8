using System;
using System.Linq;
using System.Security;
using System.Runtime.InteropServices;

namespace Helpers.Extensions
{
    /// <summary>
    /// Provides helper methods for working with <see cref="String"/> objects representing passwords;
    /// while preventing the contents from hanging around in memory doing who-knows-what!
    /// </summary>
    public static class SecureStringHelper
    {
        /// <summary>
        /// Converts the specified <see cref="SecureString"/> object that represents a password 
        /// to a <see cref="String"/> object and immediately deallocates all of the unmanaged memory used while reading <paramref name="value"/>.
        /// </summary>
        /// <param name="value">The encrypted <see cref="SecureString"/> to decrypt.</param>
        /// <returns>The plain text.</returns>
        public static string Decrypt(this SecureString value)
        {
            // A null SecureString maps to a null string rather than an exception, so callers can
            // pass an unset password straight through.
            if(value == null)
                return null;

            IntPtr ptr = IntPtr.Zero;

            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                // This runs on every path, including when the copy fails, so the unmanaged buffer
                // is zeroed before it is freed. The returned managed string is not covered by this
                // and stays in memory.
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
