using System.Diagnostics;

namespace Helpers.Extensions
{
    public static class TraceSwitchHelper
    {
        /// <summary>
        /// Simple helper method to evaluate if a TraceSwitch value is configured
        /// to handle the level specified.
        /// </summary>
        public static bool IsTracingEnabled(this TraceSwitch traceSwitch, TraceLevel traceLevel)
        {
            if (traceSwitch == null)
            {
                return false;
            }

            //Check that the application is more verbose.
            switch (traceLevel)
            {
                case TraceLevel.Error:
                    return traceSwitch.TraceError;
                case TraceLevel.Info:
                    return traceSwitch.TraceInfo;
                case TraceLevel.Verbose:
                    return traceSwitch.TraceVerbose;
                case TraceLevel.Warning:
                    return traceSwitch.TraceWarning;
                default:
                    return false;
            }
        }
    }
}
