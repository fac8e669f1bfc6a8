/*
 * Returns the request user's WindowsIdentity, or null when there is no context, no user, or the
 * identity is of another type.
 */
using System.Security.Principal;
using System.Web;

namespace Helpers.Extensions
{
    public static class HttpContextHelper
    {
        public static WindowsIdentity GetWindowsIdentity(this HttpContext httpContext)
        {
            if (httpContext == null)
                return null;

            var user = httpContext.User;

            if (user == null)
                return null;

            var identity = user.Identity;

            return identity as WindowsIdentity;
        }
    }
}
