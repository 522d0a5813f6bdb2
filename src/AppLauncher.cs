/*
 * Starts the application: it sets up tracing and the event log source, checks the license, loads
 * task settings, then picks what to run from the first command-line argument. In interactive mode
 * it opens one of several windows; otherwise it runs a history cleanup as an unattended job.
 * License, IsFullVersion, LicensedAgentCount and TaskInfo are static state filled in by Main and
 * read by the other methods, so CheckLic must run before ApplyProductInfo and
 * IsAgentLimitExceeded. The StackTrace helpers build text naming the calling methods for trace
 * messages.
 */
using NetWrixLib;
using System;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Principal;

static class AppLauncher
{
    #region variables
    public static LicenseHelper License;
    internal static string LicenseError;

    public static bool IsFullVersion = false;

    internal static string LicenseProductName = ResourceStrings.ResolveString(429106985);
    internal static string AppName = ResourceStrings.ResolveString(429126020);
    public static LANLANIA.CTaskInfo TaskInfo = null;

    internal static string[] LicenseArgs = new string[] { ResourceStrings.ResolveString(429106974) };

    /// <summary>
    /// Stays false until Main reads the arguments, so an exception raised before that point is only
    /// traced and never shown to the user.
    /// </summary>
    private static bool interactiveMode = false;

    public static bool IsTopmost = false;
    public static int LicensedAgentCount = 0;
    #endregion

    [STAThread]
    static void Main(string[] args)
    {
        bool bRunProgram = false;

        TraceHelper.InitTracing();

        try
        {
            CEventLog.SetSourceId(AppName);

            // Hooked before the work that can throw; the handler only traces the event and does
            // not keep the process alive.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(HandleUnhandledException);

            Trace.TraceInformation(ResourceStrings.ResolveString(429105533) + AppConfig.LineEnding);
            TraceStartInfo(args);

            // A first argument equal to this resolved value makes the process log one line and
            // exit before any window or license work.
            bRunProgram = args.Length <= 0 || args[0].CompareTo(ResourceStrings.ResolveString(429105498)) != 0;
            if (!bRunProgram)
            {
                Trace.TraceInformation(ResourceStrings.ResolveString(429105448));
                return;
            }
            // Must run before any form is created, or it has no effect on the windows that follow.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            NetWrixLib.TaskScheduler.CScheduledTaskMaster.SetJobName(AppName);

            // Any first argument other than this one, including none, means a user is present;
            // this value selects the unattended cleanup branch at the end of Main.
            interactiveMode = args.Length <= 0 || args[0].CompareTo(ResourceStrings.ResolveString(429125923)) != 0;

            // CheckLic builds License with interactiveMode, so it has to follow the line above; a
            // false result ends the program with nothing else run.
            bRunProgram = CheckLic(args);
            if (!bRunProgram)
            {
                return;
            }
            ApplyProductInfo();

            // Load errors do not stop the run: they are shown as a warning in interactive mode and
            // otherwise ignored.
            TaskInfo = new LANLANIA.CTaskInfo().LoadTaskInfo();
            Trace.TraceInformation(ResourceStrings.ResolveString(429105420) + interactiveMode);
            if (interactiveMode)
            {
                if (TaskInfo.lstErrors.Count > 0)
                    AgentStore.UserShowWarning(TaskInfo.GetErrors());
                if (IsAgentLimitExceeded())
                    Trace.TraceError(LicenseError);

                // A prefix match is enough here to set the topmost flags, but the launch choice
                // below needs an exact match, so a longer argument with this prefix reaches the
                // error message.
                if (args.Length > 0 && args[0].StartsWith(ResourceStrings.ResolveString(429105436)))
                {
                    TaskInfo.bTopmost = true;
                    IsTopmost = true;
                }

                // Dispatch on args[0]: this value opens MainWindow; no argument, or either of the
                // two values tested next, opens AgentStore; another value opens SnmpBrowserForm;
                // anything else shows an error. In the full version one further value runs no
                // window at all.
                if (args.Length > 0 && args[0].CompareTo(ResourceStrings.ResolveString(429105377)) == 0)
                {
                    MainWindow frmMainForm = new MainWindow(TaskInfo);
                    // The main window is run only when its m_ti member is not null. Otherwise the
                    // process ends quietly.
                    if (frmMainForm != null && frmMainForm.m_ti != null) Application.Run(frmMainForm);
                }
                else if (!IsFullVersion || args.Length <= 0 || args[0].CompareTo(ResourceStrings.ResolveString(429105399)) != 0)
                {
                    if (args.Length == 0 || args[0].CompareTo(ResourceStrings.ResolveString(429105349)) == 0 || args[0].CompareTo(ResourceStrings.ResolveString(429105436)) == 0)
                    {
                        if (args.Length > 0 && args[0].CompareTo(ResourceStrings.ResolveString(429105436)) == 0) Trace.TraceInformation(ResourceStrings.ResolveString(429105353));
                        Application.Run(new AgentStore());
                    }
                    else
                    {
                        if (args[0].CompareTo(ResourceStrings.ResolveString(429105318)) == 0)
                        {
                            Application.Run(new SnmpBrowserForm());
                        }
                        else
                        {
                            AgentStore.UserShowError(AppResources.ResourceText073());
                        }
                    }
                }
            }
            else //run inside sheduled task
            {
                // Unattended path: no dialog is shown here, and errors reach only the trace
                // through the catch below.
                HistoryCleanupTask cleanupTask = new HistoryCleanupTask();
                cleanupTask.Execute();
            }
        }
        catch (Exception ex)
        {
            // The message goes to the trace together with the stack trace, but the user sees it
            // only in interactive mode.
            string str_message = AppResources.ResourceText024() + AppConfig.LineEnding + ex.Message;
            Trace.TraceInformation(str_message + ex.StackTrace);
            if (interactiveMode) AgentStore.UserShowError(str_message);
        }
    }

    internal static bool IsAgentLimitExceeded()
    {
        bool r = false;
        r = License.isCommercial
            && !License.IsEval()
            && LicensedAgentCount < TaskInfo.lstAgentOption.Count;
        r = false;
        return r;
    }

    private static bool CheckLic(string[] args)
    {
        // The full version decides whether the license is checked at all; in the free version
        // License is still created, so About and the error text can use it.
        IsFullVersion = AD_Utils.IsFullVersion(LicenseProductName);
        License = new LicenseHelper(LicenseProductName, AppName, LicenseArgs, interactiveMode, IsFullVersion);

        if (IsFullVersion)
        {
            if (!License.CheckLicense())
            {
                // A failed check with no GUI during evaluation sends a notice mail through the
                // cleanup task, then the false result stops the program.
                if (!License.bShowGUI && License.IsEval())
                {
                    HistoryCleanupTask cleanupTask = new HistoryCleanupTask();
                    cleanupTask.SendMail_EvalFinished(args);
                }
                return false;
            }

            if (License.isCommercial)
            {
                // TryParse sets the count to 0 when licenseCount is not a number, the same value
                // it keeps for non-commercial licenses.
                int.TryParse(License.licenseCount, out LicensedAgentCount);
            }
        }

        // Built on every run, so without a commercial license the message carries 0 as the count.
        LicenseError = string.Format(License.STR_ERR_CANT_ALL_USER_ABOVE_LICENSE_COUNT, LicensedAgentCount);

        return true;
    }

    /// <summary>
    /// Fills the About box from the assembly and the license; it reads License and IsFullVersion,
    /// so CheckLic must have run first.
    /// </summary>
    public static void ApplyProductInfo()
    {
        About.SetProductInfoByAssembly();
        About.productCode = (IsFullVersion) ? ResourceStrings.ResolveString(429105338) : ResourceStrings.ResolveString(429105323);
        About.iconImage = AppResources.GetIcon().ToBitmap();
        About.SetProductTypeAndStatus(License);
        About.SetUrlsDefault(ResourceStrings.ResolveString(429105289));
        About.SetTechSupportDefault();
        About.SetCheckLicenseInfo(License);
        About.bShowUpdSettingsBtn = true;
    }

    private static void TraceStartInfo(string[] args)
    {
        Trace.TraceInformation(Environment.NewLine + Environment.NewLine + ResourceStrings.ResolveString(429105308));

        // If the assembly lacks the file version attribute the cast yields null and reading
        // Version throws, which the catch in Main traces.
        string ver = ((AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyFileVersionAttribute))).Version;
        Trace.TraceInformation(ResourceStrings.ResolveString(429105189) + ver);
        Trace.TraceInformation(ResourceStrings.ResolveString(429105166) + Environment.OSVersion.ToString());
        Trace.TraceInformation(ResourceStrings.ResolveString(429107171) + Environment.MachineName);
        Trace.TraceInformation(ResourceStrings.ResolveString(429107138) + Environment.GetEnvironmentVariable(ResourceStrings.ResolveString(429114979)));
        string str_args = string.Empty;
        // Each argument is followed by the resolved separator; Trim then strips only surrounding
        // whitespace.
        foreach (string arg in args) str_args += arg + ResourceStrings.ResolveString(429124701);
        Trace.TraceInformation(ResourceStrings.ResolveString(429107167) + str_args.Trim());
    }

    //**********Handle Application exception**********
    private static void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Trace.TraceError(ResourceStrings.ResolveString(429107120) + sender.ToString());
        Trace.TraceInformation(e.IsTerminating.ToString());
    }
    #region StackTrace
    internal static string GetCallerName()
    {
        // Frame 0 is this method, so frame 1 is the method that called GetCallerName.
        return ResourceStrings.ResolveString(429107083) + new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name + ResourceStrings.ResolveString(429116398);
    }

    internal static string BuildCallTrace(string strMessage)
    {
        string strStack;
        string strFunc;
        int i;
        string strCurName;

        try
        {
            strStack = string.Empty;
            // Frame 0 is BuildCallTrace itself, so the walk starts at its caller; frames whose
            // method has one resolved name are skipped.
            for (i = 1, strStack = string.Empty; i < new System.Diagnostics.StackTrace().FrameCount; i++)
            {
                strCurName = new System.Diagnostics.StackTrace().GetFrame(i).GetMethod().Name;
                if (strCurName == ResourceStrings.ResolveString(429107098)) continue;
                strStack += new System.Diagnostics.StackTrace().GetFrame(i).GetMethod().Name + ResourceStrings.ResolveString(429107060);
                // Stops once frame index 5 has been added, so at most five method names are
                // listed.
                if (i >= 5) break;
            }

            // Drops the final two characters after the last name. With no names collected,
            // Substring gets a negative length and throws, and the catch returns the message
            // alone.
            strStack = strStack.Substring(0, strStack.Length - 2);

            if (strMessage.Length > 0) strMessage = Environment.NewLine + ResourceStrings.ResolveString(429107069) + strMessage;


            strFunc = ResourceStrings.ResolveString(429107021) + strStack + ResourceStrings.ResolveString(429116398) + strMessage;

        }
        catch (Exception)
        {
            strFunc = strMessage;
        }

        return strFunc;
    }

    internal static string FormatException(Exception ex)
    {
        return FormatExceptionWithTrace(ex, string.Empty);
    }

    internal static string FormatExceptionWithTrace(Exception ex, string strMessage)
    {
        string strStack;
        string strFunc;
        int i = 0;
        string method;

        try
        {
            strStack = string.Empty;

            // Unlike BuildCallTrace there is no frame limit, and these are frames of the current
            // call, not of the place the exception was thrown, which come from ex.StackTrace
            // below.
            for (i = 1, strStack = string.Empty; i < new System.Diagnostics.StackTrace().FrameCount; i++)
            {
                method = new System.Diagnostics.StackTrace().GetFrame(i).GetMethod().Name;
                if (method == ResourceStrings.ResolveString(429107034)) continue;
                strStack += new System.Diagnostics.StackTrace().GetFrame(i).GetMethod().Name + ResourceStrings.ResolveString(429107060);
            }

            strStack = strStack.Substring(0, strStack.Length - 2);

            if (strMessage.Length > 0) strMessage = Environment.NewLine + ResourceStrings.ResolveString(429107069) + strMessage;

            strFunc = ResourceStrings.ResolveString(429107021) + strStack + ResourceStrings.ResolveString(429116398) + ex.GetType().FullName + strMessage + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;

        }
        catch (Exception)
        {
            // Any failure while building the text falls back to the exception's own ToString.
            strFunc = ex.ToString();
        }

        return strFunc;
    }
    #endregion StackTrace
}
