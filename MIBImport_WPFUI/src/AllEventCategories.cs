/*
 * Builds a two-level list of event categories, each holding the event sources whose category id
 * matches it. InitializeclassEventCategoryDataSource must run first, because
 * classEventCategoryDataSource is null until then.
 */
#region "Directives"

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataProvider.ItaData.DeviceData;
#endregion

namespace MIBImport_WPFUI
{
    public class AllEventCategories
    {
        #region "Constructor"
        public AllEventCategories()
        {
        }

        #endregion

        ///<summary>
        ///This property returns the EventCategories and for its corresponding Eventsources as class EventCategory
        ///</summary>
        public ObservableCollection<classEventCategory> classEventCategoryDataSource { get; set; }

        ///<summary>
        ///This function Initialize the classEventCategoryDataSource
        ///</summary>
        public void InitializeclassEventCategoryDataSource()
        {
            List<EventCategory> tmpExistingEventCategories = Event.GetAllEventCategories();
            // A new collection is made on each call, so calling again rebuilds the whole list
            // instead of adding to it.
            classEventCategoryDataSource = new ObservableCollection<classEventCategory>();
            foreach (EventCategory objTmp in tmpExistingEventCategories)
            {
                classEventCategory objclassEventCategory;
                // Ids are stored as strings. The new entry is kept in objclassEventCategory so
                // that its sources can be added after it is already in the list.
                classEventCategoryDataSource.Add(objclassEventCategory = new classEventCategory(objTmp.EventCategoryId.ToString(), objTmp.EventCategoryName));
                // Fetches every event source again for each category and keeps those carrying this
                // category's id; a source whose id matches no category never appears.
                List<EventSource> objCategoryEventSources = (from objSource in EventSource.GetAllEventSources()
                                                             where objSource.EventCategoryId == objTmp.EventCategoryId
                                                             select objSource).ToList();
                foreach (EventSource objEventSource in objCategoryEventSources)
                {
                    objclassEventCategory.EventSources.Add(new classEventSource(objEventSource.EventSourceId.ToString(), objEventSource.EventSourceName));
                }
            }
        }
    }
}
