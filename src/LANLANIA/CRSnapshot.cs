using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Diagnostics;

namespace LANLANIA
{
    /// <summary>
    /// Takes a snapshot of the network into a dated dump file and keeps the dumps folder.
    /// </summary>
    internal class CRSnapshot
    {
        internal class SnapError
        {
            internal int index;
            internal string serr;

            internal SnapError(int index, string serr)
            {
                this.index = index;
                this.serr = serr;
            }
        }

        private const string FileNameFormat = "yyyy-MM-dd_HH-mm-ss";

        private CTaskInfo m_ti;
        internal List<string> lstPathDumps = new List<string>();
        internal List<SnapError> snapErrors = new List<SnapError>();

        internal CRSnapshot(CTaskInfo ti)
        {
            m_ti = ti;
        }

        /// <summary>
        /// Collects the devices and writes them into a new dump; the collection's errors go into
        /// the dump's error file and snapErrors. A collection that fails leaves no dump.
        /// </summary>
        internal void SaveSnapshot()
        {
            string dir = GetDumpDir();
            Directory.CreateDirectory(dir);
            string pathDump = Path.Combine(dir, ConstructFileName(DateTime.UtcNow));
            lstPathDumps.Add(pathDump);
            int index = lstPathDumps.Count - 1;

            CRDumper dumper = new CRDumper(pathDump);
            try
            {
                CRInfo.NetworkDeviceInstance ndi = new CRInfo.NetworkDeviceInstance(new CRInfo());
                List<CRInfo.NetworkDeviceInstance.Details> lstDetails = null;
                try
                {
                    lstDetails = ndi.GetDetails();
                }
                catch (CollectInfoException e)
                {
                    snapErrors.Add(new SnapError(index, e.Message));
                    dumper.WriteErrorFile(e.Message);
                }
                if (ndi.isInvalid)
                {
                    snapErrors.Add(new SnapError(index, ndi.invalid));
                    dumper.WriteErrorFile(ndi.invalid);
                }
                if (lstDetails != null)
                {
                    dumper.SaveDump(lstDetails);
                    dumper.SortDump();
                }
            }
            finally
            {
                dumper.CloseDump();
                if (File.Exists(pathDump + ".nsrt")) File.Delete(pathDump + ".nsrt");
            }
            Trace.TraceInformation("Snapshot saved: " + pathDump);
        }

        internal static string GetDumpDir()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Snapshots");
        }

        /// <summary>
        /// The dump's file name for a time in UTC.
        /// </summary>
        internal static string ConstructFileName(DateTime utc)
        {
            return utc.ToString(FileNameFormat, CultureInfo.InvariantCulture) + Globals.DumpFileExt();
        }

        /// <summary>
        /// The time in UTC that a dump's file name holds.
        /// </summary>
        internal static DateTime ParseDateTime(string fileName)
        {
            string name = Path.GetFileName(fileName);
            if (name.Length > FileNameFormat.Length) name = name.Substring(0, FileNameFormat.Length);
            return DateTime.ParseExact(name, FileNameFormat, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// The times of the dumps in dir with the extension ext (no dot), oldest first.
        /// </summary>
        internal static List<DateTime> GetAvailableSnapshots(string dir, string ext, bool descending)
        {
            List<DateTime> ret = new List<DateTime>();
            if (!Directory.Exists(dir)) return ret;
            foreach (string path in Directory.GetFiles(dir, "*." + ext))
            {
                DateTime dt;
                if (Path.GetExtension(path) == "." + ext && TryParseDateTime(path, out dt))
                    ret.Add(dt);
            }
            ret.Sort();
            if (descending) ret.Reverse();
            return ret;
        }

        /// <summary>
        /// The newest dump beside pathDump that is older than it, or "" when there is none.
        /// </summary>
        internal static string GetPreviousDump(string pathDump)
        {
            string dir = Path.GetDirectoryName(pathDump);
            DateTime current = ParseDateTime(pathDump);
            string ext = Path.GetExtension(pathDump).Substring(1);
            string ret = "";
            foreach (DateTime dt in GetAvailableSnapshots(dir, ext, false))
            {
                if (dt < current) ret = Path.Combine(dir, ConstructFileName(dt));
            }
            return ret;
        }

        /// <summary>
        /// Removes the dumps beside pathDump that are older than days, with their error files.
        /// pathDump and the dump before it, which the comparison of this run reads, stay.
        /// </summary>
        internal static void ManageOldDumps(string pathDump, int days)
        {
            string dir = Path.GetDirectoryName(pathDump);
            string ext = Path.GetExtension(pathDump).Substring(1);
            string prev = GetPreviousDump(pathDump);
            DateTime limit = DateTime.UtcNow.AddDays(-days);
            foreach (DateTime dt in GetAvailableSnapshots(dir, ext, false))
            {
                string path = Path.Combine(dir, ConstructFileName(dt));
                if (dt >= limit || path == pathDump || path == prev) continue;
                Trace.TraceInformation("Removing old dump " + path);
                File.Delete(path);
                if (File.Exists(path + "_errors.txt")) File.Delete(path + "_errors.txt");
            }
        }

        private static bool TryParseDateTime(string path, out DateTime dt)
        {
            try
            {
                dt = ParseDateTime(path);
                return true;
            }
            catch (FormatException)
            {
                dt = DateTime.MinValue;
                return false;
            }
        }
    }
}
