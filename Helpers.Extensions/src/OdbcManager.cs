namespace Helpers.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Microsoft.Win32;

	/// <summary>
	/// A utility to manage DSNs in the local ODBC registry.
	/// </summary>
	public class OdbcManager
	{
		private const string ODBC_INI_REG_PATH = @"SOFTWARE\ODBC\ODBC.INI\";
		private const string ODBCINST_INI_REG_PATH = @"SOFTWARE\ODBC\ODBCINST.INI\";

		private Microsoft.Win32.RegistryView _registryView;

		/// <summary>
		/// Creates an ODBC manager.
		/// </summary>
		/// <param name="registryView">Whether to work with the 32-bit or 64-bit registry hive.</param>
		public OdbcManager(Microsoft.Win32.RegistryView registryView)
		{
			_registryView = registryView;
		}

		/// <summary>
		/// Configures an ODBC DSN in the local-machine ODBC registry.
		/// </summary>
		/// <param name="dsnName">The name of the DSN to configure.</param>
		/// <param name="description">The description for the DSN.</param>
		/// <param name="server">The server name for the DSN.</param>
		/// <param name="driverName">The name of driver, which must be installed on the machine.</param>
		/// <param name="trustedConnection">Indicates whether this DSN should use a trusted connection.</param>
		/// <param name="database">The database name for the DSN.</param>
		/// <exception cref="OdbcSetupException">Thrown when an operation occurs that could not be completed.</exception>
		public void AddDsn(string dsnName, string description, string server, string driverName, bool? trustedConnection, string database)
		{
			// The view chooses the 32-bit or 64-bit registry; a DSN added in one view is not seen
			// by applications using the other.
			using (RegistryKey localMachineHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _registryView))
			{
				string driverPath = null;

				// The driver key is only read, so a null here means the driver is not installed.
				using (RegistryKey driverBase = localMachineHive.OpenSubKey(ODBCINST_INI_REG_PATH + driverName))
				{
					if (driverBase == null)
					{
						throw new OdbcSetupException(string.Format(CultureInfo.CurrentCulture, "ODBC Registry key for driver '{0}' does not exist", driverName));
					}

					// The driver DLL path is copied into the DSN below, under "Driver".
					driverPath = driverBase.GetValue("Driver").ToString();
				}

				using (RegistryKey odbcDataSourceBase = localMachineHive.CreateSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources"))
				{
					if (odbcDataSourceBase == null)
					{
						throw new OdbcSetupException("ODBC registry key for data sources does not exist");
					}

					// The "ODBC Data Sources" list maps each DSN name to its driver name; FindDsn
					// reads only this list.
					odbcDataSourceBase.SetValue(dsnName, driverName);
				}

				using (RegistryKey dsn = localMachineHive.CreateSubKey(ODBC_INI_REG_PATH + dsnName))
				{
					if (dsn == null)
					{
						throw new OdbcSetupException("ODBC Registry key for DSN was not created");
					}

					dsn.SetValue("Database", database ?? string.Empty);
					dsn.SetValue("Description", description);
					dsn.SetValue("Driver", driverPath);
					// Records the account that ran this call.
					dsn.SetValue("LastUser", System.Environment.UserName);
					dsn.SetValue("Server", server);

					if (database.IsNotNullOrEmpty())
					{
						dsn.SetValue("Database", database);
					}
					else
					{
						dsn.DeleteValueSafely("Database");
					}

					// null removes the value instead of writing "No", so the driver's own default
					// applies.
					if (trustedConnection.HasValue)
					{
						dsn.SetValue("Trusted_Connection", trustedConnection.Value ? "Yes" : "No");
					}
					else
					{
						dsn.DeleteValueSafely("Trusted_Connection");
					}
				}
			}
		}

		/// <summary>
		/// Removes a DSN from the local ODBC registry.
		/// </summary>
		/// <param name="dsnName">The DSN to remove.</param>
		public void DeleteDsn(string dsnName)
		{
			using (RegistryKey localMachineHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _registryView))
			{
				// false: a DSN key that does not exist is not an error.
				localMachineHive.DeleteSubKeyTree(ODBC_INI_REG_PATH + dsnName, false);
				using (RegistryKey odbcDataSourceHive = localMachineHive.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources", true))
				{
					if (odbcDataSourceHive == null)
					{
						return;
					}

					// false: a missing list entry is ignored, so deleting twice is harmless.
					odbcDataSourceHive.DeleteValue(dsnName, false);
				}
			}
		}

		/// <summary>
		/// Finds if a DSN exists.
		/// </summary>
		/// <param name="dsnName">The DSN.</param>
		/// <returns><see langword="true" /> if the <paramref name="dsnName"/> exists; <see langword="false" /> otherwise.</returns>
		/// <exception cref="OdbcSetupException">Thrown when an operation occurs that could not be completed.</exception>
		public bool FindDsn(string dsnName)
		{
			using (RegistryKey localMachineHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _registryView))
			{
				// CreateSubKey also creates the list key if it is missing, so a lookup on a
				// machine with no DSNs returns false instead of throwing.
				RegistryKey odbcDriverObject = localMachineHive.CreateSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources");
				if (odbcDriverObject == null)
				{
					throw new OdbcSetupException("ODBC registry key for data sources does not exist");
				}

				// A DSN counts as existing only by its entry in the list, whether or not its own
				// key exists.
				using (odbcDriverObject)
					return !(odbcDriverObject.GetValue(dsnName) == null);
			}
		}

		/// <summary>
		/// Gets the installed drivers.
		/// </summary>
		/// <returns>A list of drivers.</returns>
		/// <exception cref="OdbcSetupException">Thrown when an operation occurs that could not be completed.</exception>
		public string[] GetInstalledDrivers()
		{
			using (RegistryKey localMachineHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _registryView))
			{
				RegistryKey odbcDriverHive = localMachineHive.CreateSubKey(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers");
				if (odbcDriverHive == null)
				{
					throw new OdbcSetupException("ODBC Registry key for drivers does not exist");
				}

				string[] valueNames = odbcDriverHive.GetValueNames();
				odbcDriverHive.Dispose();

				List<string> validNames = new List<string>();

				foreach (string name in valueNames)
				{
					// Drops a value literally named "(Default)" from the result.
					if (name != "(Default)")
					{
						validNames.Add(name);
					}
				}

				return validNames.ToArray();
			}
		}
	}
}
