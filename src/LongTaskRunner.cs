/*
 * Adapts a ChangeReportWriter to ILongTask: RunTask generates the report, then completes and
 * releases the optional progress bar, while CancelTask only sets the writer's cancel flag.
 */
using NetWrixLib;

sealed class LongTaskRunner : ILongTask
{
    private ProgressBarF pb = null;
    private ChangeReportWriter writer = null;

    public LongTaskRunner(ProgressBarF pb, ChangeReportWriter writer)
    {
        this.writer = writer;
        if (pb == null) return;
        this.pb = pb;
    }

    #region ILongTask Members

    public void RunTask()
    {
        writer.Generate();
        if (pb != null)
        {
            pb.Complete();
            pb = null;
        }
    }

    public void CancelTask()
    {
        this.writer.SetCancelled(true);
    }
    #endregion
}
