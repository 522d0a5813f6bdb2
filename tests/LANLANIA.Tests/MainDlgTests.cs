/*
 * Drives MainDlg as a user would. The test swaps in a fresh Program.ti holding one agent, shows
 * the dialog and fills its text boxes and check box by control name. It then presses OK and loads
 * the settings file to check that the edits were written to disk. The finally block deletes that
 * file and puts the earlier Program.ti back, so later tests see the state they had before.
 */
using System.IO;
using System.Windows.Forms;
using LANLANIA;
using Xunit;

namespace LANLANIA.Tests
{
    [Collection("programti")]
    public class MainDlgTests
    {
        /// <summary>
        /// Controls.Find with true searches nested containers as well; an unknown name gives an
        /// empty array, so the indexer throws and the test fails at the control it could not find.
        /// </summary>
        private static T Find<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        [Fact]
        public void OkSavesTheEditedSettingsForTheScheduledRun()
        {
            CTaskInfo saved = Program.ti;
            try
            {
                Program.ti = new CTaskInfo();
                Program.ti.lstAgentOption.Add(new NetworkAgentOption("127.0.0.2") { port = 1161 });
                using (var dlg = new MainDlg())
                {
                    // Show creates the window and raises Load; PerformClick below only raises
                    // Click on a button that is visible and enabled, so the dialog must be shown
                    // first.
                    dlg.Show();
                    Assert.False(dlg.DuplicateIP("127.0.0.3 - 127.0.0.9"));
                    // Two addresses on separate lines become two entries of lstAdminAddrs, as the
                    // assert after loading checks.
                    Find<TextBox>(dlg, "txtAdminAddrs").Text = "a@localhost\r\nb@localhost";
                    Find<TextBox>(dlg, "txtSmtpServer").Text = "127.0.0.1";
                    Find<TextBox>(dlg, "txtSmtpPort").Text = "2525";
                    Find<TextBox>(dlg, "txtSmtpUser").Text = "lanlania";
                    Find<CheckBox>(dlg, "chkSaveHistory").Checked = false;
                    Find<Button>(dlg, "btnOk").PerformClick();
                    // An OK result shows the click handler accepted every field instead of
                    // stopping on a validation message.
                    Assert.Equal(DialogResult.OK, dlg.DialogResult);
                }

                // Reading the file back, not Program.ti, proves the dialog saved the settings to
                // disk.
                CTaskInfo loaded = new CTaskInfo().LoadTaskInfo();
                Assert.Equal(new[] { "a@localhost", "b@localhost" }, loaded.lstAdminAddrs);
                Assert.Equal(("127.0.0.1", 2525, "lanlania", false), (loaded.strSmtpServer, loaded.nSmtpPort, loaded.strSmtpUser, loaded.bSaveHistory));
                NetworkAgentOption a = Assert.Single(loaded.lstAgentOption);
                Assert.Equal(("127.0.0.2", 1161), (a.ip, a.port));
            }
            finally
            {
                File.Delete(CTaskInfo.GetTaskFilePath());
                Program.ti = saved;
            }
        }
    }
}
