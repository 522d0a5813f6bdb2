/*
 * Checks three things about CTaskInfo. Settings written by SaveTaskInfo come back equal through
 * LoadTaskInfo. A damaged settings file is reported in lstErrors while the defaults stay. Omit
 * lists are read from text files in the program's base directory. Every test works on the real
 * settings path from GetTaskFilePath and on omitipgather.txt beside the program. Dispose deletes
 * both after each test, and the programti collection keeps these tests from running at the same
 * time as others that touch those files or Program.ti.
 */
using System;
using System.IO;
using LANLANIA;
using Xunit;

namespace LANLANIA.Tests
{
    [Collection("programti")]
    public class CTaskInfoTests : IDisposable
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        public void Dispose()
        {
            // File.Delete raises no error for a file that does not exist, so cleanup also works
            // after tests that never wrote one.
            File.Delete(CTaskInfo.GetTaskFilePath());
            File.Delete(Path.Combine(Dir, "omitipgather.txt"));
        }

        [Fact]
        public void SavedSettingsLoadBackEqual()
        {
            // One agent with a v3 address range, SHA and AES security and a subtree OID covers the
            // nested option types, so a field that fails to round-trip shows up as a mismatch
            // below.
            var ti = new CTaskInfo { strSmtpServer = "127.0.0.1", nSmtpPort = 2525, strSmtpUser = "lanlania", bSaveHistory = false, iMonthsToSave = 3 };
            ti.lstAdminAddrs.Add("admin@localhost");
            ti.lstMibFolders.Add("/tmp/mibs");
            var agent = new NetworkAgentOption("127.0.0.2 - 127.0.0.9", SNMPVersion.V3) { port = 1161, communityRead = "secret" };
            agent.securityV3.userName = "shaaes";
            agent.securityV3.authAlgorithm = V3AuthAlgorithm.SHA;
            agent.securityV3.privAlgorithm = V3PrivacyAlgorithm.AES;
            agent.OIDs.Add(new NetworkAgentOption.OID(".1.3.6.1.2.1.1", OIDAction.GetSubtree));
            ti.lstAgentOption.Add(agent);
            ti.SaveTaskInfo();

            // A second, fresh instance does the load, so the asserts see what came from the file
            // and not values still held by ti.
            CTaskInfo loaded = new CTaskInfo().LoadTaskInfo();

            Assert.Empty(loaded.lstErrors);
            Assert.Equal(new[] { "admin@localhost" }, loaded.lstAdminAddrs);
            Assert.Equal(new[] { "/tmp/mibs" }, loaded.lstMibFolders);
            Assert.Equal(("127.0.0.1", 2525, "lanlania", false, 3), (loaded.strSmtpServer, loaded.nSmtpPort, loaded.strSmtpUser, loaded.bSaveHistory, loaded.iMonthsToSave));
            NetworkAgentOption a = Assert.Single(loaded.lstAgentOption);
            Assert.Equal(("127.0.0.2 - 127.0.0.9", 1161, "secret", SNMPVersion.V3), (a.ip, a.port, a.communityRead, a.version));
            Assert.Equal(("shaaes", V3AuthAlgorithm.SHA, V3PrivacyAlgorithm.AES), (a.securityV3.userName, a.securityV3.authAlgorithm, a.securityV3.privAlgorithm));
            Assert.Equal((".1.3.6.1.2.1.1", OIDAction.GetSubtree), (a.OIDs[0].oid, a.OIDs[0].action));
        }

        [Fact]
        public void UnreadableSettingsFileIsReportedAndDefaultsStand()
        {
            // The XML is cut off after an opening tag, so deserialization must fail; the test
            // expects exactly one error, prefixed with the STR_TI_ERR_DESERIALIZE text.
            File.WriteAllText(CTaskInfo.GetTaskFilePath(), "<CTaskInfo><lstAgentOption>");

            CTaskInfo loaded = new CTaskInfo().LoadTaskInfo();

            string error = Assert.Single(loaded.lstErrors);
            Assert.StartsWith(LANLANIA.Properties.Resources.STR_TI_ERR_DESERIALIZE, error);
            Assert.Empty(loaded.lstAgentOption);
            // The omit lists are still set up although the settings file failed to load.
            Assert.NotNull(loaded.omitIpGather);
        }

        [Fact]
        public void OmitListsAreReadBesideTheProgram()
        {
            File.WriteAllLines(Path.Combine(Dir, "omitipgather.txt"), new[] { "# comment", "", " 127.0.0.5 ", "127.0.0.6" });

            CTaskInfo loaded = new CTaskInfo().LoadTaskInfo();

            Assert.Equal(2, loaded.omitIpGather.Count);
            Assert.True(loaded.omitIpGather.Contains("127.0.0.5"));
            // No omit file exists for the report list, so it stays empty rather than null.
            Assert.Empty(loaded.omitIpReport);
        }
    }
}
