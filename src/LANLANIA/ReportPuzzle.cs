/*
 * Builds an HTML change report by comparing two network snapshot dumps. Each part of the report
 * (header, body header, column names, rows, body footer, summary, no-changes notice, policy text)
 * goes into its own StringBuilder, and errors go into a list. CreateReport drives the work: it
 * first writes the footer pieces, then either handles a missing current dump as a first run, or
 * loads MIB files, prepares the OIDs to omit, compares the dumps with SqlChangeBuilder, filters
 * and sorts the changes, and renders one table row per change. The status header is written last
 * because it depends on the errors collected and on the first-run result. StandartBuilding then
 * joins the pieces in a fixed order, while pbar carries progress and cancellation and the static
 * counters let several instances add up their summaries.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Net;

using NetWrixLib;
using NetWrixLib.DataBase.SQLCR;
namespace LANLANIA
{
    /// <summary>
    /// Fill methods only append to their builders, and CreateReport clears just the rows, column
    /// names and body footer, so one instance is meant to produce one report.
    /// </summary>
    class ReportPuzzle
    {

        /// <summary>
        /// Gets the style header, evaluation notice, support-expiration text and status line from
        /// FillReportHeader_IncorrectOrSuccess, which runs only after the body is finished.
        /// </summary>
        private System.Text.StringBuilder _reportHeader = new System.Text.StringBuilder();
        public String reportHeader { get { return _reportHeader.ToString(); } }

        private System.Text.StringBuilder _reportFooter = new System.Text.StringBuilder();
        public String reportFooter { get { return _reportFooter.ToString(); } }

        private System.Text.StringBuilder _reportBodyHeader = new System.Text.StringBuilder();
        public String reportBodyHeader { get { return _reportBodyHeader.ToString(); } }

        /// <summary>
        /// Receives the same first-run text as _reportBodyHeader; StandartBuilding reads only the
        /// primary body header.
        /// </summary>
        private System.Text.StringBuilder _reportBodyHeaderAlternate = new System.Text.StringBuilder();
        public String reportBodyHeaderAlternate { get { return _reportBodyHeaderAlternate.ToString(); } }

        private System.Text.StringBuilder _reportBodyFooter = new System.Text.StringBuilder();
        public String reportBodyFooter { get { return _reportBodyFooter.ToString(); } }

        private System.Text.StringBuilder _reportBodyColumnNames = new System.Text.StringBuilder();
        public String reportBodyColumnNames { get { return _reportBodyColumnNames.ToString(); } }

        /// <summary>
        /// Gets each row that FillReportBodyRows accepts; rows are built in a local builder first,
        /// so a rejected row leaves no trace here.
        /// </summary>
        private System.Text.StringBuilder _reportBodyRows = new System.Text.StringBuilder();
        public String reportBodyRows { get { return _reportBodyRows.ToString(); } }

        private System.Text.StringBuilder _reportNoChanges = new System.Text.StringBuilder();
        public String reportNoChanges { get { return _reportNoChanges.ToString(); } }

        private System.Text.StringBuilder _reportSummary= new System.Text.StringBuilder();
        public String reportSummary { get { return _reportSummary.ToString(); } }

        /// <summary>
        /// Gets the style header and evaluation notice only while flgReportDlg is false.
        /// </summary>
        private System.Text.StringBuilder _reportPolicy = new System.Text.StringBuilder();
        public String reportPolicy { get { return _reportPolicy.ToString(); } }

        /// <summary>
        /// The property hands out the live list, so anything callers add is seen by later checks.
        /// CreateReport uses its count to decide whether to add a generic error, and the header
        /// uses it to choose between success and warning text.
        /// </summary>
        private List<string> _reportErrors = new List<string>();
        public List<string> reportErrors { get { return _reportErrors; } }

        /// <summary>
        /// Holds the filtered, sorted change elements set by ResultCompare; it stays null when
        /// there is no previous dump path, and CreateRpt then treats the run as having no changes.
        /// </summary>
        private ArrayList arr;

        /// <summary>
        /// Set true at the start of CreateReport and by FillReportNoChanges, then recomputed by
        /// CreateRpt from arr; StandartBuilding uses it to add the no-changes text and to leave out
        /// the summary.
        /// </summary>
        private bool _isNoChanges = false;
        public bool isNoChanges { get { return _isNoChanges; } }

        /// <summary>
        /// Stays None unless a first-run body header was written; while it is not None the final
        /// header writes no status line of its own.
        /// </summary>
        private ReportFirstRunResult _resultFirstRun = ReportFirstRunResult.None;
        public ReportFirstRunResult resultFirstRun
        {
            get
            {
                return _resultFirstRun;
            }
        }


        /// <summary>
        /// Shared by all instances. When isAccumulateSummary is set, FillReportSummary adds to
        /// these totals instead of writing a table. InitAccumulateSummary zeroes them and
        /// SetReportAccumulateSummary renders them.
        /// </summary>
        public static long accumAdded = 0;
        public static long accumRemoved = 0;
        public static long accumModified = 0;

        private bool _isAccumulateSummary = false;
        public bool isAccumulateSummary
        {
            get { return _isAccumulateSummary; }
            set { _isAccumulateSummary = value; }
        }

        /// <summary>
        /// An empty previous path means no comparison: ResultCompare does nothing and CreateRpt
        /// writes no summary.
        /// </summary>
        private string _pathDumpPrev = "";
        public string pathDumpPrev
        {
            get { return _pathDumpPrev; }
        }
        private string _pathDump = "";
        public string pathDump
        {
            get { return _pathDump; }
        }




        /// <summary>
        /// Result of the dump comparison. FilterOmittedOidsAndIPs lowers its added, removed and
        /// modified counters for every element it drops, so the summary matches the rows.
        /// </summary>
        private SQLChanges _sqlchanges = null;
        public SQLChanges sqlchanges
        {
            get { return _sqlchanges; }
        }

        /// <summary>
        /// When true, the style header and evaluation notice are not copied into _reportPolicy.
        /// </summary>
        private bool _flgReportDlg = false;
        public bool flgReportDlg
        {
            get { return _flgReportDlg; }
            set { _flgReportDlg = value; }
        }
        /// <summary>
        /// Must be true when the current dump file is missing, or CreateReport fails; it also
        /// switches both the first-run text and the final status line to warning text.
        /// </summary>
        private bool _isAttach = false;
        public bool isAttach
        {
            get { return _isAttach; }
            set { _isAttach = value; }
        }

        /// <summary>
        /// Checked by ThrowIfCancelTask together with pbar.doCancel, but only while pbar is not
        /// null.
        /// </summary>
        private bool _isCanceled = false;
        public bool isCanceled
        {
            get { return _isCanceled; }
            set { _isCanceled = value; }
        }

        /// <summary>
        /// Message of the exception thrown on cancel. CreateReport compares ex.Message with it so
        /// that a cancel is logged as information rather than as an error.
        /// </summary>
        public string sTaskCanceled = "Task canceled";

        /// <summary>
        /// Progress bar shared with SqlChangeBuilder; the stage counters only add stage text to the
        /// title when maxProgressStage is above 1.
        /// </summary>
        public ProgressBarF pbar = null;
        public int currentProgressStage = 1;
        public int maxProgressStage = 1;
        private MibLoader mlMnemonic;

        /// <summary>
        /// Map returned by OidsNoRptPrepare; FilterOmittedOidsAndIPs passes it to
        /// Omission.OmitProp_Report to drop details by raw OID.
        /// </summary>
        private Dictionary<string, bool> noRptOids = new Dictionary<string, bool>();

        /// <summary>
        /// Only stores the two paths; no file is touched until CreateReport runs.
        /// </summary>
        public ReportPuzzle(string pathDumpPrev, string pathDump)
        {
            _pathDumpPrev = pathDumpPrev;
            _pathDump = pathDump;
        }

        /// <summary>
        /// Create text of report
        /// </summary>
        public void CreateReport()
        {
            try
            {
                // Both flags are reset so that a run starts as a plain run with no changes until
                // later steps decide otherwise.
                _resultFirstRun = ReportFirstRunResult.None;

                _isNoChanges = true;

                // The closing table tag and footer are appended before any step that can fail. On
                // failure, the catch below replaces the body footer along with the rows and column
                // names, so no half-built table is left.
                FillReportBodyFooter_RowsClose();
                FillReportFooter();

                // first run
                if (!File.Exists(pathDump))
                {
                    // A missing current dump counts as a first run, and it is allowed only when an
                    // attach file is present.
                    if (!isAttach)
                        throw new Exception("Could not find file '" + pathDump + "' and not exist attach file.");

                    // Initial analysis
                    if (InitialAnalysis(pathDump))
                    {
                        // The first-run header is written only when InitialAnalysis finds fewer
                        // than two error files; the no-changes notice is added in both cases.
                        FillReportBodyHeader_Firstrun();
                        FillReportBodyHeader_Firstrun_Alternate();
                    }
                    FillReportNoChanges();
                }
                else
                {
                    // The order matters: MIBs must be loaded and the OIDs to omit prepared before
                    // ResultCompare, because its filter translates OIDs through mlMnemonic and
                    // checks noRptOids. CreateRpt then needs the arr that ResultCompare leaves
                    // behind.
                    TitleProgressBar();

                    mlMnemonic = InitAllMIBs();

                    noRptOids = OidsNoRptPrepare();
                    ResultCompare();
                    CreateRpt();
                }
            }
            catch (Exception ex)
            {
                // clear body
                _reportBodyRows = new System.Text.StringBuilder();
                _reportBodyFooter = new System.Text.StringBuilder();
                _reportBodyColumnNames = new System.Text.StringBuilder();

                // Unresolved error: recorded, so the header does not report success
                if (reportErrors.Count == 0)
                {
                    // ResultCompare and CreateRpt add their own specific message before
                    // rethrowing, so the generic message is added only when nothing was recorded
                    // yet, which avoids duplicate errors.
                    string sError = string.Format(LANLANIA.Properties.Resources.STR_ERR_REPORT_GENERATING, ex.Message);
                    Trace.TraceError(sError);
                    reportErrors.Add(sError);
                }
                // A cancel arrives as an ApplicationException carrying sTaskCanceled and is logged
                // at information level with no stack trace.
                if (ex.Message == sTaskCanceled)
                    Trace.TraceInformation("ReportCreator " + ex.Message);
                else
                {
                    Trace.TraceError("ReportCreator error: " + ex.Message + " Stack trace: " + ex.StackTrace);
                }
            }
            // The header is built in its own try after the body so it sees the final reportErrors
            // and _resultFirstRun; if this step fails, only an error entry is added.
            try
            {
                FillReportHeader_IncorrectOrSuccess();
            }
            catch (Exception ex)
            {
                string sError = string.Format(LANLANIA.Properties.Resources.STR_ERR_REPORT_HEADER_CREATE, ex.Message);
                reportErrors.Add(sError);

            }

        }


        /// <summary>
        /// true - if initial analysis mode, else - false 
        /// </summary>
        /// <param name="pathDump"></param>
        /// <returns></returns>
        bool InitialAnalysis(string pathDump)
        {
            // Counts the files in the dump's folder whose names end with the dump extension
            // followed by "_errors.txt". For example, one such file gives a count of 1, which is
            // below 2, so the run is initial; two or more mean a normal run.
            string localfolderpath = Path.GetDirectoryName(pathDump);
            string[] files = Directory.GetFiles(localfolderpath, "*" + Globals.DumpFileExt() + "_errors.txt");

            return files.Length < 2;
        }

        /// <summary>
        /// Shows the title, adding stage text built from currentProgressStage and maxProgressStage
        /// when there is more than one stage. It falls back to the waiting title when the title is
        /// empty, and resets progress to 0 with no message.
        /// </summary>
        void TitleProgressBar()
        {
            if (pbar != null)
            {
                string stage = "";
                if (maxProgressStage > 1)
                    stage = " " + String.Format(LANLANIA.Properties.Resources.STR_PROGRESS_STAGE, currentProgressStage.ToString(), maxProgressStage.ToString());

                if (String.IsNullOrEmpty(pbar.title)) pbar.title = Properties.Resources.STR_PROGRESS_WAIT_REPORT;
                pbar.ShowTitle(pbar.title + stage);
                pbar.ShowProgress(0, "");
            }
        }



        /// <summary>
        /// Compare needed dumps
        /// </summary>
        void ResultCompare()
        {
            try
            {
                // arr is cleared first so that, with no previous dump path, it stays null and
                // CreateRpt reports no changes.
                arr = null;
                SqlChangeBuilder sqlbuild = new SqlChangeBuilder();
                if (!string.IsNullOrEmpty(_pathDumpPrev))
                {

                    // The builder gets the shared bar so it can report progress and see a cancel
                    // request during the comparison.
                    if (pbar != null) sqlbuild.pbar = pbar;
                    _sqlchanges = sqlbuild.Compare(_pathDumpPrev, _pathDump);
                    ThrowIfCancelTask();

                    arr = sqlchanges.changes;
                    SQLChangeCompare sqlCComp = new SQLChangeCompare();
                    int progressStep = 1;
                    if (pbar != null)
                    {
                        // The remaining range is split into three equal steps for name processing,
                        // sorting and filtering. For example, max 100 and current 40 give a step
                        // of 20; if current has reached max (say 90 of 90), current restarts at 0
                        // and the step becomes 30. The step never falls below 1.
                        if (pbar.current >= pbar.max) pbar.current = 0;
                        progressStep = (pbar.max - pbar.current) / 3;
                        if (progressStep < 1) progressStep = 1;

                        System.Diagnostics.Trace.TraceInformation("pbar.max= " + pbar.max + "pbar.current=" + pbar.current + "progressStep=" + progressStep);

                        pbar.ShowProgress(pbar.current, String.Format(Properties.Resources.STR_PROGRESS_PROCESS_OBJECT, ""));
                    }


                    sqlbuild.ProcessPropNames(sqlchanges);

                    if (pbar != null)
                    {
                        ThrowIfCancelTask();
                        pbar.ShowProgress(pbar.current + progressStep);
                    }


                    arr.Sort(sqlCComp);
                    if (pbar != null)
                    {
                        ThrowIfCancelTask();
                        pbar.ShowProgress(pbar.current + progressStep);
                    }


                    // Filtering runs after the sort; RemoveAt keeps the sorted order of the
                    // elements that remain.
                    arr = FilterOmittedOidsAndIPs(arr);


                    DetailChangeCompare DetailCompare = new DetailChangeCompare();
                    foreach (SQLChangeElem sqlce in arr)
                    {
                        // Details are sorted here, but FillReportBodyRows later lists them in
                        // order of their translated OID names.
                        sqlce.arrDetails.Sort(DetailCompare);
                    }

                    if (pbar != null)
                    {
                        ThrowIfCancelTask();
                        pbar.ShowProgress(pbar.current + progressStep);
                    }
                }
            }
            catch (Exception ex)
            {
                // Records a comparison-specific error and rethrows, so CreateReport clears the
                // body and, since an error is already listed, adds no generic one.
                reportErrors.Add(String.Format(Properties.Resources.STR_ERR_REPORT_COMPARE, ex.Message));
                throw;
            }

        }


        /// <summary>
        /// Drops elements whose object path is an omitted IP. In the elements that remain, it drops
        /// details whose translated OID is not to be shown or whose raw OID is in noRptOids, then
        /// drops Modified elements left with no details. Each dropped element lowers the matching
        /// sqlchanges counter. It needs mlMnemonic to be loaded, changes the list in place and
        /// returns it.
        /// </summary>
        ArrayList FilterOmittedOidsAndIPs(ArrayList arr)
        {
            int val = arr.Count;
            // After each RemoveAt, j is stepped back and the count refreshed, so the element that
            // shifts into slot j is still examined. For example, removing index 2 from 5 items
            // leaves 4, and j goes 1 and then back to 2.
            for (int j = 0; j < val; ++j)
            {
                SQLChangeElem elem = (SQLChangeElem)arr[j];
                // remove omitted IP
                if (Omission.OmitIP_Report(elem.strObjectPath, reportErrors))
                {
                    System.Diagnostics.Trace.TraceInformation("Omitted IP(s) in report:" + elem.strObjectPath);
                    arr.RemoveAt(j);
                    j--;
                    val = arr.Count;
                    // A Deleted element is counted under removed; any other change type changes no
                    // counter.
                    if (elem.ctChangeType == NetWrixLib.DataBase.ChangeType.Added)
                        sqlchanges.added--;
                    else
                     if (elem.ctChangeType == NetWrixLib.DataBase.ChangeType.Deleted)
                        sqlchanges.removed--;
                    else
                     if (elem.ctChangeType == NetWrixLib.DataBase.ChangeType.Modified)
                        sqlchanges.modified--;

                    continue;
                }
                // remove numeral oids and omitted oids and modifed 
                for (int i = elem.arrDetails.Count - 1; i >= 0; i--)
                {
                    SQLChangeDetails detail = (SQLChangeDetails)elem.arrDetails[i];
                    string strPropName = detail.strPropName;
                    string translatedPropName = mlMnemonic.GetOidNameFromMib(strPropName);
                    // A detail is dropped when ShowOid_Report rejects its translated name, or when
                    // OmitProp_Report matches its raw name against noRptOids.
                    if (!Omission.ShowOid_Report(translatedPropName, strPropName) || Omission.OmitProp_Report(detail.strPropName, noRptOids))
                        elem.arrDetails.RemoveAt(i);
                }
                // Only Modified elements are dropped when they lose all details; Added and Deleted
                // elements stay and later render with "none" in the Details column.
                if (elem.arrDetails.Count == 0 && elem.ctChangeType == NetWrixLib.DataBase.ChangeType.Modified)
                {
                    arr.RemoveAt(j);
                    j--;
                    val = arr.Count;
                    sqlchanges.modified--;
                    continue;
                }
            }
            return arr;
        }


        /// <summary>
        /// Fill report (CurrentUser: Admin) Footer
        /// </summary>
        void FillReportFooter()
        {
            // The admin footer text goes before the style footer.
            bool isAdmin = true;
            if (isAdmin)
            {
                _reportFooter.Append(Properties.Resources.STR_MAIL_BODY_ADMIN_FOOTER);
            }

            _reportFooter.Append(Properties.Resources.STR_REPORT_STYLES_FOOTER);
        }

        void FillReportErrors_Warning()
        {
        }

        /// <summary>
        /// Chooses first-run warning text when an attach file is present, warning-with-errors text
        /// when errors were recorded, and success text otherwise. It sets _resultFirstRun to match
        /// and then appends the shared first-run sentence after a space.
        /// </summary>
        void FillReportBodyHeader_Firstrun()
        {
            if (isAttach)
            {
                _resultFirstRun = ReportFirstRunResult.Warnings;
                _reportBodyHeader.Append(Properties.Resources.STR_MAIL_BODY_FIRSTRUN_WARNING);
            }
            else
                if (reportErrors.Count > 0)
                {
                    _resultFirstRun = ReportFirstRunResult.Warnings;
                    _reportBodyHeader.Append(Properties.Resources.STR_MAIL_BODY_FIRSTRUN_WARNING_RPT_ERR);
                }
                else
                {
                    _resultFirstRun = ReportFirstRunResult.Success;
                    _reportBodyHeader.Append(Properties.Resources.STR_MAIL_BODY_FIRSTRUN_SUCCESS);
                }

            _reportBodyHeader.Append(" " + Properties.Resources.STR_MAIL_BODY_FIRSTRUN);
        }

        /// <summary>
        /// Uses the same logic as the primary first-run header; both run back to back on the same
        /// inputs, so they leave _resultFirstRun with the same value.
        /// </summary>
        void FillReportBodyHeader_Firstrun_Alternate()
        {
            if (isAttach)
            {
                _resultFirstRun = ReportFirstRunResult.Warnings;
                _reportBodyHeaderAlternate.Append(Properties.Resources.STR_MAIL_BODY_FIRSTRUN_WARNING);
            }
            else
                if (reportErrors.Count > 0)
                {
                    _resultFirstRun = ReportFirstRunResult.Warnings;
                    _reportBodyHeaderAlternate.Append(Properties.Resources.STR_MAIL_BODY_FIRSTRUN_WARNING_RPT_ERR);
                }
                else
                {
                    _resultFirstRun = ReportFirstRunResult.Success;
                    _reportBodyHeaderAlternate.Append(Properties.Resources.STR_MAIL_BODY_FIRSTRUN_SUCCESS);
                }

            _reportBodyHeaderAlternate.Append(" " + Properties.Resources.STR_MAIL_BODY_FIRSTRUN);
        }

        void FillReportPolicy_NoGPMC_Firstrun()
        {
        }

        /// <summary>
        /// Fill report (CurrentUser: Admin) Header
        /// </summary>
        void FillReportHeader_IncorrectOrSuccess()
        {
            // Pieces are appended in this order: styles, evaluation notice, support-expiration
            // text, then the status line.
            _reportHeader.Append(Properties.Resources.STR_REPORT_STYLES_HEADER);
            FillReportHeader_Eval();
            // Support Expiration (does not appear for subscribers)
            FillReportSupportExpiration();


            // The status line is written only when no first-run header exists. With an attach file
            // it is a warning; with no errors it is the success text with the product name;
            // otherwise it is the short warning. For example, a failed comparison leaves an error,
            // so the short warning is shown.
            if (_resultFirstRun == ReportFirstRunResult.None)
            {
                if (isAttach)
                    _reportHeader.Append(Properties.Resources.STR_MAIL_BODY_WARNING + "<br><br>");
                else
                    if (reportErrors.Count == 0)
                    _reportHeader.Append(String.Format(Properties.Resources.STR_MAIL_BODY_SUCCESS, Program.productname));
                else
                    _reportHeader.Append(Properties.Resources.STR_MAIL_BODY_WARNING_SHORT + "<br><br>");
            }
        }

        /// <summary>
        /// Fills in the days left from the license helper. The style header goes into _reportPolicy
        /// whenever this is not a dialog report, but the notice itself is added only for a full
        /// version running on an evaluation license.
        /// </summary>
        void FillReportHeader_Eval()
        {
            string sDaysLeft= "<br>This is an evaluation version ({0} days left). <a href=http://vendor.example/requestq.html?product=lanlania>Request a quote</a>.<br><br>";
            int iDaysLeft = 0;
            iDaysLeft = Program.m_lh.GetDaysLeft();
            sDaysLeft = string.Format(sDaysLeft, iDaysLeft);
            if (!flgReportDlg)
            {
                _reportPolicy.Append(Properties.Resources.STR_REPORT_STYLES_HEADER);
            }
            if (Program.m_bFullVersion && Program.m_lh.IsEval())
            {
                
                _reportHeader.Append(sDaysLeft);
                if (!flgReportDlg)
                {
                    _reportPolicy.Append(sDaysLeft);
                }
                
            }
        }

        /// <summary>
        /// In accumulate mode, this adds this comparison's counts to the shared totals and writes
        /// nothing. Otherwise it writes a three-row table of added, removed and modified counts. It
        /// needs sqlchanges, which CreateRpt ensures by calling it only when a previous dump path
        /// exists.
        /// </summary>
        void FillReportSummary()
        {
            if (isAccumulateSummary)
            {
                accumAdded += sqlchanges.added;
                accumRemoved += sqlchanges.removed;
                accumModified += sqlchanges.modified;
            }
            else
            {

                String sAdded = sqlchanges.added.ToString();
                String sRemoved = sqlchanges.removed.ToString();
                String sModified = sqlchanges.modified.ToString();

                _reportSummary.Append("<br><table><tr><td><table border=0 cellspacing=1 cellpadding=2><tr><td class=dt colspan=2>Network Infrastructure Changes Summary</td></tr>" +
                              "<tr><td class=dt1>Network Objects <font color=green>Added</font></td>" +
                              "<td class=dt1>" + sAdded + "</td></tr>" +
                               "<tr><td class=dt2>Network Objects <font color=red>Removed</font></td>" +
                              "<td class=dt2>" + sRemoved + "</td></tr>" +
                              "<tr><td class=dt1>Network Objects <font color=magenta>Modified</font></td>" +
                              "<td class=dt1>" + sModified + "</td></tr></table></td></tr></table><br>");
            }
        }

        /// <summary>
        /// Zeroes the shared totals for every instance, since the fields are static.
        /// </summary>
        internal static void InitAccumulateSummary()
        {
            accumAdded = 0;
            accumRemoved = 0;
            accumModified = 0;
        }

        /// <summary>
        /// Writes the same summary table as FillReportSummary but with the accumulated totals;
        /// StandartBuilding shows it only when isNoChanges is false.
        /// </summary>
        internal void SetReportAccumulateSummary()
        {
            _reportSummary.Append("<br><table><tr><td><table border=0 cellspacing=1 cellpadding=2><tr><td class=dt colspan=2>Network Infrastructure Changes Summary</td></tr>" +
                              "<tr><td class=dt1>Network Objects <font color=green>Added</font></td>" +
                              "<td class=dt1>" + accumAdded + "</td></tr>" +
                               "<tr><td class=dt2>Network Objects <font color=red>Removed</font></td>" +
                              "<td class=dt2>" + accumRemoved + "</td></tr>" +
                              "<tr><td class=dt1>Network Objects <font color=magenta>Modified</font></td>" +
                              "<td class=dt1>" + accumModified + "</td></tr></table></td></tr></table><br>");

        }

        /// <summary>
        /// Fill report (CurrentUser: Admin) Body: Header
        /// </summary>
        void FillReportBodyHeader_Changes()
        {
            // The full version and the free version get different lead-in texts above the change
            // table.
            if (Program.m_bFullVersion)
            {
                _reportBodyHeader.Append(String.Format(Properties.Resources.STR_MAIL_BODY_ADMIN_FULL) + "<br><br>");
            }
            else
            {
                _reportBodyHeader.Append(String.Format(Properties.Resources.STR_MAIL_BODY_ADMIN_FREE, "") + "<br><br>");
            }
        }

        /// <summary>
        /// Fill report (CurrentUser: Admin) Body: Column titles
        /// </summary>
        void FillReportColumns()
        {
            // Opens the table with five header cells, in the same order as the cells
            // FillReportBodyRows writes.
            _reportBodyColumnNames.Append("<table border=0 cellspacing=1 cellpadding=2 width='100%'><tr><td class=dt valign=top><b>Change Type</b></td><td class=dt valign=top><b>Resource Type</b></td><td class=dt valign=top><b>When Changed</b></td><td class=dt valign=top><b>Device IP</b></td><td class=dt valign=top><b>Details</b></td></tr>\n");
        }

        /// <summary>
        /// Fill row in report (CurrentUser: Admin) Body
        /// </summary>
        /// <param name="sqlce"></param>
        /// <param name="nRow"></param>
        /// <returns></returns>
        bool FillReportBodyRows(SQLChangeElem sqlce, long nRow, Dictionary<string, bool> noRptOids, MibLoader mlMnemonic)
        {
            string sCurVer = Properties.Resources.STR_COMM_VER;
            // Rows alternate classes: an even nRow uses dt1 and an odd one uses dt2. Because
            // CreateRpt advances nRow only for accepted rows, the striping stays regular even when
            // rows are skipped.
            string sBGRowClass = ((nRow % 2) == 0) ? "dt1" : "dt2";
            System.Text.StringBuilder _ReportBodyRows = new System.Text.StringBuilder();
            _ReportBodyRows.Append("<tr><td class=" + sBGRowClass + "  valign=top>");
            switch (sqlce.ctChangeType)
            {
                case NetWrixLib.DataBase.ChangeType.Added:
                    _ReportBodyRows.Append("<font color=green>Added</font>"); break;
                case NetWrixLib.DataBase.ChangeType.Deleted:
                    _ReportBodyRows.Append("<font color=red>Removed</font>"); break;
                case NetWrixLib.DataBase.ChangeType.Modified:
                    _ReportBodyRows.Append("<font color=magenta>Modified</font>"); break;
            }
            string WhoChanged = sCurVer, WhenChanged = sCurVer;
            WhoChanged = "system";
            // The When Changed column shows the span from the previous dump's time to the current
            // dump's time, both taken from the file names.
            WhenChanged = unknowDateRange();

            // An empty or null object type or path is shown as "unknown"; every value is
            // HTML-encoded before it goes into the cell.
            string objType = AD_Utils.UnescapeString(sqlce.strObjectType);
            if (objType == null || objType.Length == 0)
                objType = "unknown";
            string objIP = AD_Utils.UnescapeString(sqlce.strObjectPath);
            if (objIP == null || objIP.Length == 0)
                objIP = "unknown";
            _ReportBodyRows.Append( "</td><td class=" + sBGRowClass + "  valign=top>" +
                                    WebUtility.HtmlEncode(objType) + "</td><td class=" + sBGRowClass + "  valign=top>" +
                                    WebUtility.HtmlEncode(WhenChanged) + "</td><td class=" + sBGRowClass + "  valign=top>" +
                                    WebUtility.HtmlEncode(objIP) + "</td><td class=" + sBGRowClass + "  valign=top>");

            if (sqlce.arrDetails.Count > 0)
            {
                // Details are keyed by translated OID name, so they are listed alphabetically by
                // that name; if two raw OIDs translate to the same name, only the last one is
                // kept.
                SortedDictionary<string, SQLChangeDetails> sortedDetails = new SortedDictionary<string, SQLChangeDetails>();

                foreach (SQLChangeDetails propDetails in sqlce.arrDetails)
                {
                    String rawOid = propDetails.strPropName;
                    string translatedOid = mlMnemonic.GetOidNameFromMib(rawOid);

                    sortedDetails[translatedOid] = propDetails;
                }

                foreach (KeyValuePair<string, SQLChangeDetails> pair in sortedDetails)
                {
                    SQLChangeDetails di = pair.Value;
                    string diName = WebUtility.HtmlEncode(pair.Key);

                    // Details marked deleted are left out of the Details cell.
                    if (di.bDeleted)
                        continue; // not show the removed parameters
                    else
                    if (di.bMulti)
                    {
                        // multiarguments, value cannot be changed. only added or removed

                        if (di.strOldVal.Length > 0 && di.strNewVal.Length > 0)
                        {
                            // For multi-valued properties: with both values, the new one is shown
                            // as Added and the old one as Removed; with only the old value it is
                            // Removed, with only the new value it is Added, and with neither the
                            // text is "none".
                            string npv = "\"" + WebUtility.HtmlEncode(AD_Utils.UnescapeString(di.strNewVal)) + "\"";
                            string rpv = "\"" + WebUtility.HtmlEncode(AD_Utils.UnescapeString(di.strOldVal)) + "\"";
                            _ReportBodyRows.Append("<b>" + diName + ":</b> Added: " + npv + ", Removed: " + rpv + "<br>");
                        }
                        else
                            if (di.strOldVal.Length > 0)
                        {
                            string rpv = "\"" + WebUtility.HtmlEncode(AD_Utils.UnescapeString(di.strOldVal)) + "\"";
                            _ReportBodyRows.Append("<b>" + diName + ":</b> Removed: " + rpv + "<br>");
                        }
                        else
                                if (di.strNewVal.Length > 0)
                        {
                            string npv = "\"" + WebUtility.HtmlEncode(AD_Utils.UnescapeString(di.strNewVal)) + "\"";
                            _ReportBodyRows.Append("<b>" + diName + ":</b> Added: " + npv + "<br>");
                        }
                        else
                        {
                            _ReportBodyRows.Append("none");
                        }
                    }
                    else
                    {
                        // A single-valued property is shown as changed from its quoted old value
                        // to its quoted new value.
                        string opv = "\"" + WebUtility.HtmlEncode(AD_Utils.UnescapeString(di.strOldVal)) + "\"";
                        string npv = "\"" + WebUtility.HtmlEncode(AD_Utils.UnescapeString(di.strNewVal)) + "\"";
                        _ReportBodyRows.Append("<b>" + diName + "</b> changed from " + opv + " to " + npv + "<br>");
                    }
                }
            }
            else
                _ReportBodyRows.Append("none");

            // The row is committed unless it is a Modified element with no details. For example, a
            // Deleted element with no details still gets a row with "none" and returns true.
            if (sqlce.ctChangeType != NetWrixLib.DataBase.ChangeType.Modified || (sqlce.arrDetails.Count > 0))
            {
                _reportBodyRows.Append(_ReportBodyRows);
                return true;
            }
            return false;
        }

        void FillReportBodyFooter_RowsClose()
        {
            _reportBodyFooter.Append("</table>");
        }
        /// <summary>
        /// Fill "No changes" part in report (CurrentUser: Admin) Body
        /// </summary>
        void FillReportNoChanges()
        {
            // Extra spacing is added only when a first-run header was already written above the
            // notice.
            _isNoChanges = true;
            if (_resultFirstRun != ReportFirstRunResult.None) _reportNoChanges.Append("<br>");
            _reportNoChanges.Append(String.Format(Properties.Resources.STR_MAIL_BODY_NOCHANGES) + "<br>");
        }


        /// <summary>
        /// Support Expiration info
        /// </summary>
        void FillReportSupportExpiration()
        {
            _reportHeader.Append(Program.m_lh.GenSupportExpireInfo(Program.productname));
        }

        /// <summary>
        /// create rport
        /// </summary>
        void CreateRpt()
        {
            try
            {
                // On an initial analysis, the normal run still writes the first-run header, and
                // adds the no-changes notice only when there is no previous dump.
                if (InitialAnalysis(pathDump))
                {
                    FillReportBodyHeader_Firstrun();
                    FillReportBodyHeader_Firstrun_Alternate();
                    if (pathDumpPrev.Length == 0)
                        FillReportNoChanges();
                }
                else
                {
                    // A null or empty arr means no changes, and the no-changes notice is written
                    // instead of a table.
                    _isNoChanges = arr == null || arr.Count == 0;
                    if (arr != null && arr.Count > 0)
                    {
                        FillReportBodyHeader_Changes();

                        FillReportColumns();

                        long nRow = 0;
                        int progress = 0;
                        int progressStep = 1;
                        if (pbar != null)
                        {
                            // The bar is rescaled to the number of elements, with a step of
                            // max/100 and at least 1. For example, 250 elements give a step of 2,
                            // so the bar updates on every second element and on the last one.
                            pbar.min = 0;
                            pbar.max = arr.Count;
                            if (pbar.max < 1) pbar.max = 1;


                            progress = pbar.current;
                            progressStep = pbar.max / 100;
                            if (progressStep < 1) progressStep = 1;
                        }


                        foreach (SQLChangeElem sqlce in arr)
                        {
                            // Cancellation is checked once per element, so a long render can stop
                            // between rows.
                            ThrowIfCancelTask();

                            #region пробег по dump
                            if (pbar != null)
                            {
                                progress++;

                                if ((progress % progressStep) == 0 || progress == pbar.max)
                                    pbar.ShowProgress(progress, String.Format(Properties.Resources.STR_PROGRESS_PROCESS_REPORT, pbar.current.ToString()));
                            }
                            #endregion


                            // nRow advances only when the row was accepted, which keeps the row
                            // striping alternating.
                            if (FillReportBodyRows(sqlce, nRow, noRptOids, mlMnemonic))
                                nRow++;
                        }
                    }
                    else
                    {
                        FillReportNoChanges();
                    }

                    // A summary is written only when a comparison ran, which is also when
                    // sqlchanges was set.
                    if (!string.IsNullOrEmpty(_pathDumpPrev))
                        FillReportSummary();
                }
            }
            catch (Exception ex)
            {
                // Records a body-specific error and rethrows, so CreateReport clears the partial
                // table.
                reportErrors.Add(String.Format(Properties.Resources.STR_ERR_REPORT_BODY_CREATE, ex.Message));
                throw;
            }
        }


        /// <summary>
        /// Oids related preparations fro _rpt report
        /// </summary>
        Dictionary<string, bool> OidsNoRptPrepare()
        {
            // Errors reported by Omission are prefixed with the current time and added to
            // reportErrors; the map of OIDs to omit is returned either way.
            List<string> errorlist = new List<string>();

            int progressStep = 1;
            int progress = ProgressBarInit(ref progressStep);
            progress = ProgressBarNextStep(progress, progressStep, "Applying OID Filters...");

            Dictionary<string, bool> listOidsToOmit = Omission.GetListOidsFromOmitOidsAndMibs_Report(errorlist);

            progress = ProgressBarNextStep(progress, progressStep, "");


            foreach (string strError in errorlist)
            {
                string sError = DateTime.Now.ToString() + ": " + strError;
                reportErrors.Add(sError);
            }
            return listOidsToOmit;
        }

        /// <summary>
        /// Resets the bar to a range of 0 to 10, which gives a step of 1, and returns the current
        /// position as the starting point for ProgressBarNextStep.
        /// </summary>
        int ProgressBarInit(ref int progressStep)
        {
            int progress = 0;
            if (pbar != null)
            {
                pbar.min = 0;
                pbar.max = 10;
                if (pbar.max < 1) pbar.max = 1;


                progress = pbar.current;
                progressStep = pbar.max / 10;
                if (progressStep < 1) progressStep = 1;
            }
            return progress;
        }

        int ProgressBarNextStep(int progress, int progressStep, string txtCurrentStep)
        {
            // A cancel is checked before advancing; with no bar this is a no-op, and the returned
            // progress is unchanged.
            ThrowIfCancelTask();

            if (pbar != null)
            {
                progress++;

                // Advances by one and shows the message only when progress lands on a multiple of
                // the step or reaches max.
                if ((progress % progressStep) == 0 || progress == pbar.max)
                    pbar.ShowProgress(progress, txtCurrentStep);
            }
            return progress;
        }

        private MibLoader InitAllMIBs()
        {
            int progressStep = 1;
            int progress = ProgressBarInit(ref progressStep);
            progress = ProgressBarNextStep(progress, progressStep, "Loading MIB-files...");

            Trace.TraceInformation("InitAllMIBs===========START.");

            List<string> fileList = new List<string>();
            // Folders that do not exist are skipped, and every file in an existing folder is given
            // to MibLoader.
            foreach (string folderPath in Program.ti.lstMibFolders)
            {
                if (Directory.Exists(folderPath))
                    fileList.AddRange(Directory.GetFiles(folderPath));
            }

            MibLoader ml = new MibLoader(fileList);
            ThrowIfCancelTask();

            string sAllMibLoadingErrorsLog = "";
            foreach (string strError in ml.GetErrorList())
            {
                // Only the first loader error is added to reportErrors.
                sAllMibLoadingErrorsLog = strError;
                reportErrors.Add(sAllMibLoadingErrorsLog);
                break;
            }
            ThrowIfCancelTask();

            // When errors occurred and no OIDs were loaded this session, the session is cleared.
            if (sAllMibLoadingErrorsLog.Length > 0 && ml.loadedOids_session.Count == 0)
            {
                ml.ClearSession();
            }
            
            Trace.TraceInformation("InitAllMIBs===========END.");

            return ml;
        }

        private void ThrowIfCancelTask()
        {
            if (pbar != null)
            {
                // The exception carries sTaskCanceled so that callers can tell a cancel from a
                // real failure; without a bar, no cancel is ever raised.
                if (isCanceled || pbar.doCancel)
                {
                    Trace.TraceInformation("ApplicationException ReportCreator");
                    throw new ApplicationException(sTaskCanceled);
                }
            }
        }

        private bool IsAuditEnabled(NetWrixLib.DataBase.SQLCR.SQLChangeElem sqlce)
        {
            // Returns true for every element.
            return true;
        }

        public string StandartBuilding()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder();

            // Joins the pieces in a fixed order: header, each error followed by a break, body
            // header, the no-changes text when flagged, column names, rows, body footer, then
            // either a break or the summary, and finally the footer. It should be called after
            // CreateReport.
            buf.Append(reportHeader);
            if (reportErrors.Count > 0)
            {
                foreach (String error in reportErrors)
                    buf.Append(error + "<br>");
            }

            buf.Append(reportBodyHeader);
            if (isNoChanges) buf.Append(reportNoChanges);
            buf.Append(reportBodyColumnNames);
            buf.Append(reportBodyRows);
            buf.Append(reportBodyFooter);
            if (isNoChanges) buf.Append("<br>");
            else buf.Append(reportSummary);

            buf.Append(reportFooter);
            return buf.ToString();
        }


        string unknowDateRange()
        {
            string resDate = "";
            // Both timestamps are parsed from file names and converted to local time; the result
            // reads as "previous - current".
            string FileNameCur = Path.GetFileName(pathDump);
            string FileNamePrev = Path.GetFileName(pathDumpPrev);

            DateTime curDate = CRSnapshot.ParseDateTime(FileNamePrev);
            curDate = curDate.ToLocalTime();
            string resDateLeft = curDate.ToString();
            string resDateCenter = " - ";
            curDate = CRSnapshot.ParseDateTime(FileNameCur);
            curDate = curDate.ToLocalTime();
            resDate = resDateLeft + resDateCenter + curDate.ToString();

            return resDate;
        }
    }
}
