/*
 * Serializable exception deriving from ApplicationException, offering only the standard message,
 * inner-exception and serialization constructors, so it carries no data beyond those.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace Torritix.ManagementEssentials.Exceptions
{
    [Serializable]
    public class ServiceStartException : ApplicationException
    {
        public ServiceStartException(){ }
        public ServiceStartException(string message):base(message){}
        [SecuritySafeCritical]
        protected ServiceStartException(SerializationInfo info, StreamingContext context):base(info, context){ }
        public ServiceStartException(string message, Exception innerException):base(message, innerException){ }
    }
}
