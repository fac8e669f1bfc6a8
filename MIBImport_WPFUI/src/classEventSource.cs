#region Directives


#endregion

namespace MIBImport_WPFUI
{
    /// <summary>
    /// Leaf display node under classEventCategory. Its ID is the numeric source ID held as text.
    /// </summary>
    public class classEventSource
    {
        #region "Constructor"

        /// <summary>
        /// Constructor for EventSource objects, initializes the properties to supplied arguments
        /// </summary>
        /// <param name="paraEventSourceID">EventSource ID</param>
        /// <param name="paraEventSourceName">EventSource name</param>
        public classEventSource(string paraEventSourceID, string paraEventSourceName)
        {
            // Arguments are stored as given, with no checks, so null names or IDs pass through to
            // bound views.
            EventSourceID = paraEventSourceID;
            EventSourceName = paraEventSourceName;
        }
        #endregion

        #region  "Properties"
        /// <summary>
        /// Gets/sets the EventSource id
        /// </summary>
        public string EventSourceID { get; set; }

        /// <summary>
        /// Gets/sets the EventSource name
        /// </summary>
        public string EventSourceName { get; set; } 
        #endregion
    }
}
