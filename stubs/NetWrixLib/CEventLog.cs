// Stand-in for the vendor library's CEventLog: event records are written to the trace (see TraceHelper) under the source id.
using System;
using System.Diagnostics;

namespace NetWrixLib
{
    public class CEventLog
    {
        private static readonly CEventLog instance = new CEventLog();
        private static string sourceId = "";

        private CEventLog()
        {
        }

        public static void SetSourceId(string source)
        {
            sourceId = source ?? "";
        }

        public static CEventLog GetInstance()
        {
            return instance;
        }

        /// <summary>Writes one event. "ERROR" and "WRN"/"WARNING" map to error and warning; any other type is informational. Never throws.</summary>
        public void LogEvent(string type, string message)
        {
            try
            {
                string kind = (type ?? "").Trim().ToUpperInvariant();
                string text = "[" + sourceId + "] " + (type ?? "") + ": " + (message ?? "");
                if (kind == "ERROR")
                    Trace.TraceError(text);
                else if (kind == "WRN" || kind == "WARNING")
                    Trace.TraceWarning(text);
                else
                    Trace.TraceInformation(text);
            }
            catch (Exception)
            {
            }
        }
    }
}
