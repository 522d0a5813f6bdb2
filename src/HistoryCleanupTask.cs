using System;
using System.IO;
using NetWrixLib;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;
using LANLANIA;

internal sealed class HistoryCleanupTask
{        
    private CTaskInfo _taskinfo = AppLauncher.TaskInfo;
    private ChangeReportWriter _reportWriter = null;

    public HistoryCleanupTask() { }

    /// <summary>
    /// Mails a fixed text built from resource strings; no history is read or purged.
    /// </summary>
    public void SendReport(string[] as1)
    {
        CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429114409), AppResources.ResourceText044());

        string str;
        str = AppResources.ResourceText081();
        str += AppResources.ResourceText083();
        str += string.Format(AppResources.ResourceText016(), AppResources.ResourceText042());
        str += ResourceStrings.ResolveString(429114428);
        str += AppResources.ResourceText050();
        str += AppResources.ResourceText082();
        str += AppResources.ResourceText080();

        AdminMailer oCompyLogo = new AdminMailer(_taskinfo, str);
        oCompyLogo.SendToAdmins();

    }

    public void Execute()
    {
        CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429114409), AppResources.ResourceText044());
        Trace.TraceInformation(ResourceStrings.ResolveString(429114371));

        // The purge runs before the report, and both the report and the mail use this same helper.
        DateHelper oNewVersion = PurgeExpiredHistory();
        string strDetails = GenerateEmail(oNewVersion);
        SendMail(oNewVersion, strDetails);

        // CTaskInfo.strError is shared across the run; any error set during purge or report
        // selects the failure entry.
        if (!String.IsNullOrEmpty(CTaskInfo.strError)) {
            CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429120487), String.Format(AppResources.ResourceText016(), CTaskInfo.strError));
            Trace.TraceError(String.Format(AppResources.ResourceText016(), CTaskInfo.strError));
        }
        else {
            CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429114409), AppResources.ResourceText043());
            Trace.TraceInformation(AppResources.ResourceText043());
        }
        
        Trace.TraceInformation(ResourceStrings.ResolveString(429120491));
    }

    /// <summary>
    /// Removes stored history older than the configured retention period.
    /// </summary>
    internal DateHelper PurgeExpiredHistory()
    {
        int currentindex      = 0;
        DateHelper oVersions = new DateHelper(_taskinfo);

        try {
            oVersions.ReadDetails();
            try {
                // An exception from one item ends the loop for all remaining items; it is logged,
                // but CTaskInfo.strError is not set, so Execute still reports success.
                for (currentindex = 0; currentindex < oVersions.GetUrsList().Count; currentindex++) {
                    // Retention in days is months times 31, e.g. 6 months gives 186 days; when
                    // history saving is off, 0 is passed.
                    DateHelper.CheckForFileUpdate(oVersions.GetUrsList()[currentindex], _taskinfo.bSaveHistory ? _taskinfo.iMonthsToSave * 31 : 0);
                }
            }
            catch (Exception ex)
            {
                CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429120487), String.Format(AppResources.ResourceText068(), ex.Message));
                Trace.TraceError(String.Format(AppResources.ResourceText068(), ex.Message));
            }
        }
        catch (Exception ex)
        {
            // Only a ReadDetails failure marks the run as failed; the partly filled helper is
            // still returned, and the report is built from it.
            CTaskInfo.strError = ResourceStrings.ResolveString(429120461) + ex.Message;
            Trace.TraceError(ResourceStrings.ResolveString(429120445) + ex.Message + ResourceStrings.ResolveString(429120401) + ex.StackTrace);
        }

        return oVersions;
    }

    /// <summary>
    /// Generates email message.
    /// </summary>
    private string GenerateEmail(DateHelper oNewVersion)
    {
        string strSendString = String.Empty;
        StringBuilder sbEmail = new StringBuilder();
        int headerPriority = 0;
        string strHeader = String.Empty;
        StringBuilder sbForUpdate = new StringBuilder();
        // Totals are shared by every writer in this run and must be cleared before the first item,
        // so that AppendTotals on the last item covers them all.
        ChangeReportWriter.ResetTotals();
        int changedCount = 0;
        int processedCount = 0;
        int firstStatusCount = 0;
        int otherStatusCount = 0;
        string strSupportNotice = String.Empty;
        string strFirstStatus = String.Empty;
        string strSecondStatus = String.Empty;

        for (int i = 0; i < oNewVersion.GetUrsList().Count; i++) {                      
            string strUrs = oNewVersion.GetUrsList()[i];
            string ProductUrl = String.Empty;
            if (strUrs.Length > 0)
            {
                ProductUrl = DateHelper.GetProductUrl(strUrs);
            }

            Trace.TraceInformation(ResourceStrings.ResolveString(429120352) + strUrs);
            Trace.TraceInformation(ResourceStrings.ResolveString(429120369) + ProductUrl);

            _reportWriter = new ChangeReportWriter(ProductUrl, strUrs);
            _reportWriter.SetPerRunCounting(true);

            // An item counts as having a baseline when any request's iIndex equals the item's
            // position in the list.
            for (int j = 0; j < oNewVersion.GetRequests().Count; j++) {
                if (oNewVersion.GetRequests()[j].iIndex == i) {
                    _reportWriter.SetHasBaseline(true);
                    break;
                }
            }

            try {
                processedCount++;
                _reportWriter.Generate();

                int priorityBaseline = 50;
                int priorityErrors = 40;
                int priorityChanges = 30;
                int priorityWarning = 20;
                int priorityFailed = 70;

                // Each item tries only the first matching branch, and its header replaces
                // strHeader only when that rank beats headerPriority. For example, an item with
                // errors (40) does not replace a baseline header (50), and rank 1 only fills an
                // empty header.
                if (_reportWriter.HasBaseline() && headerPriority < priorityBaseline) {
                    strHeader = _reportWriter.GetHeader();
                    headerPriority = priorityBaseline;
                }
                else if (_reportWriter.GetErrors().Count > 0 && headerPriority < priorityErrors) {
                    strHeader = _reportWriter.GetHeader();
                    headerPriority = priorityErrors;
                }
                else if (!_reportWriter.IsComplete() && headerPriority < priorityChanges) {
                    strHeader = _reportWriter.GetHeader();
                    headerPriority = priorityChanges;
                }
                else if (_reportWriter.GetStatus() == ExecutionStatus.Failed && headerPriority < priorityFailed) {
                    strHeader = _reportWriter.GetHeader();
                    headerPriority = priorityFailed;
                }
                else if (_reportWriter.GetStatus() == ExecutionStatus.Warning && headerPriority < priorityWarning) {
                    strHeader = _reportWriter.GetHeader();
                    headerPriority = priorityWarning;
                }
                else if (headerPriority < 1) {
                    strHeader = _reportWriter.GetHeader();
                    headerPriority = 1;
                }

                foreach (string strError in _reportWriter.GetErrors()) {
                    Trace.TraceInformation(ResourceStrings.ResolveString(429120335) + strError);
                    sbForUpdate.Append(ResourceStrings.ResolveString(429120339) + strError + ResourceStrings.ResolveString(429113965));
                }

                if (_reportWriter.GetErrors().Count > 0) {
                    sbForUpdate.Append(ResourceStrings.ResolveString(429113965));
                }

                if (!_reportWriter.IsComplete()) {
                    changedCount++;
                    // First status and notes are written once, ahead of the first changed item's
                    // details.
                    if (changedCount == 1) {
                        sbEmail.Append(_reportWriter.GetFirstStatus());
                        sbEmail.Append(_reportWriter.GetNotes());
                    }
                    sbEmail.Append(_reportWriter.GetChangeDetails());
                }
                else if (_reportWriter.GetStatus() != ExecutionStatus.None) {
                    if (_reportWriter.GetStatus() == ExecutionStatus.Warning) {
                        // Warning status text is kept only if no status text was captured yet; the
                        // first non-warning status replaces it.
                        if (otherStatusCount == 0 && firstStatusCount == 0) {
                            strFirstStatus = _reportWriter.GetFirstStatus();
                            strSecondStatus = _reportWriter.GetSecondStatus();
                        }
                        firstStatusCount++;
                    }
                    else {
                        if (otherStatusCount == 0) {
                            strFirstStatus = _reportWriter.GetFirstStatus();
                            strSecondStatus = _reportWriter.GetSecondStatus();
                        }
                        otherStatusCount++;
                    }
                }
                else {
                    if (strSupportNotice.Length == 0) {
                        strSupportNotice = _reportWriter.GetSupportNotice();
                    }
                    Trace.TraceInformation(ResourceStrings.ResolveString(429120306) + strSupportNotice);
                }

                // Summary parts are added only while handling the last item; if that item throws,
                // they are not added. An empty list yields an empty report.
                if (i == oNewVersion.GetUrsList().Count - 1)
                {
                    if (changedCount > 0)
                    {
                        sbEmail.Append(_reportWriter.GetErrorLog());
                        _reportWriter.AppendTotals();
                        sbEmail.Append(_reportWriter.GetTotals());
                    }

                    if (strFirstStatus.Length > 0) {
                        // When every processed item has a status, the first status text is used;
                        // otherwise the second.
                        if (otherStatusCount + firstStatusCount == processedCount) {
                            sbForUpdate.Append(strFirstStatus);
                        }
                        else {
                            sbForUpdate.Append(strSecondStatus);
                        }
                    }

                    if (changedCount == 0 && !String.IsNullOrEmpty(strSupportNotice))
                    {
                        // The support notice is added only when nothing changed and at least one
                        // processed item had no status.
                        if (otherStatusCount + firstStatusCount != processedCount) {
                            sbForUpdate.Append((sbForUpdate.Length == 0 ? String.Empty : ResourceStrings.ResolveString(429113965)) + strSupportNotice);
                        }
                    }

                    sbEmail.Append(_reportWriter.GetPreamble());
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(ResourceStrings.ResolveString(429120276));
                Trace.TraceInformation(ex.ToString());

                // Only the first report error is kept, so Execute logs the earliest failure.
                if (String.IsNullOrEmpty(CTaskInfo.strError)) {
                    CTaskInfo.strError = ResourceStrings.ResolveString(429120253) + AppResources.ResourceText031() + ex.Message;
                    CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429120487), CTaskInfo.strError);
                }

                if (String.IsNullOrEmpty(_taskinfo.strErrorGP)) {
                    _taskinfo.strErrorGP = ResourceStrings.ResolveString(429120253) + AppResources.ResourceText031() + ex.Message;
                    Trace.TraceError(CTaskInfo.strError);
                    CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429120487), _taskinfo.strErrorGP);
                }
            }
        }

        // The separator is added only when the update section has text, so an empty section leaves
        // no blank line.
        strSendString = strHeader + sbForUpdate.ToString() + (sbForUpdate.Length == 0 ? String.Empty : ResourceStrings.ResolveString(429113965)) + sbEmail.ToString();
        return strSendString;
    }

    /// <summary>
    /// Sends email message.
    /// </summary>
    private void SendMail(DateHelper oNewVersion, string strDetails) {
        AdminMailer oCompyLogo1 = new AdminMailer(_taskinfo, strDetails);

        // The attachment exists only when there are pending requests; it goes under the user's
        // Documents folder, and each run overwrites it.
        if (oNewVersion.GetRequests().Count > 0) {
            string strURLFileExtractionData = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + ResourceStrings.ResolveString(429120206);
            Trace.TraceInformation(ResourceStrings.ResolveString(429120218) + strURLFileExtractionData);

            StreamWriter streamWrite = new StreamWriter(strURLFileExtractionData);
            for (int i = 0; i < oNewVersion.GetRequests().Count; i++) {                
                streamWrite.WriteLine(oNewVersion.GetRequests()[i].strMessage);
                streamWrite.Flush();
            }
            streamWrite.Close();

            oCompyLogo1.SetAttachmentPath(strURLFileExtractionData);
        }

        oCompyLogo1.SendToAdmins();
    }
}
