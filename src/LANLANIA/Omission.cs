/*
 * Decides what a report leaves out and which MIB files are skipped, from wildcard masks for file
 * names, names of single OIDs and IP lists held on Program.ti. Omitted MIB files and named OIDs
 * are turned into one dictionary of numeric OIDs. OmitProp_Report then checks each OID against it,
 * by exact key or by a '.*' key on an ancestor. Omit files are read into hashtables of masks,
 * which ElementIsInWildcards matches through AD_Utils.IsInWildcards. IP checks build IPRange
 * objects from the gather and report omit lists.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Lextm.SharpSnmpLib;
using NetWrixLib;

namespace LANLANIA
{
    /// <summary>
    /// Обработка списка игнорируемых MIB-ов и melements
    /// </summary>
    class Omission
    {
        /// <summary>
        /// В функцию передается массив папок с MIB-файлами
        /// После подстановки в них имен игнорируемых MIB-файлов, создается массив 
        /// игнорируемых ТВ, которые потом комбинируются с другими опциями.
        /// </summary>
        /// <returns></returns>
        internal static Dictionary<string, bool> GetListOidsFromOmitOidsAndMibs_Report(List<string> lstErrors)
        {
            // Keys are numeric OIDs with a '.0' or '.*' suffix, or with none when the entry had
            // none or failed to resolve. True marks a whole '.*' subtree and false a single OID;
            // OmitProp_Report uses only the keys.
            Dictionary<string, bool> list = new Dictionary<string, bool>();
            List<string> lstMibFiles = new List<string>();
            MibLoader mloader = null;
            MibLoader mloader2 = null;

            try
            {
                Trace.TraceInformation("GetListOidsFromOmitOidsAndMibs_Report===========START PART I.");
                lstMibFiles = GetListOmittedMibFiles_Report();
                if (lstMibFiles.Count > 0)
                {
                    mloader = new MibLoader(lstMibFiles);
                    foreach (KeyValuePair<string, bool> kvp in mloader.loadedOids_session)
                    {
                        // Each OID defined by the omitted files becomes a key. For example
                        // '.1.2.3' flagged false becomes '.1.2.3.0', and flagged true it becomes
                        // '.1.2.3.*'.
                        if (kvp.Value == false) list[kvp.Key + ".0"] = false;
                        else list[kvp.Key + ".*"] = true;
                    }
                }
                Trace.TraceInformation("GetListOidsFromOmitOidsAndMibs_Report===========START PART II.");
                //-----------------------JUST ADD  INDIVIDUAL OMMITED MELEMENTS--------------------
                List<string> pathMibs = new List<string>();
                List<string> omitMelements = new List<string>();

                foreach (string s in Program.ti.omitOidsReport.Keys)
                {
                    omitMelements.Add(s);
                }
                if (omitMelements.Count > 0)
                {
                    // Every file in every existing folder is loaded here, with no load or report
                    // mask applied, so names from any MIB can be resolved.
                    foreach (string s in Program.ti.lstMibFolders)
                    {
                        if (Directory.Exists(s))
                            pathMibs.AddRange(Directory.GetFiles(s));
                    }
                    mloader2 = new MibLoader(pathMibs);
                    foreach (string oid_name in omitMelements)
                    {
                        string oid_name2 = oid_name;
                        string pe = "";
                        // A trailing '.*' or '.0' is held in pe while the rest is resolved, then
                        // put back at the end.
                        if (oid_name2.Length >= 2)
                        {
                            if (oid_name2.EndsWith(".*") || oid_name2.EndsWith(".0"))
                            {
                                pe = oid_name2.Substring(oid_name2.Length - 2);
                                oid_name2 = oid_name2.Substring(0, oid_name2.Length - 2);
                            }
                        }
                        string s_oid = "";
                        string[] s_names = oid_name2.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        // Segments are read from the right. 'abc.4.*', with abc at '.1.2.3', gives
                        // '.1.2.3.4.*'. An all-numeric '1.3.6.*' gives '.1.3.6.*', with a leading
                        // dot added.
                        for (int i = s_names.Length - 1; i >= 0; i--)
                        {
                            int nk;
                            // Номер должен быть целочисленный без дыр

                            if (int.TryParse(s_names[i], out nk))
                            {
                                s_oid = "." + s_names[i] + s_oid;
                            }
                            else if (mloader2.name_oid_session.ContainsKey(s_names[i]))
                            {
                                // The nearest named segment ends the scan, and anything to its
                                // left is ignored.
                                s_oid = mloader2.name_oid_session[s_names[i]] + s_oid;
                                break;
                            }
                            else
                            {
                                string se = String.Format(LANLANIA.Properties.Resources.STR_SNAP_ERR_OID_LIST_CREATING, s_names[i], oid_name);
                                // An unknown name leaves the entry unresolved, so it is stored in
                                // its original text without the suffix, and the caller is told.
                                lstErrors.Add(se);
                                s_oid = oid_name2;
                                break;
                            }
                        } //for
                        // Part II keys overwrite any equal key already set in Part I.
                        s_oid += pe;
                        if (pe == ".*")    // Root whole omitted ... don't request ROOT!
                            list[s_oid] = true;
                        else
                            list[s_oid] = false;
                    } //foreach
                }
            }
            catch (Exception e)
            {
                // Ошибка MIB - не грузится!
                string se = String.Format(LANLANIA.Properties.Resources.STR_SNAP_ERR_OID_LIST_GENERAL, e.Message, "", "");
                Trace.TraceError(Program.MethodName() + se + e.StackTrace);
                lstErrors.Add(se);
                if (mloader == null) Trace.TraceError("mloader == null");
                if (mloader2 == null) Trace.TraceError("mloader2 == null");
            }
            // Loader errors are gathered after the try, so they are reported even when an
            // exception cut the work short. The returned dictionary then holds only the entries
            // made before the exception.
            if (mloader != null) lstErrors.AddRange(mloader.GetErrorList());
            if (mloader2 != null) lstErrors.AddRange(mloader2.GetErrorList());
            Trace.TraceInformation("GetListOidsFromOmitOidsAndMibs_Report===========END.");
            return list;
        }
        /// <summary>
        /// Функция создает список игнорируемых Mib-файлов
        /// </summary>
        /// <returns></returns>
        private static List<string> GetListOmittedMibFiles_Report()
        {
            List<string> lstOmittedMIBFiles = new List<string>();
            List<string> lstMibFiles = new List<string>();

            //-----------------------COLLECT ALL FILES IN ALL FOLDERS------------
            foreach (string smf in Program.ti.lstMibFolders)
            {
                // Missing folders are skipped silently, and Directory.GetFiles with no search
                // option lists only each folder's top level.
                if (Directory.Exists(smf))
                    lstMibFiles.AddRange(Directory.GetFiles(smf));
            }
            //-------------- PREPARING LISTS OF FILES -------
            foreach (string s in lstMibFiles)
            {
                // A file is omitted when its full path matches any mask in omitMibFilesReport.
                if (ElementIsInWildcards(s, Program.ti.omitMibFilesReport)) lstOmittedMIBFiles.Add(s);
            }
            return lstOmittedMIBFiles;
        }
        /// <summary>
        /// Удаляет из списка MIB-файлы, подпадающие под маски игнорируемых при загрузке MIB-файлов
        /// </summary>
        /// <param name="pathMibs"></param>
        internal static void OmitMibFiles_Load(List<string> pathMibs)
        {
            // Walking from the end means RemoveAt never shifts an element that has not been
            // checked yet.
            for (int i = pathMibs.Count - 1; i >= 0; i--)
            {
                string s = pathMibs[i];
                if (ElementIsInWildcards(s, Program.ti.omitMibFilesLoad)) pathMibs.RemoveAt(i);
            }
        }
        /// <summary>
        /// Каждая строчка файла ставиться в htOmit список
        /// Этот список будет использоваться функцие ElementIsInWildcards(search_string, wildcard_strings!
        /// </summary>
        /// <param name="fname"></param>
        internal static void OmitFileToHash(string fname, Hashtable htOmit, List<string> lstErrors)
        {
            try
            {
                // The table is cleared first, so a missing file leaves it empty rather than
                // keeping the old masks.
                htOmit.Clear();
                Trace.TraceInformation("OMIT: " + fname);
                if (File.Exists(fname))
                {
                    StreamReader SR = new StreamReader(fname, Encoding.Default);
                    int i;
                    string s;
                    for (i = 0; (s = SR.ReadLine()) != null;)
                    {
                        s = s.Trim();
                        // Blank lines and lines starting with '#' are skipped.
                        if (!string.IsNullOrEmpty(s) && s.TrimStart(new char[] { }) [0] != '#')
                        {
                            // Only keys matter: the value is never read, and a repeated line
                            // merges into one entry.
                            htOmit[s.Trim()] = 1;
                            // Logs the first 15 accepted lines, then a single '...' at the 16th.
                            if (++i <= 15) Trace.TraceInformation(new string(' ', 8) + s);
                            else if (i == 16) Trace.TraceInformation(new string(' ', 8) + "...");
                        }
                    }
                    SR.Close();
                }
                else Trace.TraceInformation("File not found: " + fname);
            }
            catch (Exception e)
            {
                // The table keeps whatever lines were read before the error.
                Trace.TraceError("Omit file '" + fname + "' error occured: " + e.ToString());
                lstErrors.Add("Omit file '" + fname + "' error occured: " + e.Message);
            }
        }
        /// <summary>
        /// ПРОВЕРЯЕТСЯ! КАК строка(search_string) накладывается на строчки(Wildcards) упакованные в 'haShtable'
        /// Если хоть одна строчка подошла - функция возвращает TRUE 
        /// </summary>
        /// <param name="search_string"></param>
        /// <param name="wildcard_strings"></param>
        /// <returns></returns>
        internal static bool ElementIsInWildcards(string search_string, Hashtable wildcard_strings)
        {
            bool isOmitting = false;
            // Stops at the first matching mask. An empty table gives false.
            foreach (DictionaryEntry de in wildcard_strings)
            {
                if (AD_Utils.IsInWildcards(search_string, de.Key.ToString()))
                {
                    isOmitting = true;
                    break;
                }
            }
            return isOmitting;
        }
        /// <summary>
        /// ПРОВЕРЯЕТСЯ! КАК строка(search_string) накладывается на строчки(Wildcards) упакованные в массив 'wc_strings' (List)
        /// Если хоть одна строчка подошла - функция возвращает TRUE 
        /// </summary>
        /// <param name="search_string"></param>
        /// <param name="wildcard_strings"></param>
        /// <returns></returns>
        internal static bool ElementIsInWildcards(string search_string, IEnumerable<string> wildcard_strings)
        {
            bool isOmitting = false;
            // The masks are copied into a hashtable's keys so the hashtable overload can do the
            // matching; duplicate masks merge.
            Hashtable htOmit = new Hashtable();
            foreach (string s in wildcard_strings)
            {
                htOmit[s] = 0;
            }
            isOmitting = ElementIsInWildcards(search_string, htOmit);
            return isOmitting;
        }
        internal static bool ShowOid_Report(string oidName, string numeric_oid)
        {
            // Returns true only when the name resolved. An OID that no MIB names keeps its numeric
            // text as display name, gives false, and is left out of the report.
            return oidName != numeric_oid;
        }
        internal static bool OmitProp_Report(string numeric_oid, Dictionary<string, bool> omitOids)
        {
            bool isOmitting = false;
            // Omitted when the OID is itself a key, for example '.1.2.3.0', or when any shorter
            // prefix has a '.*' key. The stored true/false value is not consulted.
            isOmitting = omitOids.ContainsKey(numeric_oid);
            isOmitting = isOmitting || MaskedTailOrColumnIsFound(numeric_oid, omitOids);
            return isOmitting;
        }
        internal static bool OmitIP_only_hash_Report(string strIPs, List<string> lstErrors)
        {
            bool isOmitting = false;
            // The input holds addresses separated by commas or spaces; each one is looked up by
            // its exact text in the gather and report omit lists, and empty input gives false.
            List<string> lst = new List<string>(strIPs.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
            CTaskInfo ti = Program.ti;
            if (lst.Count > 0)
            {
                foreach (string ip in lst)
                {
                    if (ti.omitIpGather.Contains(ip) || ti.omitIpReport.Contains(ip))
                        isOmitting = true;
                }
            }
            return isOmitting;
        }
        internal static bool OmitIP_Report(string strIPs, List<string> lstErrors)
        {
            bool isOmitting = false;
            CTaskInfo ti = Program.ti;
            // Both omit lists are added as Include entries, so the range covers every address
            // omitted at either stage. The range is rebuilt on each call.
            List<IPRange.InputData> lstData = new List<IPRange.InputData>();
            foreach (string ip in ti.omitIpGather.Keys)
            {
                lstData.Add(new IPRange.InputData(ip, IPRange.InclExcl.Include));
            }
            foreach (string ip in ti.omitIpReport.Keys)
            {
                lstData.Add(new IPRange.InputData(ip, IPRange.InclExcl.Include));
            }
            IPRange iprOmitted = new IPRange(lstData);
            List<string> lst = new List<string>(strIPs.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
            if (lst.Count > 0)
            {
                // Stops at the first address inside the range, checking from the last address to
                // the first.
                for (int i = lst.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        if (iprOmitted.RangeContains(lst[i]))
                        {
                            isOmitting = true;
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // An address that RangeContains throws on is recorded once per distinct
                        // message, and the scan moves on to the next address.
                        string se = lst[i] + ": " + e.Message;
                        if (!lstErrors.Contains(se)) lstErrors.Add(se);
                    }
                }
            }
            return isOmitting;
        }
        /// <summary>
        /// This function is designed for AGENT communication in GATHER stage
        /// </summary>
        /// <returns>cummulative IPRange containing only included elements</returns>
        internal static IPRange GetIPs_Gather()
        {
            CTaskInfo ti = Program.ti;
            List<IPRange.InputData> lstData = new List<IPRange.InputData>();
            // Agent addresses are added as Include entries and gather omit entries as Exclude
            // entries; IPRange decides how the two combine.
            foreach (NetworkAgentOption ao in ti.lstAgentOption)
            {
                lstData.Add(new IPRange.InputData(ao.ip, IPRange.InclExcl.Include));
            }
            foreach (string ip in ti.omitIpGather.Keys)
            {
                lstData.Add(new IPRange.InputData(ip, IPRange.InclExcl.Exclude));
            }
            IPRange iprGather = new IPRange(lstData);
            return iprGather;
        }
        internal static bool MaskedTailOrColumnIsFound(string oid, Dictionary<string, bool> matchOids)
        {
            bool isFound = false;
            int lastPoint = -1;
            // Checks only strict prefixes, cutting one segment at a time. For '.1.2.3' it looks up
            // '.1.2.*', then '.1.*', then '.*' for the empty prefix, so a '.*' key matches every
            // OID.
            while ((lastPoint = oid.LastIndexOf(".")) > -1)
            {
                oid = oid.Substring(0, lastPoint);
                if (matchOids.ContainsKey(oid + ".*"))
                {
                    isFound = true;
                    break;
                }
            }
            return isFound;
        }
        internal static void LoadOmits()
        {
            // The masks and lists these checks read are loaded by the task info object.
            Program.ti.LoadOmits();
        }
    }
}
