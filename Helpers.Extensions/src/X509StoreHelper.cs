/*
 * Removes from an open store each certificate whose trimmed friendly name matches the given name.
 * A null or empty name, or a store with no certificates, makes it return without change. Matches
 * are first gathered into a list and removed only after the loop ends. The store has to be open
 * for writing for Remove to work.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Helpers.Extensions
{
	public static class X509StoreHelper
	{
		#region Public Static Methods

		public static void DeleteByFriendlyName(this X509Store store, string friendlyName)
		{
			// Defaults to an ordinal match that ignores case.
			DeleteByFriendlyName(store, friendlyName, StringComparison.OrdinalIgnoreCase);
		}

		public static void DeleteByFriendlyName(this X509Store store, string friendlyName, StringComparison comparison)
		{
			if (store == null)
			{
				throw new ArgumentNullException("store");
			}
			if (string.IsNullOrEmpty(friendlyName))
			{
				return;
			}

			X509Certificate2Collection certificates = store.Certificates;
			if (IEnumerableHelper.IsNullOrEmpty(certificates))
			{
				return;
			}

			List<X509Certificate2> certificatesByFriendlyName = new List<X509Certificate2>();

			X509Certificate2 certificate;
			string certificateFriendlyName;

			foreach (X509Certificate2 item in certificates)
			{
				certificate = item;
				certificateFriendlyName = certificate.FriendlyName;
				if (!string.IsNullOrEmpty(certificateFriendlyName) && certificateFriendlyName.Trim().Equals(friendlyName, comparison))
				{
					certificatesByFriendlyName.Add(certificate);
				}
			}

			foreach (X509Certificate2 certificateByFriendlyName in certificatesByFriendlyName)
			{
				store.Remove(certificateByFriendlyName);
			}
		}

		#endregion Public Static Methods
	}
}
