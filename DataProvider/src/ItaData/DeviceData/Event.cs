/*
 * Reads every event category through a DeviceDataContext over a pooled connection, mapping each
 * row onto EventCategory by column name.
 */
using System.Collections.Generic;
using System.Linq;

namespace DataProvider.ItaData.DeviceData
{
    public static class Event
    {
        /// <summary>
        /// Every row of dbo.EventCategory.
        /// </summary>
        public static List<EventCategory> GetAllEventCategories()
        {
            using (var deviceDataContext = new DeviceDataContext(ConnectionPool.Checkout()))
            {
                // ToList reads all rows while the context and its checked-out connection are still
                // open; disposing then returns the connection to the pool.
                return deviceDataContext.ExecuteQuery<EventCategory>(
                    "select EventCategoryId, EventCategoryName from dbo.EventCategory").ToList();
            }
        }
    }

    public class EventCategory
    {
        public int EventCategoryId { get; set; }

        public string EventCategoryName { get; set; }
    }
}
