using System.Data.Linq;
using System.Data.SqlClient;

namespace DataProvider
{
    /// <summary>
    /// A data context over a connection checked out of the ConnectionPool. Disposing gives the
    /// connection back to the pool.
    /// </summary>
    public abstract class PooledDataContext : DataContext
    {
        private readonly SqlConnection _connection;

        protected PooledDataContext(SqlConnection connection) : base(connection)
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
