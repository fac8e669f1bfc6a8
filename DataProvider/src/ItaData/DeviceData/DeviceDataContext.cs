using System.Data.SqlClient;

namespace DataProvider.ItaData.DeviceData
{
    /// <summary>
    /// The device and event tables of the management database.
    /// </summary>
    public class DeviceDataContext : PooledDataContext
    {
        public DeviceDataContext(SqlConnection connection) : base(connection)
        {
        }
    }
}
