/*
 * Reads signature files line by line into a per-file map from key to a value made of a name and a
 * line number, then cross-fills the module symbol tables that MibLoader holds, so that keys whose
 * value prefix another file shares appear in both. SettingsParser keeps its state in static
 * fields. ParseFile sets the target map and the current file name. A naming entry, handled by
 * ParseMibOIDLine, sets the name under which later ParseAgentLine entries are stored, so entries
 * must be processed in file order and one file at a time. FolderScanner builds the task's filter
 * table from MibLoader flags and the task's extend keys, reads name=value config files, and offers
 * wildcard, prefix and IP-range checks over the task's omit lists.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NetWrixLib;
using System.Collections;
using LANLANIA;

/// <summary>
/// Parses signature files and keeps the entries found per file
/// </summary>
internal sealed class SettingsParser
{
    /// <summary>
    /// Add the signature file 
    /// </summary>
    /// <param name="strSignFile">signature file</param>
    /// <param name="dicMySignature">dictionary of signatures</param>
    /// <returns>whether a quoted value is still open at the end of the file</returns>
    internal static bool ParseFile(string strSignFile, Dictionary<string, Dictionary<string, string>> dicMySignature)
    {         
        // Every line read is counted, including the ones skipped below, so stored numbers are
        // 1-based physical line numbers in the file.
        int nLineNum = 0;
        // True while a quoted value opened on an earlier line has not yet been closed; this is
        // also the return value.
        bool bOddQuota = false;
        // Set when a keyword line starts an entry whose terminator has not appeared yet, so that
        // later lines are scanned for the terminator.
        bool bInEntry = false;
        // Holds the last line that got past the quote and marker filtering, not simply the
        // previous physical line.
        string strPrevLine = string.Empty;
        string strEntryLine = string.Empty;

        // The static target is switched to the caller's dictionary, so later ParseAgentLine calls
        // write into it.
        mdicSignatures = dicMySignature;
        // Any entries from an earlier parse of the same file are discarded.
        dicMySignature[strSignFile] = new System.Collections.Generic.Dictionary<string, string>();
        msSigFileCurName = strSignFile;
        using (System.IO.TextReader tr = System.IO.File.OpenText(strSignFile))
        {
            string strLine;
            try
            {
                // If an exception is thrown, the rest of the file is not read, but the code after
                // the catch still runs.
                while ((strLine = tr.ReadLine()) != null)
                {
                    // Trimming happens before tabs become spaces, so only inner tabs turn into
                    // spaces.
                    strLine = strLine.Trim().Replace('\t', ' ');
                    ++nLineNum;
                    if (!bOddQuota) //common case!
                    {
                        // Lines that begin with the marker string are skipped whole.
                        if (strLine.TrimStart().StartsWith(ResourceStrings.ResolveString(429122690), System.StringComparison.Ordinal))
                        {
                            continue;
                        }
                        int nSemiIdx = strLine.IndexOf(ResourceStrings.ResolveString(429122690));
                        int nQuota1stIdx = strLine.IndexOf('"');
                        // The second quote is searched for only after the first, so -1 here means
                        // the line has at most one quote.
                        int nQuota2ndIdx = (nQuota1stIdx > -1) ? strLine.IndexOf('"', nQuota1stIdx + 1) : -1;
                        // With the marker present and no quote, the line is cut at the marker and
                        // the rest is kept.
                        if (nSemiIdx > -1 && nQuota1stIdx == -1)
                        {
                            strLine = strLine.Substring(0, nSemiIdx).Trim();
                        }
                        else if ((nSemiIdx <= -1 && nQuota1stIdx > -1)
                            || (nSemiIdx > -1 && nQuota1stIdx > -1 && nQuota1stIdx < nSemiIdx)
                            )
                        {                                   
                            // Lines whose first quote comes before any marker are dropped whole;
                            // with only one quote on the line, the value counts as open, and the
                            // following lines are skipped until one holds a quote.
                            if (nQuota2ndIdx != -1)
                            {
                                bOddQuota = false;
                            }
                            else
                            {
                                bOddQuota = true;
                            }
                            continue;
                        }
                        else if (nSemiIdx > -1 && nQuota1stIdx > -1
                            && nQuota1stIdx > nSemiIdx)
                        {
                            // The quote lies after the marker, so it is cut away with the rest of
                            // the line; a line with neither marker nor quote passes through
                            // unchanged.
                            strLine = strLine.Substring(0, nSemiIdx).Trim();
                        }
                        // Lines left empty after cutting are skipped and do not become
                        // strPrevLine.
                        if (strLine.Length == 0)
                        {
                            continue;
                        }
                    }
                    else 
                    {                               
                        // Inside an open quote every line is skipped; the first line containing
                        // any quote closes the value and is skipped as well.
                        int nIdx = strLine.IndexOf('"');
                        if (nIdx > -1)
                        {
                            bOddQuota = false;
                        }
                        continue; //just ignore it
                    }
                    string strKeyword = string.Empty;
                    // Keyword detection is off when this line contains the excluding string or
                    // when the previous kept line equals that string exactly.
                    if (!strLine.Contains(ResourceStrings.ResolveString(429118431))
                        && strPrevLine != ResourceStrings.ResolveString(429118431))
                    {
                        // The ten candidates are tried in this fixed order, so a line containing
                        // several of them gets the first one listed; the second candidate is taken
                        // only when the line lacks its companion string.
                        if (strLine.Contains(ResourceStrings.ResolveString(429118380)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118380);
                        }
                        else if (strLine.Contains(ResourceStrings.ResolveString(429118340)) && !strLine.Contains(ResourceStrings.ResolveString(429118354)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118340);
                        }
                        else if (strLine.Contains(ResourceStrings.ResolveString(429118326)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118326);
                        }
                        else if (strLine.Contains(ResourceStrings.ResolveString(429118284)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118284);
                        }
                        else if (strLine.Contains(ResourceStrings.ResolveString(429118302)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118302);
                        }
                        else if (strLine.Contains(ResourceStrings.ResolveString(429118262)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118262);
                        }
                        else if (strLine.Contains(ResourceStrings.ResolveString(429118222)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118222);
                        }
                        else if (strLine.Contains(ResourceStrings.ResolveString(429118233)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118233);
                        }
                        else if (strLine.Contains(ResourceStrings.ResolveString(429118194)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118194);
                        }
                        else if (strLine.Contains(ResourceStrings.ResolveString(429118155)))
                        {
                            strKeyword = ResourceStrings.ResolveString(429118155);
                        }
                    }
                    if (strKeyword.Length > 0)
                    {
                        // The keyword is cancelled when the terminator already appears before it
                        // on this line.
                        if (strLine.Contains(ResourceStrings.ResolveString(429118117))
                            && strLine.IndexOf(ResourceStrings.ResolveString(429118117)) < strLine.IndexOf(strKeyword))
                        {
                            strKeyword = string.Empty;
                        }
                        else
                        {
                            // Otherwise the keyword is also cancelled when the terminator starts
                            // three characters before the end of the previous kept line; for
                            // example, a previous line of length 12 with the terminator at index
                            // 9.
                            int nEndIdx = strPrevLine.IndexOf(ResourceStrings.ResolveString(429118117));
                            if (nEndIdx + 3 == strPrevLine.Length)
                            {
                                strKeyword = string.Empty;
                            }
                        }
                    }
                    if (strKeyword.Length > 0)
                    {
                        // A new keyword line replaces any entry still open, so that entry's start
                        // line is lost.
                        bInEntry = true;
                        // When the line begins with the keyword, the entry's name comes from the
                        // previous kept line; otherwise it comes from this line.
                        if (strLine.StartsWith(strKeyword))
                        {
                            strEntryLine = strPrevLine;
                        }
                        else
                        {
                            strEntryLine = strLine;
                        }
                        // A terminator on the keyword line closes the entry at once.
                        if (strLine.Contains(ResourceStrings.ResolveString(429118117)))
                        {
                            bInEntry = false;
                            // The last candidate keyword marks a naming entry, which only sets the
                            // name used by the entries that follow; every other keyword stores a
                            // key into the map.
                            if (strKeyword == ResourceStrings.ResolveString(429118155))
                            {
                                ParseMibOIDLine(strEntryLine);
                            }
                            else
                            {
                                // The line number passed is that of the line holding the
                                // terminator.
                                ParseAgentLine(strEntryLine, nLineNum);
                            }
                        }
                    }
                    else
                    {
                        // Lines without a keyword matter only inside an open entry, where the
                        // first one holding the terminator ends it.
                        if (bInEntry)
                        {
                            if (strLine.Contains(ResourceStrings.ResolveString(429118117)))
                            {
                                bInEntry = false;
                                // The check looks at the line before the terminator line, and
                                // ParseMibOIDLine receives strEntryLine, as on the one-line path.
                                if (strPrevLine.Contains(ResourceStrings.ResolveString(429118155)))
                                {
                                    ParseMibOIDLine(strEntryLine);
                                }
                                else
                                {
                                    ParseAgentLine(strEntryLine, nLineNum);
                                }
                            }
                        }
                    }
                    // Only lines that reach this point update strPrevLine; skipped marker, quoted
                    // and empty lines do not.
                    strPrevLine = strLine;
                }
            }
            catch (Exception e)
            {
                // The warning carries the full exception text, and bOddQuota keeps whatever value
                // it had when the error occurred.
                Trace.TraceWarning(ResourceStrings.ResolveString(429118127) + e.ToString());
            }
        }
        // Cross-filling runs even when reading stopped on an exception, and it works on
        // MibLoader.ModuleSymbols rather than on the dictionary filled here.
        AddOtherOids();
        // True means the file ended inside a quoted value.
        return bOddQuota;
    }

    /// <summary>
    /// Compares the current file's symbol table with every other table in MibLoader.ModuleSymbols
    /// by the part of each value before its first colon, and adds to each side the keys that the
    /// other side has under a shared prefix but that this side lacks, with the resolved suffix
    /// appended.
    /// </summary>
    private static void AddOtherOids()
    {
        // The current file must already be a key of ModuleSymbols.
        var dicCurDic = MibLoader.ModuleSymbols[msSigFileCurName];
        var dicCurSigns = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> item in dicCurDic)
        {
            // Each value must contain a colon, or Substring throws; a value such as abc:12 is
            // compared as abc.
            dicCurSigns[item.Key] = item.Value.Substring(0, item.Value.IndexOf(':'));

        }
        // A copy of the file names, minus the current one, fixes the set of tables to visit.
        var lstSigFiles = new List<string>(MibLoader.ModuleSymbols.Keys);
        lstSigFiles.Remove(msSigFileCurName);

        for (int fileIdx = 0; fileIdx < lstSigFiles.Count; fileIdx++)
        {
            var dicOtherSigns = MibLoader.ModuleSymbols[lstSigFiles[fileIdx]];
            // Lookups use this snapshot, so keys added to dicOtherSigns below are not seen again
            // in this pass.
            var dicOtherDic = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> item in dicOtherSigns)
            {
                dicOtherDic[item.Key] = item.Value.Substring(0, item.Value.IndexOf(':'));
            }
            string strPreValue = string.Empty;
            bool bFirstRun = true;
            foreach (KeyValuePair<string, string> item in dicCurSigns)
            {
                // bFirstRun is reused to mean the previous prefix was found in the other table. A
                // run of equal prefixes that was not found is skipped without another lookup,
                // while a found prefix is checked again for each key; for prefixes A, A, B with A
                // absent, the second A is skipped and B is looked up.
                if ((bFirstRun) || (strPreValue != item.Value))
                {
                    strPreValue = item.Value;
                    bFirstRun = dicOtherDic.ContainsValue(strPreValue);
                    if (bFirstRun)
                    {
                        if (!dicOtherDic.ContainsKey(item.Key))
                        {
                            // The key is missing on the other side, so it is added there with the
                            // shared prefix plus the resolved suffix.
                            dicOtherSigns[item.Key] = strPreValue + ResourceStrings.ResolveString(429121651);
                        }
                    }
                }
            }
            // The second pass mirrors the first, adding to the current table each key of the other
            // table whose prefix the current file has.
            strPreValue = string.Empty;
            bFirstRun = true;
            foreach (KeyValuePair<string, string> item in dicOtherDic)
            {
                if ((bFirstRun) || (strPreValue != item.Value))
                {
                    strPreValue = item.Value;
                    bFirstRun = dicCurSigns.ContainsValue(strPreValue);
                    if (bFirstRun)
                    {
                        if (!dicCurSigns.ContainsKey(item.Key))
                        {
                            // dicCurSigns was built once, before the file loop, so keys added to
                            // dicCurDic here are not offered to the files visited later.
                            dicCurDic[item.Key] = strPreValue + ResourceStrings.ResolveString(429121651);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the first space- or tab-separated token of the entry line as the name that following
    /// ParseAgentLine calls attach to their keys; the line must hold at least one token, or the
    /// indexing throws.
    /// </summary>
    private static void ParseMibOIDLine(string strLine)
    {
        char[] charSeparators = new char[] { ' ', '\t' };
        string[] astrLineParts = strLine.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
        msKeyName = astrLineParts[0];
    }

     /// <summary>
     /// Stores the first token of the entry line as a key in the current file's map, with the
     /// current name, the resolved separator and the line number as its value; a repeated key keeps
     /// only its last value.
     /// </summary>
     private static void ParseAgentLine(string strLine, int nLineNum)
     {
         char[] charSeparators = new char[] { ' ', '\t' };
         string[] astrLineParts = strLine.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);
         string strKey = astrLineParts[0];
         mdicSignatures[msSigFileCurName][strKey] = msKeyName + ResourceStrings.ResolveString(429121651) + nLineNum;
     }

    #region members
    /// <summary>
    /// Static state shared by all ParseFile calls: the file being parsed, the dictionary receiving
    /// its entries, and the name set by the last naming entry, which is not reset and so carries
    /// over into the next file.
    /// </summary>
    static string msSigFileCurName = string.Empty;
    static Dictionary<string, Dictionary<string, string>>  mdicSignatures = new Dictionary<string, Dictionary<string, string>>();
    static string msKeyName = string.Empty;
    #endregion
}  
	
/// <summary>
/// Scans the folders of the current task and builds its filter information
/// </summary>
internal sealed class FolderScanner
{
    /// <summary>
    /// Makes the task filter information from the signature files and the extend values of the current task
    /// </summary>
    /// <param name="astrInfoFiles">receives the error messages</param>
    /// <returns>Task information key and value</returns>
    internal static Dictionary<string, bool> ScanFolders(List<string> astrInfoFiles)
    {
        // Maps each filter key to a bool; for keys built here, the key's trailing suffix and its
        // value agree.
        Dictionary<string, bool> hInfoTasks = new Dictionary<string, bool>();
        MibLoader signMy = null;
        MibLoader sigExtend = null;

        try
        {
            Trace.TraceInformation(ResourceStrings.ResolveString(429106913));
            // Signature files are the files in the task's folders whose full path matches a
            // wildcard key of omitMibFilesReport.
            List<String> lstAllSignFiles = mlstGetSignFiles();
            if (lstAllSignFiles.Count > 0)
            {
                signMy = new MibLoader(lstAllSignFiles);
                // Each flag becomes a key with one of two suffixes, chosen by the flag; the suffix
                // paired with true is the one tested later on the extend keys.
                foreach(KeyValuePair<string, bool> item in signMy.TableColumnFlags)
                {
                    if (!item.Value)
                    {
                        hInfoTasks[item.Key + ResourceStrings.ResolveString(429119866)] = false;
                    }
                    else
                    {
                        hInfoTasks[item.Key + ResourceStrings.ResolveString(429113900)] = true;
                    }
                }
            }
            Trace.TraceInformation(ResourceStrings.ResolveString(429106861));
            var lstMibFilesPath = new List<string>();
            var astrExtends = new List<string>();
            // The extend filters are the keys of omitOidsReport.
            foreach (string item in AppLauncher.TaskInfo.omitOidsReport.Keys)
            {
                astrExtends.Add(item);
            }
            if (astrExtends.Count > 0)
            {
                // Every file in every existing folder is loaded to resolve object names, with no
                // wildcard filtering; folders that do not exist are skipped.
                foreach (string item in AppLauncher.TaskInfo.lstMibFolders)
                {
                    if (Directory.Exists(item))
                    {
                        lstMibFilesPath.AddRange(Directory.GetFiles(item));
                    }
                }
                sigExtend = new MibLoader(lstMibFilesPath);
                foreach (string item in astrExtends)
                {
                    var strFilter = item;
                    var strFilterSub = string.Empty;
                    // A filter ending in either suffix loses its last two characters, which are
                    // kept in strFilterSub and appended again after resolution.
                    if (strFilter.Length >= 2)
                    {
                        if (strFilter.EndsWith(ResourceStrings.ResolveString(429113900)) || strFilter.EndsWith(ResourceStrings.ResolveString(429119866)))
                        {
                            strFilterSub = strFilter.Substring(strFilter.Length - 2);
                            strFilter = strFilter.Substring(0, strFilter.Length - 2);
                        }
                    }
                    string strFullFilter = string.Empty;
                    var astrFilterSegs = strFilter.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
                    // Segments are walked from the end. Trailing numeric segments are prepended
                    // one by one with the resolved separator, and the first non-numeric segment
                    // from the right ends the walk; for name.3.4 the result is the OID of name,
                    // then the separator and 3, then the separator and 4.
                    for (int i = astrFilterSegs.Length - 1; i >= 0; --i)
                    {
                        int nSeg;
                        if (int.TryParse(astrFilterSegs[i], out nSeg))
                        {
                            strFullFilter = ResourceStrings.ResolveString(429122777) + astrFilterSegs[i] + strFullFilter;
                            continue;
                        }
                        if (sigExtend.OidByObjectName.ContainsKey(astrFilterSegs[i]))
                        {
                            strFullFilter = sigExtend.OidByObjectName[astrFilterSegs[i]] + strFullFilter;
                        }
                        else
                        {
                            // An unknown name replaces everything built so far with the whole
                            // filter, minus its suffix.
                            strFullFilter = strFilter;
                        }
                        break;
                    }
                    // A filter made only of numeric segments keeps just the rebuilt numbers, and
                    // an empty filter yields just the suffix.
                    strFullFilter += strFilterSub;

                    // Only the true suffix gives true; no suffix, or the other suffix, gives
                    // false, and a later filter that maps to the same key overwrites the earlier
                    // value.
                    if (strFilterSub == ResourceStrings.ResolveString(429113900))
                    {
                        hInfoTasks[strFullFilter] = true;
                    }
                    else //default is false
                    {
                        hInfoTasks[strFullFilter] = false;
                    }
                }
            }
        }
        catch (Exception e)
        {
            // The formatted message goes both to the trace and to the caller's list, and the keys
            // added before the failure are still returned.
            string strException = string.Format(AppResources.ResourceText096(), e.Message);
            Trace.TraceError(AppLauncher.GetCallerName() + strException + e.StackTrace);
            astrInfoFiles.Add(strException);
            // These traces record which loader was never created.
            if (signMy == null)
            {
                Trace.TraceError(ResourceStrings.ResolveString(429106794));
            }
            if (sigExtend == null)
            {
                Trace.TraceError(ResourceStrings.ResolveString(429106752));
            }
        }
        // Loader messages are collected even after a failure, for each loader that was built.
        if (signMy != null)
        {
            astrInfoFiles.AddRange(signMy.GetAllMessages());
        }
        if (sigExtend != null)
        {
            astrInfoFiles.AddRange(sigExtend.GetAllMessages());
        }

        Trace.TraceInformation(ResourceStrings.ResolveString(429106783));
        return hInfoTasks;
    }

    /// <summary>
    /// Lists the files of every existing task folder and keeps those whose path matches any
    /// wildcard key of omitMibFilesReport, in folder order and then in the order Directory.GetFiles
    /// returns them.
    /// </summary>
    private static List<string> mlstGetSignFiles()
    {
        List<String> lstSignFiles = new List<String>();
        List<String> lstAllFiles = new List<string>();
        foreach (string item in AppLauncher.TaskInfo.lstMibFolders)
        {
            if (Directory.Exists(item))
            {
                lstAllFiles.AddRange(Directory.GetFiles(item));
            }
        }
        
        foreach (string item in lstAllFiles)
        {
            // Files are selected by full path against the wildcard keys of omitMibFilesReport.
            if (MatchesWildcard(item, AppLauncher.TaskInfo.omitMibFilesReport))
            {
                lstSignFiles.Add(item);
            }
        }
        return lstSignFiles;
    }

    internal static void RemoveExcluded(List<string> lstAllMibFiles)
    {
        // The walk goes backwards so that RemoveAt does not shift the entries still to be checked.
        for (int i = lstAllMibFiles.Count - 1; i >= 0; --i)
        {
            var strfile = lstAllMibFiles[i];
            if (IsExcluded(strfile))
            {
                lstAllMibFiles.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// A file is excluded when its path matches any wildcard key of omitMibFilesLoad.
    /// </summary>
    internal static bool IsExcluded(string strFile)
    {
        return MatchesWildcard(strFile, AppLauncher.TaskInfo.omitMibFilesLoad);
    }

    /// <summary>
    /// Fills hashTable from name=value lines. The table is cleared first, so a missing file leaves
    /// it empty and a failing file leaves it partly filled; failures are traced, and a message is
    /// added to lstStrFiles.
    /// </summary>
    internal static void ReadConfigFile(string strFile, Hashtable hashTable, List<string> lstStrFiles)
    {
        System.IO.StreamReader sr = null;
        try
        {
            hashTable.Clear();
            Trace.TraceInformation(ResourceStrings.ResolveString(429106706) + strFile);
            if (File.Exists(strFile))
            {
                // The file is read with Encoding.Default rather than with a fixed encoding.
                sr = new StreamReader(strFile, Encoding.Default);

                string strline;
                int nNameValuePair = 0;
                while ((strline = sr.ReadLine()) != null)
                {
                    strline = strline.Trim();
                    // Blank lines and lines starting with '#' are skipped.
                    if (string.IsNullOrEmpty(strline) || strline.TrimStart()[0] == '#')
                    {
                        continue;
                    }
                    string[] astrPair = strline.Split('=');
                    // A line with no '=', or with more than one, gets the boxed integer 1 as its
                    // value; only exactly one '=' gives the trimmed text after it, so a=b=c stores
                    // 1 under a.
                    object objValue = 1;
                    if (astrPair.Length == 0)
                    {
                        return;
                    }
                    else if (astrPair.Length == 2)
                    {
                        objValue = astrPair[1].Trim();
                    }
                    // A repeated name overwrites its earlier value.
                    hashTable[astrPair[0].Trim()] = objValue;
                    // Only the first 15 pairs are traced; the 16th traces a single resolved
                    // notice, and later pairs trace nothing.
                    if (++nNameValuePair <= 15)
                    {
                        Trace.TraceInformation(new string(' ', 8) + strline);
                    }
                    else if (nNameValuePair == 16)
                    {
                        Trace.TraceInformation(new string(' ', 8) + ResourceStrings.ResolveString(429128036));
                    }
                }

                sr.Close();
            }
            else
            {
                Trace.TraceInformation(ResourceStrings.ResolveString(429106672) + strFile);
            
            }
        }
        catch (Exception e)
        {
            Trace.TraceError(ResourceStrings.ResolveString(429106639) + strFile + ResourceStrings.ResolveString(429106649) + e.ToString());
            // The caller's list gets only the exception message, while the trace gets the full
            // exception.
            lstStrFiles.Add(ResourceStrings.ResolveString(429106639) + strFile + ResourceStrings.ResolveString(429106649) + e.Message);
        }
    }

    /// <summary>
    /// Checks whether the key matches any wildcard key of the table
    /// </summary>
    /// <param name="key"></param>
    /// <param name="targetTable"></param>
    /// <returns>whether a matching key exists</returns>
    internal static bool MatchesWildcard(string key, Hashtable targetTable)
    {
        bool bFound = false;
        // The scan stops at the first table key that AD_Utils.IsInWildcards accepts for this key;
        // only keys are used, never values, and an empty table gives false.
        foreach (DictionaryEntry item in targetTable)
        {
            if (AD_Utils.IsInWildcards(key, item.Key.ToString()))
            {
                bFound = true;
                break;
            }
        }
        return bFound;
    }

    internal static bool MatchesAnyWildcard(string key, IEnumerable<string> listKeyNames)
    {
        // The names become Hashtable keys so that MatchesWildcard can test them, and duplicate
        // names collapse into one key.
        Hashtable tableKeyNames = new Hashtable();
        foreach (string item in listKeyNames)
        {
            tableKeyNames[item] = 0;
        }
        return MatchesWildcard(key, tableKeyNames);
    }

    internal static bool IsDifferent(string key1, string key2)
    {
        // Uses the string inequality operator, which compares by value, so two nulls count as
        // equal.
        return key1 != key2;
    }

    internal static bool OmitProp_Report(string key1, Dictionary<string, bool> dicFileNames)
    {
        // True when key1 itself is a key of dicFileNames or, failing that, when HasWildcardEntry
        // finds a shorter prefix with the true suffix; the stored bool values are never read.
        bool bFound = dicFileNames.ContainsKey(key1);
        if (!bFound)
        {
            bFound = HasWildcardEntry(key1, dicFileNames);
        }
        return bFound;
    }

    /// <summary>
    /// this function is to parse "Filter" to see whether target type key exists
    /// </summary>
    /// <param name="key"></param>
    /// <param name="dicDecls"></param>
    /// <returns></returns>
    internal static bool HasUnknownNames(string key, List<string> dicDecls)
    {
        // The key is split into tokens on commas and spaces, and each token is tested against both
        // omit IP lists; the result is true if any token matches and false for an empty key.
        char[] separators = new char[] { ',', ' ' };
        bool bFilter = false;
        var strfilters = new List<string>(key.Split(separators, StringSplitOptions.RemoveEmptyEntries));
        CTaskInfo infoCurTask = AppLauncher.TaskInfo;
        if (strfilters.Count > 0)
        {
            using (List<string>.Enumerator filterEnumerator = strfilters.GetEnumerator())
            {
                string strItem;
                while (filterEnumerator.MoveNext())
                {
                    strItem = filterEnumerator.Current;
                    if (infoCurTask.omitIpGather.Contains(strItem)
                        || infoCurTask.omitIpReport.Contains(strItem))
                    {
                        bFilter = true;
                    }
                }
            }
        }
        return bFilter;
    }

    internal static bool FindInvalidNames(string key, List<string> listNetPrefix)
    {
        char[] separators = new char[] { ',', ' ' };
        bool bFilters = false;
        var strfilters = new List<string>(key.Split(separators, StringSplitOptions.RemoveEmptyEntries));
        CTaskInfo infoCurTask = AppLauncher.TaskInfo;
        
        // Every key of both omit lists becomes an included range of a single IpRangeSet.
        var lstPrefix = new List<IpRangeSet.RangeItem>();
        foreach (string item in infoCurTask.omitIpGather.Keys)
        {
            lstPrefix.Add(new IpRangeSet.RangeItem(item, IpRangeSet.RangeKind.Include));
        }
        foreach (string item in infoCurTask.omitIpReport.Keys)
        {
            lstPrefix.Add(new IpRangeSet.RangeItem(item, IpRangeSet.RangeKind.Include));
        }
        IpRangeSet netPrefix = new IpRangeSet(lstPrefix);
        if (strfilters.Count > 0)
        {
            // Tokens are tested from last to first, stopping at the first one the set contains.
            for (int i = strfilters.Count - 1; i >= 0; --i)
            {
                string strFilter = strfilters[i];
                try
                {
                    if (netPrefix.Contains(strFilter))
                    {
                        bFilters = true;
                        break;
                    }
                }
                catch (Exception e)
                {
                    // A token that makes Contains throw is recorded once per distinct message text
                    // and then skipped, and the remaining tokens are still tested.
                    string strException = strFilter + ResourceStrings.ResolveString(429116398) + e.Message;
                    if (!listNetPrefix.Contains(strException))
                    {
                        listNetPrefix.Add(strException);
                        Trace.TraceInformation(ResourceStrings.ResolveString(429106609) + strException);
                    }
                }
            }
        }
        return bFilters;
    }

    internal static IpRangeSet GetIPs_Gather()
    {
        // Builds an IP range set that includes each agent option's ip and excludes each key of
        // omitIpGather, with all includes added before the excludes.
        CTaskInfo infoCurTask = AppLauncher.TaskInfo;
        var lstOidInfo = new List<IpRangeSet.RangeItem>();
        NetworkAgentOption option;
        using (List<NetworkAgentOption>.Enumerator enumOption = infoCurTask.lstAgentOption.GetEnumerator())
        {
            while (enumOption.MoveNext())
            {
                option = enumOption.Current;
                lstOidInfo.Add(new IpRangeSet.RangeItem(option.ip, IpRangeSet.RangeKind.Include));
            }
        }
        foreach (string item in infoCurTask.omitIpGather.Keys)
        {
            lstOidInfo.Add(new IpRangeSet.RangeItem(item, IpRangeSet.RangeKind.Exclude));
        }

        return new IpRangeSet(lstOidInfo);
    }

    internal static bool HasWildcardEntry(string key1, Dictionary<string, bool> dicFileNames)
    {
        // Repeatedly cuts key1 at its last resolved separator and checks whether the shorter
        // prefix plus the true suffix is a key. For parts a, b and c joined by the separator, it
        // tries a and b with the suffix, then a with the suffix; the full key is never tried, and
        // a key without the separator gives false.
        bool bFound = false;
        int nIdx;
        while ((nIdx = key1.LastIndexOf(ResourceStrings.ResolveString(429122777))) > -1)
        {
            key1 = key1.Substring(0, nIdx);
            if (dicFileNames.ContainsKey(key1 + ResourceStrings.ResolveString(429113900)))
            {
                bFound = true;
                break;
            }
        }
        return bFound;
    }

    internal static void LoadOmits()
    {
        // Delegates to the current task info.
        AppLauncher.TaskInfo.LoadOmits();
    }
}
