/*
 * Defines an ArgumentException for an argument that is null or deleted. Every public constructor
 * chains into the two-argument one, which supplies one fixed message, so callers can only vary the
 * parameter name and the inner exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Helpers.Extensions
{
    [Serializable]
    [ComVisible(true)]
    public class ArgumentNullOrDeletedException : ArgumentException
    {
        public ArgumentNullOrDeletedException()
            : this(string.Empty, null)
        {
        }

        public ArgumentNullOrDeletedException(string parameterName)
            : this(parameterName, null)
        {
        }

        public ArgumentNullOrDeletedException(Exception innerException)
            : this(string.Empty, innerException)
        {
        }

        public ArgumentNullOrDeletedException(string parameterName, Exception innerException)
            : base("The argument passed into this method must not be null or deleted.", parameterName, innerException)
        {
        }

        /// <summary>
        /// Restores the exception's state during deserialization, which the Serializable attribute
        /// relies on.
        /// </summary>
        protected ArgumentNullOrDeletedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
