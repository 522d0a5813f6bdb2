/*
 * Runs one scheduled pass: a DateHelper snapshot is saved and old dumps are pruned, then each dump
 * is compared with its previous dump through ChangeReportWriter to build a mail body, which
 * AdminMailer sends to administrators. Execute fixes the order CollectData, GenerateEmail,
 * SendMail and then logs success or failure from the static CTaskInfo.strError, which both
 * CollectData and GenerateEmail may set. When the snapshot reports errors, their messages go into
 * a text file that is attached to the mail. SendMail_EvalFinished is a separate entry that mails a
 * fixed message built only from resource texts.
 */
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
    /// <summary>
    /// Settings object shared with DateHelper and AdminMailer; CollectData reads its retention
    /// fields and GenerateEmail may write strErrorGP on it.
    /// </summary>
    private CTaskInfo _taskinfo = AppLauncher.TaskInfo;
    /// <summary>
    /// Replaced on every dump in GenerateEmail, so after the loop it holds the writer of the last
    /// dump, whose footer and totals close the mail.
    /// </summary>
    private ChangeReportWriter _reportWriter = null;

    public HistoryCleanupTask() { }

    /// <summary>
    /// Needs no snapshot: the body is a fixed concatenation of resource texts in this order, with
    /// one formatted piece, sent straight to the administrators.
    /// </summary>
    public void SendMail_EvalFinished(string[] args)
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

        AdminMailer mailer = new AdminMailer(_taskinfo, str);
        mailer.SendToAdmins();

    }

    public void Execute()
    {
        CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429114409), AppResources.ResourceText044());
        Trace.TraceInformation(ResourceStrings.ResolveString(429114371));

        // Collection runs before the report, and both the report and the mail use this same helper.
        DateHelper snapshot = CollectData();
        // The report is built even when SaveSnapshot failed, so a partial snapshot still produces
        // a mail.
        string strDetails = GenerateEmail(snapshot);
        SendMail(snapshot, strDetails);

        // CTaskInfo.strError is shared across the run; any error set during collection or report
        // selects the failure entry.
        if (!String.IsNullOrEmpty(CTaskInfo.strError)) {
            CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429120487), String.Format(AppResources.ResourceText016(), CTaskInfo.strError));
            Trace.TraceError(String.Format(AppResources.ResourceText016(), CTaskInfo.strError));
        }
        else {
            CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429114409), AppResources.ResourceText043());
            Trace.TraceInformation(AppResources.ResourceText043());
        }
        
        // This closing trace is written on both the success and the failure branch.
        Trace.TraceInformation(ResourceStrings.ResolveString(429120491));
    }

    /// <summary>
    /// Collects a new snapshot (SaveSnapshot), then removes history older than the retention period.
    /// </summary>
    internal DateHelper CollectData()
    {
        int currentindex      = 0;
        // Created outside the try so it can be returned even when SaveSnapshot throws.
        DateHelper snapshot = new DateHelper(_taskinfo);

        try {
            snapshot.SaveSnapshot();
            try {
                for (currentindex = 0; currentindex < snapshot.GetPathDumps().Count; currentindex++) {
                    // Retention is passed in days as months times 31, so iMonthsToSave 3 gives 93;
                    // when bSaveHistory is false it passes 0. A pruning error is caught by the
                    // inner handler and logged without setting strError, so the run can still
                    // count as successful.
                    DateHelper.ManageOldDumps(snapshot.GetPathDumps()[currentindex], _taskinfo.bSaveHistory ? _taskinfo.iMonthsToSave * 31 : 0);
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
            // Only a SaveSnapshot failure marks the run as failed; the partly filled helper is
            // still returned, and the report is built from it.
            CTaskInfo.strError = ResourceStrings.ResolveString(429120461) + ex.Message;
            Trace.TraceError(ResourceStrings.ResolveString(429120445) + ex.Message + ResourceStrings.ResolveString(429120401) + ex.StackTrace);
        }

        return snapshot;
    }

    /// <summary>
    /// Generates email message.
    /// </summary>
    private string GenerateEmail(DateHelper snapshot)
    {
        string strSendString = String.Empty;
        StringBuilder sbEmail = new StringBuilder();
        // Rank of the header already chosen; a later dump replaces the header only when the case
        // it matches ranks higher, and 0 means no header yet.
        int headerPriority = 0;
        string strHeader = String.Empty;
        StringBuilder sbNotices = new StringBuilder();
        // Totals are reset once here and every writer below accumulates into them, so the totals
        // appended at the end cover all dumps, not only the last.
        ChangeReportWriter.ResetTotals();
        int changedCount = 0;
        int processedCount = 0;
        int firstStatusCount = 0;
        int otherStatusCount = 0;
        string strSupportNotice = String.Empty;
        string strFirstStatus = String.Empty;
        string strSecondStatus = String.Empty;

        for (int i = 0; i < snapshot.GetPathDumps().Count; i++) {                      
            string strDump = snapshot.GetPathDumps()[i];
            string strPreviousDump = String.Empty;
            if (strDump.Length > 0)
            {
                // An empty dump path keeps an empty previous path and does not look one up.
                strPreviousDump = DateHelper.GetPreviousDump(strDump);
            }

            Trace.TraceInformation(ResourceStrings.ResolveString(429120352) + strDump);
            Trace.TraceInformation(ResourceStrings.ResolveString(429120369) + strPreviousDump);

            _reportWriter = new ChangeReportWriter(strPreviousDump, strDump);
            _reportWriter.SetAccumulatingTotals(true);

            // An item gets the attach flag when any request's iIndex equals the item's
            // position in the list.
            for (int j = 0; j < snapshot.GetSnapErrors().Count; j++) {
                if (snapshot.GetSnapErrors()[j].iIndex == i) {
                    _reportWriter.SetAttach(true);
                    break;
                }
            }

            try {
                processedCount++;
                // Counted before Generate, so a dump whose report throws still counts as
                // processed, and this affects the status comparisons at the end.
                _reportWriter.Generate();

                int priorityBaseline = 50;
                int priorityErrors = 40;
                int priorityChanges = 30;
                int priorityWarning = 20;
                int priorityFailed = 70;

                // The chain tests attach 50, errors 40, changes 30, failed 70 and warning 20 in
                // that order, and anything else gets 1. A branch is taken only if its rank beats
                // the current one, otherwise the next is tried. Example: the first dump is
                // attached, giving 50; a second dump with no errors and no changes that failed
                // passes the failed test (50 < 70), and its header replaces the first.
                if (_reportWriter.IsAttach() && headerPriority < priorityBaseline) {
                    strHeader = _reportWriter.GetHeader();
                    headerPriority = priorityBaseline;
                }
                else if (_reportWriter.GetErrors().Count > 0 && headerPriority < priorityErrors) {
                    strHeader = _reportWriter.GetHeader();
                    headerPriority = priorityErrors;
                }
                else if (!_reportWriter.IsNoChanges() && headerPriority < priorityChanges) {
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

                // Each error is traced and added to the notice section with a separator; one more
                // separator after the group sets it apart from the next dump.
                foreach (string strError in _reportWriter.GetErrors()) {
                    Trace.TraceInformation(ResourceStrings.ResolveString(429120335) + strError);
                    sbNotices.Append(ResourceStrings.ResolveString(429120339) + strError + ResourceStrings.ResolveString(429113965));
                }

                if (_reportWriter.GetErrors().Count > 0) {
                    sbNotices.Append(ResourceStrings.ResolveString(429113965));
                }

                // The first changed dump also writes the first status text and the column names,
                // so they appear once above all detail rows.
                if (!_reportWriter.IsNoChanges()) {
                    changedCount++;
                    if (changedCount == 1) {
                        sbEmail.Append(_reportWriter.GetFirstStatus());
                        sbEmail.Append(_reportWriter.GetColumnNames());
                    }
                    sbEmail.Append(_reportWriter.GetChangeDetails());
                }
                else if (_reportWriter.GetStatus() != ExecutionStatus.None) {
                    if (_reportWriter.GetStatus() == ExecutionStatus.Warning) {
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
                    // Unchanged dumps with no status keep the notice of the first such dump.
                    if (strSupportNotice.Length == 0) {
                        strSupportNotice = _reportWriter.GetNoChangesNotice();
                    }
                    Trace.TraceInformation(ResourceStrings.ResolveString(429120306) + strSupportNotice);
                }

                // The closing section runs inside the last dump's try, so it uses that dump's
                // writer for the footer and totals.
                if (i == snapshot.GetPathDumps().Count - 1)
                {
                    if (changedCount > 0)
                    {
                        sbEmail.Append(_reportWriter.GetBodyFooter());
                        _reportWriter.AppendTotals();
                        sbEmail.Append(_reportWriter.GetTotals());
                    }

                    if (strFirstStatus.Length > 0) {
                        // The first status text is used only when every processed dump was
                        // unchanged with a status. Example: 3 processed, 2 warnings and 1 changed
                        // gives 2 ≠ 3, so the second status text is used.
                        if (otherStatusCount + firstStatusCount == processedCount) {
                            sbNotices.Append(strFirstStatus);
                        }
                        else {
                            sbNotices.Append(strSecondStatus);
                        }
                    }

                    if (changedCount == 0 && !String.IsNullOrEmpty(strSupportNotice))
                    {
                        // The notice is shown only when nothing changed and at least one dump was
                        // not status-only, with a separator added if notices already hold text.
                        if (otherStatusCount + firstStatusCount != processedCount) {
                            sbNotices.Append((sbNotices.Length == 0 ? String.Empty : ResourceStrings.ResolveString(429113965)) + strSupportNotice);
                        }
                    }

                    sbEmail.Append(_reportWriter.GetFooter());
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(ResourceStrings.ResolveString(429120276));
                Trace.TraceInformation(ex.ToString());

                // Only the first report error is stored in strError and logged; later ones are
                // only traced.
                if (String.IsNullOrEmpty(CTaskInfo.strError)) {
                    CTaskInfo.strError = ResourceStrings.ResolveString(429120253) + AppResources.ResourceText031() + ex.Message;
                    CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429120487), CTaskInfo.strError);
                }

                // strErrorGP is likewise set once, on the shared task info instance, separately
                // from the static strError.
                if (String.IsNullOrEmpty(_taskinfo.strErrorGP)) {
                    _taskinfo.strErrorGP = ResourceStrings.ResolveString(429120253) + AppResources.ResourceText031() + ex.Message;
                    Trace.TraceError(CTaskInfo.strError);
                    CEventLog.GetInstance().LogEvent(ResourceStrings.ResolveString(429120487), _taskinfo.strErrorGP);
                }
            }
        }

        // The separator is added only when the notice section has text, so an empty section leaves
        // no blank line.
        strSendString = strHeader + sbNotices.ToString() + (sbNotices.Length == 0 ? String.Empty : ResourceStrings.ResolveString(429113965)) + sbEmail.ToString();
        return strSendString;
    }

    /// <summary>
    /// Sends email message.
    /// </summary>
    private void SendMail(DateHelper snapshot, string strDetails) {
        AdminMailer mailer = new AdminMailer(_taskinfo, strDetails);

        // An attachment is made only when the snapshot holds errors; the file goes under the
        // user's Personal folder with a fixed resource name, and this StreamWriter constructor
        // overwrites an existing file.
        if (snapshot.GetSnapErrors().Count > 0) {
            string strAttachPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + ResourceStrings.ResolveString(429120206);
            Trace.TraceInformation(ResourceStrings.ResolveString(429120218) + strAttachPath);

            StreamWriter streamWrite = new StreamWriter(strAttachPath);
            for (int i = 0; i < snapshot.GetSnapErrors().Count; i++) {                
                // One message per line, in the order of the snapshot's error list.
                streamWrite.WriteLine(snapshot.GetSnapErrors()[i].strMessage);
                streamWrite.Flush();
            }
            streamWrite.Close();

            mailer.SetAttachmentPath(strAttachPath);
        }

        // Sent whether or not an attachment path was set.
        mailer.SendToAdmins();
    }
}
