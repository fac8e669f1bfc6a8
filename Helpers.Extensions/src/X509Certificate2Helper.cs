/*
 * Opens a certificate store for writing, failing if it does not already exist, makes its change
 * and closes the store in a finally block. Adding a certificate first removes each stored
 * certificate whose trimmed friendly name matches the new one's, ignoring case, then adds the new
 * one. The standalone delete throws on a null or empty name before it opens any store.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Helpers.Extensions
{
	public static class X509Certificate2Helper
	{
		#region Public Static Methods

		public static void AddOrReplaceByFriendlyName(this X509Certificate2 certificate, StoreName storeName, StoreLocation storeLocation)
		{
			if (certificate == null)
			{
				throw new ArgumentNullException("certificate");
			}

			X509Store store = new X509Store(storeName, storeLocation);
			store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
			try
			{
				string friendlyName = certificate.FriendlyName;
				// A certificate with no friendly name is added without deleting anything.
				if (!StringHelper.IsNullOrEmpty(friendlyName))
				{
					store.DeleteByFriendlyName(friendlyName, StringComparison.OrdinalIgnoreCase);
				}

				store.Add(certificate);
			}
			finally
			{
				if (store != null)
				{
					store.Close();
				}
			}
		}

		public static void DeleteByFriendlyName(StoreName storeName, StoreLocation storeLocation, string friendlyName)
		{
			// Defaults to an ordinal match that ignores case.
			DeleteByFriendlyName(storeName, storeLocation, friendlyName, StringComparison.OrdinalIgnoreCase);
		}

		public static void DeleteByFriendlyName(StoreName storeName, StoreLocation storeLocation, string friendlyName, StringComparison comparison)
		{
			if (string.IsNullOrEmpty(friendlyName))
			{
				throw new ArgumentNullOrEmptyException("friendlyName");
			}

			X509Store store = new X509Store(storeName, storeLocation);
			store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
			try
			{
				store.DeleteByFriendlyName(friendlyName, comparison);
			}
			finally
			{
				if (store != null)
				{
					store.Close();
				}
			}
		}

		#endregion Public Static Methods
	}
}
