/*
 * Reads SQL Server installation details from the local machine's registry: the default data and
 * log folders, and a sorted list of installed instances. Lookups try the 64-bit registry view
 * first and fall back to the 32-bit one. A folder value counts only when the directory exists on
 * this machine. The unique-path methods build on DefaultDataFolder and DefaultLogFolder and probe
 * the local file system for a file name not yet taken.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
namespace Helpers.Extensions
{
	/// <summary>A class that retrieves Information about SQL Server (32 or 64 bit, default data location, etc.)</summary>
	public static class SqlServerHelper
	{
		#region Public Properties

		/// <summary>Gets the default data folder path.</summary>
		public static String DefaultDataFolder
		{
			get
			{
				String result = null;
				// The 32-bit view is consulted only when the 64-bit view yields no existing
				// folder.
				result = GetDefaultDataFolder(RegistryView.Registry64);
				if (result.IsNullOrEmpty())
					result = GetDefaultDataFolder(RegistryView.Registry32);
				return result;
			}
		}

		/// <summary>Gets the default Log folder path.</summary>
		public static String DefaultLogFolder
		{
			get
			{
				String result = null;
				result = GetDefaultLogFolder(RegistryView.Registry64);
				if (result.IsNullOrEmpty())
					result = GetDefaultLogFolder(RegistryView.Registry32);
				return result;
			}
		}

		/// <summary>Provides information about the local SQL Servers that are currently installed.</summary>
		public static IList<SqlServerInfo> LocalServerInfos
		{
			get
			{
				return GetLocalServerInfos();
			}
		}

		#endregion

		#region Private & Protected Methods

		private static String GetDefaultDataFolder(RegistryView registryView)
		{
			String result = null;

			using (var localKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, registryView))
			{
				// Three values are tried in order: DefaultData, then SQLDataRoot, then DefaultLog.
				// Each counts only if it is non-empty and the directory exists, and null comes
				// back when none does.
				result = localKey.GetValueAsText("Software\\Microsoft\\MSSQLServer\\MSSQLServer", "DefaultData");
				if (result.IsNotNullOrEmpty() && Directory.Exists(result))
					return result;

				result = localKey.GetValueAsText("Software\\Microsoft\\MSSQLServer\\Setup", "SQLDataRoot");
				if (result.IsNotNullOrEmpty() && Directory.Exists(result))
					return result;

				result = localKey.GetValueAsText("Software\\Microsoft\\MSSQLServer\\MSSQLServer", "DefaultLog");
				if (result.IsNotNullOrEmpty() && Directory.Exists(result))
					return result;
			}
			return null;
		}

		private static String GetDefaultLogFolder(RegistryView registryView)
		{
			String result = null;

			using (var localKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, registryView))
			{
				// Same order as the data lookup, but with DefaultLog first and DefaultData last.
				result = localKey.GetValueAsText("Software\\Microsoft\\MSSQLServer\\MSSQLServer", "DefaultLog");
				if (result.IsNotNullOrEmpty() && Directory.Exists(result))
					return result;

				result = localKey.GetValueAsText("Software\\Microsoft\\MSSQLServer\\Setup", "SQLDataRoot");
				if (result.IsNotNullOrEmpty() && Directory.Exists(result))
					return result;

				result = localKey.GetValueAsText("Software\\Microsoft\\MSSQLServer\\MSSQLServer", "DefaultData");

				if (result.IsNotNullOrEmpty() && Directory.Exists(result))
					return result;
			}
			return null;
		}

		private static IList<SqlServerInfo> GetLocalServerInfos()
		{
			var serverInfos = new List<SqlServerInfo>();

			// look in '64 bit nodes'
			using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
			{
				// Results from both views go into one list, each flagged by the view it came from,
				// and Sort then orders them by SqlServerInfo's own comparison.
				var localServerInfos = GetLocalServerInfos(baseKey, true);
				if (localServerInfos.IsNotNullOrEmpty())
					serverInfos.AddRange(localServerInfos);
			}

			// look in '32 bit nodes'
			using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
			{
				var localServerInfos = GetLocalServerInfos(baseKey, false);
				if (localServerInfos.IsNotNullOrEmpty())
					serverInfos.AddRange(localServerInfos);
			}
			serverInfos.Sort();
			return serverInfos;
		}

		private static IList<SqlServerInfo> GetLocalServerInfos(RegistryKey baseKey, Boolean is64Bit)
		{
			using (var sqlKey = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false))
			{
				if (sqlKey == null)
					return null;

				// Each value under Instance Names\SQL pairs an instance name with data naming that
				// instance's own key under Microsoft SQL Server. Returning null rather than an
				// empty list lets the caller skip AddRange.
				var instanceNames = sqlKey.GetValueNames().ToListOrNull();
				if (instanceNames.IsNullOrEmpty())
					return null;

				var serverInfos = new List<SqlServerInfo>();
				foreach (var instanceName in instanceNames)
				{
					if (instanceName == null || instanceName.IndexOf("(Default)", StringComparison.OrdinalIgnoreCase) >= 0)
						continue;

					var registryValue = sqlKey.GetValueAsText(instanceName);
					if (registryValue == null)
						continue;

					using (var key = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server\\" + registryValue, false))
					{
						if (key == null)
							continue;

						var serverInfo = SqlServerInfo.Read(key, instanceName, registryValue, is64Bit);
						if (serverInfo == null)
							continue;
						serverInfos.Add(serverInfo);
					}
				}
				if (serverInfos.Count < 1)
					return null;
				return serverInfos;
			}
		}

		#endregion

		#region Public Methods

		public static String GetUniqueDataFilePath(String databaseName)
		{
			var dataPath = DefaultDataFolder;
			var proposedPath = Path.Combine(dataPath, databaseName);
			var proposedFilePath = proposedPath + ".MDF";

			var i = 1;
			// Probes the local file system with suffixes 1, 2 and so on: if Sales.MDF exists, the
			// next try is Sales1.MDF, then Sales2.MDF, until a name is free. A null default folder
			// makes Path.Combine throw.
			while (File.Exists(proposedFilePath))
			{
				proposedFilePath = proposedPath + i.ToString(CultureInfo.InvariantCulture) + ".MDF";
				i++;
			}

			return proposedFilePath;
		}

		public static String GetUniqueLogFilePath(String databaseName)
		{
			var dataPath = DefaultLogFolder;
			var proposedPath = Path.Combine(dataPath, databaseName);
			var proposedFilePath = proposedPath + ".LDF";

			var i = 1;
			while (File.Exists(proposedFilePath))
			{
				// Same numbering as the data file, with the log folder and the .LDF extension.
				proposedFilePath = proposedPath + i.ToString(CultureInfo.InvariantCulture) + ".LDF";
				i++;
			}

			return proposedFilePath;
		}

		#endregion
	}
}
