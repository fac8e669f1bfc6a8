using System;
using System.Runtime.Serialization;

namespace Helpers.Extensions {

    /// <summary>
    /// Marked serializable so the exception can cross AppDomain or remoting boundaries; the
    /// protected constructor below is also required for that.
    /// </summary>
    [Serializable]
    public class WindowsGroupInfoException : Exception {

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsGroupInfoException" />
        /// class.
        /// </summary>
        public WindowsGroupInfoException() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsGroupInfoException" />
        /// class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public WindowsGroupInfoException(string message) : base(message) {}

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsGroupInfoException" />
        /// class.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception.
        /// </param>
        public WindowsGroupInfoException(string message, Exception innerException) : base(message, innerException) {}

        /// <summary>
        /// Used by the runtime to rebuild the exception from serialized data; removing it makes
        /// deserialization fail.
        /// </summary>
        protected WindowsGroupInfoException(SerializationInfo info, StreamingContext context) : base(info, context) {}

        #endregion
    }
}
