using System;
using System.Runtime.Serialization;

namespace Helpers.Extensions
{
    /// <summary>
    /// Thrown by <see cref="OdbcManager"/> when an ODBC registry key is missing or can't be made.
    /// </summary>
    [Serializable]
    public class OdbcSetupException : Exception
    {
        public OdbcSetupException() { }

        public OdbcSetupException(string message) : base(message) { }

        public OdbcSetupException(string message, Exception innerException) : base(message, innerException) { }

        protected OdbcSetupException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
