/*
 * Returns the first certificate whose trimmed friendly name equals the given name under the
 * caller's comparison, or null if none does. A missing friendly name counts as empty. The search
 * name itself is not trimmed, so spaces around it prevent a match.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Helpers.Extensions
{
	public static class X509Certificate2CollectionHelper
	{
		#region Public Static Methods

		public static X509Certificate2 FindFirstByFriendlyName(this X509Certificate2Collection certificates, string friendlyName, StringComparison comparison)
		{
			if (certificates == null)
			{
				throw new ArgumentNullException("certificates");
			}
			if (friendlyName == null)
			{
				throw new ArgumentNullException("friendlyName");
			}

			string certificateFriendlyName;
			foreach (X509Certificate2 certificate in certificates)
			{
				certificateFriendlyName = (certificate.FriendlyName ?? string.Empty).Trim();
				if (certificateFriendlyName.Equals(friendlyName, comparison))
				{
					return certificate;
				}
			}

			return null;
		}

		#endregion Public Static Methods
	}
}
