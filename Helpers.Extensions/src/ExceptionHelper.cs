/*
 * Classifies exceptions and turns them into WCF faults for a Silverlight client. The two Is…
 * checks look at the runtime type and hand the exception to the overload for Win32Exception or
 * SqlException. ThrowToSilverlight builds a string dictionary from the exception. It holds the
 * message and the full text, plus the native numbers for a log-on Win32Exception or any
 * SqlException. The dictionary is serialized through ToStringViaDataContractSerializer into the
 * fault reason. The error code, whether given or derived, becomes the FaultCode. Every
 * ThrowToSilverlight overload ends in a throw and never returns normally.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;

namespace Helpers.Extensions
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// Returns true only when the exception is a Win32Exception or SqlException and the
        /// overload for that type reports a log-on failure; a null exception or any other type
        /// yields false.
        /// </summary>
        public static bool IsLogOnFailure(this Exception exception)
        {
            {
                var win32Exception = exception as System.ComponentModel.Win32Exception;
                if (win32Exception != null)
                    return win32Exception.IsLogOnFailure();
            }

            {
                var sqlException = exception as SqlException;
                if (sqlException != null)
                    return sqlException.IsLogOnFailure();
            }

            return false;
        }

        /// <summary>
        /// A null exception or any type other than SqlException gives false without calling the
        /// SqlException check.
        /// </summary>
        public static bool IsSqlServerInaccessible(this Exception exception)
        {
            var sqlException = exception as SqlException;
            return (sqlException != null) &&
                   sqlException.IsSqlServerInaccessible();
        }

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over these methods, so a fault thrown here
        /// shows up at the caller.
        /// </summary>
        [DebuggerStepThrough]
        public static void ThrowToSilverlight(string errorCode)
        {
            // A null exception makes the fault carry only the code, with an empty reason.
            ThrowToSilverlight((Exception)null, errorCode);
        }

        [DebuggerStepThrough]
        public static void ThrowToSilverlight(this Exception exception)
        {
            ThrowToSilverlight(exception, (string)null);
        }

        [DebuggerStepThrough]
        public static void ThrowToSilverlight(this Exception exception, string errorCode)
        {
            // With no exception the fault carries an empty message and only the given code, if
            // there is one.
            if (exception == null)
            {
                throw string.IsNullOrEmpty(errorCode) ? new FaultException("") : new FaultException("", new FaultCode(errorCode));
            }

            var content = new Dictionary<string, string>();
            // Set by whichever typed branch fills the dictionary first, so the generic branch
            // below does not add Message and Details a second time, which Dictionary.Add would
            // reject with ArgumentException.
            bool hasMappedToErrorDetails = false;

            {
                var exception2 = exception as System.ComponentModel.Win32Exception;

                // A Win32Exception that is not a log-on failure skips this branch and gets only
                // the generic Message and Details below.
                if ((exception2 != null) && exception2.IsLogOnFailure())
                {
                    hasMappedToErrorDetails = true;
                    var number = exception2.NativeErrorCode;
                    content.Add("Message", string.Format(CultureInfo.InvariantCulture, "{0}\r\n#{1}",
                                                              exception2.Message, number));
                    content.Add("Details", exception2.ToString());
                    content.Add("Win32Exception.NativeErrorCode", number.ToString(CultureInfo.InvariantCulture));
                    if (errorCode == null)
                    {
                        // A code passed in by the caller wins; otherwise the code records the
                        // source and native number, e.g. native code 1234 gives
                        // "Win32Exception;1234".
                        errorCode = string.Format(CultureInfo.InvariantCulture, "Win32Exception;{0}", number);
                    }
                }
            }

            {
                var exception2 = exception as SqlException;

                if ((exception2 != null) &&
                    (hasMappedToErrorDetails == false))
                {
                    hasMappedToErrorDetails = true;
                    // Example: Number 123 and State 4 give a Message of the exception text, a line
                    // break and "#123.4", and with no code passed in, the code
                    // "SqlException;123;4".
                    int state = exception2.State;
                    int number = exception2.Number;
                    content.Add("Message", string.Format(CultureInfo.InvariantCulture, "{0}\r\n#{1}.{2}",
                                                              exception2.Message, number, state));
                    content.Add("Details", exception2.ToString());
                    content.Add("SqlException.Number", exception2.Number.ToString(CultureInfo.InvariantCulture));
                    content.Add("SqlException.State", exception2.State.ToString(CultureInfo.InvariantCulture));
                    if (errorCode == null)
                    {
                        errorCode = string.Format(CultureInfo.InvariantCulture, "SqlException;{0};{1}", number, state);
                    }
                }
            }

            if (hasMappedToErrorDetails == false)
            {
                content.Add("Message", exception.Message);
                content.Add("Details", exception.ToString());
            }

            // Id repeats the fault code inside the serialized content, as an empty string when
            // there is none.
            content.Add("Id", errorCode ?? "");

            // Without a code the fault keeps its default code, so no FaultCode is built from an
            // empty name.
            var e = string.IsNullOrEmpty(errorCode)
                        ? new FaultException(content.ToStringViaDataContractSerializer())
                        : new FaultException(content.ToStringViaDataContractSerializer(), new FaultCode(errorCode));
            throw e;
        }
    }
}
