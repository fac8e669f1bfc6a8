/*
 * Supplies SQL Server connections built from settings kept in the HKLM registry: server, database
 * name, authentication mode and, for a configured account, a domain, user name and password stored
 * as protected binary values. The first connection open, or the first Entropy read, loads those
 * settings under _lockForOpenSqlConnection, and Reset makes the next use reload them. Loading
 * prefers the 64-bit registry view. Settings found only in the 32-bit view, or only in the older
 * UserDefined subkey layout, are rewritten into the 64-bit view with newly protected credentials,
 * and the old values are removed. The other methods run permission and validity checks over an
 * open connection.
 */
using Torritix.ManagementEssentials.Logging;
using Helpers.Extensions;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Web.Security;

namespace DataProvider.Security
{
    internal static class Database
    {
        #region Constant and Static Fields

        /// <summary>
        /// Sent to SQL Server as the Application Name of every connection this class opens.
        /// </summary>
        private const string ApplicationName = "OME -> IIS.DataProvider.Security";
        /// <summary>
        /// Fixed entropy that protects the stored random entropy and the credentials of the older
        /// UserDefined layout. Changing it makes existing registry values undecryptable.
        /// </summary>
        private const string _installerEntropy = "<installer-entropy>";
        private static readonly object _defaultCommandTimeoutLock = new object();
        /// <summary>
        /// Converted to whole seconds for each command's CommandTimeout. The int cast truncates, so
        /// 90.9 seconds becomes 90.
        /// </summary>
        private static TimeSpan _defaultCommandTimeout;
        private static String _domainName;
        /// <summary>
        /// Per-install secret that protects the domain, user name and password values.
        /// SaveRegistrySettings generates one when it is empty.
        /// </summary>
        private static String _entropy = null;
        /// <summary>
        /// Set only after a registry read succeeds. OpenSqlConnection and Entropy read the registry
        /// while it is false, and Reset clears it.
        /// </summary>
        private static bool _isInitialized = false;
        /// <summary>
        /// Inverse of the registry's SQL_AUTHENTICATION flag, so a missing flag means Windows
        /// authentication.
        /// </summary>
        private static bool _isWindowsAuthentication;
        private static readonly object _lockForEntropy = new object();
        private static readonly object _lockForOpenSqlConnection = new object();
        private static readonly object _lockForReadRegistrySettings = new object();
        /// <summary>
        /// Name of the database whose existence and CONTROL permission IsLoginValid checks.
        /// </summary>
        internal static String OMEssentials = "OMEssentials";
        /// <summary>
        /// Database name, used as the default initial catalog and as the DSN name.
        /// </summary>
        private static String _name;
        private static String _password = String.Empty;
        private static String _serverName;
        private static String _userName = String.Empty;

        #endregion Constant and Static Fields

        #region Public Properties

        public static TimeSpan DefaultCommandTimeout
        {
            get
            {
                // Held only for the read of the field.
                lock (_defaultCommandTimeoutLock)
                {
                    return _defaultCommandTimeout;
                }
            }
        }

        /// <summary>
        /// Double-checked lazy load. The first check skips the lock once settings are read. The
        /// second check covers a thread that loaded them while this one waited. The lock is the
        /// one OpenSqlConnection holds, so a read never blanks the credentials that a connection
        /// is being built from.
        /// </summary>
        internal static String Entropy
        {
            get
            {
                if (_isInitialized) return _entropy;
                lock (_lockForOpenSqlConnection)
                {
                    if (_isInitialized) return _entropy;
                    ReadRegistrySettings();
                    return _entropy;
                }
            }
        }

        /// <summary>
        /// Uses _serverName as last loaded and never triggers a registry read, so it is null until
        /// settings are loaded. It accepts ".", names starting with ".\" and names starting with
        /// (local), localhost or this machine's name. An undotted name matching none of these is
        /// remote.
        /// </summary>
        internal static bool? IsLocalServer
        {
            get
            {
                if (_serverName.IsNullOrEmpty())
                    return null;
                var serverName = _serverName.Trim();
                if (serverName == ".") return true;
                if (serverName.StartsWith(@".\", StringComparison.OrdinalIgnoreCase)) return true;
                if (serverName.StartsWith(@"(local)", StringComparison.OrdinalIgnoreCase)) return true;
                if (serverName.StartsWith(@"localhost", StringComparison.OrdinalIgnoreCase)) return true;
                if (serverName.StartsWith(Environment.MachineName, StringComparison.OrdinalIgnoreCase)) return true;
                if (!serverName.Contains(".")) return false;

                // Dns.GetHostAddresses with an empty name returns the local host's addresses.
                foreach (var ipAddress in Dns.GetHostAddresses(""))
                    if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                        if (serverName.Split('\\', ',')[0].Trim().Equals(ipAddress.ToString(), StringComparison.OrdinalIgnoreCase))
                            return true;
                return false;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Deletes the DSN named after the database from both the 64-bit and 32-bit ODBC registry
        /// views. ReadRegistrySettings calls it after moving settings out of the 32-bit view.
        /// </summary>
        public static void DeleteDsn()
        {
            // remove the DSN from the ODBC settings
            new OdbcManager(RegistryView.Registry64).DeleteDsn(_name);
            new OdbcManager(RegistryView.Registry32).DeleteDsn(_name);
        }

        #region IsLoginValid

        /// <summary>
        /// Opens a separate connection to master so the check works before the product database
        /// exists. The using block closes it afterwards.
        /// </summary>
        private static bool IsLoginValid()
        {
            using (var sqlConnection = OpenSqlConnection(@"master"))
                return IsLoginValid(sqlConnection);
        }

        /// <summary>
        /// The query returns 1 when the login can manage the product database: CONTROL on it if it
        /// exists, otherwise CREATE ANY DATABASE so it can be created. ISNULL turns a NULL from
        /// HAS_PERMS_BY_NAME into 0, so the scalar is always a bit for Convert.ToBoolean.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public static bool IsLoginValid(this SqlConnection sqlConnection)
        {
            if (sqlConnection == null) throw new ArgumentNullException("sqlConnection");
            using (var sqlCommand = sqlConnection.CreateCommand())
            {
                sqlCommand.CommandTimeout = (int)DefaultCommandTimeout.TotalSeconds;
                sqlCommand.CommandText = @"declare @IsOMEssentials bit; 
set @IsOMEssentials = isnull((SELECT 1 FROM sys.databases WHERE name = @databaseName), 0); 
declare @IsOMEssentialsOwner bit; 
set @IsOMEssentialsOwner = isnull(HAS_PERMS_BY_NAME(@databaseName, 'DATABASE', 'CONTROL'), 0); 
declare @IsDbCreator bit; 
set @IsDbCreator = isnull(HAS_PERMS_BY_NAME(null, null, N'CREATE ANY DATABASE'), 0); 
select case when (@IsOMEssentials = 1) then @IsOMEssentialsOwner else @IsDbCreator end";
                // The name is passed as a parameter. A null OMEssentials becomes an empty string,
                // which matches no database, so the CREATE ANY DATABASE branch decides.
                sqlCommand.Parameters.AddWithValue("@databaseName", OMEssentials ?? String.Empty);
                var returnValue = sqlCommand.ExecuteScalar();
                return Convert.ToBoolean(returnValue, CultureInfo.InvariantCulture);
            }
        }

        #endregion IsLoginValid

        #region IsValid

        /// <summary>
        /// Returns the database's IsValid extended property as true or false. It returns null when
        /// the property is absent, NULL, or not a boolean. It throws when databaseName matches,
        /// ignoring case, none of the names from GetDatabaseNames.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "The database name passed in is only used to lookup the name of the database from names pulled out of SQL Server which prevents SQL injection.")]
        internal static bool? IsValid(SqlConnection sqlConnection, String databaseName)
        {
            using (var sqlCommand = sqlConnection.CreateCommand())
            {
                // The caller's spelling is replaced by the matching name as the server lists it.
                // Only that name is placed inside the brackets of the query.
                databaseName = sqlConnection.GetDatabaseNames().Find(databaseName, StringComparison.OrdinalIgnoreCase);
                if (databaseName.IsNullOrEmpty())
                    throw new InvalidOperationException(@"The given database was not found.");

                sqlCommand.CommandTimeout = (int)DefaultCommandTimeout.TotalSeconds;
                // With every argument left as default, fn_listextendedproperty lists the
                // properties set on the database itself. cast(value as bit) turns a stored 1 or 0
                // into a bit, which arrives as a bool.
                sqlCommand.CommandText = @"select cast(value as bit) from [" + databaseName + @"].sys.fn_listextendedproperty(default, default, default, default, default, default, default) where name = 'IsValid'";
                var returnValue = sqlCommand.ExecuteScalar();
                // ExecuteScalar gives null when no row matches, that is, when the property is not
                // set.
                if (returnValue == DBNull.Value || returnValue == null) return null;
                bool result;
                // A bool's ToString gives "True" or "False", which TryParse accepts, and anything
                // else gives null.
                return bool.TryParse(returnValue.ToString(), out result) ? result : (bool?)null;
            }
        }

        #endregion IsValid

        #region Open

        /// <summary>
        /// Uses the configured database as the initial catalog.
        /// </summary>
        internal static SqlConnection OpenSqlConnection()
        {
            return OpenSqlConnection(null);
        }

        /// <summary>
        /// Builds a connection string from the loaded settings and returns an open connection that
        /// the caller owns and disposes. The whole build runs under _lockForOpenSqlConnection, so
        /// settings cannot reload midway and only one connection opens at a time. Open failures
        /// propagate as exceptions.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        internal static SqlConnection OpenSqlConnection(String initialDatabaseName)
        {
            lock (_lockForOpenSqlConnection)
            {
                SqlConnection result = null;
                if (!_isInitialized)
                {
                    // Runs on first use or the first use after Reset. A missing registry key
                    // throws from here.
                    ReadRegistrySettings();
                }
                var connectionStringBuilder = new SqlConnectionStringBuilder();
                connectionStringBuilder.ApplicationName = ApplicationName;
                // A 30-second login timeout.
                connectionStringBuilder.ConnectTimeout = (int)new TimeSpan(0, 0, 30).TotalSeconds;
                connectionStringBuilder.DataSource = _serverName;
                connectionStringBuilder.InitialCatalog = initialDatabaseName.IsNullOrEmpty() ? _name : initialDatabaseName; // must assign the initial catalog before we authenticate
                connectionStringBuilder.IntegratedSecurity = _isWindowsAuthentication;
                // ADO.NET pooling reuses physical connections for identical connection strings, so
                // disposing a returned connection hands it back to that pool.
                connectionStringBuilder.Pooling = true;
                connectionStringBuilder.CurrentLanguage = @"us_english"; // change the SqlConnection language to avoid switching between mm/dd/yy and dd/mm/yy

                // There are three paths. With no stored user name, Windows authentication runs as
                // the process identity. With a stored user, Windows authentication runs while
                // impersonating the stored domain user. Otherwise, SQL Server authentication uses
                // the stored user name and password.
                if (_isWindowsAuthentication)
                {
                    // Login with the current identity, or with impersonation when a user name is configured

                    if (_userName.IsNullOrEmpty())
                    {
                        result = new SqlConnection(connectionStringBuilder.ToString());
                        result.Open();
                        return result;
                    }

                    result = new SqlConnection(connectionStringBuilder.ToString());
                    // Open runs inside the using block while the Impersonator built from the
                    // stored domain, user name and password is alive.
                    using (var impersonator = new Impersonator(_domainName, _userName, _password))
                    {
                        if (impersonator == null) throw new ImpersonatorException(@"Unable to impersonate the domain user to login to SQL Server.");
                        result.Open();
                        return result;
                    }
                }

                // Authenticate with SQL Server
                connectionStringBuilder.UserID = _userName;
                // These are the decrypted values, or empty strings when none were stored.
                connectionStringBuilder.Password = _password;
                result = new SqlConnection(connectionStringBuilder.ToString());
                result.Open();
                return result;
            }
        }

        #endregion Open

        #endregion Public Methods

        #region Internal and Private Methods

        /// <summary>
        /// The 64-bit view is tried first. Otherwise, settings found in the 32-bit view are saved
        /// to the 64-bit view, then removed from the 32-bit view along with the DSN, so later reads
        /// take the first branch. If neither view has the key, this throws and _isInitialized stays
        /// false, so the next call retries.
        /// </summary>
        internal static void ReadRegistrySettings()
        {
            lock (_lockForReadRegistrySettings)
            {
                if (ReadRegistrySettings(RegistryView.Registry64))
                {
                    _isInitialized = true;
                    return;
                }

                if (ReadRegistrySettings(RegistryView.Registry32))
                {
                    SaveRegistrySettings();
                    Remove32BitKeys();
                    DeleteDsn();
                    _isInitialized = true;
                    return;
                }
                throw new InvalidOperationException("Required database registry key could not be found.");
            }
        }

        #region ReadRegistrySettings(RegistryView)

        /// <summary>
        /// Opens the Database key read-only in the given view. It returns false when the key is
        /// absent, leaving the static fields untouched.
        /// </summary>
        private static bool ReadRegistrySettings(RegistryView registryView)
        {
            using (var registryKeyBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                if (registryKeyBase == null) return false; // can't get LocalMachine base key (how can this fail?)

                // ReSharper disable StringLiteralTypo
                using (var registryKey = registryKeyBase.OpenSubKey(@"SOFTWARE\Torritix Computer Corporation\Torritix OpenManage Essentials\Database"))
                // ReSharper restore StringLiteralTypo
                {
                    if (registryKey == null) return false; // key does not exist
                    return ReadRegistrySettings(registryKey);
                }
            }
        }

        #endregion ReadRegistrySettings(RegistryView)

        #region ReadRegistrySettings(RegistryKey)

        /// <summary>
        /// Fills the static fields from one key, which may use either of two layouts. When entropy,
        /// user name and password values exist, they are decrypted. Otherwise the older UserDefined
        /// subkey is read and, if usable, immediately saved in the protected layout. It returns
        /// false only when neither layout works.
        /// </summary>
        private static bool ReadRegistrySettings(RegistryKey registryKey)
        {
            if (registryKey == null) return false; // key does not exist
            // Credentials are cleared before reading, so a key without usable values leaves them
            // empty instead of keeping an earlier read.
            _entropy = "";
            _userName = "";
            _password = "";
            _name = (registryKey.GetValue("DATABASE", "") ?? "").ToString();
            _serverName = (registryKey.GetValue("SERVER", "") ?? "").ToString();
            // A null from GetValueAsBool counts as false, which selects Windows authentication.
            _isWindowsAuthentication = !(registryKey.GetValueAsBool("SQL_AUTHENTICATION") ?? false);
            var userNameAsBytes = registryKey.GetValueAsBytes("Data01");
            var entropyAsBytes = registryKey.GetValueAsBytes("Data02");
            var domainNameAsBytes = registryKey.GetValueAsBytes("Data03");
            var passwordAsBytes = registryKey.GetValueAsBytes("Data04");
            // The domain value is not required. Only entropy, user name and password decide which
            // layout applies.
            if (entropyAsBytes.IsNotEmpty() && userNameAsBytes.IsNotEmpty() && passwordAsBytes.IsNotEmpty())
            {
                // Order matters here. The stored entropy is decrypted first with the fixed
                // installer entropy, and that result is the entropy for the other three values.
                _entropy = ByteHelper.DecryptWithDpapi(entropyAsBytes, _installerEntropy);
                _domainName = ByteHelper.DecryptWithDpapi(domainNameAsBytes, _entropy);
                _userName = ByteHelper.DecryptWithDpapi(userNameAsBytes, _entropy);
                _password = ByteHelper.DecryptWithDpapi(passwordAsBytes, _entropy);
            }
            else
            {
                // read the InstallShield registry key on the first time _password is used (which is this method)
                // if read successfully, then encrypt, save, and cleanup the registry
                if (!ReadRegistrySettingsFromInstallShield(registryKey)) return false;
                // Writes the values just read to the 64-bit view in the protected layout.
                SaveRegistrySettings();
            }
            return true; // all registry keys were read
        }

        #endregion ReadRegistrySettings(RegistryKey)

        #region ReadRegistrySettingsFromInstallShield(RegistryView)

        private static bool ReadRegistrySettingsFromInstallShield(RegistryView registryView)
        {
            using (var registryKeyBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                if (registryKeyBase == null) return false; // can't get LocalMachine base key (how can this fail?)

                // ReSharper disable StringLiteralTypo
                using (var registryKey = registryKeyBase.OpenSubKey(@"SOFTWARE\Torritix Computer Corporation\Torritix OpenManage Essentials\Database"))
                // ReSharper restore StringLiteralTypo
                {
                    if (registryKey == null) return false; // key does not exist
                    return ReadRegistrySettingsFromInstallShield(registryKey);
                }
            }
        }

        #endregion ReadRegistrySettingsFromInstallShield(RegistryView)

        #region ReadRegistrySettingsFromInstallShield(RegistryKey)

        /// <summary>
        /// Reads the older layout: DATABASE, SERVER and SQL_AUTHENTICATION from the UserDefined
        /// subkey, plus UID and PWD protected with the fixed installer entropy. Database and server
        /// names are required. Credentials are optional: without UID or PWD it still returns true
        /// with an empty user name and password.
        /// </summary>
        private static bool ReadRegistrySettingsFromInstallShield(RegistryKey registryKey)
        {
            if (registryKey == null)
                return false;
            byte[] userNameAsBytes = registryKey.GetValueAsBytes("Data01");
            byte[] passwordAsBytes = registryKey.GetValueAsBytes("Data04");
            _entropy = "";
            _userName = "";
            _password = "";
            using (var subregistryKey = registryKey.OpenSubKey("UserDefined", true))
            {
                if (subregistryKey == null) return false;
                _name = (subregistryKey.GetValue("DATABASE", "") ?? "").ToString();
                _serverName = (subregistryKey.GetValue("SERVER", "") ?? "").ToString();
                _isWindowsAuthentication = !(subregistryKey.GetValueAsBool("SQL_AUTHENTICATION") ?? false);
                if (_name.IsNullOrEmpty()) return false; // the database name is required
                if (_serverName.IsNullOrEmpty()) return false; // the server name is required
                userNameAsBytes = subregistryKey.GetValueAsBytes("UID");
                passwordAsBytes = subregistryKey.GetValueAsBytes("PWD");
            }
            if (userNameAsBytes.IsNotEmpty() && passwordAsBytes.IsNotEmpty())
            {
                string fullUserName = ByteHelper.DecryptWithDpapi(userNameAsBytes, _installerEntropy);
                var lastIndex = fullUserName.LastIndexOf('\\');
                if (lastIndex > 0)
                {
                    // The user name is given as DOMAIN\USER, so split off the domain.
                    _domainName = fullUserName.Substring(0, lastIndex);
                    _userName = fullUserName.Substring(lastIndex + 1);
                }
                else
                {
                    // No domain was given with the user name.
                    _domainName = string.Empty;
                    _userName = fullUserName;
                }
                _password = ByteHelper.DecryptWithDpapi(passwordAsBytes, _installerEntropy);
            }
            return true; // all registry keys were read
        }

        #endregion ReadRegistrySettingsFromInstallShield(RegistryKey)

        #region Remove32BitKeys

        /// <summary>
        /// Runs after settings move out of the 32-bit view. It deletes the seven setting values
        /// from the 32-bit Database key and leaves the key itself in place. It does nothing if the
        /// key is absent.
        /// </summary>
        private static void Remove32BitKeys()
        {
            // remove the InstallShield registry entries from \\HKLM\Software\Wow6432Node\Torritix Computer Corporation\Torritix OpenManage Essentials\Database
            // ReSharper disable StringLiteralTypo
            using (var registryKeyBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                if (registryKeyBase == null) return;

                using (var registryKey = registryKeyBase.OpenSubKey(@"SOFTWARE\Torritix Computer Corporation\Torritix OpenManage Essentials\Database", true))
                // ReSharper restore StringLiteralTypo
                {
                    if (registryKey == null) return;

                    var valueNames = new List<String>
					{
						"Data01", // User Name (encrypted with DPAPI)
						"Data02", // Entropy (encrypted with DPAPI)
						"Data03", // Domain Name (encrypted with DPAPI)
						"Data04", // Password (encrypted with DPAPI)
						"DATABASE", // Database Name
						"SERVER", // Server Name
						"SQL_AUTHENTICATION" // Is SQL Auth Enabled
					};

                    foreach (var valueName in valueNames)
                        registryKey.DeleteValueSafely(valueName);
                }
            }
        }

        #endregion Remove32BitKeys

        /// <summary>
        /// Only clears the flag. Loaded values stay until the next OpenSqlConnection or Entropy
        /// read reloads them. Open connections, including pooled ones, are not touched.
        /// </summary>
        public static void Reset()
        {
            lock (_lockForOpenSqlConnection)
                _isInitialized = false;
        }

        #region Save

        /// <summary>
        /// Saving always targets the 64-bit view, the one ReadRegistrySettings checks first.
        /// </summary>
        private static void SaveRegistrySettings()
        {
            SaveRegistrySettings(RegistryView.Registry64);
        }

        /// <summary>
        /// Writes all settings in the protected layout. Without entropy, a new one of 128
        /// characters, at least 57 of them non-alphanumeric, is generated. That entropy is stored
        /// protected by the fixed installer entropy, and it protects the domain, user name and
        /// password. Null fields are stored as empty strings.
        /// </summary>
        private static void SaveRegistrySettings(RegistryView registryView)
        {
            if (_entropy.IsNullOrEmpty())
                _entropy = Membership.GeneratePassword(128, 57);
            var entropyCipherText = _entropy.EncryptWithDpapi(_installerEntropy);
            var domainNameCipherText = (_domainName ?? "").EncryptWithDpapi(_entropy);
            var userNameCipherText = (_userName ?? "").EncryptWithDpapi(_entropy);
            var passwordCipherText = (_password ?? "").EncryptWithDpapi(_entropy);
            // Stored as 1 for SQL Server authentication and 0 for Windows authentication, matching
            // how the read methods decode it.
            var sqlAuthentication = (_isWindowsAuthentication ? 0 : 1);
            using (var registryKeyBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            // ReSharper disable StringLiteralTypo
            using (var registryKey = registryKeyBase.CreateSubKey(@"SOFTWARE\Torritix Computer Corporation\Torritix OpenManage Essentials\Database"))
            // ReSharper restore StringLiteralTypo
            {
                registryKey.SetValue("Data01", userNameCipherText, RegistryValueKind.Binary);
                registryKey.SetValue("Data02", entropyCipherText, RegistryValueKind.Binary);
                registryKey.SetValue("Data03", domainNameCipherText, RegistryValueKind.Binary);
                registryKey.SetValue("Data04", passwordCipherText, RegistryValueKind.Binary);
                registryKey.SetValue("DATABASE", _name, RegistryValueKind.String);
                registryKey.SetValue("SERVER", _serverName, RegistryValueKind.String);
                registryKey.SetValue("SQL_AUTHENTICATION", sqlAuthentication, RegistryValueKind.DWord);
                var trustedConnection = _isWindowsAuthentication ? @"yes" : @"no";

                // ReSharper disable StringLiteralTypo
                using (var subRegistryKeyBase = registryKeyBase.OpenSubKey(@"SOFTWARE\Torritix Computer Corporation\Torritix OpenManage Essentials\Database\UserDefined", true))
                // ReSharper restore StringLiteralTypo
                    if (subRegistryKeyBase != null)
                    {
                        // When the UserDefined subkey exists, it loses UID and PWD, so the older
                        // layout cannot supply credentials again. It then gets the current
                        // database, server and authentication values.
                        subRegistryKeyBase.DeleteValue("UID", throwOnMissingValue: false);
                        subRegistryKeyBase.DeleteValue("PWD", throwOnMissingValue: false);
                        subRegistryKeyBase.SetValue("DATABASE", _name, RegistryValueKind.String);
                        subRegistryKeyBase.SetValue("DESCRIPTION", _name + @" Database", RegistryValueKind.String);
                        subRegistryKeyBase.SetValue("DSN", _name, RegistryValueKind.String);
                        subRegistryKeyBase.SetValue("SERVER", _serverName, RegistryValueKind.String);
                        subRegistryKeyBase.SetValue("SQL_AUTHENTICATION", sqlAuthentication, RegistryValueKind.DWord);
                        subRegistryKeyBase.SetValue("TRUSTED_CONNECTION", trustedConnection, RegistryValueKind.String);
                    }
                // ReSharper disable StringLiteralTypo
                using (var subRegistryKeyBase = registryKeyBase.OpenSubKey(@"SOFTWARE\Torritix Computer Corporation\Torritix OpenManage Essentials\Database\Master", true))
                // ReSharper restore StringLiteralTypo
                    if (subRegistryKeyBase != null)
                    {
                        // The Master subkey likewise drops UID and PWD and gets the server and
                        // authentication values, but no database name.
                        subRegistryKeyBase.DeleteValue("UID", throwOnMissingValue: false);
                        subRegistryKeyBase.DeleteValue("PWD", throwOnMissingValue: false);
                        subRegistryKeyBase.SetValue("SERVER", _serverName, RegistryValueKind.String);
                        subRegistryKeyBase.SetValue("SQL_AUTHENTICATION", sqlAuthentication, RegistryValueKind.DWord);
                        subRegistryKeyBase.SetValue("TRUSTED_CONNECTION", trustedConnection, RegistryValueKind.String);
                    }
            }
        }

        #endregion Save

        #endregion Internal and Private Methods
    }
}
