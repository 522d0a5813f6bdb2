// Stand-in for the vendor library's online updater: there is no update server here, so a check never finds an update.
using System;
using System.Diagnostics;

namespace NetWrixLib
{
    public class Updater
    {
        private readonly string title;
        private readonly string productCode;
        private readonly string version;
        private readonly string productName;

        public Updater(string title, string productCode, string version, string productName)
        {
            this.title = title;
            this.productCode = productCode;
            this.version = version;
            this.productName = productName;
        }

        /// <summary>Reports (to the trace) that no update is available. Never throws.</summary>
        public void StartUpdate(LicenseHelper lh, bool isSetup)
        {
            try
            {
                Trace.TraceInformation("Update check for " + productName + " (" + productCode + ") " + title + " " + version
                    + ": no update server is configured, no update found.");
            }
            catch (Exception)
            {
            }
        }
    }
}
