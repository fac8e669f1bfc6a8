/*
 * Keeps a pool of open SQL Server connections that callers borrow with Checkout and return with
 * Checkin. Idle connections wait in a list. Each borrowed connection moves into a map, paired with
 * a timer. If the timer fires before Checkin, the connection is dropped from the map and a freshly
 * opened one joins the list. Load fills the pool to ten on first Checkout, Dispose closes
 * everything, and a later Load rebuilds it. Every access to both collections and both flags goes
 * through one lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using System.Timers;
using Torritix.ManagementEssentials.Logging;
using Helpers.Extensions;

namespace DataProvider
{
    public static class ConnectionPool
    {
        #region Private Fields

        /// <summary>
        /// Idle connections ready to hand out. A connection is either in this list or in
        /// _connectionsInUse, never both, because every move between them happens under
        /// _lockForPool.
        /// </summary>
        private static List<SqlConnection> _connections = new List<SqlConnection>();
        /// <summary>
        /// Borrowed connections, each with the timer that limits how long it may stay out.
        /// KillConnection searches this map by timer to find the connection that expired.
        /// </summary>
        private static Dictionary<SqlConnection, System.Timers.Timer> _connectionsInUse = new Dictionary<SqlConnection, System.Timers.Timer>();
        /// <summary>
        /// Target size that Load fills the idle list up to.
        /// </summary>
        private const int _totalConnectionsToOpen = 10;
        /// <summary>
        /// Twenty minutes, which becomes a timer interval of 1,200,000 ms when Checkout() is called
        /// without a duration.
        /// </summary>
        private static readonly TimeSpan _defaultCheckoutDuration = new TimeSpan(0, 20, 0);
        private static bool _isDisposed = false;
        private static bool _isLoaded = false;
        /// <summary>
        /// Guards both collections and both flags. Database.OpenSqlConnection is called while this
        /// lock is held, so a slow login delays every other pool call.
        /// </summary>
        private static readonly object _lockForPool = new object();

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// True from a completed Load until the next Dispose.
        /// </summary>
        public static bool IsLoaded { get { return _isLoaded; } }

        #endregion Public Properties

        #region Public Methods

        #region Checkin

        /// <summary>
        /// A DbConnection that is not a SqlConnection reaches the other overload as null through
        /// the as cast.
        /// </summary>
        public static void Checkin(DbConnection sqlConnection)
        {
            Checkin(sqlConnection as SqlConnection);
        }

        public static void Checkin(SqlConnection sqlConnection)
        {
            lock (_lockForPool)
            {
                if (!_isLoaded) throw new InvalidOperationException(@"The connection pool must be loaded before the connection pool can be used.");
                if (_isDisposed) return;
                // The timer also proves membership. A connection that was never checked out, was
                // already checked in, or whose timer already fired has no entry, so the null check
                // below rejects it.
                var connectionTimer = _connectionsInUse.Pull(sqlConnection);
                if (connectionTimer == null) throw new InvalidOperationException(@"The database connection given is not a member of this connection pool.");
                // The checkout is over, so its timer is stopped and disposed. If an Elapsed raised
                // earlier still runs, KillConnection finds no entry, logs, and adds no
                // replacement.
                connectionTimer.Stop();
                connectionTimer.Dispose();

                // A connection in any state other than Open is not reused. One that is not Closed
                // is closed and disposed, and a newly opened connection takes its place, so the
                // idle list keeps its count.
                if (sqlConnection.State != ConnectionState.Open)
                {
                    if (sqlConnection.State != ConnectionState.Closed)
                    {
                        sqlConnection.Close();
                        sqlConnection.Dispose();
                    }
                    // If this open throws, the old connection has already left the map and nothing
                    // is added to the list.
                    sqlConnection = Security.Database.OpenSqlConnection();
                }

                _connections.Add(sqlConnection);
            }
        }

        #endregion Checkin

        #region Checkout

        public static SqlConnection Checkout()
        {
            return Checkout(_defaultCheckoutDuration);
        }

        public static SqlConnection Checkout(TimeSpan checkoutDuration)
        {
            // Fills the pool on first use, so the first caller pays for opening ten connections.
            // After Dispose this call rebuilds the pool.
            Load();
            // Pause of 500 ms between polls while the idle list is empty.
            var timeToWait = new TimeSpan(0, 0, 0, 0, 500);
            // Polls until a connection is free. The sleep runs outside the lock so Checkin and
            // KillConnection can add connections meanwhile. There is no overall timeout, so a
            // caller waits as long as nothing is returned or replaced.
            while (true)
            {
                lock (_lockForPool)
                {
                    // If Dispose runs while this caller is waiting, this throws on the next pass.
                    if (!_isLoaded) throw new InvalidOperationException(@"The connection pool must be loaded before the connection pool can be used.");
                    if (_isDisposed) return null;
                    var sqlConnection = _connections.PullFirst();
                    if (sqlConnection != null)
                    {
                        // Interval in milliseconds. System.Timers.Timer rejects zero, negative, or
                        // above Int32.MaxValue intervals with ArgumentException, so
                        // checkoutDuration must be in that range.
                        var connectionTimer = new System.Timers.Timer(checkoutDuration.TotalMilliseconds);
                        // Runs on a thread-pool thread when the duration passes. The timer repeats
                        // by default, so KillConnection stops it on the first firing.
                        connectionTimer.Elapsed += (sender, e) => KillConnection(sender as System.Timers.Timer);
                        // The entry is added before Start so the handler can always find it.
                        _connectionsInUse.Add(sqlConnection, connectionTimer);
                        connectionTimer.Start(); // start the clock
                        return sqlConnection;
                    }
                }
                //no connections available - let someone finish with their connection
                Thread.Sleep(timeToWait);
            }
        }

        #endregion Checkout

        #region KillConnection

        /// <summary>
        /// Handler for an overdue checkout. It removes the connection from the in-use map without
        /// closing it, so the caller still holds a working connection that Checkin will now reject.
        /// A fresh connection joins the idle list. Errors are logged, not thrown.
        /// </summary>
        private static void KillConnection(System.Timers.Timer checkoutTimer)
        {
            SqlConnection sqlConnection = null;
            lock (_lockForPool)
                try
                {
                    if (checkoutTimer == null) throw new ArgumentNullException(@"checkoutTimer");
                    checkoutTimer.Stop();
                    checkoutTimer.Dispose();
                    // Linear reverse lookup by timer reference, because the map is keyed by
                    // connection.
                    foreach (var connectionInUse in _connectionsInUse)
                        if (connectionInUse.Value == checkoutTimer)
                        {
                            sqlConnection = connectionInUse.Key; // we can't modify the dictionary while iterating its keys, so save off the key and exit the loop
                            break;
                        }
                    if (sqlConnection == null) throw new InvalidOperationException(@"Unable to locate the SqlConnection that expired.");
                    _connectionsInUse.Remove(sqlConnection);
                }
                catch (Exception ex)
                {
                    Log.WriteError(ex);
                }
                finally
                {
                    // A replacement is added only for a connection that was still in use; one that
                    // was already checked in keeps its place, so the pool keeps its size.
                    if (sqlConnection != null)
                        _connections.Add(Security.Database.OpenSqlConnection());
                }
        }

        #endregion KillConnection

        #region Dispose

        // ReSharper disable InconsistentNaming
        public static void Dispose()
        // ReSharper restore InconsistentNaming
        {
            lock (_lockForPool)
            {
                // After these flags change, Checkin throws until Load runs again, while Checkout
                // reloads the pool through Load.
                _isDisposed = true;
                _isLoaded = false;

                if (_connections != null)
                {
                    // Idle connections are closed if needed, then disposed.
                    foreach (var sqlConnection in _connections)
                    {
                        if (sqlConnection.State != ConnectionState.Closed)
                            sqlConnection.Close();
                        sqlConnection.Dispose();
                    }
                    _connections.Clear();
                    // Load sees the null and rebuilds both collections.
                    _connections = null;
                }

                if (_connectionsInUse != null)
                {
                    // Checked-out connections are closed even though callers still hold them, and
                    // their timers are stopped first. A handler that still runs afterwards finds
                    // the map null, fails, and only logs.
                    foreach (var keyValuePair in _connectionsInUse)
                    {
                        var checkoutTimer = keyValuePair.Value;
                        var sqlConnection = keyValuePair.Key;
                        checkoutTimer.Stop();
                        checkoutTimer.Dispose();
                        if (sqlConnection.State != ConnectionState.Closed)
                            sqlConnection.Close();
                        sqlConnection.Dispose();
                    }
                    _connectionsInUse.Clear();
                    _connectionsInUse = null;
                }
            }
        }

        #endregion Dispose

        #region Load

        public static void Load()
        {
            // Unlocked fast path. The check inside the lock is what stops two threads from both
            // filling the pool.
            if (_isLoaded) return; // already loaded
            lock (_lockForPool)
            {
                if (_isLoaded) return; // loaded by another thread while waiting for the lock
                // Dispose leaves both collections null.
                if (_connections == null)
                    _connections = new List<SqlConnection>();
                if (_connectionsInUse == null)
                    _connectionsInUse = new Dictionary<SqlConnection, System.Timers.Timer>();
                // Starts from the connections a failed earlier Load already opened.
                for (var i = _connections.Count; i < _totalConnectionsToOpen; i++)
                    _connections.Add(Security.Database.OpenSqlConnection());
                // Cleared so a pool reloaded after Dispose is usable again.
                _isDisposed = false;
                _isLoaded = true;
            }
        }

        #endregion Load

        #endregion Public Methods
    }
}
