using System;
using System.Security.Cryptography;
using System.Text;

namespace Helpers.Extensions
{
    /// <summary>
    /// DPAPI helpers for byte arrays; the reverse of <see cref="StringHelper.EncryptWithDpapi(string, DataProtectionScope, string)"/>.
    /// </summary>
    public static class ByteHelper
    {
        /// <summary>
        /// Decrypts bytes protected with the LocalMachine scope into the UTF-8 text they hold.
        /// </summary>
        public static string DecryptWithDpapi(this byte[] protectedBytes, string privateKey)
        {
            return DecryptWithDpapi(protectedBytes, DataProtectionScope.LocalMachine, privateKey);
        }

        /// <summary>
        /// Decrypts bytes into the UTF-8 text they hold; scope and privateKey must match the encryption.
        /// </summary>
        public static string DecryptWithDpapi(this byte[] protectedBytes, DataProtectionScope scope, string privateKey)
        {
            if (protectedBytes == null)
            {
                throw new ArgumentNullException("protectedBytes");
            }
            byte[] entropy = string.IsNullOrEmpty(privateKey) ? null : Encoding.UTF8.GetBytes(privateKey);
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedBytes, entropy, scope));
        }

        /// <summary>
        /// Encrypts bytes with DPAPI; a null or empty privateKey passes no entropy.
        /// </summary>
        public static byte[] EncryptWithDpapi(this byte[] value, DataProtectionScope scope, string privateKey)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            byte[] entropy = string.IsNullOrEmpty(privateKey) ? null : Encoding.UTF8.GetBytes(privateKey);
            return ProtectedData.Protect(value, entropy, scope);
        }
    }
}
