// Stand-in for the vendor library's TraceHelper: sends System.Diagnostics.Trace output to a log file beside the program.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace NetWrixLib
{
    public static class TraceHelper
    {
        private static readonly object sync = new object();
        private static TraceListener listener;

        /// <summary>Adds a file listener (&lt;exe folder&gt;/&lt;exe name&gt;.log, or the temp folder if that is not writable). Never throws.</summary>
        public static void InitTracing()
        {
            try
            {
                lock (sync)
                {
                    if (listener != null)
                        return;
                    string name = "LANLANIA";
                    Assembly entry = Assembly.GetEntryAssembly();
                    if (entry != null)
                        name = entry.GetName().Name;
                    listener = TryCreate(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".log"))
                        ?? TryCreate(Path.Combine(Path.GetTempPath(), name + ".log"));
                    if (listener != null)
                        Trace.Listeners.Add(listener);
                    Trace.AutoFlush = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private static TraceListener TryCreate(string path)
        {
            try
            {
                StreamWriter writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                writer.AutoFlush = true;
                return new TextWriterTraceListener(writer, "LogFile");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
