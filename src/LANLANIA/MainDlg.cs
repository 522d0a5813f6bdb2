/*
 * Loads a copy of Program.ti's settings into the controls, lets the user edit the SNMP agents,
 * mail settings, snapshot history and MIB folders, and writes them back only when OK passes its
 * checks. Agent rows keep their NetworkAgentOption in Tag, and the agent dialog is given this
 * form. DuplicateIP is internal and takes a row to skip, so a range can be checked against every
 * other row. Until OK succeeds, Program.ti is unchanged, so Cancel or closing the window drops the
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LANLANIA
{
	/// <summary>
	/// The settings window: the SNMP agents to scan, the mail settings, the snapshot history and
	/// the MIB folders, all kept in Program.ti.
	/// </summary>
	public partial class MainDlg : Form
	{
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

		public MainDlg()
		{
			InitializeComponent();

			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.Icon = Properties.Resources.lanlania;
			this.Text = Properties.Resources.STR_LANLANIA + " Settings";
			// Program.ti must already be set when the form is built, since both this line and
			// LoadSettings read it.
			this.TopMost = Program.ti.bTopmost;

			// LoadSettings has to run after InitializeComponent, because it fills the controls
			// that InitializeComponent creates.
			LoadSettings();
		}

		#region messages

		public static void UserShowError(string text)
		{
			MessageBox.Show(text, Properties.Resources.STR_ERROR_WORD, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void UserShowWarning(string text)
		{
			MessageBox.Show(text, Properties.Resources.STR_WRN_WORD, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void UserShowInfo(string text)
		{
			MessageBox.Show(text, Properties.Resources.STR_INFO_WORD, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		#endregion

		#region agents

		/// <summary>
		/// Rows hold copies of the saved agents, so edits reach Program.ti only through OK.
		/// </summary>
		private void AddAgentRow(NetworkAgentOption opt)
		{
			ListViewItem item = new ListViewItem(opt.ip);
			item.SubItems.Add(opt.port.ToString());
			item.SubItems.Add(opt.version.ToString());
			item.Tag = opt;
			lvSnmpAgent.Items.Add(item);
		}

		internal bool DuplicateIP(string ip)
		{
			return DuplicateIP(ip, -1);
		}

		/// <summary>
		/// True (after telling the user) when the range ip shares an address with a row other
		/// than rowToSkip. Every entry is one interval, so two entries overlap exactly when the
		/// first address of one lies in the other.
		/// </summary>
		internal bool DuplicateIP(string ip, int rowToSkip)
		{
			// An invalid new range gives false without a message, so this check on its own doesn't
			// reject it.
			if (NetAddrValidation.ValidIP_Range(ip) != NetAddrValidation.InvalidIp.Valid)
				return false;
			IPRange rngNew = new IPRange(ip);
			string firstNew = FirstIP(rngNew);

			foreach (ListViewItem item in lvSnmpAgent.Items)
			{
				if (item.Index == rowToSkip)
					continue;
				string other = ((NetworkAgentOption)item.Tag).ip;
				// Rows whose range doesn't validate are left out of the comparison.
				if (NetAddrValidation.ValidIP_Range(other) != NetAddrValidation.InvalidIp.Valid)
					continue;
				IPRange rngOther = new IPRange(other);
				string firstOther = FirstIP(rngOther);

				string common = null;
				if (firstNew.Length > 0 && rngOther.RangeContains(firstNew))
					common = firstNew;
				else if (firstOther.Length > 0 && rngNew.RangeContains(firstOther))
					common = firstOther;
				if (common != null)
				{
					UserShowError(string.Format(Properties.Resources.STR_ERR_DUP_IP, common, ip, other));
					return true;
				}
			}
			return false;
		}

		private static string FirstIP(IPRange rng)
		{
			// The enumerator is reset first, so the first address comes back even if the range was
			// enumerated before.
			rng.InitIPEnumerator();
			return rng.GetNextIP();
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			using (frmAdvancedSnmpAgent dlg = new frmAdvancedSnmpAgent(this, frmAdvancedSnmpAgent.ModeDeviceConfigure.Add))
				dlg.ShowDialog(this);
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			// With no row selected the dialog tells the user and closes itself in its constructor.
			using (frmAdvancedSnmpAgent dlg = new frmAdvancedSnmpAgent(this, frmAdvancedSnmpAgent.ModeDeviceConfigure.Edit))
			{
				if (!dlg.IsDisposed)
					dlg.ShowDialog(this);
			}
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			// Each removal takes index 0 because SelectedItems shrinks as rows go; a foreach over
			// the selection would change it while it is being enumerated.
			while (lvSnmpAgent.SelectedItems.Count > 0)
				lvSnmpAgent.Items.Remove(lvSnmpAgent.SelectedItems[0]);
		}

		private void lvSnmpAgent_DoubleClick(object sender, EventArgs e)
		{
			btnEdit_Click(sender, e);
		}

		#endregion

		#region MIB folders

		private void btnAddMib_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				if (dlg.ShowDialog(this) != DialogResult.OK || dlg.SelectedPath.Length == 0)
					return;
				foreach (string s in lstMibFolders.Items)
				{
					// Folder paths are compared without regard to case, and a duplicate is dropped
					// without a message.
					if (string.Equals(s, dlg.SelectedPath, StringComparison.OrdinalIgnoreCase))
						return;
				}
				lstMibFolders.Items.Add(dlg.SelectedPath);
			}
		}

		private void btnRemoveMib_Click(object sender, EventArgs e)
		{
			if (lstMibFolders.SelectedIndex >= 0)
				lstMibFolders.Items.RemoveAt(lstMibFolders.SelectedIndex);
		}

		#endregion

		private void chkSaveHistory_CheckedChanged(object sender, EventArgs e)
		{
			numMonthsToSave.Enabled = chkSaveHistory.Checked;
		}

		private void LoadSettings()
		{
			CTaskInfo ti = Program.ti;
			foreach (NetworkAgentOption opt in ti.lstAgentOption)
				AddAgentRow(new NetworkAgentOption(opt));

			txtAdminAddrs.Text = string.Join(Environment.NewLine, ti.lstAdminAddrs.ToArray());
			txtSmtpServer.Text = ti.strSmtpServer;
			txtSmtpPort.Text = ti.nSmtpPort.ToString();
			txtSmtpUser.Text = ti.strSmtpUser;

			chkSaveHistory.Checked = ti.bSaveHistory;
			// Value throws when it is set outside Minimum..Maximum, so the saved count is clamped
			// first; a saved 200 shows as 120.
			numMonthsToSave.Value = Math.Max(numMonthsToSave.Minimum, Math.Min(numMonthsToSave.Maximum, ti.iMonthsToSave));
			numMonthsToSave.Enabled = ti.bSaveHistory;

			foreach (string s in ti.lstMibFolders)
				lstMibFolders.Items.Add(s);
		}

		/// <summary>
		/// Recipients are taken one per line; ';' and ',' also separate them.
		/// </summary>
		private List<string> GetAdminAddrs()
		{
			List<string> lst = new List<string>();
			// For example, "a@x; b@y,\r\n c@z" splits into "a@x", " b@y", " c@z" and then trims to
			// three addresses.
			foreach (string s in txtAdminAddrs.Text.Split(new char[] { '\r', '\n', ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (s.Trim().Length > 0)
					lst.Add(s.Trim());
			}
			return lst;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			List<string> addrs = GetAdminAddrs();
			string port = txtSmtpPort.Text.Trim();

			if (lvSnmpAgent.Items.Count == 0)
			{
				UserShowError(Properties.Resources.STR_ERR_TARGET_INFO_DIDNOT_SPEC);
				return;
			}
			if (addrs.Count == 0 || txtSmtpServer.Text.Trim().Length == 0 || !NetAddrValidation.ValidPort(port))
			{
				UserShowError(Properties.Resources.STR_ERR_MAIL_INFO_WASNOT_SPEC);
				return;
			}
			// Months are checked only while history is on, and the control's minimum lets 0
			// through to this test.
			if (chkSaveHistory.Checked && numMonthsToSave.Value <= 0)
			{
				UserShowError(Properties.Resources.STR_ERR_MONTHS_WASNOT_SPEC);
				return;
			}

			CTaskInfo ti = Program.ti;
			// The rows' Tag objects go into ti as they are, so ti and the list rows share the same
			// option objects.
			ti.lstAgentOption.Clear();
			foreach (ListViewItem item in lvSnmpAgent.Items)
				ti.lstAgentOption.Add((NetworkAgentOption)item.Tag);
			ti.lstAdminAddrs = addrs;
			ti.strSmtpServer = txtSmtpServer.Text.Trim();
			ti.nSmtpPort = int.Parse(port);
			ti.strSmtpUser = txtSmtpUser.Text.Trim();
			ti.bSaveHistory = chkSaveHistory.Checked;
			ti.iMonthsToSave = (int)numMonthsToSave.Value;
			ti.lstMibFolders.Clear();
			foreach (string s in lstMibFolders.Items)
				ti.lstMibFolders.Add(s);

			try
			{
				// If saving fails, Program.ti already holds the new values while the dialog stays
				// open.
				ti.SaveTaskInfo();
			}
			catch (Exception ex)
			{
				UserShowError(Properties.Resources.STR_ERR_OCCURED + ex.Message);
				return;
			}

			// DialogResult is set to OK before closing, so the caller of ShowDialog receives OK.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// With no DialogResult set here, the designer's Cancel result on btnCancel is what the
			// caller gets.
			this.Close();
		}
	} // MainDlg
} // namespace LANLANIA
