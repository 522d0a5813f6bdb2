// Stand-in for the vendor library's LicenseHelper: no licence is installed here, so it reports an unlicensed free install and CheckLicense always refuses.
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace NetWrixLib
{
    public class LicenseHelper
    {
        public bool bShowGUI;
        public bool isCommercial = false;
        public string licenseCount = "0";
        public string STR_ERR_CANT_ALL_USER_ABOVE_LICENSE_COUNT = "More agents are configured than the licence allows ({0}).";

        private readonly string productCode;
        private readonly string productName;
        private readonly bool fullVersion;

        public LicenseHelper(string productCode, string productName, string[] productShortCodes, bool bShowGUI, bool bFullVersion)
        {
            this.productCode = productCode;
            this.productName = productName;
            this.bShowGUI = bShowGUI;
            fullVersion = bFullVersion;
        }

        /// <summary>There is no licence key to check, so the answer is always false.</summary>
        public bool CheckLicense()
        {
            string text = "No licence is installed for " + productName + ".";
            Trace.TraceWarning("LicenseHelper.CheckLicense(" + productCode + ", full=" + fullVersion + "): " + text);
            if (bShowGUI)
            {
                try
                {
                    MessageBox.Show(text, productName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        public bool IsEval()
        {
            return false;
        }

        public int GetDaysLeft()
        {
            return 0;
        }

        /// <summary>No support contract exists, so there is nothing to add to the report header.</summary>
        public string GenSupportExpireInfo(string productName)
        {
            return string.Empty;
        }
    }
}
