using System;
using System.Diagnostics;

namespace LANLANIA
{
    partial class SnmpQuery
    {
        /// <summary>
        /// Traces a walk that failed, with where it started and how much it had got.
        /// </summary>
        private static void BulkAccum_Trace(Exception ex, NetworkAgentOption opt, string sOidStart, int maxRepetitions, int countVars)
        {
            Trace.TraceWarning("BulkAccum failed: " + opt.ToString() + "; sOidStart=" + sOidStart + "; maxRepetitions=" + maxRepetitions
                + "; vars received=" + countVars + "; " + ex.GetType().FullName + ": " + ex.Message);
        }
    }
}
