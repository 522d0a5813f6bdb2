/*
 * Builds the text of a change report that compares a baseline snapshot file with a current one.
 * Generate drives the run. It first writes the footer fragments. If the current file exists, it
 * loads MIB files and property exclusions, has ChangeComparer diff the two files, then filters,
 * decodes and renders the resulting change elements as rows. It builds the header last. Each
 * report section accumulates in its own StringBuilder, and BuildReportText joins them with the
 * error list in a fixed order, so it is meant to be called after Generate. Cancellation goes
 * through the progress bar and surfaces as an exception whose message is CancelMessage.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Collections.Generic;
using NetWrixLib;
using NetWrixLib.DataBase;
using Lextm.SharpSnmpLib;
using LANLANIA;

/// <summary>
/// Section builders are only appended to, apart from the reset in Generate's catch, so a second
/// Generate on the same instance adds to the text of the first.
/// </summary>
internal sealed class ChangeReportWriter
{
    /// <summary>
    /// Neither name is checked here. An empty old name is treated later as no baseline: no
    /// comparison is run and no totals are written.
    /// </summary>
    public ChangeReportWriter(string fileNameOld, string fileNameNew)
    {
        m_fileNameOld = fileNameOld;
        m_fileNameNew = fileNameNew;
    }

    /// <summary>
    /// Static, so these sums are shared by every instance in the process. UpdateTotals adds to them
    /// when accumulating, ResetTotals clears them, and AppendTotals writes them out.
    /// </summary>
    static public long TotalAdded       = 0;
    static public long TotalModified    = 0;
    static public long TotalDeleted     = 0;

    /// <summary>
    /// Holds the change elements taken from the snapshot's Items. The filters below shrink it. It
    /// stays null when no baseline file is set, and BuildChangeDetails treats null as empty.
    /// </summary>
    private ArrayList Result;
    /// <summary>
    /// Set from ChangeComparer.CompareFiles. Its added, modified and removed counters are lowered
    /// as elements are filtered out, so the totals match the rows that remain.
    /// </summary>
    private ScanStatistics m_statistics;
    private bool m_bPlainMode;
    /// <summary>
    /// Optional. When it is null, no progress is shown and CheckCancel never throws, even if
    /// SetCancelled(true) was called.
    /// </summary>
    public ProgressBarF ProgressBar;
    /// <summary>
    /// Set by LoadMibs before any comparison. AppendChangeRow uses it to turn property names into
    /// qualified names, which become sort keys.
    /// </summary>
    private MibLoader m_mibLoader;

    /// <summary>
    /// Each builder is filled by one Append or Build method and read back through its matching Get
    /// method; BuildReportText decides which of them reach the final text.
    /// </summary>
    private StringBuilder sb_Header         = new StringBuilder();
    private StringBuilder sb_Footer         = new StringBuilder();
    private StringBuilder sb_FirstStatus    = new StringBuilder();
    private StringBuilder sb_SecondStatus   = new StringBuilder();
    private StringBuilder sb_BodyFooter     = new StringBuilder();
    private StringBuilder sb_ColumnNames    = new StringBuilder();
    private StringBuilder sb_ChangeDetails  = new StringBuilder();
    private StringBuilder sb_NoChanges      = new StringBuilder();
    private StringBuilder sb_Totals         = new StringBuilder();
    private StringBuilder sb_ExpiryNotice   = new StringBuilder();

    /// <summary>
    /// AddError skips exact duplicates, but CompareSnapshots, BuildChangeDetails and Generate's
    /// header catch add to this list directly.
    /// </summary>
    private List<string> m_lstErrorsList    = new List<string>();
    private bool m_bNoChanges               = false;
    /// <summary>
    /// Stays None until AppendFirstStatus or AppendSecondStatus runs. BuildHeader and
    /// AppendNoChangesNotice both branch on whether it is still None.
    /// </summary>
    private ExecutionStatus m_status        = ExecutionStatus.None;
    private bool m_bAccumulateTotals        = false;

    private string m_fileNameOld            = string.Empty;
    private string m_fileNameNew            = string.Empty;

    private bool m_bAttach             = false;
    private bool m_bCancelled               = false;
    /// <summary>
    /// CheckCancel throws with this text, and Generate tells a cancellation from a real failure by
    /// comparing ex.Message with it. A replacement value must therefore differ from any genuine
    /// error message.
    /// </summary>
    public string CancelMessage = ResourceStrings.ResolveString(429115595);
    /// <summary>
    /// Used only by InitProgressTitle: a step counter such as 2 of 3 is added to the title only
    /// when TotalSteps is above 1.
    /// </summary>
    public int CurrentStep  = 1;
    public int TotalSteps   = 1;

    /// <summary>
    /// Replaced by LoadExclusions on each Generate and passed to FolderScanner.OmitProp_Report for
    /// every change detail.
    /// </summary>
    private Dictionary<string, bool> m_DictionaryExcludePropertyTypes = new Dictionary<string, bool>();

    public string GetHeader()           { return sb_Header.ToString(); }
    public string GetFooter()         { return sb_Footer.ToString(); }
    public string GetFirstStatus()      { return sb_FirstStatus.ToString(); }
    public string GetSecondStatus()     { return sb_SecondStatus.ToString(); }
    public string GetBodyFooter()         { return sb_BodyFooter.ToString(); }
    public string GetColumnNames()            { return sb_ColumnNames.ToString(); }
    public string GetChangeDetails()    { return sb_ChangeDetails.ToString(); }
    public string GetNoChangesNotice()    { return sb_NoChanges.ToString(); }
    public string GetTotals()           { return sb_Totals.ToString(); }
    public string GetExpiryNotice()     { return sb_ExpiryNotice.ToString(); }

    public List<string> GetErrors()     { return m_lstErrorsList; }
    public bool IsNoChanges()            { return m_bNoChanges; }
    public ExecutionStatus GetStatus()  { return m_status; }

    public bool IsAccumulatingTotals()          { return m_bAccumulateTotals; }
    public void SetAccumulatingTotals(bool value)   { m_bAccumulateTotals = value; }

    public string GetBaselineFile()     { return m_fileNameOld; }
    public string GetCurrentFile()      { return m_fileNameNew; }
    public ScanStatistics GetSnapshot() { return m_statistics; }

    public bool IsPlainMode()                   { return m_bPlainMode; }
    public void SetPlainMode(bool value)        { m_bPlainMode = value; }

    public bool IsAttach()                   { return m_bAttach; }
    public void SetAttach(bool value)      { m_bAttach = value; }

    public bool IsCancelled()                   { return m_bCancelled; }
    public void SetCancelled(bool value)        { m_bCancelled = value; }

    /// <summary>
    /// Never throws to the caller. Failures are logged, and the header is still built afterwards.
    /// </summary>
    public void Generate()
    {
        try
        {
            // m_bNoChanges starts true. Only BuildChangeDetails sets it false, and only when change
            // rows exist.
            m_status = ExecutionStatus.None;
            m_bNoChanges = true;
            // These two sections are written before anything can fail. The catch below empties the
            // body footer again, but the footer survives.
            AppendBodyFooter();
            AppendFooter();

            if (File.Exists(GetCurrentFile()))
            {
                InitProgressTitle();
                // Order matters: RemoveExcludedProperties inside CompareSnapshots uses both
                // m_mibLoader and the exclusion dictionary, so both must be loaded before the
                // comparison.
                m_mibLoader = LoadMibs();
                m_DictionaryExcludePropertyTypes = LoadExclusions();
                CompareSnapshots();
                // Relies on Result and m_statistics set by CompareSnapshots just above.
                BuildChangeDetails();
            }
            else
            {
                // If the current snapshot file is missing, the run fails unless IsAttach is
                // set. When it is set, only the status and no-changes text are written.
                if (!IsAttach())
                {
                    // Caught by this method's own catch, which logs it. The caller sees the
                    // failure only through status, header text and the trace.
                    throw new Exception(ResourceStrings.ResolveString(429107643) + GetCurrentFile() + ResourceStrings.ResolveString(429107615));
                }

                if (IsFirstSnapshot(GetCurrentFile()))
                {
                    AppendFirstStatus();
                    AppendSecondStatus();
                }
                AppendNoChangesNotice();
            }
        }
        catch (Exception ex)
        {
            // Rows, column names and the body footer are thrown away, so a failed or cancelled run
            // never shows a partial change list. The header, statuses, totals and error list are
            // kept.
            sb_ChangeDetails = new StringBuilder();
            sb_BodyFooter = new StringBuilder();
            sb_ColumnNames = new StringBuilder();

            // The formatted message is only traced, not added to the list. So a failure outside
            // CompareSnapshots and BuildChangeDetails, such as the missing-file exception, adds
            // nothing to the errors.
            if (GetErrors().Count == 0)
            {
                string Error = string.Format(AppResources.ResourceText032(), ex.Message);
                Trace.TraceError(Error);
            }

            // A cancellation from CheckCancel is logged as information rather than as an error
            // with a stack trace.
            if (ex.Message == CancelMessage)
            {
                Trace.TraceInformation(ResourceStrings.ResolveString(429107578) + ex.Message);
            }
            else
            {
                Trace.TraceError(ResourceStrings.ResolveString(429107543) + ex.Message + ResourceStrings.ResolveString(429107499) + ex.StackTrace);
            }
        }

        try
        {
            // Runs in its own try after the main work, so the header is written even after a
            // failure, and its wording reflects every error gathered so far. A failure here is
            // both traced and recorded as an error.
            BuildHeader();
        }
        catch (Exception ex)
        {
            string Error = string.Format(AppResources.ResourceText034(), ex.Message);
            Trace.TraceInformation(Error);
            GetErrors().Add(Error);
        }
    }

    /// <summary>
    /// Counts the files in the snapshot's folder that match a pattern built around the dump file
    /// extension. Fewer than two matches means there is no earlier snapshot to compare with.
    /// </summary>
    private bool IsFirstSnapshot(string fileName)
    {
        string folder = Path.GetDirectoryName(fileName);
        string[] files = Directory.GetFiles(folder, ResourceStrings.ResolveString(429113892) + AppConfig.DumpFileExt() + ResourceStrings.ResolveString(429114301));
        return files.Length < 2;
    }

    /// <summary>
    /// Example: with CurrentStep 2 and TotalSteps 3, the formatted step counter is appended to the
    /// title. With TotalSteps 1 the title is shown alone.
    /// </summary>
    private void InitProgressTitle()
    {
        if (null != ProgressBar)
        {
            string stepText = string.Empty;
            if (TotalSteps > 1)
            {
                stepText = ResourceStrings.ResolveString(429124701) + string.Format(AppResources.ResourceText078(), CurrentStep.ToString(), TotalSteps.ToString());
            }
            // A default title is set only when none exists, so a title set by the caller is kept.
            if (string.IsNullOrEmpty(ProgressBar.title))
            {
                ProgressBar.title = AppResources.ResourceText079();
            }
            ProgressBar.ShowTitle(ProgressBar.title + stepText);
            ProgressBar.ShowProgress(0, string.Empty);
        }
    }

    /// <summary>
    /// Fills Result with the filtered, decoded and sorted changes. Progress and cancellation are
    /// checked between stages. Any failure is recorded in the errors and rethrown, so Generate's
    /// catch also clears the partial output.
    /// </summary>
    private void CompareSnapshots()
    {
        try
        {
            Result = null;
            ChangeComparer comparer = new ChangeComparer();

            if (string.IsNullOrEmpty(GetBaselineFile()))
            {
                // Result stays null and m_statistics is not set here, so later code must cope with
                // both.
                return;
            }

            if (null != ProgressBar)
            {
                comparer.ProgressBar = ProgressBar;
            }

            m_statistics = comparer.CompareFiles(GetBaselineFile(), GetCurrentFile());
            CheckCancel();
            Result = GetSnapshot().Items;
            // Null object types become empty strings, because AppendChangeRow reads
            // strObjectType.Length and BuildChangeDetails compares it with type names.
            NormalizeObjectTypes(Result);

            ChangeElemComparer elemComparer = new ChangeElemComparer();
            int step = 1;

            if (null != ProgressBar)
            {
                // The remaining bar range is split over three stages. Example: max 10 and current
                // 4 give step 2. A full bar (current 10) is reset to 0, which gives step 3. Max 2
                // and current 1 give 0, which is raised to 1.
                if (ProgressBar.current >= ProgressBar.max)
                {
                    ProgressBar.current = 0;
                }
                step = (ProgressBar.max - ProgressBar.current) / 3;
                if (step < 1)
                {
                    step = 1;
                }
                Trace.TraceInformation(string.Concat(ResourceStrings.ResolveString(429107456), ProgressBar.max,
                                                     ResourceStrings.ResolveString(429107473), ProgressBar.current,
                                                     ResourceStrings.ResolveString(429107437), step));
                ProgressBar.ShowProgress(ProgressBar.current, string.Format(AppResources.ResourceText076(), string.Empty));
            }

            comparer.ProcessReport(GetSnapshot());
            if (null != ProgressBar)
            {
                CheckCancel();
                ProgressBar.ShowProgress(ProgressBar.current + step);
            }

            // This order is not the display order: BuildChangeDetails re-sorts the rows by a
            // composed key.
            Result.Sort(elemComparer);
            if (null != ProgressBar)
            {
                CheckCancel();
                ProgressBar.ShowProgress(ProgressBar.current + step);
            }

            // Whole objects are dropped first, then single properties, then the remaining values
            // are decoded. Each stage can remove elements and lower the snapshot counters.
            Result = RemoveExcludedObjects(Result);
            Result = RemoveExcludedProperties(Result);
            Result = DecodeValues(Result);

            ChangeDetailsComparer detailsComparer = new ChangeDetailsComparer();
            foreach (LANLANIAChangeElem tChange in Result)
            {
                // The display order of details is set later by AppendChangeRow, which re-sorts
                // them by qualified name.
                tChange.arrDetails.Sort(detailsComparer);
            }

            if (null != ProgressBar)
            {
                CheckCancel();
                ProgressBar.ShowProgress(ProgressBar.current + step);
            }
        }
        catch (Exception ex)
        {
            string message = string.Format(AppResources.ResourceText029(), ex.Message);
            Trace.TraceInformation(ResourceStrings.ResolveString(429107449) + message);
            GetErrors().Add(message);
            throw;
        }
    }

    private void NormalizeObjectTypes(ArrayList changes)
    {
        for (int i = 0; i < changes.Count; i++)
        {
            LANLANIAChangeElem tempElem = (LANLANIAChangeElem)changes[i];
            if (tempElem.strObjectType == null)
            {
                tempElem.strObjectType = string.Empty;
            }
        }
    }

    /// <summary>
    /// Both loops adjust their indices after RemoveAt: details are walked backwards, and elements
    /// step j back, so no entry is skipped. A FormatException from base64 decoding ends the run
    /// through CompareSnapshots' catch.
    /// </summary>
    private ArrayList DecodeValues(ArrayList changes)
    {
        int i_elem = changes.Count;
        for (int j = 0; j < i_elem; j++)
        {
            LANLANIAChangeElem tempElem = (LANLANIAChangeElem)changes[j];
            for (int k = tempElem.arrDetails.Count - 1; k >= 0; k--)
            {
                LANLANIAChangeDetails tempDet = (LANLANIAChangeDetails)tempElem.arrDetails[k];
                string tempStrOldVal = tempDet.strOldVal;
                string tempStrNewVal = tempDet.strNewVal;

                string oldPrefix = string.Empty;
                tempStrOldVal = SplitPrefix(tempStrOldVal, ref oldPrefix);

                string newPrefix = string.Empty;
                tempStrNewVal = SplitPrefix(tempStrNewVal, ref newPrefix);

                // This case is an old plain value against a new prefixed, base64-encoded one. The
                // new value is decoded with UTF-8 and then a second encoding. If either decodes to
                // the old text, only the encoding changed, so the detail is dropped.
                if (oldPrefix.Length == 0 && newPrefix.Length > 0)
                {
                    // The old value is unescaped here because SplitPrefix unescapes only when it
                    // finds a prefix, and none was found for this value.
                    tempStrOldVal = AD_Utils.UnescapeString(tempStrOldVal);
                    if (IsSameValue(tempStrNewVal, tempStrOldVal))
                    {
                        tempElem.arrDetails.RemoveAt(k);
                        continue;
                    }
                }

                // A prefixed value is decoded through DecodeOctetValue, which base64-decodes only
                // two recognised prefixes. Values with any other prefix keep the unescaped text
                // after the marker.
                if (oldPrefix.Length > 0)
                {
                    tempDet.strOldVal = DecodeOctetValue(tempStrOldVal, oldPrefix);
                }
                if (newPrefix.Length > 0)
                {
                    tempDet.strNewVal = DecodeOctetValue(tempStrNewVal, newPrefix);
                }
            }

            // A Modified element left with no details no longer shows a change, so it is removed
            // and the modified count is lowered with it. Added and Deleted elements stay even when empty.
            // j is stepped back so the element moved into slot j is not skipped.
            if (tempElem.arrDetails.Count == 0 && tempElem.ctChangeType == ChangeType.Modified)
            {
                changes.RemoveAt(j);
                j--;
                i_elem = changes.Count;
                GetSnapshot().modified--;
            }
        }
        return changes;
    }

    /// <summary>
    /// For either of the two recognised prefixes, the value is base64-decoded and shown through
    /// OctetString's text form. Any other prefix returns the value unchanged. Invalid base64 throws
    /// FormatException.
    /// </summary>
    public static string DecodeOctetValue(string tempStrValue, string prefix)
    {
        string tempStrConvert = tempStrValue;

        if (prefix == ResourceStrings.ResolveString(429107414) || prefix == ResourceStrings.ResolveString(429107360))
        {
            byte[] bin = System.Convert.FromBase64String(tempStrValue);
            tempStrConvert = new OctetString(bin).ToString();
        }
        return tempStrConvert;
    }

    /// <summary>
    /// Does what SplitPrefix and DecodeOctetValue do together: it takes the unescaped text after
    /// the marker, reads the prefix, and decodes the two recognised prefixes. A value without the
    /// marker is returned as it is.
    /// </summary>
    public static string ExtractValue(string tempStrValue)
    {
        string tempStrConvert = tempStrValue;
        int index = tempStrValue.IndexOf(ResourceStrings.ResolveString(429107381));

        if (index > -1)
        {
            index = index + ResourceStrings.ResolveString(429107381).Length;
            tempStrConvert = AD_Utils.UnescapeString(tempStrValue.Substring(index));
            // The prefix is read from index 1, so the value's first character is skipped. Example:
            // if the marker starts at index 5, the prefix is the four characters at indexes 1 to
            // 4. A marker at index 0 makes the length -1, and Substring throws
            // ArgumentOutOfRangeException.
            string prefix = tempStrValue.Substring(1, tempStrValue.IndexOf(ResourceStrings.ResolveString(429107381)) - 1);
            if (prefix == ResourceStrings.ResolveString(429107414) || prefix == ResourceStrings.ResolveString(429107360))
            {
                byte[] bin = System.Convert.FromBase64String(tempStrConvert);
                tempStrConvert = new OctetString(bin).ToString();
            }
        }
        return tempStrConvert;
    }

    /// <summary>
    /// The first argument must be base64, or FormatException is thrown. A fixed string is removed
    /// from the decoded text before an exact, case-sensitive comparison with the second argument.
    /// The second encoding is tried only when UTF-8 does not match.
    /// </summary>
    public static bool IsSameValue(string tempStrValue, string tempStrConvert)
    {
        byte[] bin = System.Convert.FromBase64String(tempStrValue);
        string convertedStr = new string(System.Text.Encoding.UTF8.GetChars(bin));
        convertedStr = convertedStr.Replace(ResourceStrings.ResolveString(429107332), string.Empty);
        bool retval = (convertedStr == tempStrConvert);

        if (!retval)
        {
            convertedStr = new string(System.Text.Encoding.GetEncoding(ResourceStrings.ResolveString(429107340)).GetChars(bin));
            convertedStr = convertedStr.Replace(ResourceStrings.ResolveString(429107332), string.Empty);
            retval = (convertedStr == tempStrConvert);
        }

        return retval;
    }

    /// <summary>
    /// When the marker is found, the unescaped text after it is returned and prefix is set.
    /// Otherwise the value comes back unchanged and prefix keeps the caller's value, which callers
    /// in this class pass as empty. A null value throws.
    /// </summary>
    public static string SplitPrefix(string tempStrValue, ref string prefix)
    {
        string tempStrConvert = tempStrValue;
        int index = tempStrValue.IndexOf(ResourceStrings.ResolveString(429107381));

        if (index > -1)
        {
            index = index + ResourceStrings.ResolveString(429107381).Length;
            tempStrConvert = AD_Utils.UnescapeString(tempStrValue.Substring(index));
            prefix = tempStrValue.Substring(1, tempStrValue.IndexOf(ResourceStrings.ResolveString(429107381)) - 1);
        }
        return tempStrConvert;
    }

    /// <summary>
    /// Unlike the empty-Modified rule, this drops an element of any change type whose GUID starts
    /// with a fixed string. It lowers the matching counter, so the added, removed and modified
    /// totals count only the shown objects.
    /// </summary>
    private ArrayList RemoveExcludedObjects(ArrayList changes)
    {
        int i_elem = changes.Count;
        for (int i = 0; i < i_elem; i++)
        {
            LANLANIAChangeElem tempElem = (LANLANIAChangeElem)changes[i];
            if (tempElem.strObjectGuid.StartsWith(ResourceStrings.ResolveString(429107344)))
            {
                Trace.TraceInformation(ResourceStrings.ResolveString(429107309) + tempElem.strObjectGuid);
                changes.RemoveAt(i);
                i--;
                i_elem = changes.Count;

                if (tempElem.ctChangeType == ChangeType.Added)
                {
                    GetSnapshot().added--;
                }
                else if (tempElem.ctChangeType == ChangeType.Deleted)
                {
                    GetSnapshot().removed--;
                }
                else if (tempElem.ctChangeType == ChangeType.Modified)
                {
                    GetSnapshot().modified--;
                }
            }
        }
        return changes;
    }

    /// <summary>
    /// Exclusion is decided per property name, so an object stays listed while some of its
    /// properties are hidden.
    /// </summary>
    private ArrayList RemoveExcludedProperties(ArrayList changes)
    {
        int i_elem = changes.Count;
        for (int i = 0; i < i_elem; i++)
        {
            LANLANIAChangeElem tempItem = (LANLANIAChangeElem)changes[i];
            // Walked backwards so removals do not shift unvisited details. A detail is removed
            // when FolderScanner.OmitProp_Report returns true for its property name against the
            // exclusion dictionary.
            for (int k = tempItem.arrDetails.Count - 1; k >= 0; k--)
            {
                LANLANIAChangeDetails tempDet = (LANLANIAChangeDetails)tempItem.arrDetails[k];

                m_mibLoader.ResolveQualifiedName(tempDet.strPropName);

                if (FolderScanner.OmitProp_Report(tempDet.strPropName, m_DictionaryExcludePropertyTypes))
                {
                    tempItem.arrDetails.RemoveAt(k);
                }
            }

            // As in DecodeValues, an emptied Modified element is removed and the modified count is
            // lowered. i is stepped back so the shifted slot is visited again.
            if (tempItem.arrDetails.Count == 0 && tempItem.ctChangeType == ChangeType.Modified)
            {
                changes.RemoveAt(i);
                i--;
                i_elem = changes.Count;
                GetSnapshot().modified--;
            }
        }
        return changes;
    }

    private void AppendFooter()
    {
        sb_Footer.Append(AppResources.ResourceText050());
        sb_Footer.Append(AppResources.ResourceText082());
    }

    /// <summary>
    /// Sets m_status to Warning when the attach flag is set or errors exist, and to Success
    /// otherwise. AppendSecondStatus applies the same rule, so calling both leaves the same status.
    /// </summary>
    private void AppendFirstStatus()
    {
        if (IsAttach())
        {
            m_status = ExecutionStatus.Warning;
            sb_FirstStatus.Append(AppResources.ResourceText058());
        }
        else if (GetErrors().Count > 0)
        {
            m_status = ExecutionStatus.Warning;
            sb_FirstStatus.Append(AppResources.ResourceText061());
        }
        else
        {
            m_status = ExecutionStatus.Success;
            sb_FirstStatus.Append(AppResources.ResourceText056());
        }
        // The separator and closing text are added in all three cases, after the status sentence.
        sb_FirstStatus.Append(ResourceStrings.ResolveString(429124701) + AppResources.ResourceText054());
    }

    private void AppendSecondStatus()
    {
        if (IsAttach())
        {
            m_status = ExecutionStatus.Warning;
            sb_SecondStatus.Append(AppResources.ResourceText058());
        }
        else if (GetErrors().Count > 0)
        {
            m_status = ExecutionStatus.Warning;
            sb_SecondStatus.Append(AppResources.ResourceText061());
        }
        else
        {
            m_status = ExecutionStatus.Success;
            sb_SecondStatus.Append(AppResources.ResourceText056());
        }
        sb_SecondStatus.Append(ResourceStrings.ResolveString(429124701) + AppResources.ResourceText054());
    }

    /// <summary>
    /// This runs after all other steps, so a status of None here means no status text was written.
    /// The header then reflects the attach flag and the errors gathered during the whole run.
    /// </summary>
    private void BuildHeader()
    {
        sb_Header.Append(AppResources.ResourceText083());
        // The expiry notice and support information always precede the status line. The status
        // line is written only when no status method ran.
        AppendExpiryNotice();
        AppendSupportExpireInfo();

        if (m_status == ExecutionStatus.None)
        {
            if (IsAttach())
            {
                sb_Header.Append(AppResources.ResourceText065() + ResourceStrings.ResolveString(429114428));
            }
            else if (GetErrors().Count == 0)
            {
                sb_Header.Append(AppResources.ResourceText064());
            }
            else
            {
                sb_Header.Append(AppResources.ResourceText066() + ResourceStrings.ResolveString(429114428));
            }
        }
    }

    /// <summary>
    /// The days-left figure is formatted into the notice. The notice goes into the header only for
    /// a full version running an evaluation license. In plain mode the separate expiry builder
    /// stays empty.
    /// </summary>
    private void AppendExpiryNotice()
    {
        string notice = ResourceStrings.ResolveString(429107287);
        int daysLeft = AppLauncher.License.GetDaysLeft();
        notice = string.Format(notice, daysLeft);

        if (!IsPlainMode())
        {
            sb_ExpiryNotice.Append(AppResources.ResourceText083());
        }

        if (AppLauncher.IsFullVersion && AppLauncher.License.IsEval())
        {
            sb_Header.Append(notice);
            if (!IsPlainMode())
            {
                sb_ExpiryNotice.Append(notice);
            }
        }
    }

    /// <summary>
    /// When accumulating, the tallies are added to the static totals shared by every instance,
    /// and AppendTotals writes them out later. Otherwise this run's tallies go straight into
    /// sb_Totals.
    /// </summary>
    private void UpdateTotals()
    {
        if (IsAccumulatingTotals())
        {
            TotalAdded      += GetSnapshot().added;
            TotalModified   += GetSnapshot().modified;
            TotalDeleted    += GetSnapshot().removed;
        }
        else
        {
            // Example: with counters 3, 1 and 0, the strings "3", "1" and "0" are placed between
            // four fixed text pieces. Each counter already reflects every removal made by the
            // filters.
            string added    = GetSnapshot().added.ToString();
            string modified = GetSnapshot().modified.ToString();
            string deleted  = GetSnapshot().removed.ToString();
            sb_Totals.Append(string.Concat(new string[] {
                ResourceStrings.ResolveString(429109211), added,
                ResourceStrings.ResolveString(429108935), modified,
                ResourceStrings.ResolveString(429108835), deleted,
                ResourceStrings.ResolveString(429108756) }));
        }
    }

    /// <summary>
    /// Clears the totals shared by all instances. Call it before each accumulating batch, or
    /// counts from earlier batches carry over.
    /// </summary>
    internal static void ResetTotals()
    {
        TotalAdded      = 0;
        TotalModified   = 0;
        TotalDeleted    = 0;
    }

    /// <summary>
    /// Generate never calls this; a caller uses it after an accumulating batch. Because sb_Totals
    /// is appended, an instance that also ran a non-accumulating UpdateTotals ends up with two
    /// totals blocks.
    /// </summary>
    internal void AppendTotals()
    {
        sb_Totals.Append(string.Concat(new object[] {
            ResourceStrings.ResolveString(429109211), TotalAdded,
            ResourceStrings.ResolveString(429108935), TotalModified,
            ResourceStrings.ResolveString(429108835), TotalDeleted,
            ResourceStrings.ResolveString(429108756) }));
    }

    /// <summary>
    /// Appended to the first-status builder, and only when there are change rows to show.
    /// </summary>
    private void AppendVersionNote()
    {
        if (AppLauncher.IsFullVersion)
        {
            sb_FirstStatus.Append(string.Format(AppResources.ResourceText052()) + ResourceStrings.ResolveString(429114428));
        }
        else
        {
            sb_FirstStatus.Append(string.Format(AppResources.ResourceText051()) + ResourceStrings.ResolveString(429114428));
        }
    }

    private void AppendColumnNames()
    {
        sb_ColumnNames.Append(ResourceStrings.ResolveString(429108731));
    }

    /// <summary>
    /// Returns false and appends nothing for a Modified element without details; otherwise it
    /// appends one row and returns true. Stripes alternate by rowIndex parity, and the caller
    /// advances rowIndex only on true, so skipped rows do not break the alternation.
    /// </summary>
    private bool AppendChangeRow(LANLANIAChangeElem change, long rowIndex, Dictionary<string, bool> dictExcludePropertyTypes, MibLoader mibLoader)
    {
        string defaultText = AppResources.ResourceText010();
        string rowClass = rowIndex % 2 == 0 ? ResourceStrings.ResolveString(429108462) : ResourceStrings.ResolveString(429108452);
        StringBuilder row = new StringBuilder();
        row.Append(ResourceStrings.ResolveString(429108464) + rowClass + ResourceStrings.ResolveString(429108429));

        switch (change.ctChangeType)
        {
            case ChangeType.Added:
                row.Append(ResourceStrings.ResolveString(429108441));
                break;
            case ChangeType.Deleted:
                row.Append(ResourceStrings.ResolveString(429108358));
                break;
            case ChangeType.Modified:
                row.Append(ResourceStrings.ResolveString(429108323));
                break;
        }

        string period = GetPeriodText();

        string objectType = string.Empty;
        // An empty type gives a placeholder. Otherwise the display type is preferred over the raw
        // type, and either one is unescaped before HTML encoding.
        if (change.strObjectType.Length == 0)
        {
            objectType = ResourceStrings.ResolveString(429108314);
        }
        else if (string.IsNullOrEmpty(change.strObjectTypeDisplay))
        {
            objectType = WebUtility.HtmlEncode(AD_Utils.UnescapeString(change.strObjectType));
        }
        else
        {
            objectType = WebUtility.HtmlEncode(AD_Utils.UnescapeString(change.strObjectTypeDisplay));
        }

        string objectPath = WebUtility.HtmlEncode(AD_Utils.UnescapeString(change.strObjectPath));
        if (string.IsNullOrEmpty(objectPath))
        {
            objectPath = ResourceStrings.ResolveString(429108314);
        }

        row.Append(string.Concat(new string[] {
            ResourceStrings.ResolveString(429108264), rowClass, ResourceStrings.ResolveString(429108429), objectType,
            ResourceStrings.ResolveString(429108264), rowClass, ResourceStrings.ResolveString(429108429), period,
            ResourceStrings.ResolveString(429108264), rowClass, ResourceStrings.ResolveString(429108429), objectPath,
            ResourceStrings.ResolveString(429108264), rowClass, ResourceStrings.ResolveString(429108429) }));

        if (change.arrDetails.Count > 0)
        {
            // Keyed by MIB-qualified name, so details are listed in the default string comparer's
            // order. Two details that resolve to the same name keep only the last one.
            SortedDictionary<string, LANLANIAChangeDetails> sortedDetails = new SortedDictionary<string, LANLANIAChangeDetails>();
            foreach (LANLANIAChangeDetails tempDet in change.arrDetails)
            {
                string qualifiedName = mibLoader.ResolveQualifiedName(tempDet.strPropName);
                sortedDetails[qualifiedName] = tempDet;
            }

            foreach (KeyValuePair<string, LANLANIAChangeDetails> pair in sortedDetails)
            {
                LANLANIAChangeDetails tempDet = pair.Value;
                string propName = pair.Key;
                if (string.IsNullOrEmpty(tempDet.strPropNameDisplay))
                {
                    // This writes the fallback display name back onto the detail object, not just
                    // into this row.
                    tempDet.strPropNameDisplay = propName;
                }
                string displayName = WebUtility.HtmlEncode(tempDet.strPropNameDisplay);

                // Details flagged as deleted add no text to the row.
                if (!tempDet.bDeleted)
                {
                    string oldValue = AD_Utils.UnescapeString(tempDet.strOldVal);
                    string newValue = AD_Utils.UnescapeString(tempDet.strNewVal);
                    oldValue = ResourceStrings.ResolveString(429108230) + WebUtility.HtmlEncode(FormatEnumValue(change.strObjectType, propName, oldValue)) + ResourceStrings.ResolveString(429108230);
                    newValue = ResourceStrings.ResolveString(429108230) + WebUtility.HtmlEncode(FormatEnumValue(change.strObjectType, propName, newValue)) + ResourceStrings.ResolveString(429108230);

                    // A multi-valued detail shows whichever of the new and old values is
                    // non-empty. The check uses the raw values, not the formatted ones. When both
                    // are empty, it shows the same fallback text as an element with no details.
                    if (tempDet.bMulti)
                    {
                        if (tempDet.strOldVal.Length > 0 && tempDet.strNewVal.Length > 0)
                        {
                            row.Append(string.Concat(new string[] {
                                ResourceStrings.ResolveString(429108238), displayName,
                                ResourceStrings.ResolveString(429108240), newValue,
                                ResourceStrings.ResolveString(429106156), oldValue,
                                ResourceStrings.ResolveString(429113965) }));
                        }
                        else if (tempDet.strOldVal.Length > 0)
                        {
                            row.Append(string.Concat(new string[] {
                                ResourceStrings.ResolveString(429108238), displayName,
                                ResourceStrings.ResolveString(429106174), oldValue,
                                ResourceStrings.ResolveString(429113965) }));
                        }
                        else if (tempDet.strNewVal.Length > 0)
                        {
                            row.Append(string.Concat(new string[] {
                                ResourceStrings.ResolveString(429108238), displayName,
                                ResourceStrings.ResolveString(429108240), newValue,
                                ResourceStrings.ResolveString(429113965) }));
                        }
                        else
                        {
                            row.Append(ResourceStrings.ResolveString(429106132));
                        }
                    }
                    else if (change.ctChangeType == ChangeType.Added)
                    {
                        row.Append(string.Concat(new string[] {
                            ResourceStrings.ResolveString(429108238), displayName,
                            ResourceStrings.ResolveString(429106143), newValue,
                            ResourceStrings.ResolveString(429113965) }));
                    }
                    else if (change.ctChangeType == ChangeType.Deleted)
                    {
                        row.Append(string.Concat(new string[] {
                            ResourceStrings.ResolveString(429108238), displayName,
                            ResourceStrings.ResolveString(429106100), oldValue,
                            ResourceStrings.ResolveString(429113965) }));
                    }
                    else
                    {
                        row.Append(string.Concat(new string[] {
                            ResourceStrings.ResolveString(429108238), displayName,
                            ResourceStrings.ResolveString(429106050), oldValue,
                            ResourceStrings.ResolveString(429113655), newValue,
                            ResourceStrings.ResolveString(429113965) }));
                    }
                }
            }
        }
        else
        {
            row.Append(ResourceStrings.ResolveString(429106132));
        }

        if (change.ctChangeType == ChangeType.Modified && change.arrDetails.Count <= 0)
        {
            return false;
        }

        sb_ChangeDetails.Append(row);
        return true;
    }

    /// <summary>
    /// Only whole-number values of four named properties, across two object types, are replaced
    /// with enum text. Example: "6" for a matching property becomes EnumHelper.GetText of that enum
    /// cast from 6. Other values pass through unchanged.
    /// </summary>
    private string FormatEnumValue(string objectType, string propName, string value)
    {
        int number;
        bool isNumber = int.TryParse(value, out number);

        if (objectType == ResourceStrings.ResolveString(429106075))
        {
            if (isNumber && propName == ResourceStrings.ResolveString(429115306))
            {
                value = EnumHelper.GetText((DisplayEnums.RouteType)number);
            }
        }
        else if (objectType == ResourceStrings.ResolveString(429106039))
        {
            if (isNumber && propName == ResourceStrings.ResolveString(429113461))
            {
                value = EnumHelper.GetText((DisplayEnums.InterfaceType)number);
            }
            else if (isNumber && propName == ResourceStrings.ResolveString(429113394))
            {
                value = EnumHelper.GetText((DisplayEnums.InterfaceAdminStatus)number);
            }

            if (isNumber && propName == ResourceStrings.ResolveString(429113376))
            {
                value = EnumHelper.GetText((DisplayEnums.InterfaceOperStatus)number);
            }
        }

        return value;
    }

    private void AppendBodyFooter()
    {
        sb_BodyFooter.Append(ResourceStrings.ResolveString(429105998));
    }

    /// <summary>
    /// The leading separator is added only when status text was already written, so the notice is
    /// set apart from it.
    /// </summary>
    private void AppendNoChangesNotice()
    {
        m_bNoChanges = true;
        if (m_status != ExecutionStatus.None)
        {
            sb_NoChanges.Append(ResourceStrings.ResolveString(429113965));
        }
        sb_NoChanges.Append(string.Format(AppResources.ResourceText063()) + ResourceStrings.ResolveString(429113965));
    }

    private void AppendSupportExpireInfo()
    {
        sb_Header.Append(AppLauncher.License.GenSupportExpireInfo(AppLauncher.AppName));
    }

    /// <summary>
    /// Fills the status, version note, column names, rows and totals. When the folder holds its
    /// first snapshot, it returns after the status text, so no rows or totals are written.
    /// </summary>
    private void BuildChangeDetails()
    {
        try
        {
            if (IsFirstSnapshot(GetCurrentFile()))
            {
                AppendFirstStatus();
                AppendSecondStatus();
                if (GetBaselineFile().Length == 0)
                {
                    // The no-changes notice is written only when no baseline was given. With a
                    // baseline, m_bNoChanges keeps the true value set by Generate.
                    AppendNoChangesNotice();
                }
                return;
            }

            // m_bNoChanges means there are no change rows; BuildReportText then shows the no-changes
            // notice instead of the totals. A null Result, as CompareSnapshots leaves it when no
            // baseline is set, counts as empty.
            m_bNoChanges = Result == null || Result.Count == 0;
            if (Result == null || Result.Count == 0)
            {
                AppendNoChangesNotice();
            }
            else
            {
                AppendVersionNote();
                AppendColumnNames();

                long rowIndex = 0;
                int current = 0;
                int step = 1;

                // The bar is rescaled to the number of changes, with an update about every
                // hundredth row. Example: 250 changes give step 2; 50 give 0, which is raised to
                // 1.
                if (null != ProgressBar)
                {
                    ProgressBar.min = 0;
                    ProgressBar.max = Result.Count;
                    if (ProgressBar.max < 1)
                    {
                        ProgressBar.max = 1;
                    }
                    current = ProgressBar.current;
                    step = ProgressBar.max / 100;
                    if (step < 1)
                    {
                        step = 1;
                    }
                }

                // The row order key is the unescaped object path up to and including its first
                // colon, then a tag for each type, then the unescaped GUID. Example: for the path
                // "host1:ifs/3" the key begins "host1:". Without a colon, or if building the key
                // throws, the key is the GUID alone. Elements with equal keys keep only the last
                // one.
                SortedDictionary<string, LANLANIAChangeElem> sortedChanges = new SortedDictionary<string, LANLANIAChangeElem>();
                foreach (LANLANIAChangeElem tChange in Result)
                {
                    string key = AD_Utils.UnescapeString(tChange.strObjectGuid);
                    try
                    {
                        string objectPath = AD_Utils.UnescapeString(tChange.strObjectPath);
                        int colon;
                        if (tChange.strObjectType == ObjectTypes.NetworkDevice.ToString())
                        {
                            colon = objectPath.IndexOf(':');
                            if (colon > -1)
                            {
                                key = objectPath.Substring(0, colon + 1) + ResourceStrings.ResolveString(429106013) + key;
                            }
                        }
                        else if (tChange.strObjectType == ObjectTypes.Subnets.ToString())
                        {
                            colon = objectPath.IndexOf(':');
                            if (colon > -1)
                            {
                                key = objectPath.Substring(0, colon + 1) + ResourceStrings.ResolveString(429105952) + key;
                            }
                        }
                        else if (tChange.strObjectType == ObjectTypes.NextHop.ToString())
                        {
                            colon = objectPath.IndexOf(':');
                            if (colon > -1)
                            {
                                key = objectPath.Substring(0, colon + 1) + ResourceStrings.ResolveString(429105963) + key;
                            }
                        }
                        else if (tChange.strObjectType == ObjectTypes.NetworkInterface.ToString())
                        {
                            colon = objectPath.IndexOf(':');
                            if (colon > -1)
                            {
                                key = objectPath.Substring(0, colon + 1) + ResourceStrings.ResolveString(429105982) + key;
                            }
                        }
                        else if (tChange.strObjectType == ObjectTypes.NetworkParameter.ToString())
                        {
                            colon = objectPath.IndexOf(':');
                            if (colon > -1)
                            {
                                key = objectPath.Substring(0, colon + 1) + ResourceStrings.ResolveString(429105921) + key;
                            }
                        }
                        else
                        {
                            colon = objectPath.IndexOf(':');
                            if (colon > -1)
                            {
                                key = objectPath.Substring(0, colon + 1) + ResourceStrings.ResolveString(429105940) + key;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    sortedChanges[key] = tChange;
                }

                foreach (LANLANIAChangeElem tChange in sortedChanges.Values)
                {
                    // Cancellation is checked before every row, so a long report can stop midway.
                    // The catch in Generate then discards the rows written so far.
                    CheckCancel();
                    if (null != ProgressBar)
                    {
                        current++;
                        if (current % step == 0 || current == ProgressBar.max)
                        {
                            ProgressBar.ShowProgress(current, string.Format(AppResources.ResourceText077(), ProgressBar.current.ToString()));
                        }
                    }

                    if (AppendChangeRow(tChange, rowIndex, m_DictionaryExcludePropertyTypes, m_mibLoader))
                    {
                        rowIndex++;
                    }
                }
            }

            // Totals are written only when a baseline was given, since they come from the
            // comparison's counters.
            if (!string.IsNullOrEmpty(GetBaselineFile()))
            {
                UpdateTotals();
            }
        }
        catch (Exception ex)
        {
            string message = string.Format(AppResources.ResourceText027(), ex.Message);
            Trace.TraceInformation(ResourceStrings.ResolveString(429105951) + message);
            GetErrors().Add(message);
            throw;
        }
    }

    /// <summary>
    /// Advances the progress bar before and after the folder scan, and reports each scan message
    /// through AddError, so repeated messages appear once.
    /// </summary>
    private Dictionary<string, bool> LoadExclusions()
    {
        List<string> messages = new List<string>();
        int step = 1;
        int position = InitProgressStep(ref step);
        position = AdvanceProgress(position, step, ResourceStrings.ResolveString(429105897));

        Dictionary<string, bool> exclusions = FolderScanner.ScanFolders(messages);
        Trace.TraceInformation(ResourceStrings.ResolveString(429105871) + exclusions.Count.ToString());

        position = AdvanceProgress(position, step, string.Empty);

        foreach (string message in messages)
        {
            AddError(message);
        }

        return exclusions;
    }

    /// <summary>
    /// Resets the bar to the range 0 to 10 with step 1 and returns the current position, or 0 and
    /// the caller's step when there is no bar.
    /// </summary>
    private int InitProgressStep(ref int step)
    {
        int position = 0;
        if (null != ProgressBar)
        {
            ProgressBar.min = 0;
            ProgressBar.max = 10;
            if (ProgressBar.max < 1)
            {
                ProgressBar.max = 1;
            }
            position = ProgressBar.current;
            step = ProgressBar.max / 10;
            if (step < 1)
            {
                step = 1;
            }
        }
        return position;
    }

    /// <summary>
    /// Checks for cancellation first, then moves one position and shows it when the position is a
    /// multiple of step or reaches max. Example: step 1 shows every position.
    /// </summary>
    private int AdvanceProgress(int position, int step, string text)
    {
        CheckCancel();
        if (null != ProgressBar)
        {
            position++;
            if (position % step == 0 || position == ProgressBar.max)
            {
                ProgressBar.ShowProgress(position, text);
            }
        }
        return position;
    }

    /// <summary>
    /// Every file in each existing MIB folder is passed to MibLoader, without filtering by
    /// extension. Missing folders are traced and skipped. Loader messages become deduplicated
    /// errors, and cancellation is checked before and after they are copied.
    /// </summary>
    private MibLoader LoadMibs()
    {
        int step = 1;
        int position = InitProgressStep(ref step);
        position = AdvanceProgress(position, step, ResourceStrings.ResolveString(429105854));

        Trace.TraceInformation(ResourceStrings.ResolveString(429105809), AppLauncher.TaskInfo.lstMibFolders.Count.ToString());

        List<string> files = new List<string>();
        if (AppLauncher.TaskInfo.lstMibFolders.Count > 0)
        {
            Trace.TraceInformation(ResourceStrings.ResolveString(429105743) + AppLauncher.TaskInfo.lstMibFolders[0]);
        }

        foreach (string folder in AppLauncher.TaskInfo.lstMibFolders)
        {
            if (Directory.Exists(folder))
            {
                files.AddRange(Directory.GetFiles(folder));
            }
            else
            {
                Trace.TraceWarning(ResourceStrings.ResolveString(429105755) + folder);
            }
        }

        Trace.TraceInformation(ResourceStrings.ResolveString(429105713) + files.Count.ToString());

        MibLoader loader = new MibLoader(files);
        CheckCancel();

        foreach (string message in loader.GetAllMessages())
        {
            AddError(message);
        }
        CheckCancel();

        Trace.TraceInformation(ResourceStrings.ResolveString(429105679), loader.TableColumnFlags.Count.ToString());
        return loader;
    }

    /// <summary>
    /// A message that starts with "(" and contains ")" has its leading parenthesised part compared
    /// with two strings built around the log and temp file paths. On a match, the whole message
    /// becomes a fixed text. The closing bracket is the first ")", so "(a)(b) x" gives the source
    /// "(a)".
    /// </summary>
    private void AddError(string message)
    {
        if (message.IndexOf('(') == 0 && message.IndexOf(')') > -1)
        {
            int end = message.IndexOf(')') + 1;
            string source = message.Substring(0, end);
            if (source == ResourceStrings.ResolveString(429129602) + AppConfig.LogFilePath + ResourceStrings.ResolveString(429120106))
            {
                message = AppResources.ResourceText086() + ResourceStrings.ResolveString(429124701) + AppResources.ResourceText085();
            }
            else if (source == ResourceStrings.ResolveString(429129602) + AppConfig.TempFilePath + ResourceStrings.ResolveString(429120106))
            {
                message = AppResources.ResourceText087() + ResourceStrings.ResolveString(429124701) + AppResources.ResourceText085();
            }
        }

        // Compared by exact text, so repeated messages from scans and MIB loading are listed once.
        if (!GetErrors().Contains(message))
        {
            GetErrors().Add(message);
            Trace.TraceInformation(ResourceStrings.ResolveString(429105616) + message);
        }
    }

    /// <summary>
    /// Nothing happens without a progress bar. Otherwise either the local flag or the bar's own
    /// cancel request throws ApplicationException with CancelMessage.
    /// </summary>
    private void CheckCancel()
    {
        if (null != ProgressBar && (IsCancelled() || ProgressBar.doCancel))
        {
            Trace.TraceInformation(ResourceStrings.ResolveString(429105583));
            throw new ApplicationException(CancelMessage);
        }
    }

    /// <summary>
    /// Each error gets its own line, followed by one separator when any errors exist. With no
    /// changes the no-changes notice and a closing separator follow; otherwise the totals do.
    /// </summary>
    public string BuildReportText()
    {
        StringBuilder text = new StringBuilder();
        text.Append(GetHeader());

        foreach (string error in GetErrors())
        {
            text.Append(ResourceStrings.ResolveString(429120339) + error + ResourceStrings.ResolveString(429113965));
        }
        if (GetErrors().Count > 0)
        {
            text.Append(ResourceStrings.ResolveString(429113965));
        }

        text.Append(GetFirstStatus());
        if (IsNoChanges())
        {
            text.Append(GetNoChangesNotice());
        }
        // After a failure these three sections are empty, because Generate reset them. With no
        // rows, the column names stay empty, while the body footer is still added.
        text.Append(GetColumnNames());
        text.Append(GetChangeDetails());
        text.Append(GetBodyFooter());

        if (IsNoChanges())
        {
            text.Append(ResourceStrings.ResolveString(429113965));
        }
        else
        {
            text.Append(GetTotals());
        }

        text.Append(GetFooter());
        return text.ToString();
    }

    /// <summary>
    /// Both dates come from the file names. ToLocalTime treats a Utc or Unspecified kind as UTC and
    /// leaves a Local kind unchanged, and ToString uses the current culture. Every row gets the
    /// same text, rebuilt per row.
    /// </summary>
    private string GetPeriodText()
    {
        string period = string.Empty;
        string currentName = Path.GetFileName(GetCurrentFile());
        string baselineName = Path.GetFileName(GetBaselineFile());

        DateTime date = DateHelper.ParseFileNameDate(baselineName);
        date = date.ToLocalTime();
        string from = date.ToString();
        string separator = ResourceStrings.ResolveString(429124428);

        date = DateHelper.ParseFileNameDate(currentName);
        date = date.ToLocalTime();
        period = from + separator + date.ToString();
        return period;
    }
}
