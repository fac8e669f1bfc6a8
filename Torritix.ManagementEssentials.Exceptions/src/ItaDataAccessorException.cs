/*
 * Exception carrying a numeric error ID plus the request and response XML behind a failed call.
 * ParseErrorResponse builds one from a response whose root holds envelope/error with errorMessage
 * and errorId children, or returns null when there is no error element. GetObjectData and the
 * serialization constructor write and read the three extra values under matching keys. ToString
 * appends whichever XML strings are non-empty.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace Torritix.ManagementEssentials.Exceptions
{
    [Serializable]
    public class ItaDataAccessorException : ApplicationException
    {
        const string ENVELOPE_ELEMENT = "envelope";

        const string ERROR_ELEMENT = "error";

        const string ERROR_ID_ELEMENT = "errorId";

        const string ERROR_MESSAGE_ELEMENT = "errorMessage";

        const string ERROR_DETAILS_ELEMENT = "errorDetails";

        /// <summary>
        /// Set from the errorId element by ParseErrorResponse; stays 0 for instances built through
        /// the public constructors.
        /// </summary>
        public int ID { get; protected set; }

        public string RequestXml { get; protected set; }

        public string ResponseXml { get; protected set; }

        public ItaDataAccessorException() { }
        public ItaDataAccessorException(string message) : base(message) { }
        /// <summary>
        /// Reads the keys written by GetObjectData, so the names in both places must stay identical
        /// or deserialization fails.
        /// </summary>
        [SecuritySafeCritical]
        protected ItaDataAccessorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ID = info.GetInt32("ID");
            RequestXml = info.GetString("RequestXml");
            ResponseXml = info.GetString("ResponseXml");
        }
        public ItaDataAccessorException(string message, Exception innerException) : base(message, innerException) { }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ID", ID);
            info.AddValue("RequestXml", RequestXml);
            info.AddValue("ResponseXml", ResponseXml);
        }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder(base.ToString());
            output.AppendLine();
            // Null and empty strings are both skipped, so an exception without XML prints the base
            // text followed by one line break.
            if (RequestXml != null && RequestXml.Length > 0)
            {
                output.AppendLine();
                output.Append("REQUEST XML: ");
                output.AppendLine(RequestXml);
            }
            if (ResponseXml != null && ResponseXml.Length > 0)
            {
                output.AppendLine();
                output.Append("RESPONSE XML: ");
                output.AppendLine(ResponseXml);
            }
            return output.ToString();
        }

        public static ItaDataAccessorException ParseErrorResponse(string requestXml, string responseXml)
        {
            // The encoding text is rewritten before parsing, and the stored ResponseXml is this
            // rewritten string rather than the caller's input.
            responseXml = responseXml.Replace("UTF-16", "UTF-8");
            XDocument doc = XDocument.Parse(responseXml);
            // A root without an envelope child throws NullReferenceException here, and a
            // non-numeric errorId makes int.Parse throw FormatException.
            if (doc.Root.Element(ENVELOPE_ELEMENT).Element(ERROR_ELEMENT) != null)
            {
                var element = doc.Root.Element(ENVELOPE_ELEMENT).Element(ERROR_ELEMENT);
                ItaDataAccessorException ex = new ItaDataAccessorException(element.Element(ERROR_MESSAGE_ELEMENT).Value);
                ex.ID = int.Parse(element.Element(ERROR_ID_ELEMENT).Value);
                ex.RequestXml = requestXml;
                ex.ResponseXml = responseXml;
                return ex;
            }
            return null;
        }
    }
}
