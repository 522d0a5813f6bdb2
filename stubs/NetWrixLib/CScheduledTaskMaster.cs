// Stand-in for the vendor library's task-scheduler helper: only the job name the program sets is kept.
namespace NetWrixLib.TaskScheduler
{
    public static class CScheduledTaskMaster
    {
        private static string jobName = string.Empty;

        public static void SetJobName(string name)
        {
            jobName = name ?? string.Empty;
        }
    }
}
