namespace Helpers.Extensions {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Together with the protected constructor below, this attribute lets the exception be
    /// serialized across AppDomain or remoting boundaries.
    /// </summary>
    [Serializable]
    public class StringMemoryException : Exception {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StringMemoryException" /> class.
        /// </summary>
        public StringMemoryException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringMemoryException" /> class.
        /// </summary>
        /// <param name="message">Message.</param>
        public StringMemoryException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringMemoryException" /> class.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="inner">Inner exception.</param>
        public StringMemoryException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// The runtime calls this during deserialization; without it, a serialized instance cannot
        /// be rebuilt.
        /// </summary>
        protected StringMemoryException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }
}
