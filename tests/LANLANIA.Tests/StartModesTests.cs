using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANLANIA;
using Xunit;

namespace LANLANIA.Tests
{
    /// <summary>
    /// These tests replace the static Program.ti. Tests in one collection don't run in parallel.
    /// </summary>
    [Collection("programti")]
    public class StartModesTests
    {
        [Fact]
        public void UninstallStartLoadsTheSettingsBehindTheLicenceCheckAndEnds()
        {
            // Restored in finally so later tests see the old value even when an assertion fails.
            CTaskInfo saved = Program.ti;
            try
            {
                Program.ti = null;
                // Main is non-public, so it is called through reflection.
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "/uninst" } });

                Assert.NotNull(Program.ti);
                Assert.False(Program.m_bFullVersion);
            }
            finally
            {
                Program.ti = saved;
            }
        }

        [Fact]
        public void EvaluationFinishedMailGoesToTheAdministrators()
        {
            CTaskInfo saved = Program.ti;
            try
            {
                using (var smtp = new SmtpListener())
                {
                    // Mail goes to the local listener's port.
                    Program.ti = new CTaskInfo { strSmtpServer = "127.0.0.1", nSmtpPort = smtp.Port, strSmtpUser = "lanlania" };
                    Program.ti.lstAdminAddrs.Add("admin@localhost");
                    new CNotifier().SendMail_EvalFinished(new[] { "/run" });

                    SmtpListener.Message mail = Assert.Single(smtp.Messages);
                    Assert.Equal("admin@localhost", Assert.Single(mail.Recipients));
                }
            }
            finally
            {
                Program.ti = saved;
            }
        }

        [Fact]
        public void TestBenchPingsTheSubnetInItsAddressBox()
        {
            Assert.Contains("IPCount=2", PressBenchButton("btnTestPingSubnet_Click", "127.0.0.2", "30"));
        }

        [Fact]
        public void TestBenchRangeOfASingleHostIsThatHost()
        {
            // A /32 is one address, so the first and last of the range are equal.
            string[] lines = PressBenchButton("btnNetAddr_Click", "127.0.0.2", "32");
            Assert.Contains("rangeIPFirst=127.0.0.2", lines);
            Assert.Contains("rangeIPLast=127.0.0.2", lines);
        }

        // Fills the test bench's address and mask boxes, presses the button and returns its list.
        private static string[] PressBenchButton(string handler, string ip, string mask)
        {
            using (var bench = new frmTest())
            {
                bench.Controls.Find("txtIP", true)[0].Text = ip;
                bench.Controls.Find("txtMask", true)[0].Text = mask;
                // Click handlers are called with a null sender and null event args.
                typeof(frmTest).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bench, new object[] { null, null });
                return ((ListBox)bench.Controls.Find("listBox1", true)[0]).Items.Cast<object>().Select(i => i.ToString()).ToArray();
            }
        }
    }
}
