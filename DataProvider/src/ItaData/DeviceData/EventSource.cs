/*
 * Loads every event source with its category name in one query, shaping nullable columns so each
 * row maps onto the EventSource properties; ToString gives the name for display.
 */
using System.Collections.Generic;
using System.Linq;

namespace DataProvider.ItaData.DeviceData
{
    /// <summary>
    /// A row of dbo.EventSource, with the name of its category.
    /// </summary>
    public class EventSource
    {
        public int EventSourceId { get; set; }

        public string EventSourceName { get; set; }

        public int EventCategoryId { get; set; }

        public string EventCategoryName { get; set; }

        public int UserDefinedEvent { get; set; }

        public string Severity { get; set; }

        public string SNMPEnterpriseOID { get; set; }

        /// <summary>
        /// Lists and combo boxes that show an EventSource display this name.
        /// </summary>
        public override string ToString()
        {
            return EventSourceName;
        }

        public static List<EventSource> GetAllEventSources()
        {
            using (var deviceDataContext = new DeviceDataContext(ConnectionPool.Checkout()))
            {
                // The left join keeps sources with no matching category, whose EventCategoryName
                // comes back null; isnull turns a null UserDefinedEvent into 0 and a null Severity
                // into the text "0".
                return deviceDataContext.ExecuteQuery<EventSource>(
                    @"select s.EventSourceId, s.EventSourceName, s.EventCategoryId, c.EventCategoryName,
                        cast(isnull(s.UserDefinedEvent, 0) as int) as UserDefinedEvent, convert(varchar, isnull(s.Severity, 0)) as Severity,
                        s.SNMPEnterpriseOID
                    from dbo.EventSource s left join dbo.EventCategory c on c.EventCategoryId = s.EventCategoryId").ToList();
            }
        }
    }
}
