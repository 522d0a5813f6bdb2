/*
 * Starts the application: it sets up tracing and event-log registration, then picks between an
 * interactive window and a windowless notifier run based on the first command-line argument.
 * Startup order matters. The task settings are loaded first, the licence is checked next, and the
 * About data is filled in only after that. The static fields are shared state set during startup
 * and read later by the dialogs, the notifier and the licence helper. The helpers at the end build
 * call-chain and exception text for trace output.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using LANLANIA.Properties;
using NetWrixLib;
using NetWrixLib.TaskScheduler;


namespace LANLANIA
{
    static class Program
    {
        /// <summary>
        /// Set by CheckLicense, and decides whether licence checks run and which About product code
        /// is used.
        /// </summary>
        public static bool m_bFullVersion = false;
        /// <summary>
        /// Loaded once in Main before any window or notifier is created, and read elsewhere through
        /// Program.ti.
        /// </summary>
        public static CTaskInfo ti = null;
        /// <summary>
        /// Set to true only when the first argument starts with "/setup" in GUI mode.
        /// </summary>
        public static bool IsSetup = false;
        /// <summary>
        /// Stays 0 unless a commercial full-version licence supplies a parseable count.
        /// </summary>
        public static int licensedUsers = 0;
        public static LicenseHelper m_lh;

        /// <summary>
        /// Passed to AD_Utils.IsFullVersion and LicenseHelper as the key for the licence lookup.
        /// </summary>
        internal static string productcode = "Network Infrastructure Change Reporter";
        internal static string productname = "Northwind Network Infrastructure Change Reporter";
        internal static string[] productshortcode = new string[] { "LANLANIA" };

        /// <summary>
        /// False only for "/run". It also decides whether the top-level catch shows an error dialog
        /// or only traces it.
        /// </summary>
        private static bool bShowGUI = false;

        internal static string STR_ERR_CANT_ALL_USER_ABOVE_LICENSE_COUNT;
       
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Tracing is started before the try block so that anything the catch logs has a
            // destination.
            TraceHelper.InitTracing();

            try
            {
                CEventLog.SetSourceId(productname);

                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Handle_UnhandledException);
                Trace.TraceInformation("CEventLog.SetSourceId started." + Globals.NEWLINE);


                //Проверка командной строки
                StartTrace(args);


                //----стиль форм от той версии Windows, под которой запущено приложение
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                CScheduledTaskMaster.SetJobName(productname);

                // The comparison is exact and case-sensitive, so "/RUN" opens the GUI. This must
                // be decided before CheckLicense because LicenseHelper receives bShowGUI.
                if (args.Length > 0 && args[0].CompareTo("/run") == 0)
                    bShowGUI = false;
                else
                    bShowGUI = true;

                // ti has to be loaded before any dialog or the notifier starts, since they read it
                // through Program.ti; the licence check's evaluation mail reads it too.
                ti = new CTaskInfo().LoadTaskInfo();

                //Код проверки лицензии
                if (!CheckLicense(args)) return;
                
                // Must run after CheckLicense, because it reads m_lh and m_bFullVersion.
                FillAbout();



                Trace.TraceInformation("bShowGUI=" + bShowGUI);
                
                if (bShowGUI) {
                    // Load problems collected while reading the task settings are shown as a
                    // warning before any window opens.
                    if (ti.lstErrors.Count > 0) MainDlg.UserShowWarning(ti.GetErrors());

                    if (IsNoLicensedUsers()) {
                        Trace.TraceError(STR_ERR_CANT_ALL_USER_ABOVE_LICENSE_COUNT);
                    }

                    // StartsWith accepts arguments like "/setup2" and marks the run as setup. That
                    // argument then matches no exact branch below and ends at the STR_NO_CMDLINE
                    // error.
                    if (args.Length > 0 && args[0].StartsWith("/setup"))
                    {
                        ti.bTopmost = true;
                        IsSetup = true;
                    }
                    

                    if (args.Length > 0 && args[0].CompareTo("/viewer") == 0)
                    {
                        //Создание окна отчетов в режиме просмотра отчета (по ключу запуска /viewer)
                        ReportDlg f = new ReportDlg(ti);
                        // The report window runs only if the task info it was given is non-null.
                        if (f != null && f.m_ti != null)
                            Application.Run(f);
                    }
                    else if (m_bFullVersion && args.Length > 0 && args[0].CompareTo("/import") == 0)
                    {
                    }
                    else if (args.Length == 0 || (args.Length > 0 && (args[0].CompareTo("/lanlania") == 0 || args[0].CompareTo("/setup") == 0)))
                    {


                        // No arguments, "/lanlania" and "/setup" all open the main window. Only
                        // "/setup" adds a trace line.
                        if (args.Length > 0 && args[0].CompareTo("/setup") == 0)
                            Trace.TraceInformation("Setup program.");

                        Application.Run(new MainDlg());
                    }
                    else if (args.Length > 0 && args[0].CompareTo("//test") == 0)
                    {
                        // The test form needs the double-slash argument "//test".
                        Application.Run(new frmTest());
                    }
                    else if (args.Length > 0 && args[0].CompareTo("/uninst") == 0)
                    {
                        // In GUI mode, "/uninst" only writes a trace line and then exits.
                        Trace.TraceInformation("Uninstalling program.");
                    }
                    else
                    {
                        MainDlg.UserShowError(Resources.STR_NO_CMDLINE);
                    }
                }
                else
                {
                    // Used for "/run": no window is opened, and the notifier does the scheduled
                    // work.
                    CNotifier nf = new CNotifier();
                    nf.Run();
                }
            }
            catch (Exception ex)
            {
                // Any startup exception ends Main. It is always traced, but shown to the user only
                // in GUI mode.
                string sErr = Resources.STR_ERR_OCCURED + Globals.NEWLINE + ex.Message;
                Trace.TraceInformation(sErr + ex.StackTrace);
                if (bShowGUI)
                    MainDlg.UserShowError(sErr);
            }
        }

        /// <summary>
        /// Depends on m_lh and ti being set, so it may be called only after Main has loaded ti and
        /// CheckLicense has run.
        /// </summary>
        internal static bool IsNoLicensedUsers()
        {
            bool b = false;
            // The agent count in the task settings is compared against the licensed count, and
            // only for a commercial, non-evaluation licence.
            b = m_lh.isCommercial && !m_lh.IsEval() && licensedUsers < Program.ti.lstAgentOption.Count;
            b = false;
            return b;
        }


        /// <summary>
        /// Returns false only when a full-version licence check fails, and Main then exits. The
        /// free version skips every check.
        /// </summary>
        private static bool CheckLicense(string[] args)
        {
            m_bFullVersion = AD_Utils.IsFullVersion(productcode);
            m_lh = new LicenseHelper(productcode, productname, productshortcode, bShowGUI, m_bFullVersion);

            if (m_bFullVersion)
            {
                if (!m_lh.CheckLicense())
                {
                    // In a windowless evaluation run there is no user to see the expiry, so the
                    // notifier mails it instead, using the command-line arguments.
                    if (!m_lh.bShowGUI && m_lh.IsEval())
                    {
                        CNotifier nf = new CNotifier();
                        nf.SendMail_EvalFinished(args);
                    }
                    return false;
                }
                //Получение максимально разрешенного количества пользователей аккаунтов
                if (m_lh.isCommercial) int.TryParse(m_lh.licenseCount, out licensedUsers);
            }
            // The message is formatted even for the free version, with licensedUsers still 0.
            STR_ERR_CANT_ALL_USER_ABOVE_LICENSE_COUNT = string.Format(m_lh.STR_ERR_CANT_ALL_USER_ABOVE_LICENSE_COUNT, licensedUsers);

            return true;
        }

        public static void FillAbout()
        {
            About.SetProductInfoByAssembly();
            // The full version reports "nicrfull" and every other case reports "nicrfree".
            About.productCode = m_bFullVersion ? "nicrfull" : "nicrfree";

            //product icon
            About.iconImage = Resources.lanlania.ToBitmap();


            // These About setters receive the LicenseHelper built by CheckLicense, so m_lh must
            // not be null here.
            About.SetProductTypeAndStatus(m_lh);
            About.SetUrlsDefault("lanlania");            
            About.SetTechSupportDefault();
            About.SetCheckLicenseInfo(m_lh);
            About.bShowUpdSettingsBtn = true;
        }

        

        /// <summary>
        /// Writes a startup banner with the file version, OS, machine, DNS domain and arguments, so
        /// that trace logs from different runs can be told apart.
        /// </summary>
        private static void StartTrace(string[] args)
        {
            
            Trace.TraceInformation(Environment.NewLine + Environment.NewLine + "=========================Tracing version 2010-08-05 15:25====================");

            //Get product version
            string sVer = ((System.Reflection.AssemblyFileVersionAttribute)System.Attribute.GetCustomAttribute(
                System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyFileVersionAttribute))).Version;


            Trace.TraceInformation("2010(001)--Program start. Version " + sVer);
            Trace.TraceInformation("Environment.OSVersion=" + Environment.OSVersion.ToString());
            Trace.TraceInformation("Environment.MachineName=" + Environment.MachineName);
            Trace.TraceInformation("USERDNSDOMAIN=" + Environment.GetEnvironmentVariable("USERDNSDOMAIN"));
            // The arguments are joined with trailing spaces, and Trim removes the last one.
            string sAgrs = "";

            foreach (string s in args)
                sAgrs += s + " ";

            Trace.TraceInformation("Agrs command-line:" + sAgrs.Trim());
        }

        /// <summary>
        /// Only writes the exception to the trace. It does not stop the process from terminating
        /// when IsTerminating is true.
        /// </summary>
        private static void Handle_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            //UnhandledException Handling
            string sErr = Resources.STR_ERR_OCCURED;
            Trace.TraceError("UnhandledException: " + sender.ToString() + ": " + e.ExceptionObject);
            Trace.TraceInformation(e.IsTerminating.ToString());
        }

        internal static string MethodName()
        {
            // Frame 1 is the direct caller, so the text names the method that called MethodName.
            return "Method: " + (new System.Diagnostics.StackTrace()).GetFrame(1).GetMethod().Name + ": ";
        }

        /// <summary>
        /// Возвращает список методов (не более пяти), вызванных цепочкой до данного метода, вида:
        /// Read<-Method2<-DoSomething. Исключается метод MethodStack.
        /// </summary>
        internal static string MethodStack(string addInfo)
        {
            try
            {
                //(new System.Diagnostics.StackTrace()).FrameCount - количество вызовов методов
                string sMethNames = "";
                // Frame counts are taken inside this method, so frame 0 is MethodStack itself and
                // the loop starts at the caller.
                int iTo = new System.Diagnostics.StackTrace().FrameCount;
                for (int i = 1; i < iTo; i++)
                {
                    string sM = (new System.Diagnostics.StackTrace()).GetFrame(i).GetMethod().Name;
                    if (sM == "MethodStack")
                    {
                        continue;
                    }
                    else
                    {
                        sMethNames += (new System.Diagnostics.StackTrace()).GetFrame(i).GetMethod().Name + "<-";
                        // Stops after frame 5, so at most five names are collected.
                        if (i >= 5) break;
                    }
                }
                // Removes the trailing "<-". With no names, Substring throws, and the catch
                // returns addInfo unchanged.
                sMethNames = sMethNames.Substring(0, sMethNames.Length - 2);
                if (addInfo.Length > 0) addInfo = Environment.NewLine + "AddInfo: " + addInfo;
                // For example, DoSomething calling Method2 calling Read, which calls
                // MethodStack("x"), yields "Method stack: Read<-Method2<-DoSomething<-…: "
                // followed by a new line and "AddInfo: x".
                return "Method stack: " + sMethNames + ": " + addInfo;
            }
            catch (Exception ex)
            { 
                return addInfo;
            }
        }

        /// <summary>
        /// Convenience overload that adds no extra information.
        /// </summary>
        internal static string ExString(Exception exx)
        {
            return ExString(exx, "");
        }

        internal static string ExString(Exception exx, string addInfo)
        {
            try
            {
                //(new System.Diagnostics.StackTrace()).FrameCount - количество вызовов методов
                string sMethNames = "";
                int iTo = new System.Diagnostics.StackTrace().FrameCount;
                // Unlike MethodStack, this loop has no frame limit and lists the whole call chain.
                for (int i = 1; i < iTo; i++)
                {
                    string sM = (new System.Diagnostics.StackTrace()).GetFrame(i).GetMethod().Name;
                    if (sM == "ExString")
                    {
                        continue;
                    }
                    else
                        sMethNames += (new System.Diagnostics.StackTrace()).GetFrame(i).GetMethod().Name + "<-";
                }
                sMethNames = sMethNames.Substring(0, sMethNames.Length - 2);
                
                if (addInfo.Length > 0) addInfo = Environment.NewLine + "AddInfo: " + addInfo;
                // The result holds the call chain, the exception type, any AddInfo, the exception
                // message and the exception's own stack trace, each separated by a new line.
                return "Method stack: " + sMethNames + ": " + exx.GetType().FullName + 
                    addInfo+ Environment.NewLine + exx.Message + Environment.NewLine + exx.StackTrace;
            }
            catch (Exception ex)
            {
                // If building the detailed text throws, it falls back to the exception's default
                // string.
                return exx.ToString();
            }
        }
    }
}
