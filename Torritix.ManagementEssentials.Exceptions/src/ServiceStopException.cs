/*
 * Serializable exception that, unlike the two types above, derives directly from Exception and
 * adds nothing beyond the standard constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Torritix.ManagementEssentials.Exceptions
{
    [Serializable]
    public class ServiceStopException : Exception
    {
        public ServiceStopException() { }

        public ServiceStopException(string message) : base(message) { }

        public ServiceStopException(string message, Exception inner) : base(message, inner) { }

        protected ServiceStopException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    } 
}
