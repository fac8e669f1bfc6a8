/*
 * Extension methods on SqlConnection that check the caller's server roles and database
 * permissions, list databases and data-file locations, and clear, drop, rename, restore or set a
 * property on a database. Each method runs its own commands on the connection it is given and
 * never opens it, so the caller must pass an open connection. Methods that take a database name
 * first strip square brackets, then resolve the name against GetDatabaseNames, so SQL text is
 * built from a name the server reported. An unresolved name makes them return false, or return
 * without acting. RestoreDatabase calls DropDatabase and GetDefaultDataFolder before restoring.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
namespace Helpers.Extensions
{
	/// <summary>A static class that provides helper methods for the class <see cref="SqlConnection"/>.</summary>
	public static class SqlConnectionHelper
	{
		#region Public Methods

		/// <summary>Tests to see if the currently logged in user has the sysadmin SQL server role.</summary>
		/// <param name="sqlConnection">(Required) The <see cref="SqlConnection"/> object to use to check security.</param>
		/// <param name="commandTimeout">The number of seconds to allow the command to execute.</param>
		public static bool IsSysAdmin(this SqlConnection sqlConnection, TimeSpan commandTimeout)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection");

			using (var command = sqlConnection.CreateCommand())
			{
				// The cast truncates TotalSeconds, so 90.7 seconds becomes 90, and anything under
				// one second becomes 0, which SqlCommand treats as no time limit.
				command.CommandTimeout = (int)commandTimeout.TotalSeconds;
				command.CommandText = "SELECT IS_SRVROLEMEMBER('sysadmin');";
				var result = command.ExecuteScalar();
				// ExecuteScalar returns the first column of the first row; the role check yields 1
				// for a member and 0 for a non-member, which Convert.ToBoolean maps to true and
				// false.
				return Convert.ToBoolean(result, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>Tests to see if the currently logged in user has the dbcreator SQL server role and also tests
		/// to see if the currently logged in user has IsDbOwner permissions on this exact <paramref name="databaseName"/>.</summary>
		/// <param name="sqlConnection">(Required) The <see cref="SqlConnection"/> object to use to check security.</param>
		/// <param name="databaseName">(Required) The name of the database to test ownership permissions on.</param>
		/// <param name="commandTimeout">The number of seconds to allow the command to execute.</param>
		public static bool IsDBCreatorOrOwner(this SqlConnection sqlConnection, String databaseName, TimeSpan commandTimeout)
		{
			if (sqlConnection == null) throw new ArgumentNullException("sqlConnection");
			if (StringHelper.IsNullOrEmpty(databaseName)) throw new ArgumentNullOrEmptyException("databaseName");

			using (var command = sqlConnection.CreateCommand())
			{
				command.CommandTimeout = (int)commandTimeout.TotalSeconds;
				// The result is 1 in two cases: the caller holds dbcreator and no database of that
				// name exists yet, so it could be created; or the caller has CONTROL on the named
				// database. For example, a dbcreator asking about an existing database it has no
				// CONTROL on gets 0.
				command.CommandText = @"select case when (((IS_SRVROLEMEMBER('dbcreator') = 1) AND (NOT EXISTS (SELECT name FROM sys.databases WHERE name = @databaseName))) OR(HAS_PERMS_BY_NAME(@databaseName, 'DATABASE', 'CONTROL') = 1)) then 1 else 0 end as IsDBCreatorOrOwner";
				// The name travels as a parameter, so it needs no bracket stripping or lookup
				// here.
				command.Parameters.AddWithValue("@databaseName", databaseName);
				var result = command.ExecuteScalar();
				return Convert.ToBoolean(result, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>Tests to see if the currently logged in user has IsDbOwner permissions on this exact <paramref name="databaseName"/>.</summary>
		/// <param name="sqlConnection">(Required) The <see cref="SqlConnection"/> object to use to check security.</param>
		/// <param name="databaseName">(Required) The name of the database to test ownership permissions on.</param>
		/// <param name="commandTimeout">The number of seconds to allow the command to execute.</param>
		public static bool IsDBOwner(this SqlConnection sqlConnection, String databaseName, TimeSpan commandTimeout)
		{
			if (sqlConnection == null) throw new ArgumentNullException("sqlConnection");
			if (StringHelper.IsNullOrEmpty(databaseName)) throw new ArgumentNullOrEmptyException("databaseName");

			using (var command = sqlConnection.CreateCommand())
			{
				command.CommandTimeout = (int)commandTimeout.TotalSeconds;
				// Unlike IsDBCreatorOrOwner, the database must already exist and the caller must
				// hold CONTROL on it; a missing database gives 0 whatever the caller's roles.
				command.CommandText = @"select case when ((EXISTS (SELECT name FROM sys.databases WHERE name = @databaseName)) AND (HAS_PERMS_BY_NAME(@databaseName, 'DATABASE', 'CONTROL') = 1)) then 1 else 0 end as IsDbCreatorOrOwner";
				command.Parameters.AddWithValue("@databaseName", databaseName);
				var result = command.ExecuteScalar();
				return Convert.ToBoolean(result, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>Verifies that the given <param name="sqlConnection"></param> is opened and ready to be used.</summary>
		/// <param name="sqlConnection">(Required) The connection that will be verified for opened status.</param>
		public static void Verify(this SqlConnection sqlConnection, TimeSpan commandTimeout)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection");

			using (var command = sqlConnection.CreateCommand())
			{
				command.CommandTimeout = (int)commandTimeout.TotalSeconds;
				command.CommandText = "select count(*) from sys.databases";
				// The count is discarded; success means the connection reached the server, and a
				// closed connection or a failing server surfaces as an exception from
				// ExecuteNonQuery.
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Drops the objects inside a database but keeps the database itself; returns false when
		/// the name does not resolve to an existing database, and true after every drop script has
		/// run.
		/// </summary>
		[SuppressMessage(
			"Microsoft.Security",
			"CA2100:Review SQL queries for security vulnerabilities",
			Justification = "SQL Server is searched to find the given database name before it is used which prevents TSQL injection.")]
		public static Boolean ClearDatabase(this SqlConnection sqlConnection, String databaseName, TimeSpan timeout)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection", "The argument passed into this method must not be null.");

			if (String.IsNullOrEmpty(databaseName))
				throw new ArgumentNullOrEmptyException("databaseName");

			// Strips brackets: for "[Sales]" the '[' is at 0, so the first cut gives "Sales]" and
			// the second gives "Sales"; a ']' at position 0 is left in place because the test is
			// index > 0.
			var index = databaseName.IndexOf('[');
			if (index >= 0)
				databaseName = databaseName.Substring(index + 1);
			index = databaseName.IndexOf(']');
			if (index > 0)
				databaseName = databaseName.Substring(0, index);
			// The lookup compares ordinally, ignoring case, and its result replaces the caller's
			// text, so later SQL uses the server's spelling; the check below treats a null or
			// empty result as not found.
			databaseName = GetDatabaseNames(sqlConnection).Find(databaseName, StringComparison.OrdinalIgnoreCase);

			if (databaseName.IsNullOrEmpty())
				return false;

			using (var sqlCommand = sqlConnection.CreateCommand())
			{
				// One command object is reused for all ten scripts, and the timeout applies to
				// each script separately, not to the whole sequence.
				sqlCommand.CommandTimeout = (int)timeout.TotalSeconds;

				// drop views
				sqlCommand.CommandText = SqlScripts.DropViews.Replace("$(DatabaseName)", databaseName);
				sqlCommand.ExecuteNonQuery();

				// drop stored procedures
				sqlCommand.CommandText = SqlScripts.DropStoredProcedures.Replace("$(DatabaseName)", databaseName);
				sqlCommand.ExecuteNonQuery();

				// drop triggers
				sqlCommand.CommandText = SqlScripts.DropTriggers.Replace("$(DatabaseName)", databaseName);
				sqlCommand.ExecuteNonQuery();

				// drop foreign keys
				sqlCommand.CommandText = SqlScripts.DropForeignKeys.Replace("$(DatabaseName)", databaseName);
				// Foreign keys go before unique constraints and primary keys because SQL Server
				// refuses to drop a key that a foreign key still references.
				sqlCommand.ExecuteNonQuery();

				// drop unique constraints
				sqlCommand.CommandText = SqlScripts.DropUniqueConstraints.Replace("$(DatabaseName)", databaseName);
				sqlCommand.ExecuteNonQuery();

				// drop primary keys
				sqlCommand.CommandText = SqlScripts.DropPrimaryKeys.Replace("$(DatabaseName)", databaseName);
				sqlCommand.ExecuteNonQuery();

				// drop default value constraint
				sqlCommand.CommandText = SqlScripts.DropDefaultValues.Replace("$(DatabaseName)", databaseName);
				sqlCommand.ExecuteNonQuery();

				// drop indexes
				sqlCommand.CommandText = SqlScripts.DropIndexes.Replace("$(DatabaseName)", databaseName);
				sqlCommand.ExecuteNonQuery();

				// drop tables
				sqlCommand.CommandText = SqlScripts.DropTables.Replace("$(DatabaseName)", databaseName);
				// Tables are dropped only after their constraints and indexes. Schemas come last
				// because a schema that still owns objects cannot be dropped.
				sqlCommand.ExecuteNonQuery();

				// drop schemas
				sqlCommand.CommandText = SqlScripts.DropSchemas.Replace("$(DatabaseName)", databaseName);
				sqlCommand.ExecuteNonQuery();
			}
			// Reaching this line means no script threw; an exception in any step stops the
			// sequence and propagates, and the drops already done stay in effect.
			return true;
		}

		/// <summary>drop database with connection killing and multiple attempts</summary>
		[SuppressMessage(
			"Microsoft.Security",
			"CA2100:Review SQL queries for security vulnerabilities",
			Justification = "SQL Server is searched to find the given database name before it is used which prevents TSQL injection.")]
		[SuppressMessage(
			"Microsoft.Design",
			"CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Only the 'DROP DATABASE' statement must be checked for errors, the other two TSQL commands are not required for the method to work.")]
		public static Boolean DropDatabase(this SqlConnection sqlConnection, String databaseName)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection", "The argument passed into this method must not be null.");

			if (String.IsNullOrEmpty(databaseName))
				throw new ArgumentNullOrEmptyException("databaseName");

			var index = databaseName.IndexOf('[');
			if (index >= 0)
				databaseName = databaseName.Substring(index + 1);
			index = databaseName.IndexOf(']');
			if (index > 0)
				databaseName = databaseName.Substring(0, index);
			databaseName = GetDatabaseNames(sqlConnection).Find(databaseName, StringComparison.OrdinalIgnoreCase);

			if (databaseName.IsNullOrEmpty())
				return false;
			// The resolved name is wrapped in brackets here, so the scripts receive it ready for
			// use as an identifier, such as "[Sales]".
			databaseName = '[' + databaseName + ']';

			using (var sqlCommand = sqlConnection.CreateCommand())
			{
				// A fixed timeout of 180 seconds applies to each statement in every pass.
				sqlCommand.CommandTimeout = (int)new TimeSpan(0, 3, 0).TotalSeconds;
				var retryCount = 0;
				// Each pass kills other connections, clears backup history and then tries the
				// drop. Errors from the first two steps are swallowed; only a failed drop leads to
				// another pass.
				while (true)
				{
					// retry on exception
					try
					{
						// kill db connections
						sqlCommand.CommandText = SqlScripts.KillOtherDatabaseConnections.Replace(SqlScripts.DatabaseNameKey, databaseName);
						sqlCommand.ExecuteNonQuery();
					}
					catch (Exception) { }

					try
					{
						// The name without its brackets, such as "Sales", is the history key, and
						// single quotes are doubled so they fit inside the N'' literal.
						sqlCommand.CommandText = "EXEC msdb.dbo.sp_delete_database_backuphistory @database_name = N'" + databaseName.Substring(1, databaseName.Length - 2).Replace("'", "''") + "' ";
						sqlCommand.ExecuteNonQuery();
					}
					catch (Exception) { }

					try
					{
						sqlCommand.CommandText = SqlScripts.DropDatabase.Replace(SqlScripts.DatabaseNameKey, databaseName);
						sqlCommand.ExecuteNonQuery();
						return true;
					}
					catch
					{
						// retryCount is 0 on the first pass, so the drop is tried 21 times in all:
						// failures with counts 0 to 19 loop again, and the failure at 20 rethrows
						// the last exception with its stack intact. Passes follow one another with
						// no delay.
						if (retryCount >= 20)
							throw;
					}

					retryCount++;
				}
			}
		}

		/// <summary>
		/// Sets a database-level extended property through a script; returns false without acting
		/// when the name does not resolve, and true after the script runs.
		/// </summary>
		[SuppressMessage(
			"Microsoft.Security",
			"CA2100:Review SQL queries for security vulnerabilities",
			Justification = "SQL Server is searched to find the given database name before it is used which prevents TSQL injection.")]
		public static Boolean AddOrUpdateDatabaseProperty(this SqlConnection sqlConnection, String databaseName, String propertyName, String value)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection", "The argument passed into this method must not be null.");

			if (String.IsNullOrEmpty(databaseName))
				throw new ArgumentNullOrEmptyException("databaseName");

			var index = databaseName.IndexOf('[');
			if (index >= 0)
				databaseName = databaseName.Substring(index + 1);
			index = databaseName.IndexOf(']');
			if (index > 0)
				databaseName = databaseName.Substring(0, index);
			databaseName = GetDatabaseNames(sqlConnection).Find(databaseName, StringComparison.OrdinalIgnoreCase);

			if (databaseName.IsNullOrEmpty())
				return false;

			using (var sqlCommand = sqlConnection.CreateCommand())
			{
				sqlCommand.CommandTimeout = (int)new TimeSpan(0, 3, 0).TotalSeconds;
				// Only the database name goes into the script text; the property name and value
				// are passed as parameters under the keys SqlScripts defines.
				sqlCommand.CommandText = SqlScripts.DatabaseExtendedProperty_AddOrUpdate.Replace(SqlScripts.DatabaseNameKey, databaseName);
				sqlCommand.Parameters.AddWithValue(SqlScripts.ExtendedPropertyNameKey, propertyName);
				sqlCommand.Parameters.AddWithValue(SqlScripts.ExtendedPropertyValueKey, value);
				sqlCommand.ExecuteNonQuery();
			}
			return true;
		}

		/// <summary>
		/// Returns every name the query reads from sys.databases, in the order the server sends
		/// them; the list may be empty but is never null.
		/// </summary>
		public static IList<String> GetDatabaseNames(this SqlConnection sqlConnection)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection", "The argument passed into this method must not be null.");

			using (var sqlCommand = new SqlCommand("select name from sys.databases", sqlConnection))
			{
				sqlCommand.CommandTimeout = (int)new TimeSpan(0, 2, 0).TotalSeconds;
				// SingleResult tells the provider to expect one result set; each row's first
				// column is read as a string.
				using (var sqlDataReader = sqlCommand.ExecuteReader(CommandBehavior.SingleResult))
				{
					var result = new List<String>();
					while (sqlDataReader.Read())
						result.Add(sqlDataReader.GetString(0));
					return result;
				}
			}
		}

		/// <summary>
		/// Derives the folder from master's own data file (type 0 is a data file, type 1 a log
		/// file), so the path is as the server sees it, not the local machine.
		/// </summary>
		public static String GetDefaultDataFolder(this SqlConnection sqlConnection)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection", "The argument passed into this method must not be null.");

			String result = null;
			using (var sqlCommand = new SqlCommand("select physical_name from master.sys.database_files where type = 0;", sqlConnection))
			{
				sqlCommand.CommandTimeout = (int)new TimeSpan(0, 3, 0).TotalSeconds;
				// With no row, the null scalar becomes an empty string, so ToString and Trim do
				// not throw.
				result = (sqlCommand.ExecuteScalar() ?? String.Empty).ToString().Trim();
				// Keeps everything up to and including the last backslash: "C:\Data\master.mdf"
				// gives "C:\Data\". An empty value, or one with no backslash, gives "" because
				// LastIndexOf returns -1 and the length becomes 0.
				result = result.Substring(0, result.LastIndexOf('\\') + 1);
			}

			return result;
		}

		public static String GetDefaultLogFolder(this SqlConnection sqlConnection)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection", "The argument passed into this method must not be null.");

			String result = null;
			// Same derivation as GetDefaultDataFolder, but from master's log file, type 1.
			using (var sqlCommand = new SqlCommand("select physical_name from master.sys.database_files where type = 1;", sqlConnection))
			{
				sqlCommand.CommandTimeout = (int)new TimeSpan(0, 3, 0).TotalSeconds;
				result = (sqlCommand.ExecuteScalar() ?? String.Empty).ToString().Trim();
				result = result.Substring(0, result.LastIndexOf('\\') + 1);
			}

			return result;
		}

		[SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
		public static IList<String> GetDataFileNames(this SqlConnection sqlConnection, System.IO.FileSystemInfo serverDirectoryInfo)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection", "The argument passed into this method must not be null.");
			if (serverDirectoryInfo == null)
				throw new ArgumentNullException("serverDirectoryInfo", "The argument passed into this method must not be null.");

			// Appending a backslash makes GetDirectoryName return the folder itself rather than
			// its parent, so "D:\Data" becomes "D:\Data\*.?DF". The pattern matches three-letter
			// extensions ending in DF, such as MDF, NDF and LDF.
			var dataFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(serverDirectoryInfo.FullName + @"\"), @"*.?DF");

			var result = new List<String>();
			// The listing runs through xp_cmdshell on the server machine, so the folder is
			// resolved there. dir /B prints one bare name per row, and single quotes are doubled
			// to fit inside the N'' literal.
			using (var sqlCommand = new SqlCommand("exec master..xp_cmdshell N'dir /B \"" + dataFilePath.Replace("'", "''") + "\"';", sqlConnection))
			{
				sqlCommand.CommandTimeout = (int)new TimeSpan(0, 3, 0).TotalSeconds;
				using (var sqlDataReader = sqlCommand.ExecuteReader())
				{
					while (sqlDataReader.Read())
					{
						var nextValue = sqlDataReader.GetValue(0);
						// xp_cmdshell returns NULL for empty output lines, such as the trailing
						// one, and these rows are skipped.
						if (nextValue == null || nextValue == DBNull.Value)
							continue;
						var value = nextValue.ToString();
						// When nothing matches, dir prints a not-found message instead of names;
						// skipping that row makes an empty folder give an empty list.
						if (value.IndexOf("File Not Found", StringComparison.OrdinalIgnoreCase) >= 0)
							continue;
						result.Add(value);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Renames a database; returns without acting when the current name does not resolve on the
		/// server.
		/// </summary>
		[SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities", Justification = "SQL Server is searched to find the given database name before it is used which prevents TSQL injection.")]
		public static void RenameDatabase(this SqlConnection sqlConnection, string databaseName, string newDatabaseName)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection", "The argument passed into this method must not be null.");

			if (String.IsNullOrEmpty(databaseName))
				throw new ArgumentNullOrEmptyException("databaseName");

			if (String.IsNullOrEmpty(newDatabaseName))
				throw new ArgumentNullOrEmptyException("newDatabaseName");

			var index = databaseName.IndexOf('[');
			if (index >= 0)
				databaseName = databaseName.Substring(index + 1);
			index = databaseName.IndexOf(']');
			if (index > 0)
				databaseName = databaseName.Substring(0, index);
			databaseName = GetDatabaseNames(sqlConnection).Find(databaseName, StringComparison.OrdinalIgnoreCase);

			if (databaseName.IsNullOrEmpty())
				return;
			// Any ']' is doubled inside the brackets, as T-SQL identifier quoting requires.
			databaseName = '[' + databaseName.Replace("]", "]]") + ']';

			index = newDatabaseName.IndexOf('[');
			if (index >= 0)
				newDatabaseName = newDatabaseName.Substring(index + 1);

			index = newDatabaseName.IndexOf(']');
			if (index > 0)
				newDatabaseName = newDatabaseName.Substring(0, index);
			// The new name gets the same stripping and quoting, so "[Sales2]" and "Sales2" both
			// give "[Sales2]"; it is not looked up, because it need not exist yet.
			newDatabaseName = '[' + newDatabaseName.Replace("]", "]]") + ']';

			// Example: old "sales", resolved to "Sales", and new "Sales2" give ALTER DATABASE
			// [Sales] MODIFY NAME = [Sales2].
			using (var sqlCommand = new SqlCommand("ALTER DATABASE "+ databaseName + " MODIFY NAME = " + newDatabaseName, sqlConnection))
			{
				sqlCommand.CommandTimeout = (int)new TimeSpan(0, 3, 0).TotalSeconds;
				sqlCommand.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Restores a backup under a new name, replacing any database of that name; returns without
		/// acting when the old name does not resolve on the server.
		/// </summary>
		public static void RestoreDatabase(this SqlConnection sqlConnection, String backupFilePath, String oldDatabaseName, String newDatabaseName)
		{
			if (sqlConnection == null)
				throw new ArgumentNullException("sqlConnection", "The argument passed into this method must not be null.");

			if (String.IsNullOrEmpty(backupFilePath))
				throw new ArgumentNullOrEmptyException("backupFilePath");

			if (String.IsNullOrEmpty(oldDatabaseName))
				throw new ArgumentNullOrEmptyException("oldDatabaseName");

			if (String.IsNullOrEmpty(newDatabaseName))
				throw new ArgumentNullOrEmptyException("newDatabaseName");

			var index = oldDatabaseName.IndexOf('[');
			if (index >= 0)
				oldDatabaseName = oldDatabaseName.Substring(index + 1);
			index = oldDatabaseName.IndexOf(']');
			if (index > 0)
				oldDatabaseName = oldDatabaseName.Substring(0, index);
			oldDatabaseName = GetDatabaseNames(sqlConnection).Find(oldDatabaseName, StringComparison.OrdinalIgnoreCase);

			if (oldDatabaseName.IsNullOrEmpty())
				return;

			index = newDatabaseName.IndexOf('[');
			if (index >= 0)
				newDatabaseName = newDatabaseName.Substring(index + 1);
			index = newDatabaseName.IndexOf(']');
			if (index > 0)
				newDatabaseName = newDatabaseName.Substring(0, index);

			// Any database under the new name is dropped first. A false result, meaning none
			// existed, is ignored; a drop that fails 21 times throws.
			DropDatabase(sqlConnection, newDatabaseName);

			// MOVE takes logical file names, which the code assumes are the old database name and
			// that name plus "_Log". FILE = 1 picks the first backup set, REPLACE allows
			// overwriting, and STATS = 10 reports progress every ten percent.
			var restoreDbCommand =
				"RESTORE DATABASE @newDatabaseName "
				+ "FROM  DISK = @backupFilePath WITH  FILE = 1, "
				+ " MOVE @oldDataFileName TO @pathToNewDataFile,  MOVE @oldLogFileName TO @pathToNewLogFile, "
				+ " NOUNLOAD,  REPLACE,  STATS = 10";

			// Both the data file and the log file go to the server's default data folder: for old
			// "Sales", new "SalesCopy" and folder "C:\Data\", the files are
			// "C:\Data\SalesCopy.MDF" and "C:\Data\SalesCopy_Log.LDF".
			var defaultDataFolder = GetDefaultDataFolder(sqlConnection);
			using (var sqlCommand = new SqlCommand(restoreDbCommand, sqlConnection))
			{
				sqlCommand.CommandTimeout = (int)new TimeSpan(0, 3, 0).TotalSeconds;
				// The database name is passed as a parameter here, so it is not bracketed.
				sqlCommand.Parameters.AddWithValue("@newDatabaseName", newDatabaseName);
				sqlCommand.Parameters.AddWithValue("@backupFilePath", backupFilePath);
				sqlCommand.Parameters.AddWithValue("@oldDataFileName", oldDatabaseName);
				sqlCommand.Parameters.AddWithValue("@pathToNewDataFile", defaultDataFolder + newDatabaseName + ".MDF");
				sqlCommand.Parameters.AddWithValue("@oldLogFileName", oldDatabaseName + "_Log");
				sqlCommand.Parameters.AddWithValue("@pathToNewLogFile", defaultDataFolder + newDatabaseName + "_Log.LDF");
				sqlCommand.ExecuteNonQuery();
			}
		}

		#endregion
	}
}
