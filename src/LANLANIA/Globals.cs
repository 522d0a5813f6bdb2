using System;
using System.Text;

namespace LANLANIA
{
    /// <summary>
    /// Constants shared by the collection, dump and report code.
    /// </summary>
    static class Globals
    {
        internal static string NEWLINE = Environment.NewLine;

        /// <summary>
        /// Start of the full walk made for an agent that has no OIDs of its own (mib-2).
        /// </summary>
        internal static string oidStartBulkCollect = ".1.3.6.1.2.1";

        /// <summary>
        /// Suffix of the made-up interface keys of interfaces without a MAC address.
        /// </summary>
        internal static string devIDFictitious = "_fictitious";

        /// <summary>
        /// Timeout of the SNMP version probe, in milliseconds.
        /// </summary>
        internal static int timeoutCheckSnmpCollect = 3000;

        internal static Encoding EncodingDumpFileNosrt = Encoding.Unicode;
        internal static Encoding EncodingDumpErrorFile = Encoding.Unicode;
        internal static Encoding EncodingDumpFile = Encoding.Unicode;

        /// <summary>
        /// Extension of the snapshot dumps, with its dot; the full and the free version keep apart.
        /// </summary>
        internal static string DumpFileExt()
        {
            return Program.m_bFullVersion ? ".fdmp" : ".dmp";
        }
    }
}
