using System;
using System.ComponentModel;

namespace Helpers.Extensions
{
    public static class Win32ExceptionHelper
    {
        /// <summary>
        /// Returns true for the Win32 logon failure codes listed below and false for any other
        /// code. A null argument throws.
        /// </summary>
        public static bool IsLogOnFailure(this Win32Exception win32Exception)
        {
            if (win32Exception == null) throw new ArgumentNullException("win32Exception");

            int errorCode = win32Exception.NativeErrorCode;
            switch (errorCode)
            {
                case 1326: // Log on failure: unknown user name or bad password.
                case 1317: // The user name could not be found.
                case 1907: // The account's password must be changed before logging on.
                case 1909: // The referenced account is currently locked out and may not be logged on to.
                case 1330: // The password of this account has expired.
                case 1331: // The account is currently disabled.
                    return true;
            }

            return false;
        }
    }
}
