namespace Helpers.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Runtime.InteropServices;

	/// <summary>
	/// This class contains helper methods used for <see cref="FileInfo">files</see>.
	/// </summary>
	public static class FileHelper
	{
		/// <summary>
		/// Deletes the target file path.
		/// </summary>
		/// <param name="targetFilePath">The full path to the file to delete.</param>
		/// <returns>
		///   <see langword="true" /> if successful, <see langword="false" /> otherwise.
		/// </returns>
		public static bool Delete(string targetFilePath)
		{
			return Delete(new FileInfo(targetFilePath), FileDeleteOptions.None);
		}

		/// <summary>
		/// Deletes the target file path.
		/// </summary>
		/// <param name="targetFilePath">The full path to the file to delete.</param>
		/// <param name="fileDeleteOptions">The file delete options.</param>
		/// <returns>
		///   <see langword="true" /> if successful, <see langword="false" /> otherwise.
		/// </returns>
		public static bool Delete(string targetFilePath, FileDeleteOptions fileDeleteOptions)
		{
			return Delete(new FileInfo(targetFilePath), fileDeleteOptions);
		}

		/// <summary>
		/// Deletes the specified target file.
		/// </summary>
		/// <param name="targetFileInfo">The target file information.</param>
		/// <param name="fileDeleteOptions">The file delete options.</param>
		/// <returns>
		///   <see langword="true" /> if successful, <see langword="false" /> otherwise.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="targetFileInfo"/> cannot be <see langword="null" />.
		/// </exception>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The class is meant to be exception free.")]
		public static bool Delete(this FileInfo targetFileInfo, FileDeleteOptions fileDeleteOptions)
		{
			if (targetFileInfo == null)
			{
				throw new ArgumentNullException("targetFileInfo");
			}

			////see http://blogs.technet.com/b/markrussinovich/archive/2012/03/19/3487370.aspx
			bool ignoreExceptions = (fileDeleteOptions & FileDeleteOptions.IgnoreExceptions) != 0;

			try
			{
				// A file that is already gone counts as deleted.
				if (!targetFileInfo.Exists)
				{
					return true;
				}

				// Plain delete first. Its failure is always swallowed so the steps enabled by the
				// options can follow.
				try
				{
					targetFileInfo.Delete();
					return true;
				}
				catch (Exception)
				{
				}

				// Kills every process tree that Restart Manager reports as holding the file.
				// Failures to list or kill are swallowed; only a failure of the delete afterwards
				// propagates, unless IgnoreExceptions is set.
				if ((fileDeleteOptions & FileDeleteOptions.KillProcesses) != 0)
				{
					try
					{
						IList<Process> processes;
						try
						{
							processes = GetProcesses(targetFileInfo.FullName);
							foreach (Process process in processes)
							{
								try
								{
									process.KillTree();
								}
								catch
								{
								}
								finally
								{
									process.Dispose();
								}
							}
						}
						catch
						{
						}

						// Runs even if the lookup threw, since another process may have released
						// the file meanwhile.
						targetFileInfo.Delete();
						return true;
					}
					catch (Exception)
					{
						if (!ignoreExceptions)
						{
							throw;
						}
					}
				}

				// Runs after the kill step, so a file that is both locked and read-only needs both
				// options. Resetting to Normal clears ReadOnly, which blocks FileInfo.Delete.
				if ((fileDeleteOptions & FileDeleteOptions.ReplaceAttributes) != 0)
				{
					try
					{
						targetFileInfo.Attributes = FileAttributes.Normal;
						targetFileInfo.Delete();
						return true;
					}
					catch (Exception)
					{
						if (!ignoreExceptions)
						{
							throw;
						}
					}
				}

				// No option was set, or none succeeded with IgnoreExceptions on.
				return false;
			}
			catch (Exception)
			{
				// With IgnoreExceptions, every failure, including the Exists check, becomes false.
				if (ignoreExceptions)
				{
					return false;
				}

				throw;
			}
		}

		/// <summary>
		/// Gets the process names that have locked the specified file.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <returns>The process names that have file locked.</returns>
		public static IList<Process> GetProcesses(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentNullOrEmptyException("filePath");
			}

			if (!File.Exists(filePath))
			{
				throw new FileNotFoundException("Unable to locate the file.", filePath);
			}

			List<Process> processList = new List<Process>();

			uint handle;
			// A fresh GUID in "N" form gives each call its own session key, so concurrent callers
			// do not share a session.
			int result = NativeMethods.RmStartSession(out handle, 0, Guid.NewGuid().ToString("N"));
			// Win32Exception() takes the last Win32 error, not the returned code.
			if (result != 0)
			{
				throw new Win32Exception();
			}

			try
			{
				string[] files = new string[] { filePath };
				result = NativeMethods.RmRegisterResources(handle, (uint)files.Length, files, 0, null, 0, null);
				if (result != 0)
				{
					throw new Win32Exception();
				}

				uint pnProcInfoNeeded = 0;
				uint pnProcInfo = 0;
				uint lpdwRebootReasons = (uint)NativeMethods.RmRebootReasonNone;

				// The first call passes no buffer only to learn the count; 234 (ERROR_MORE_DATA)
				// means processes were found and pnProcInfoNeeded holds the size. A result of 0
				// here means nothing holds the file, and the list stays empty.
				result = NativeMethods.RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);
				if (result == 234)
				{
					NativeMethods.RM_PROCESS_INFO[] processInfo = new NativeMethods.RM_PROCESS_INFO[pnProcInfoNeeded];

					// Tells RmGetList how many entries the array can hold.
					pnProcInfo = (uint)processInfo.Length;

					result = NativeMethods.RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons);
					if (result == 0)
					{
						// Loops to pnProcInfo as the second call reports it, which can be below
						// the array length if a process exited in between.
						for (int i = 0; i < pnProcInfo; i++)
						{
							try
							{
								// The process may exit between the listing and this lookup;
								// GetProcessById then throws ArgumentException and the entry is
								// skipped.
								Process process = Process.GetProcessById(processInfo[i].Process.dwProcessId);
								processList.Add(process);
							}
							catch (ArgumentException)
							{
								////not running
							}
						}
					}
					else
					{
						throw new Win32Exception();
					}
				}
				else if (result != 0)
				{
					throw new Win32Exception();
				}
			}
			finally
			{
				// The session is always ended, even after an exception. Its result replaces the
				// earlier one and is checked below only on the normal path.
				result = NativeMethods.RmEndSession(handle);
			}

			if (result != 0)
			{
				throw new Win32Exception();
			}

			return processList;
		}

		/// <summary>
		/// The NativeMethods class contains necessary structures and extern methods needed for p/invoke.
		/// </summary>
		private static class NativeMethods
		{
			/// <summary>
			/// This value is not specified - used for rmReason.
			/// </summary>
			public const int RmRebootReasonNone = 0; //// This value is not specified - used for rmReason

			/// <summary>
			/// MaxAppName Characters
			/// </summary>
			public const int CCH_RM_MAX_APP_NAME = 255; //// MaxAppName

			/// <summary>
			/// MaxSvcName Characters
			/// </summary>
			public const int CCH_RM_MAX_SVC_NAME = 63; //// MaxSvcName

			/// <summary>
			/// Describes the type of application that is described by a process entry in the list.
			/// </summary>
			/// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa373661/"/>
			public enum RM_APP_TYPE
			{
				/// <summary>
				/// Specifies that the application type is unknown.
				/// </summary>
				RmUnknownApp = 0,

				/// <summary>
				/// Specifies that the application is a main window.
				/// </summary>
				RmMainWindow = 1,

				/// <summary>
				///  Specifies that the application is an other window.
				/// </summary>
				RmOtherWindow = 2,

				/// <summary>
				/// Specifies that the application is a service.
				/// </summary>
				RmService = 3,

				/// <summary>
				/// Specifies that the application is Windows Explorer.
				/// </summary>
				RmExplorer = 4,

				/// <summary>
				/// Specifies that the application is a console application.
				/// </summary>
				RmConsole = 5,

				/// <summary>
				/// Specifies that the application is a critical system process.
				/// </summary>
				RmCritical = 1000,
			}

			/// <summary>
			/// Describes a process that can be uniquely identified by using a combination of the process identifier (PID) and the process start time.
			/// </summary>
			/// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa373629/"/>
			public struct RM_UNIQUE_PROCESS
			{
				/// <summary>
				/// Specifies the process identifier.
				/// </summary>
				public int dwProcessId;

				/// <summary>
				/// Specifies the time at which the process started.
				/// </summary>
				public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
			}

			/// <summary>
			/// Describes an entry in a list of processes that are using a particular resource.
			/// </summary>
			/// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa373659/"/>
			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
			public struct RM_PROCESS_INFO
			{
				/// <summary>
				/// The RM_UNIQUE_PROCESS structure that describes the process.
				/// </summary>
				public RM_UNIQUE_PROCESS Process;

				/// <summary>
				/// The name of the process.
				/// (C#, not char* - so encoding doesn't matter, as long as it matches Unicode)
				/// </summary>
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
				public string strAppName;

				/// <summary>
				/// The short name of the process if it is a service; otherwise, this member will be a NULL string.
				/// (C#, not char* - so encoding doesn't matter, as long as it matches Unicode)
				/// </summary>
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
				public string strServiceShortName;

				/// <summary>
				/// An RM_APP_TYPE enumeration that specifies the application type.
				/// </summary>
				public RM_APP_TYPE ApplicationType;

				/// <summary>
				/// A set of status flags that provide information about the process.
				/// </summary>
				public uint AppStatus;

				/// <summary>
				/// The terminal services session identifier of the process. The system TS session identifier is 0.
				/// </summary>
				public uint TSSessionId;

				/// <summary>
				/// Indicates whether the process can be restarted by Restart Manager. If this member is <see langword="true" />, the dwRestartFlags parameter was set in RmRegisterResources for this process or its service. The application can still be unable to restart if the RmShutdown function is called with the RmForceShutdown flag.
				/// </summary>
				[MarshalAs(UnmanagedType.Bool)]
				public bool bRestartable;
			}

			/// <summary>
			/// Starts a new Restart Manager session.
			/// </summary>
			/// <returns>0 for success, non-0 otherwise.</returns>
			/// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa373668/"/>
			[DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
			public static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

			/// <summary>
			/// Ends the Restart Manager session.
			/// </summary>
			/// <returns>0 for success, non-0 otherwise.</returns>
			/// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa373655/"/>
			[DllImport("rstrtmgr.dll")]
			public static extern int RmEndSession(uint pSessionHandle);

			/// <summary>
			/// Registers resources to a Restart Manager session. The Restart Manager uses the list of resources registered with the session to determine which applications and services must be shut down or restarted.
			/// </summary>
			/// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa373662/"/>
			[DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
			public static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames, uint nApplications, RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

			/// <summary>
			/// Retrieves a list of applications and services that are currently using resources that have been registered with the Restart Manager session.
			/// </summary>
			/// <returns>0 for success, non-0 otherwise.</returns>
			/// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa373661/"/>
			[DllImport("rstrtmgr.dll")]
			public static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo, [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);
		}
	}
}
