/*
 * Calls the security stored procedures through LINQ to SQL on a pooled connection. Every method
 * follows one pattern: ExecuteMethodCall reads the Function and Parameter attributes of the
 * calling method by reflection, runs the named procedure with the timestamp, copies the
 * procedure's output timestamp back into the ref argument, and returns the rows mapped onto the
 * matching entity in SecureEntities. A caller keeps the returned timestamp and passes it on the
 * next call. Disposing the context returns its connection to the pool, so read the results before
 * that.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Reflection;

namespace DataProvider.Security
{
    /// <summary>
    /// The security tables' stored procedures, each returning the rows changed since the given
    /// timestamp and handing back the newest timestamp.
    /// </summary>
    public class SecureDataContext : PooledDataContext
    {
        /// <summary>
        /// The connection must come from ConnectionPool.Checkout, since disposing hands it back
        /// through ConnectionPool.Checkin.
        /// </summary>
        public SecureDataContext(SqlConnection connection) : base(connection)
        {
        }

        [Function(Name = "dbo.SecureCategory_SelectByTimestamp")]
        public ISingleResult<SecureCategory> SecureCategory_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            // GetCurrentMethod gives the MethodInfo that carries this method's Function attribute;
            // the argument list passed here must match the method's parameters in number and
            // order.
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            // Index 0 is the position of the timestamp, the only parameter; the procedure's output
            // value replaces the caller's, so the next call starts from it.
            timestamp = (Binary)result.GetParameterValue(0);
            // An ISingleResult can be enumerated only once; copy it with ToList if the rows are
            // needed twice.
            return (ISingleResult<SecureCategory>)result.ReturnValue;
        }

        /// <summary>
        /// Same pattern; the rows map onto SecureCategoryToPermission, whose only mapped column is
        /// Id.
        /// </summary>
        [Function(Name = "dbo.SecureCategoryToPermission_SelectByTimestamp")]
        public ISingleResult<SecureCategoryToPermission> SecureCategoryToPermission_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureCategoryToPermission>)result.ReturnValue;
        }

        [Function(Name = "dbo.SecureDomain_SelectByTimestamp")]
        public ISingleResult<SecureDomain> SecureDomain_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureDomain>)result.ReturnValue;
        }

        [Function(Name = "dbo.SecureMember_SelectByTimestamp")]
        public ISingleResult<SecureMember> SecureMember_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureMember>)result.ReturnValue;
        }

        [Function(Name = "dbo.SecureMemberToRole_SelectByTimestamp")]
        public ISingleResult<SecureMemberToRole> SecureMemberToRole_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureMemberToRole>)result.ReturnValue;
        }

        /// <summary>
        /// These are the SecureMemberToSid rows that SecureMember and SecureSid reach through their
        /// SecureMemberToSids associations.
        /// </summary>
        [Function(Name = "dbo.SecureMemberToSid_SelectByTimestamp")]
        public ISingleResult<SecureMemberToSid> SecureMemberToSid_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureMemberToSid>)result.ReturnValue;
        }

        /// <summary>
        /// SecurePermissionDependency, like SecureCategory and SecureCategoryToPermission, maps
        /// only Id, so these rows carry no IsDeleted column.
        /// </summary>
        [Function(Name = "dbo.SecurePermissionDependency_SelectByTimestamp")]
        public ISingleResult<SecurePermissionDependency> SecurePermissionDependency_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecurePermissionDependency>)result.ReturnValue;
        }

        [Function(Name = "dbo.SecureRole_SelectByTimestamp")]
        public ISingleResult<SecureRole> SecureRole_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureRole>)result.ReturnValue;
        }

        [Function(Name = "dbo.SecureRoleToPermission_SelectByTimestamp")]
        public ISingleResult<SecureRoleToPermission> SecureRoleToPermission_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureRoleToPermission>)result.ReturnValue;
        }

        [Function(Name = "dbo.SecureUser_SelectByTimestamp")]
        public ISingleResult<SecureUser> SecureUser_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureUser>)result.ReturnValue;
        }

        [Function(Name = "dbo.SecureUserToDeviceGroup_SelectByTimestamp")]
        public ISingleResult<SecureUserToDeviceGroup> SecureUserToDeviceGroup_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureUserToDeviceGroup>)result.ReturnValue;
        }

        [Function(Name = "dbo.SecureUserToRole_SelectByTimestamp")]
        public ISingleResult<SecureUserToRole> SecureUserToRole_SelectByTimestamp([Parameter(DbType = "Timestamp")] ref Binary timestamp)
        {
            IExecuteResult result = ExecuteMethodCall(this, (MethodInfo)MethodBase.GetCurrentMethod(), timestamp);
            timestamp = (Binary)result.GetParameterValue(0);
            return (ISingleResult<SecureUserToRole>)result.ReturnValue;
        }
    }
}
