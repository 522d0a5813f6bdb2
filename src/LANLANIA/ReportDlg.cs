/*
 * A dialog that lets the user pick two stored snapshots by timestamp and writes an HTML change
 * report comparing them. The constructor fills both combo boxes from the dump directory, hides the
 * limited-version notice in the full version and starts the update check; any exception there
 * shows an error and closes the form. m_ls keeps the snapshot times in the same order as the combo
 * items, so a selected index leads back to a time and from it to a dump file. btnGenerate_Click
 * assembles header, body and footer and saves them to the chosen file.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Collections.Generic;
using NetWrixLib;
using System.IO;
using System.Text;

namespace LANLANIA
{
	public partial class ReportDlg : Form
	{
		/// <summary>
		/// Combo indexes are used as indexes into this list, so it has to be refilled whenever the
		/// combo items are.
		/// </summary>
		List<DateTime> m_ls;
		public CTaskInfo m_ti;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;

		#endregion
	
		public ReportDlg(CTaskInfo ti)
		{
			try
			{
				InitializeComponent();

				NetWrixLib.About.AppendSystemMenu(this.Handle.ToInt32());

                if (Program.m_bFullVersion)
                {
                    fw_text1.Visible = false;
                    fw_text2.Visible = false;
                    fw_text3.Visible = false;
                }

				this.AcceptButton = this.btnGenerate;
				this.CancelButton = this.btnClose;		

				pictureBox.Image = Properties.Resources.lanlania.ToBitmap();
				
				// With fewer than two snapshots both combos stay empty, and btnGenerate_Click
				// detects this through their empty text.
				FillCboSnapshots();
				m_ti = ti;
                NetWrixLib.Updater up = new NetWrixLib.Updater(NetWrixLib.About.title, NetWrixLib.About.productCode,
                    NetWrixLib.About.version, Program.productcode);
                up.StartUpdate(Program.m_lh, Program.IsSetup);
			}
			catch (Exception e)
			{
                MessageBox.Show(Properties.Resources.STR_ERR_VIEWER + e.Message, Properties.Resources.STR_LANLANIA,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				Close();				
			}			
		}//ReportDlg

		private bool FillCboSnapshots()
		{
			bool bRet = true;
			
			m_ls = CRSnapshot.GetAvailableSnapshots(CRSnapshot.GetDumpDir(), Globals.DumpFileExt().Substring(1), false);

			cbFirst.Items.Clear();
			cbSecond.Items.Clear();

			// By default the first combo selects the second-to-last entry and the second combo the
			// last, e.g. with 5 snapshots indexes 3 and 4.
			if (m_ls.Count >= 2)
			{
				foreach (DateTime dt in m_ls)
				{
					// The same text goes into both combos, so index i in either one refers to
					// m_ls[i].
					cbFirst.Items.Add(dt.ToLocalTime().ToString());
					cbSecond.Items.Add(dt.ToLocalTime().ToString());
				}

				cbFirst.SelectedIndex = m_ls.Count - 2;
				cbSecond.SelectedIndex = m_ls.Count - 1;
			}
			else
			{
					bRet = false;
			}

			return bRet;
		}//FillCboSnapshots

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}//bntClose_Click 

		private void btnGenerate_Click(object sender, EventArgs e)
		{
			string strError;

			// The warning reports how many snapshots exist and that 2 are required.
			if (string.IsNullOrEmpty(cbFirst.Text) ||string.IsNullOrEmpty(cbSecond.Text))
			{
				strError = string.Format(Properties.Resources.STR_WRN_NOENOUGH_SNAPSHOTS, m_ls.Count, 2);
				MessageBox.Show(strError, Properties.Resources.STR_WRN_WORD,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				
				return;
			}

			SaveFileDialog saveDlg = new SaveFileDialog();

			saveDlg.Filter = "Html document (*.html)|*.html";
			saveDlg.FileName = "Network Infrastructure Change Report.html";
			saveDlg.CheckFileExists = false;
			saveDlg.CheckPathExists = true;
			saveDlg.Title = Properties.Resources.STR_SAVE_REPORT;
			
			if (saveDlg.ShowDialog() == DialogResult.OK)
			{
				Trace.TraceInformation("Report generating...");

				string strFilePath = saveDlg.FileName;
				Cursor tmpCur = Cursor.Current;
				// The previous cursor is restored after both the cancelled and the completed
				// paths.
				Cursor.Current = Cursors.WaitCursor;
				
				// The file names are rebuilt from the selected times, so ConstructFileName must
				// map a time to the same name the dump was saved under.
				string sFirst = CRSnapshot.GetDumpDir() + "\\" + CRSnapshot.ConstructFileName(m_ls[cbFirst.SelectedIndex]);
				string sSecond = CRSnapshot.GetDumpDir() + "\\" + CRSnapshot.ConstructFileName(m_ls[cbSecond.SelectedIndex]);

				ReportPuzzle rp = new ReportPuzzle(sFirst, sSecond);

				rp.flgReportDlg = true;

				StringBuilder sb = new StringBuilder();	
				string sTitle = "Network Infrastructure changes report " + m_ls[cbFirst.SelectedIndex].ToLocalTime().ToString() + " - " + m_ls[cbSecond.SelectedIndex].ToLocalTime().ToString();
                sb.Append(string.Format(Properties.Resources.STR_REPORT_HEADER, "en", sTitle));

				// The cancel flag is read after StandartBuilding returns; when it is set, the
				// built text is discarded and no file is written.
				CreateReportProgressHelper.CreateReportProgress(rp);
				Trace.TraceInformation("***************************************");
				sb.Append(rp.StandartBuilding());

				if (rp.isCanceled)
				{
                    MessageBox.Show(Properties.Resources.STR_TASK_CANCELED, Properties.Resources.STR_LANLANIA,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
                    sb.Append(Properties.Resources.STR_REPORT_FOOTER);	

				    // The "{DB_ERR}" placeholder is stripped from the whole document, and
				    // StreamWriter overwrites any existing file at that path.
				    using (StreamWriter sw = new StreamWriter(strFilePath))
                        sw.Write((sb.ToString()).Replace("{DB_ERR}", "")); //db error

				    try
				    {
					    // Opens the saved report with the shell's handler for .html; if launching
					    // fails, the written file stays in place.
					    Process.Start(strFilePath);
				    }
				    catch (Exception ex)
				    {
				    }
				}
				Cursor.Current = tmpCur;
			}

		}//btnGenerate_Click
		
		private void fw_text2_Click(object sender, EventArgs e)
		{
			fw_text2.LinkVisited = true;

			try
			{
				Process.Start("http://www.examplesoft.example/requestq.html?product=lanlania");
			}
			catch (Exception ex)
			{
			}
		}
		
		protected override void WndProc(ref System.Windows.Forms.Message m)
        {
			try
			{
				base.WndProc (ref m);
				if (m.Msg == 0x112) // WM_SYSCOMMAND
				{
					// A system command with id 775 opens the about box; base.WndProc has already
					// processed the message.
					if(m.WParam.ToInt32() == 775)
					{
						NetWrixLib.About.Show();
					}
				}

			}
			catch (Exception e)
			{
			}
        } // WndProc

		private void lblWebSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			lblWebSite.LinkVisited = true;

			try
			{
				Process.Start("http://www.examplesoft.example");
			}
			catch (Exception ex)
			{
			}
		}

		private void lblMoreSolutions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			lblMoreSolutions.LinkVisited = true;

			try
			{
				Process.Start("http://www.examplesoft.example/products.html");
			}
			catch (Exception ex)
			{
			}
		}

		private void cbSeverName_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Reloading also resets both selections to the last two snapshots.
			FillCboSnapshots();
		}

	} // ReportDlg
} // namespace LANLANIA
