using System.Data.Linq;
using System.Data.SqlClient;

namespace DataProvider.ItaData.DeviceData
{
    /// <summary>
    /// The device and event tables of the management database. Disposing gives the connection
    /// back to the ConnectionPool it was checked out of.
    /// </summary>
    public class DeviceDataContext : DataContext
    {
        private readonly SqlConnection _connection;

        public DeviceDataContext(SqlConnection connection) : base(connection)
        {
            _connection = connection;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                ConnectionPool.Checkin(_connection);
        }
    }
}
