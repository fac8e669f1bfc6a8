using System;
using System.Diagnostics;

namespace Torritix.ManagementEssentials.Logging
{
    /// <summary>
    /// Writes errors to the trace listeners that the application's configuration sets up.
    /// </summary>
    public static class Log
    {
        public static void WriteError(Exception exception)
        {
            Trace.TraceError("{0}", exception);
        }

        public static void WriteError(string source, Exception exception)
        {
            Trace.TraceError("{0}: {1}", source, exception);
        }
    }
}
