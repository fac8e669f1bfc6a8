/*
 * Ends a running process together with the processes it started. It runs the system taskkill tool
 * against the process id and waits a bounded time for that tool to finish.
 */
using System.Diagnostics;

namespace Helpers.Extensions
{
    using System.Security;

    [SecurityCritical]
    public static class ProcessHelper
    {
        /// <summary>
        /// Shared by every caller, so only one taskkill run is in flight at a time across threads.
        /// </summary>
        private static readonly object _killTreeLock = new object();

        /// <summary>
        /// Terminates the specified process and any child processes which were started by it.
        /// </summary>
        public static void KillTree(
            this Process process)
        {
            // If the process is already exited, exit this method.
            if (process == null)
            {
                return;
            }

            if (process.HasExited)
            {
                return;
            }

            lock (_killTreeLock)
            {
                var processStartInfo = new ProcessStartInfo();

                processStartInfo.FileName = "taskkill.exe";
                processStartInfo.CreateNoWindow = true;
                processStartInfo.UseShellExecute = false;
                processStartInfo.RedirectStandardOutput = true;
                processStartInfo.RedirectStandardError = true;
                processStartInfo.Verb = "runas";
                // /T extends the kill to the child tree and /F forces termination. The wait below
                // gives up after eight seconds, so the method can return before the tree is gone.
                processStartInfo.Arguments = "/PID " + process.Id + " /T /F";

                using (var killProcess = new Process())
                {
                    killProcess.StartInfo = processStartInfo;
                    killProcess.Start();

                    killProcess.WaitForExit(8000);
                }
            }
        }
    }
}
