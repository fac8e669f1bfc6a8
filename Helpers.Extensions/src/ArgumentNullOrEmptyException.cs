/*
 * Defines an ArgumentException for an argument that is null or empty. Each public constructor
 * chains to the two-argument one, which fixes the message, so callers only choose the parameter
 * name and the inner exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Helpers.Extensions
{
    [Serializable]
    [ComVisible(true)]
    public class ArgumentNullOrEmptyException : ArgumentException
    {
        /// <summary>
        /// Passes an empty parameter name, not null, when none is given.
        /// </summary>
        public ArgumentNullOrEmptyException() : this(string.Empty, null)
        {
        }

        public ArgumentNullOrEmptyException(string parameterName) : this(parameterName, null)
        {
        }

        public ArgumentNullOrEmptyException(Exception innerException) : this(string.Empty, innerException)
        {
        }

        public ArgumentNullOrEmptyException(string parameterName, Exception innerException)
            : base("The argument passed into this method must not be null or empty.", parameterName, innerException)
        {
        }

        protected ArgumentNullOrEmptyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
