using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace LANLANIA
{
    /// <summary>
    /// The settings of the scheduled run, kept in an XML file beside the program, and the omit
    /// lists, kept in text files beside it.
    /// </summary>
    public class CTaskInfo
    {
        /// <summary>
        /// Error of the current scheduled run.
        /// </summary>
        public static string strError = "";

        [XmlIgnore] public string strErrorGP = "";
        [XmlIgnore] public List<string> lstErrors = new List<string>();
        [XmlIgnore] public bool bTopmost = false;

        public List<NetworkAgentOption> lstAgentOption = new List<NetworkAgentOption>();
        public List<string> lstAdminAddrs = new List<string>();
        public string strSmtpServer = "";
        public int nSmtpPort = 25;
        public string strSmtpUser = "";
        public string strDomainName = "localhost";
        public bool bSaveHistory = true;
        public int iMonthsToSave = 6;
        public List<string> lstMibFolders = new List<string>();

        [XmlIgnore] public Hashtable omitIpGather = new Hashtable();
        [XmlIgnore] public Hashtable omitIpReport = new Hashtable();
        [XmlIgnore] public Hashtable omitOidsReport = new Hashtable();
        [XmlIgnore] public Hashtable omitMibFilesReport = new Hashtable();
        [XmlIgnore] public Hashtable omitMibFilesLoad = new Hashtable();

        internal static string GetTaskFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LANLANIA.xml");
        }

        /// <summary>
        /// Reads the saved settings; with no file the defaults stand. A file that can't be read
        /// gives the defaults and an entry in lstErrors.
        /// </summary>
        public CTaskInfo LoadTaskInfo()
        {
            CTaskInfo ti = this;
            string path = GetTaskFilePath();
            if (File.Exists(path))
            {
                try
                {
                    using (FileStream fs = File.OpenRead(path))
                        ti = (CTaskInfo)new XmlSerializer(typeof(CTaskInfo)).Deserialize(fs);
                }
                catch (Exception ex)
                {
                    lstErrors.Add(Properties.Resources.STR_TI_ERR_DESERIALIZE + (ex.InnerException ?? ex).Message);
                }
            }
            ti.LoadOmits();
            return ti;
        }

        public void SaveTaskInfo()
        {
            using (FileStream fs = File.Create(GetTaskFilePath()))
                new XmlSerializer(typeof(CTaskInfo)).Serialize(fs, this);
        }

        /// <summary>
        /// Fills the five omit tables from their files beside the program.
        /// </summary>
        public void LoadOmits()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            Omission.OmitFileToHash(Path.Combine(dir, "omitipgather.txt"), omitIpGather, lstErrors);
            Omission.OmitFileToHash(Path.Combine(dir, "omitipreport.txt"), omitIpReport, lstErrors);
            Omission.OmitFileToHash(Path.Combine(dir, "omitoidsreport.txt"), omitOidsReport, lstErrors);
            Omission.OmitFileToHash(Path.Combine(dir, "omitmibfilesreport.txt"), omitMibFilesReport, lstErrors);
            Omission.OmitFileToHash(Path.Combine(dir, "omitmibfilesload.txt"), omitMibFilesLoad, lstErrors);
        }

        public string GetErrors()
        {
            return string.Join(Environment.NewLine, lstErrors.ToArray());
        }
    }
}
