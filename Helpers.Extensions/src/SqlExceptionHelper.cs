using System;
using System.Data.SqlClient;

namespace Helpers.Extensions
{
    /// <summary>
    /// Provides helper methods for working with <see cref="SqlException"/> objects.
    /// </summary>
    public static class SqlExceptionHelper
    {
        /// <summary>
        /// Determines whether the specified <see cref="SqlException"/> has a code indicating whether a <see cref="System.Data.SqlClient.SqlConnection"/> to a database was unsuccessful. 
        /// This method will check against the following SQL error codes:
        /// <para>2 = Server not found or not accessible.</para>
        /// <para>53 = Network path not found.</para>
        /// <para>233 (state 0) = No process is on the other end of the pipe.</para>
        /// <para>10054 = Connection has been closed by the remote host.</para>
        /// </summary>
        /// <param name="sqlException">The <see cref="SqlException"/> object to check.</param>
        /// <returns>True if the exception was caused by inability to connect to a SQL Server.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="sqlException"/> cannot be null.
        /// </exception>
        public static bool IsSqlServerInaccessible(this SqlException sqlException)
        {
            if (sqlException == null)
                throw new ArgumentNullException("sqlException");

            // Only Number and, for some codes, State are read. Messages and any inner errors are
            // not inspected.
            switch (sqlException.Number)
            {
                case 2:
                    return true;

                case 53:
                    return true;

                case 10054:
                    return true;

                case 233:
                    // State 0 is the only state of error 233 counted as an unreachable server. Any
                    // other state of 233 returns false.
                    return (sqlException.State == 0); // Yes, this could have also been a client-ish error; but normally, this is the result of a server-side issue.

                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="SqlException"/> has a code indicating that it couldn't validate user credentials. 
        /// This method will check against the following SQL Server error codes:
        /// <para>4060 = Cannot open database.</para>
        /// <para>18456 = Login failed (states 1, 2 and 5 to 9).</para>
        /// <para>18470 = Account is disabled.</para>
        /// <para>18486 = Account is locked out.</para>
        /// <para>18487 = Password has expired.</para>
        /// <para>18488 = Password change required.</para>
        /// </summary>
        /// <param name="sqlException">The <see cref="SqlException"/> object to check.</param>
        /// <returns>True if the exception was caused by a failure to log on to a SQL Server.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="sqlException"/> cannot be null.
        /// </exception>
        public static bool IsLogOnFailure(this SqlException sqlException)
        {
            if (sqlException == null)
                throw new ArgumentNullException("sqlException");

            // These codes are treated as credential or access failures whatever their State value
            // is.
            switch (sqlException.Number)
            {
                case 4060:
                case 18470:
                case 18486:
                case 18487:
                case 18488:
                    return true;

                // Error 18456 counts only for states 1, 2 and 5 through 9. Every other state,
                // including 3 and 4, is not treated as a log-on failure.
                case 18456:
                    switch (sqlException.State)
                    {
                        case 1:
                        case 2:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                            return true;

                        default:
                            return false;
                    }

                default:
                    // Any number not listed returns false, so this method and
                    // IsSqlServerInaccessible never both return true for the same exception.
                    return false;
            }
        }
    }
}
