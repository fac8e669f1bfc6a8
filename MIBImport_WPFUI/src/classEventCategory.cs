#region "Directives"

using System.Collections.ObjectModel;

#endregion

namespace MIBImport_WPFUI
{
    /// <summary>
    /// Display node for one event category. It owns the collection of its sources, which starts
    /// empty and is filled by the caller.
    /// </summary>
    public class classEventCategory
    {
        #region "Constructor"

        /// <summary>
        /// Constructor for EventCategory objects, initializes the properties to supplied arguments and initializes EventSources to an empty collection
        /// </summary>
        /// <param name="paraEventCategoryID">EventCategory id id</param>
        /// <param name="paraEventCategoryName">EventCategory name</param>
        public classEventCategory(string paraEventCategoryID, string paraEventCategoryName)
        {
            EventCategoryID = paraEventCategoryID;
            EventCategoryName = paraEventCategoryName;
            // The collection is created here so callers can Add to it without a null check. Being
            // observable, later additions reach bound views.
            EventSources = new ObservableCollection<classEventSource>();
        }

        #endregion

        #region  "Properties"

        /// <summary>
        /// Gets/sets the EventCategory id
        /// </summary>
        public string EventCategoryID { get; set; }

        /// <summary>
        /// Gets/sets the EventCategory name
        /// </summary>
        public string EventCategoryName { get; set; }

        /// <summary>
        /// Gets/sets the EventSources
        /// </summary>
        public ObservableCollection<classEventSource> EventSources { get; set; } 
        #endregion
    }
}
