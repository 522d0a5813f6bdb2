// Stand-in for the vendor library's task-scheduler helper: only the job name the program sets is kept.
namespace NetWrixLib.TaskScheduler
{
    public static class CScheduledTaskMaster
    {
        public static string JobName { get; private set; } = string.Empty;

        public static void SetJobName(string jobName)
        {
            JobName = jobName ?? string.Empty;
        }
    }
}
