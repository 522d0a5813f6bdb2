/*
 * Builds the HTML change report for a run and mails it to the admins. Run drives the sequence:
 * CollectData saves the current snapshot and prunes old dumps. BuildReport then compares each dump
 * with its previous dump through a ReportPuzzle and merges the pieces into one message. Finally,
 * SendMails sends that message with any snapshot warnings attached. Failures in these steps are
 * stored in the static CTaskInfo.strError rather than thrown, and Run reads it at the end to log
 * the outcome. SendMail_EvalFinished is a separate path that mails a fixed notice built only from
 * resource strings.
 */
using System;
using System.Text;
using System.IO;                    // StreamWriter
using System.Diagnostics;           // Trace
using NetWrixLib;
using System.Collections;           // HashTable

namespace LANLANIA
{
    internal class CNotifier
    {
        /// <summary>
        /// Read from Program.ti when the notifier is constructed, so that static must already be
        /// set; the same settings drive the snapshot, dump retention and mailers.
        /// </summary>
        private CTaskInfo m_TaskInfo = Program.ti;

        /// <summary>
        /// Reassigned for every dump in BuildReport; after the loop it holds the last dump's
        /// report, whose footers and accumulated summary close the message.
        /// </summary>
        private ReportPuzzle rc = null;

        public CNotifier()
        {
        }

        /// <summary>
        /// Concatenates resource fragments in a fixed order: page header (formatted with "en" and
        /// the product name), style header, the finished notice, two breaks, admin footer, style
        /// footer, page footer.
        /// </summary>
        public void SendMail_EvalFinished(string[] args)
        {
            CEventLog.GetInstance().LogEvent("INFO", Properties.Resources.STR_INFO_STARTING);

            string msg = string.Format(Properties.Resources.STR_REPORT_HEADER, "en", Program.productname);
            msg += Properties.Resources.STR_REPORT_STYLES_HEADER;
            msg += string.Format(Properties.Resources.STR_ERR_FINISHED, Properties.Resources.STR_EVAL_FINISHED);
            msg += "<br><br>";
            msg += Properties.Resources.STR_MAIL_BODY_ADMIN_FOOTER;
            msg += Properties.Resources.STR_REPORT_STYLES_FOOTER;
            msg += Properties.Resources.STR_REPORT_FOOTER;

            CMailer mailer = new CMailer(m_TaskInfo, msg);
            mailer.SendMailToAdmins();
        }


        /// <summary>
        /// No step stops the next: a failed snapshot save still yields a report and a mail, and the
        /// outcome is logged only after mailing, from whatever CTaskInfo.strError holds by then.
        /// </summary>
        public void Run()
        {
            CEventLog.GetInstance().LogEvent("INFO", Properties.Resources.STR_INFO_STARTING);
            Trace.TraceInformation("<<<<< Start notifier.");
            CRSnapshot snap = CollectData();
            string report = BuildReport(snap);    // collect data from dump files and build report
            SendMails(snap, report);

            if( !String.IsNullOrEmpty(CTaskInfo.strError))
            {
                CEventLog.GetInstance().LogEvent("ERROR", String.Format(Properties.Resources.STR_ERR_FINISHED, CTaskInfo.strError));
                Trace.TraceError(String.Format(Properties.Resources.STR_ERR_FINISHED, CTaskInfo.strError));
            }
            else
            {
                CEventLog.GetInstance().LogEvent("INFO", Properties.Resources.STR_INFO_FINISHED);
                Trace.TraceInformation(Properties.Resources.STR_INFO_FINISHED);
            }
            Trace.TraceInformation("End notifier. >>>>>");
        }

        internal CRSnapshot CollectData()
        {
            CRSnapshot snap = new CRSnapshot(m_TaskInfo);
            // If SaveSnapshot throws, pruning is skipped and the failure goes into
            // CTaskInfo.strError, but the snapshot is still returned so a report and mail are
            // still produced.
            try
            {
                snap.SaveSnapshot();
                try
                {
                    for (int i = 0; i < snap.lstPathDumps.Count; i++)
                    {
                        // Retention is passed in days: with history on and 3 months to keep, 3 *
                        // 31 = 93; with history off, 0.
                        CRSnapshot.ManageOldDumps(snap.lstPathDumps[i], m_TaskInfo.bSaveHistory ? m_TaskInfo.iMonthsToSave * 31 : 0);
                    }
                }
                catch (Exception e)
                {
                    // A pruning failure is only logged and leaves strError untouched, so Run still
                    // reports success.
                    CEventLog.GetInstance().LogEvent("ERROR", String.Format(Properties.Resources.STR_MANAGE_OLD_DUMPS, e.Message));
                    Trace.TraceError(String.Format(Properties.Resources.STR_MANAGE_OLD_DUMPS, e.Message));
                }
            }
            catch (Exception e)
            {
                CTaskInfo.strError = "NOTIFIER: Error saving current snapshot: " + e.Message;
                Trace.TraceError("Snapshot save error: " + e.Message + " stack: " + e.StackTrace);
            }
            return snap;
        }

        /// <summary>
        /// The message is the header of the most important dump, then all error lines, then a
        /// single changes table; closing parts are added while the last dump is handled. With no
        /// dumps the result is an empty string.
        /// </summary>
        private string BuildReport(CRSnapshot snap)
        {
            string report = "";

            StringBuilder bodyString = new StringBuilder();
            int importance = 0;
            string header = "";
            StringBuilder errors = new StringBuilder();
            // Resets the shared summary that every ReportPuzzle with isAccumulateSummary set adds
            // to, so the totals cover only this run's dumps.
            ReportPuzzle.InitAccumulateSummary();

            int countTotal = 0;
            int countWithChanges = 0;
            int countFirstRunWarn = 0;
            int countFirstRunSuccess = 0;
            string firstRunBodyHeader = "";
            string firstRunBodyHeader2Alt = "";

            string checkTypeHeader = "";

            for (int i = 0; i < snap.lstPathDumps.Count; i++)
            {
                string pathDump = snap.lstPathDumps[i];
                string pathPrev = "";
                if (pathDump.Length > 0)
                    pathPrev = CRSnapshot.GetPreviousDump(pathDump);
                Trace.TraceInformation("file dump=" + pathDump);
                Trace.TraceInformation("file prev dump=" + pathPrev);
                rc = new ReportPuzzle(pathPrev, pathDump);
                rc.isAccumulateSummary = true;

                // A snapshot error whose index matches this dump marks the report as having an
                // attachment; SendMails writes those same errors into Warnings.txt.
                for(int iErr = 0; iErr < snap.snapErrors.Count; iErr++)
                {
                    if( snap.snapErrors[iErr].index == i)
                    {
                        rc.isAttach = true;       // warning file is attached to email
                        break;
                    }
                }

                try
                {
                    // Counted before CreateReport, so a dump whose report throws still counts, and
                    // then the dumps can no longer all count as first runs.
                    countTotal++;
                    rc.CreateReport();

                    int importantError = 50;
                    int importantWarning = 40;
                    int importantChanges = 30;
                    int importantSuccess = 20;
                    int importantWarnFirstRun = 70;
                    // The checks run in order, and the first one that holds with a level above the
                    // current importance takes this dump's header. The levels are: first-run
                    // warnings 70, attachment 50, errors 40, changes 30, first-run success 20,
                    // unchanged 1. Example: changes in dump 0 give 30; errors in dump 1 give 40
                    // and its header; an unchanged dump 2 leaves both.
                    if (rc.isAttach && importance < importantError)
                    {
                        header = rc.reportHeader;
                        importance = importantError;
                    }
                    else if (rc.reportErrors.Count > 0 && importance < importantWarning)
                    {
                        header = rc.reportHeader;
                        importance = importantWarning;
                    }
                    else if (!rc.isNoChanges && importance < importantChanges)
                    {
                        header = rc.reportHeader;
                        importance = importantChanges;
                    }
                    else if (rc.resultFirstRun == ReportFirstRunResult.Warnings && importance < importantWarnFirstRun)
                    {
                        header = rc.reportHeader;
                        importance = importantWarnFirstRun;
                    }
                    else if (rc.resultFirstRun == ReportFirstRunResult.Success && importance < importantSuccess)
                    {
                        header = rc.reportHeader;
                        importance = importantSuccess;
                    }
                    else if (importance < 1)
                    {
                        header = rc.reportHeader;
                        importance = 1;         // nothing changed
                    }

                    if (rc.reportErrors.Count > 0)
                    {
                        foreach (string serr in rc.reportErrors)
                        {
                            Trace.TraceInformation("serr=" + serr);
                            errors.Append(serr + "<br>");
                        }
                    }

                    // Only the first changed dump supplies the table heading and column names, so
                    // the rows of every changed dump share one table.
                    if (!rc.isNoChanges)
                    {
                        countWithChanges++;
                        if (countWithChanges == 1)
                        {
                            bodyString.Append(rc.reportBodyHeader);
                            bodyString.Append(rc.reportBodyColumnNames);
                        }
                        bodyString.Append(rc.reportBodyRows);
                    }
                    else
                    {
                        if (rc.resultFirstRun != ReportFirstRunResult.None)
                        {
                            if (rc.resultFirstRun == ReportFirstRunResult.Success)
                            {
                                // A success header is taken only while no first-run result has
                                // been seen; the first warning replaces it, and later results
                                // change nothing.
                                if (countFirstRunSuccess == 0 && countFirstRunWarn == 0)
                                {
                                    firstRunBodyHeader = rc.reportBodyHeader;
                                    firstRunBodyHeader2Alt = rc.reportBodyHeaderAlternate;
                                }
                                countFirstRunSuccess++;
                            }
                            else
                            {
                                if (countFirstRunWarn == 0)
                                {
                                    firstRunBodyHeader = rc.reportBodyHeader;
                                    firstRunBodyHeader2Alt = rc.reportBodyHeaderAlternate;
                                }
                                countFirstRunWarn++;
                            }
                        }
                        else
                        {
                            if (checkTypeHeader.Length == 0)
                                checkTypeHeader = rc.reportNoChanges;
                            Trace.TraceInformation("bodyHeaderNoChange=" + checkTypeHeader);
                        }
                    }
                    // The closing parts use this last dump's ReportPuzzle for the footers, while
                    // the summary covers all dumps.
                    if (i == snap.lstPathDumps.Count - 1)
                    {
                        if (countWithChanges > 0)
                        {
                            bodyString.Append(rc.reportBodyFooter);
                            rc.SetReportAccumulateSummary();
                            bodyString.Append(rc.reportSummary);
                        }
                        if( firstRunBodyHeader.Length > 0)
                        {
                            // If every dump was a first run, the main first-run text is used;
                            // otherwise the alternate text is used.
                            if (countFirstRunSuccess + countFirstRunWarn == countTotal)
                                errors.Append(firstRunBodyHeader);
                            else
                                errors.Append(firstRunBodyHeader2Alt);
                        }
                        // The no-changes message is added only when no dump changed and not every
                        // dump was a first run, with a break before it if errors already hold
                        // text.
                        if (countWithChanges == 0 && !String.IsNullOrEmpty(checkTypeHeader))
                        {
                            if(countFirstRunSuccess + countFirstRunWarn != countTotal)
                                errors.Append((errors.Length == 0 ? "" : "<br>") + checkTypeHeader);
                        }
                        bodyString.Append(rc.reportFooter);
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceInformation("NOTIFIER: Error generating report:");
                    Trace.TraceInformation(e.ToString());
                    // Only the first failure is recorded in strError and in strErrorGP; the loop
                    // goes on with the next dump.
                    if (String.IsNullOrEmpty(CTaskInfo.strError))
                    {
                        CTaskInfo.strError = "NOTIFIER: " + Properties.Resources.STR_ERR_REPORT_GENERAL + e.Message;
                        CEventLog.GetInstance().LogEvent("ERROR", CTaskInfo.strError);
                    }
                    if (String.IsNullOrEmpty(m_TaskInfo.strErrorGP))
                    {
                        m_TaskInfo.strErrorGP = "NOTIFIER: " + Properties.Resources.STR_ERR_REPORT_GENERAL + e.Message;
                        Trace.TraceError(m_TaskInfo.strErrorGP);
                        CEventLog.GetInstance().LogEvent("ERROR", m_TaskInfo.strErrorGP);
                    }
                }
            }
            // Example: header "H", one error "E<br>" and body "B" give "HE<br><br>B"; with no
            // errors the extra break is left out.
            report = header
                        + errors.ToString()
                        + (errors.Length == 0 ? "" : "<br>")
                        + bodyString.ToString();

            return report;
        }

        /// <summary>
        /// The report is mailed even when empty. Snapshot warnings overwrite Warnings.txt in the
        /// user's Personal folder, one per line, and that file becomes the attachment.
        /// </summary>
        private void SendMails(CRSnapshot snap, string report)
        {
            CMailer mailer = new CMailer(m_TaskInfo, report);
            if (snap.snapErrors.Count > 0)
            {
                string fnameAttach = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Warnings.txt";
                Trace.TraceInformation("fnameAttach=" + fnameAttach);
                StreamWriter sw = new StreamWriter(fnameAttach);
                for (int i = 0; i < snap.snapErrors.Count; i++)
                {
                    sw.WriteLine(snap.snapErrors[i].serr);
                    sw.Flush();
                }
                sw.Close();
                mailer.attach = fnameAttach;
            }
            mailer.SendMailToAdmins();
        }
    }
}
