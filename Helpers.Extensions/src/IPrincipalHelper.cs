using System;
using System.Security.Principal;
using System.Diagnostics.CodeAnalysis;

namespace Helpers.Extensions
{
    public static class IPrincipalHelper
    {
        public static string DomainOrWorkgroupName(this IPrincipal principal)
        {
            if (principal == null) { return string.Empty; }

            string fullName = principal.Identity.Name;
            int endOfDomainNameIndex = fullName.IndexOf("\\", StringComparison.OrdinalIgnoreCase);

            return (endOfDomainNameIndex < 0) ? string.Empty : fullName.Substring(0, endOfDomainNameIndex);
        }
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static string UserName(this IPrincipal principal)
        {
            if (principal == null) { return string.Empty; }

            try
            {
                string fullName = principal.Identity.Name;
                // LastIndexOf gives -1 when there is no backslash, and +1 turns that into 0, so
                // the whole name comes back. "A\B\c" gives "c". Any exception here, such as from a
                // null Identity or Name, is discarded and the empty string is returned.
                return fullName.Substring(fullName.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase) + 1);
            }
            catch
            {
            }
            return string.Empty;
        }
        public static string FullName(this IPrincipal principal)
        {
            // The raw Identity.Name, domain part included.
            return (principal != null) ? principal.Identity.Name : string.Empty;
        }
    }
}
