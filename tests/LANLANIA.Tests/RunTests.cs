/*
 * Runs the scheduled check end to end against a local SNMP agent from SnmpdFixture and a local
 * SmtpListener. It also tests the parts of the run: choosing the previous dump, pruning old dumps,
 * comparing two dumps and filtering the report. The constructor gives each test its own temp
 * folder with a small MIB, a fresh Program.ti pointing at it and an empty dump folder. Dispose
 * removes both folders. Dumps for the comparison tests are written with the program's own
 * CRDumper.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LANLANIA.Properties;
using NetWrixLib;
using NetWrixLib.DataBase.SQLCR;
using Xunit;

namespace LANLANIA.Tests
{
    // The scheduled run (/run) and the rules it rests on: which dump is compared, which are pruned,
    // what a comparison finds and what the report leaves out.
    [Collection("programti")]
    public class RunTests : IClassFixture<SnmpdFixture>, IDisposable
    {
        /// <summary>
        /// These are the standard MIB-2 instances ifNumber.0, sysName.0 and sysLocation.0; the test
        /// MIB names only the last two, so ifNumber changes never appear in a report.
        /// </summary>
        private const string IfNumber = ".1.3.6.1.2.1.2.1.0";
        private const string SysName = ".1.3.6.1.2.1.1.5.0";
        private const string SysLocation = ".1.3.6.1.2.1.1.6.0";

        // The report shows only OIDs that a MIB names; this one names two of the system group.
        private const string Mib = @"RUN-TEST-MIB DEFINITIONS ::= BEGIN
IMPORTS OBJECT-TYPE, mib-2 FROM SNMPv2-SMI;
system OBJECT IDENTIFIER ::= { mib-2 1 }
sysName OBJECT-TYPE
    SYNTAX OCTET STRING MAX-ACCESS read-only STATUS current DESCRIPTION ""Name.""
    ::= { system 5 }
sysLocation OBJECT-TYPE
    SYNTAX OCTET STRING MAX-ACCESS read-only STATUS current DESCRIPTION ""Location.""
    ::= { system 6 }
END
";

        private readonly SnmpdFixture snmpd;
        /// <summary>
        /// A unique folder per test instance keeps the dumps and MIBs of one test away from
        /// another.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "lanlania-run-" + Guid.NewGuid().ToString("N"));

        public RunTests(SnmpdFixture snmpd)
        {
            this.snmpd = snmpd;
            string mibDir = Path.Combine(dir, "mibs");
            Directory.CreateDirectory(mibDir);
            File.WriteAllText(Path.Combine(mibDir, "RUN-TEST-MIB.mib"), Mib);
            Program.m_lh = new LicenseHelper("test", "test", new string[0], false, false);
            Program.ti = new CTaskInfo();
            Program.ti.lstMibFolders.Add(mibDir);
            // strError is static, so it is reset here; otherwise an error from an earlier test
            // would still be present.
            CTaskInfo.strError = "";
            // The dump folder is shared by all tests, so any dumps from an earlier run are removed
            // before the test starts.
            DeleteDumpDir();
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            DeleteDumpDir();
        }

        private static void DeleteDumpDir()
        {
            if (Directory.Exists(CRSnapshot.GetDumpDir()))
                Directory.Delete(CRSnapshot.GetDumpDir(), true);
        }

        [Fact]
        public void TwoRunsMailTheFirstRunThenTheChangeWithTheWarnings()
        {
            using (var smtp = new SmtpListener())
            {
                CTaskInfo ti = Program.ti;
                ti.strSmtpServer = "127.0.0.1";
                ti.nSmtpPort = smtp.Port;
                ti.strSmtpUser = "lanlania";
                ti.lstAdminAddrs.AddRange(new[] { "admin1@localhost", "admin2@localhost" });
                var agent = new NetworkAgentOption(SnmpdFixture.Address) { port = snmpd.Port };
                agent.OIDs.Add(new NetworkAgentOption.OID(SysName));
                ti.lstAgentOption.Add(agent);
                // The first run only reads sysName, so it has no earlier dump to compare with and
                // mails the first-run message to each admin.
                new CNotifier().Run();
                // Dump names hold the time to the second: the next run must not take the same name.
                System.Threading.Thread.Sleep(1100);

                // The agent is now read for one more object, and a second range has no agent.
                agent.OIDs.Add(new NetworkAgentOption.OID(SysLocation));
                // No agent answers at this address, so the second run adds a no-agent warning for
                // it; the timeout keeps that wait short.
                ti.lstAgentOption.Add(new NetworkAgentOption("127.0.0.3") { port = snmpd.Port, timeout = 1000 });
                new CNotifier().Run();

                Assert.Equal(2, Directory.GetFiles(CRSnapshot.GetDumpDir(), "*" + Globals.DumpFileExt()).Length);
                var mails = smtp.Messages;
                // Each run sends one mail per admin address with a single recipient, so mails[0]
                // is from the first run and mails[3] from the second.
                Assert.Equal(new[] { "admin1@localhost", "admin2@localhost", "admin1@localhost", "admin2@localhost" }, mails.Select(m => m.Recipients.Single()));
                string first = Text(mails[0]), second = Text(mails[3]);
                Assert.Contains(Resources.STR_MAIL_BODY_FIRSTRUN_SUCCESS, first);
                Assert.DoesNotContain("Modified", first);
                Assert.DoesNotContain("Warnings.txt", first);
                Assert.Contains(Resources.STR_MAIL_BODY_WARNING, second);
                // sysLocation was not read in the first run, so the second run reports it as
                // changed from "empty".
                Assert.Contains("sysLocation.0</b> changed from \"empty\" to \"test-lab\"", second);
                Assert.Contains("Warnings.txt", second);
                Assert.Contains("127.0.0.3:" + snmpd.Port + ": " + Resources.STR_CHECK_NO_AGENT, second);
            }
        }

        [Fact]
        public void PreviousDumpIsTheNewestOlderOneOfTheSameKind()
        {
            // Six files: three plain dumps, one of another extension, one errors file and one
            // whose name is not a time. Only the plain, time-named dumps are candidates.
            foreach (string name in new[] { "2024-01-01_00-00-00.dmp", "2024-01-03_00-00-00.dmp", "2024-01-05_00-00-00.dmp",
                                            "2024-01-04_00-00-00.fdmp", "2024-01-04_00-00-00.dmp_errors.txt", "notes.dmp" })
                File.WriteAllText(Path.Combine(dir, name), "");

            // For 01-05 the newest older dump is 01-03; the 01-04 files are skipped because they
            // are not ".dmp" dumps.
            Assert.Equal(Path.Combine(dir, "2024-01-03_00-00-00.dmp"), CRSnapshot.GetPreviousDump(Path.Combine(dir, "2024-01-05_00-00-00.dmp")));
            // The oldest dump has no predecessor, which gives an empty string rather than null.
            Assert.Equal("", CRSnapshot.GetPreviousDump(Path.Combine(dir, "2024-01-01_00-00-00.dmp")));
        }

        [Fact]
        public void PruningDropsDumpsPastTheHistoryButKeepsTheComparedPair()
        {
            // Dumps dated 100, 60, 50 and 0 days ago are created, each with its "_errors.txt" file
            // beside it.
            string[] dumps = new[] { 100, 60, 50, 0 }.Select(days => Path.Combine(dir, CRSnapshot.ConstructFileName(DateTime.UtcNow.AddDays(-days)))).ToArray();
            foreach (string path in dumps)
            {
                File.WriteAllText(path, "");
                File.WriteAllText(path + "_errors.txt", "");
            }

            // 3 * 31 is 93 days, so only the 100-day dump falls outside the history and is deleted
            // together with its errors file.
            CRSnapshot.ManageOldDumps(dumps[3], 3 * 31);
            Assert.Equal(new[] { false, true, true, true }, dumps.Select(File.Exists));
            Assert.False(File.Exists(dumps[0] + "_errors.txt"));

            // With no history kept, only the current dump and the one it is compared with stay.
            CRSnapshot.ManageOldDumps(dumps[3], 0);
            // With 0 days, the 60-day dump goes too, but the 50-day dump stays as the one the
            // current dump is compared with.
            Assert.Equal(new[] { false, false, true, true }, dumps.Select(File.Exists));
        }

        [Fact]
        public void ComparisonFindsAddedDeletedAndModifiedObjects()
        {
            WriteDumps(out string prev, out string cur);
            var builder = new SqlChangeBuilder();

            // Device 1 changes both values, 2 disappears, 3 changes only ifNumber and 4 is new,
            // giving 1 added, 1 removed and 2 modified.
            SQLChanges changes = builder.Compare(prev, cur);
            builder.ProcessPropNames(changes);

            Assert.Equal(new[]
            {
                "Modified 127.0.1.1 " + SysLocation + ":lab>roof " + IfNumber + ":2>3",
                "Deleted 127.0.1.2",
                "Modified 127.0.1.3 " + IfNumber + ":2>3",
                "Added 127.0.1.4"
            }, changes.changes.Cast<SQLChangeElem>().Select(Describe));
            Assert.Equal((1, 1, 2), (changes.added, changes.removed, changes.modified));
        }

        [Fact]
        public void ReportLeavesOutOmittedDevicesAndOidsNoMibNames()
        {
            WriteDumps(out string prev, out string cur);
            Program.ti.omitIpReport["127.0.1.4"] = 1;
            var report = new ReportPuzzle(prev, cur);

            report.CreateReport();
            string html = report.StandartBuilding();

            Assert.Empty(report.reportErrors);
            Assert.Contains("127.0.1.1", html);
            Assert.Contains("sysLocation.0</b> changed from \"lab\" to \"roof\"", html);
            Assert.Contains("127.0.1.2", html);
            Assert.DoesNotContain("127.0.1.3", html);
            Assert.DoesNotContain("127.0.1.4", html);
            Assert.DoesNotContain(IfNumber, html);
            Assert.Equal((0, 1, 1), (report.sqlchanges.added, report.sqlchanges.removed, report.sqlchanges.modified));
        }

        [Fact]
        public void ReportThatFailsIsNotShownAsSuccess()
        {
            // An empty previous path and a missing current dump must end in report errors, not in
            // the success header.
            var report = new ReportPuzzle("", Path.Combine(dir, "2024-01-09_00-00-00.dmp"));   // no such dump

            report.CreateReport();

            Assert.NotEmpty(report.reportErrors);
            Assert.DoesNotContain(string.Format(Resources.STR_MAIL_BODY_SUCCESS, Program.productname), report.reportHeader);
        }

        [Fact]
        public void ViewerReportRunsThroughTheProgressWindowAndItsCancel()
        {
            WriteDumps(out string prev, out string cur);
            // flgReportDlg makes CreateReportProgress build the report through the progress
            // window.
            var report = new ReportPuzzle(prev, cur) { flgReportDlg = true };
            CreateReportProgressHelper.CreateReportProgress(report);
            Assert.Contains("sysLocation.0</b> changed from \"lab\" to \"roof\"", report.StandartBuilding());

            // A report canceled before it starts leaves the change out of the built text.
            var canceled = new ReportPuzzle(prev, cur) { flgReportDlg = true, isCanceled = true };
            CreateReportProgressHelper.CreateReportProgress(canceled);
            Assert.DoesNotContain("roof", canceled.StandartBuilding());
        }

        // Two dumps written by the program's dumper: device 1 moves, 2 goes, 3 stays and 4 comes;
        // the interface count of every device changes.
        private void WriteDumps(out string prev, out string cur)
        {
            prev = WriteDump("2024-01-01_00-00-00.dmp", "2", (1, "lab"), (2, "lab"), (3, "lab"));
            cur = WriteDump("2024-01-02_00-00-00.dmp", "3", (1, "roof"), (3, "lab"), (4, "lab"));
        }

        /// <summary>
        /// Each device gets key "NetworkDevice_" plus its id and the path 127.0.1.id. The dump is
        /// sorted and closed before its path is returned.
        /// </summary>
        private string WriteDump(string name, string ifNumber, params (int id, string location)[] devices)
        {
            string path = Path.Combine(dir, name);
            var dumper = new CRDumper(path);
            foreach (var device in devices)
            {
                var details = new CRInfo.NetworkDeviceInstance.Details { key = "NetworkDevice_" + device.id, object_path = "127.0.1." + device.id, name = "device" + device.id };
                details.parameters[IfNumber] = new NetworkDeviceParameter(IfNumber) { oidValueString = ifNumber };
                details.parameters[SysLocation] = new NetworkDeviceParameter(SysLocation) { oidValueString = device.location };
                dumper.SaveDump(details);
            }
            dumper.SortDump();
            dumper.CloseDump();
            return path;
        }

        private static string Describe(SQLChangeElem change)
        {
            // Details are sorted by text so the expected strings do not depend on the order in
            // which the comparison lists properties.
            var details = change.arrDetails.Cast<SQLChangeDetails>().Select(d => " " + d.strPropName + ":" + d.strOldVal + ">" + d.strNewVal).OrderBy(d => d);
            return change.ctChangeType + " " + change.strObjectPath + string.Concat(details);
        }

        // The mail's data followed by its base64 parts decoded.
        private static string Text(SmtpListener.Message mail)
        {
            var text = new StringBuilder(mail.Data);
            // The pattern matches runs of base64 lines that follow a blank line, and each run is
            // decoded as UTF-8 and appended. This lets the asserts find text that the mail carries
            // encoded.
            foreach (Match part in Regex.Matches(mail.Data, @"(?<=\r\n\r\n)(?:[A-Za-z0-9+/=]+\r\n)+"))
                text.Append(Encoding.UTF8.GetString(Convert.FromBase64String(part.Value)));
            return text.ToString();
        }
    }
}
