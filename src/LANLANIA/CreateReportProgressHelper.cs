/*
 * Builds a report in a task that a progress bar window runs and can cancel. The helper creates the
 * bar, stores it on the report object and passes both to the task object. The bar then calls
 * RunTask to build the report and close itself, or CancelTask to set the report's cancel flag.
 */
using NetWrixLib;

namespace LANLANIA
{
    internal static class CreateReportProgressHelper
    {
        internal static void CreateReportProgress(ReportPuzzle pclass)
        {
            ProgressBarF pbar = new ProgressBarF();
            pclass.pbar = pbar;
            LongTaskCreateReport ltask = new LongTaskCreateReport(pbar, pclass);
            // Start the task
            pbar.Do(ltask);
        }
    }

    //----------------- Создание отчета выполняется в отдельном thread'е, что бы можно было ОТМЕНИТЬ! ------------
    internal class LongTaskCreateReport : ILongTask
    {
        ProgressBarF pbar;
        ReportPuzzle pclass;

        public LongTaskCreateReport(ProgressBarF pbar, ReportPuzzle pclass)
        {
            this.pclass = pclass;
            if (pbar != null) this.pbar = pbar;
        }
        // Performs the supplied task
        public void RunTask()
        {
            pclass.CreateReport();
            if (pbar != null)
            {
                pbar.Complete();
                // Clearing the field means a second RunTask call on the same task object does not
                // call Complete again.
                pbar = null;
            }
        }
        public void CancelTask()
        {
            // Only the flag is set. Nothing here interrupts CreateReport, so the cancel takes
            // effect only where the report code reads isCanceled.
            pclass.isCanceled = true;
        }
    }
}
