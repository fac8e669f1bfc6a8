using System;
using System.Runtime.Serialization;

namespace Helpers.Extensions
{
    /// <summary>
    /// Thrown when <see cref="Impersonator"/> can't log on or impersonate the given user.
    /// </summary>
    [Serializable]
    public class ImpersonatorException : Exception
    {
        public ImpersonatorException() { }

        public ImpersonatorException(string message) : base(message) { }

        public ImpersonatorException(string message, Exception innerException) : base(message, innerException) { }

        protected ImpersonatorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
