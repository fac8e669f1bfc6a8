namespace Helpers.Extensions
{
	using System;
	using System.Data.Linq;
	using System.Security;
	using System.Security.Cryptography;

	/// <summary>
	/// Contains helper methods for <see cref="Binary"/> values.
	/// </summary>
	public static class BinaryHelper
	{
		/// <summary>
		/// Decrypts with DPAPI.
		/// </summary>
		/// <param name="protectedValue">The protected value.</param>
		/// <param name="privateKey">The private key.</param>
		/// <returns>The decrypted binary string.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="protectedValue"/> cannot be <see langword="null" />.
		/// or
		/// <paramref name="privateKey"/> cannot be <see langword="null" />.
		/// </exception>
		public static string DecryptWithDpapi(this Binary protectedValue, string privateKey)
		{
			// DPAPI with LocalMachine scope: any account on this machine can unprotect, so
			// privateKey is what separates one caller's data from another's.
			if (protectedValue == null)
			{
				throw new ArgumentNullException("protectedValue");
			}

			if (privateKey == null)
			{
				throw new ArgumentNullException("privateKey");
			}

			// Must use the same scope and privateKey as EncryptWithDpapi, or the bytes cannot be
			// unprotected.
			return protectedValue.ToArray().DecryptWithDpapi(DataProtectionScope.LocalMachine, privateKey);
		}

		/// <summary>
		/// Encrypts with DPAPI.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="privateKey">The private key.</param>
		/// <returns>
		/// The encrypted value.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="value"/> cannot be <see langword="null" />.
		/// or
		/// <paramref name="privateKey"/> cannot be <see langword="null" />.
		/// </exception>
		public static byte[] EncryptWithDpapi(this Binary value, string privateKey)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			if (privateKey == null)
			{
				throw new ArgumentNullException("privateKey");
			}

			return value.ToArray().EncryptWithDpapi(DataProtectionScope.LocalMachine, privateKey);
		}

		/// <summary>
		/// Gets an empty "default" Binary value.
		/// </summary>
		/// <value>
		/// The default Binary value.
		/// </value>
		public static Binary Default
		{
			// One zero byte, not zero length, so SecureDecryptWithDpapi does not treat this value
			// as empty and still tries to decrypt it.
			get { return new Binary(new byte[] { 0 }); }
		}

		/// <summary>
		/// Securely decrypts a protected Binary value.
		/// </summary>
		/// <param name="protectedValue">The protected value.</param>
		/// <param name="privateKey">The private key.</param>
		/// <returns>The decrypted string value.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="protectedValue"/> cannot be <see langword="null"/> -or-
		/// <paramref name="privateKey"/> cannot be <see langword="null"/>.
		/// </exception>
		public static SecureString SecureDecryptWithDpapi(this Binary protectedValue, string privateKey)
		{
			if (protectedValue == null)
			{
				throw new ArgumentNullException("protectedValue");
			}

			if (privateKey == null)
			{
				throw new ArgumentNullException("privateKey");
			}

			// Only a zero-length value is treated as "nothing stored" and gives null rather than a
			// decryption attempt.
			byte[] protectedBytes = protectedValue.ToArray();
			if (protectedBytes.Length < 1)
			{
				return null;
			}

			// Scope and privateKey must match what EncryptWithDpapi used.
			return protectedBytes.DecryptWithDpapi(DataProtectionScope.LocalMachine, privateKey).ToSecureString();
		}
	}
}
