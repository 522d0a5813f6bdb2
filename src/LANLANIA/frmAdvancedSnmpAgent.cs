/*
 * Edits the connection settings of one SNMP agent row in the main dialog's agent list view, either
 * adding a new row or changing the focused or selected one. The constructor picks the mode, loads
 * a NetworkAgentOption into the controls and shows how many addresses the entered value covers.
 * The start address and the optional last octet are combined into one IP string by
 * ValidateAndGetIpRangeString, which IPRangeCalc and FillAgentOption share. OK checks that string
 * against the other rows through MainDlg.DuplicateIP before writing a row. Verify fills a
 * throwaway option, runs AsyncPingWorker over the range, queries the addresses it reports through
 * NetworkDataCollector and writes a report into txtCheckResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System.Threading;
using System.Diagnostics;

namespace LANLANIA
{
    public class frmAdvancedSnmpAgent : Form
    {
        /// <summary>
        /// frmMain supplies DuplicateIP; lvParent is its lvSnmpAgent list, whose rows hold a
        /// NetworkAgentOption in Tag and show port and version in SubItems 1 and 2.
        /// </summary>
        MainDlg           frmMain;
        ListView          lvParent;
        /// <summary>
        /// Index of the row being edited; stays -1 in Add mode and is passed to DuplicateIP in Edit
        /// mode.
        /// </summary>
        int               numEditRow = -1;
        /// <summary>
        /// Chooses between loading a fresh option and adding a row, or loading a row's Tag and
        /// rewriting that row.
        /// </summary>
        public enum ModeDeviceConfigure
        {
            Add,
            Edit
        }
        private ModeDeviceConfigure modeDeviceConfigure;
        /// <summary>
        /// In Add mode, a new option that becomes the new row's Tag. In Edit mode, the row's Tag
        /// until OK replaces it with the edited copy.
        /// </summary>
        NetworkAgentOption optParentLvTag = null;

        private System.Windows.Forms.Label lblIPSubnet;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtCommunityRead;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtV3PrivPassword;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label line1;
        private System.Windows.Forms.ComboBox cboVersion;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtV3UserName;
        private System.Windows.Forms.TextBox txtV3AuthPassword;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cboV3AuthAlgorithm;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox cboV3PrivAlgorithm;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtIP;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btnCheck;
        private System.Windows.Forms.Label lblIPSubnet_desc;
        private System.Windows.Forms.Panel panelV3;
        private System.Windows.Forms.TextBox txtIPRangeMax;
        private System.Windows.Forms.Label lblIPRange_inter;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtCheckResult;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first because the load methods write into the controls. If
        /// Edit finds no row, LoadAgentOptionEdit closes the form and returns before any field is
        /// filled. IPRangeCalc then sees an empty txtIP and clears the result box.
        /// </summary>
        public frmAdvancedSnmpAgent(MainDlg frm, ModeDeviceConfigure modeDeviceConfigure)
        {
            InitializeComponent();
            this.AcceptButton = this.btOk;
            this.CancelButton = this.btCancel;
            this.Icon = global::LANLANIA.Properties.Resources.lanlania;

            frmMain = frm;
            lvParent = frm.lvSnmpAgent;
            this.modeDeviceConfigure = modeDeviceConfigure;
            if (modeDeviceConfigure == ModeDeviceConfigure.Edit)
                LoadAgentOptionEdit();
            else if (modeDeviceConfigure == ModeDeviceConfigure.Add)
                LoadAgentOptionNew();
            this.IPRangeCalc();
        }

        private void LoadAgentOptionNew()
        {
            optParentLvTag = new NetworkAgentOption();
            txtIP.Text = "";
            InitFields();
        }

        private void LoadAgentOptionEdit()
        {
            // The focused row wins over the first selected one; with neither, numEditRow stays -1.
            if (lvParent.FocusedItem != null)
                numEditRow = lvParent.FocusedItem.Index;
            else if (lvParent.SelectedItems.Count > 0)
                numEditRow = lvParent.SelectedItems[0].Index;
            if (numEditRow == -1)
            {
                MainDlg.UserShowInfo(Properties.Resources.STR_ROW_EDIT_SELECT);
                this.Close();
                return;
            }

            ListViewItem lvItem = lvParent.Items[numEditRow];
            optParentLvTag = (NetworkAgentOption)lvItem.Tag;
            // Setting txtIP.Text below raises TextChanged, whose handler recomputes this same flag
            // for the loaded value.
            this.txtIPRangeMax.Enabled = !this.AddrContainsMask();
            string tmpStr = optParentLvTag.ip;
            if (tmpStr.Contains("-"))
            {
                string[] saRange = tmpStr.Split(new char[] { '-', ' ' },
                                                StringSplitOptions.RemoveEmptyEntries);
                string[] saLast    = saRange[1].Split(new char[] { '.' },
                                                      StringSplitOptions.RemoveEmptyEntries);
                this.txtIP.Text = saRange[0];
                if (saLast.Length == 4)
                    this.txtIPRangeMax.Text = saLast[3];
            }
            else //Single IP
                this.txtIP.Text = tmpStr;
            InitFields();
        }

        /// <summary>
        /// A backslash or slash marks a subnet; the range box is then disabled and
        /// ValidateAndGetIpRangeString ignores it.
        /// </summary>
        private bool AddrContainsMask()
        {
            return (this.txtIP.Text.Contains(@"\") || this.txtIP.Text.Contains("/"));
        }

        /// <summary>
        /// Each combo gets its enum values as DataSource before SelectedItem is set. The version is
        /// matched to VersionCode by name, so Enum.Parse throws if the stored version name has no
        /// VersionCode member. Assigning cboVersion's DataSource raises SelectedIndexChanged, which
        /// enables panelV3 only for V3.
        /// </summary>
        private void InitFields()
        {
            this.txtPort.Text = optParentLvTag.port.ToString();
            this.txtCommunityRead.Text = optParentLvTag.communityRead;
            this.cboVersion.DataSource = Enum.GetValues(typeof(VersionCode));
            this.cboVersion.SelectedItem = Enum.Parse(typeof(VersionCode),
                                                        optParentLvTag.version.ToString());

            this.txtV3UserName.Text     = optParentLvTag.securityV3.userName;
            this.txtV3AuthPassword.Text = optParentLvTag.securityV3.authPassword;
            this.txtV3PrivPassword.Text = optParentLvTag.securityV3.privPassword;
            this.cboV3AuthAlgorithm.DataSource = Enum.GetValues(typeof(V3AuthAlgorithm));
            this.cboV3AuthAlgorithm.SelectedItem = optParentLvTag.securityV3.authAlgorithm;
            this.cboV3PrivAlgorithm.DataSource   = Enum.GetValues(typeof(V3PrivacyAlgorithm));
            this.cboV3PrivAlgorithm.SelectedItem = optParentLvTag.securityV3.privAlgorithm;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            bool    bIsValid = true;

            // In Edit mode optParentLvTag is the Tag of the parent row, so a copy is filled and
            // put into the row only once the duplicate check accepts it.
            NetworkAgentOption opt = modeDeviceConfigure == ModeDeviceConfigure.Edit
                                     ? new NetworkAgentOption(optParentLvTag) : optParentLvTag;
            // FillAgentOption has already shown its error, and the form stays open for correction.
            if (!FillAgentOption(opt))
                bIsValid = false;
            else if (modeDeviceConfigure == ModeDeviceConfigure.Edit)
            {
                // On a duplicate the filled copy is dropped and the row keeps its old Tag.
                if (frmMain.DuplicateIP(opt.ip, numEditRow))
                    bIsValid = false;
                else
                {
                    ListViewItem lvItem = lvParent.Items[numEditRow];
                    // The Tag and optParentLvTag both point at the new object; the text and
                    // subitems mirror its IP, port and version.
                    lvItem.Tag = optParentLvTag = opt;
                    lvItem.Text = optParentLvTag.ip;
                    lvItem.SubItems[1].Text = optParentLvTag.port.ToString();
                    lvItem.SubItems[2].Text = optParentLvTag.version.ToString();
                }
            }
            else if (modeDeviceConfigure == ModeDeviceConfigure.Add)
            {
                // In Add mode opt is optParentLvTag itself, so FillAgentOption has already filled
                // it.
                if (frmMain.DuplicateIP(optParentLvTag.ip))
                {
                    bIsValid = false;
                }
                else
                    AddListViewRow();
            }

            // The form closes only when every check passed; any failure leaves it open with the
            // entered values.
            if (bIsValid)
                this.Close();
        }

        /// <summary>
        /// Adds the row text and two subitems in the order that Edit mode later writes through
        /// SubItems[1] and [2], then stores the option in Tag. Exceptions are only traced, so OK
        /// still closes the form.
        /// </summary>
        private void AddListViewRow()
        {
            try
            {
                lvParent.LabelEdit = true;
                lvParent.Items.Add(optParentLvTag.ip);
                lvParent.Items[lvParent.Items.Count - 1].SubItems.Add(optParentLvTag.port.ToString());
                lvParent.Items[lvParent.Items.Count - 1].SubItems.Add(optParentLvTag.version.ToString());
                lvParent.Items[lvParent.Items.Count - 1].Tag = optParentLvTag;
                lvParent.LabelEdit = false;
            }
            catch (Exception ex)
            {
                Trace.TraceError("AddListViewRow: " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// The IP is checked before the port, and opt is written only after both pass, so a failed
        /// call leaves opt unchanged. int.Parse relies on ValidPort having accepted the port text.
        /// </summary>
        private bool FillAgentOption(NetworkAgentOption opt)
        {
            bool bIsValid = true;
            string tmpIP = ValidateAndGetIpRangeString();
            // An empty string means the IP was rejected; ValidateAndGetIpRangeString has already
            // shown the message.
            if (tmpIP.Length == 0)
                return false;

            bIsValid = NetAddrValidation.ValidPort(this.txtPort.Text);
            if (!bIsValid)
            {
                MainDlg.UserShowError(string.Format(Properties.Resources.STR_INVALID_PORT, this.txtPort.Text));
                return bIsValid;
            }

            opt.port = int.Parse(this.txtPort.Text);
            opt.ip = tmpIP;
            opt.communityRead   = this.txtCommunityRead.Text;
            // The selected VersionCode item is cast to SNMPVersion, the type InitFields read the
            // name from.
            opt.version         = (SNMPVersion)this.cboVersion.SelectedItem;
            opt.securityV3.userName     = this.txtV3UserName.Text;
            opt.securityV3.authPassword = this.txtV3AuthPassword.Text;
            opt.securityV3.privPassword = this.txtV3PrivPassword.Text;
            opt.securityV3.authAlgorithm = (V3AuthAlgorithm)this.cboV3AuthAlgorithm.SelectedItem;
            opt.securityV3.privAlgorithm = (V3PrivacyAlgorithm)this.cboV3PrivAlgorithm.SelectedItem;

            return bIsValid;
        }

        /// <summary>
        /// The check runs on the UI thread, so the wait cursor stays until the ping and SNMP
        /// queries finish.
        /// </summary>
        private void btnCheck_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            CheckAgentSettings();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Fills a separate option, so verifying never touches optParentLvTag or the list row. The
        /// result text is appended step by step: address count, alive count, responding agents, one
        /// line per device, errors and a verdict.
        /// </summary>
        private void CheckAgentSettings()
        {
            bool bIsValid = false;

            txtCheckResult.Text = "";
            // No messages are pumped while the check runs, so each Update call forces the box to
            // repaint its text at once.
            txtCheckResult.Update();

            NetworkAgentOption agent = new NetworkAgentOption();
            bIsValid = FillAgentOption(agent);

            if (bIsValid)
            {
                string ip = agent.ip;
                IPRange rng = new IPRange(ip);
                txtCheckResult.Text = txtCheckResult.Text +
                                        string.Format(Properties.Resources.STR_IP_RANGE_COUNT,
                                                        rng.includeResultCount) +
                                        Environment.NewLine;
                txtCheckResult.Update();

                AsyncPingWorker ping = new AsyncPingWorker();
                // The thread is joined straight away, so this method blocks until AsyncPing
                // returns and aliveIPs is complete.
                Thread t = new Thread(new ParameterizedThreadStart(ping.AsyncPing));
                t.Start(rng);
                t.Join(); t = null;

                txtCheckResult.Text = txtCheckResult.Text +
                                        string.Format(Properties.Resources.STR_CHECK_ALIVE_IP_COUNT,
                                                      ping.aliveIPs.Keys.Count) +
                                        Environment.NewLine;
                txtCheckResult.Update();

                List<NetworkAgentOption> agentOptionList = new List<NetworkAgentOption>();
                foreach (string aliveIp in ping.aliveIPs.Keys)
                    agentOptionList.Add(new NetworkAgentOption(agent, aliveIp));
                
                // With no alive address the SNMP query is skipped and the check fails.
                bIsValid = agentOptionList.Count > 0;
                if (!bIsValid)
                {
                    MainDlg.UserShowError(Properties.Resources.STR_CHECK_NO_IP);
                    txtCheckResult.Text = txtCheckResult.Text + Properties.Resources.STR_CHECK_NO_IP +
                                                                Environment.NewLine;
                    txtCheckResult.Update();
                }
                else
                {
                    NetworkDataCollector nmCollector = new NetworkDataCollector(agentOptionList);
                    nmCollector.CollectDevices();

                    bIsValid = true;
                    txtCheckResult.Text = txtCheckResult.Text +
                                            string.Format(Properties.Resources.STR_CHECK_RESPONSED_AGENTS_COUNT,
                                                            nmCollector.devices.Keys.Count) +
                                                            Environment.NewLine;
                    txtCheckResult.Update();

                    foreach (NetworkDevice device in nmCollector.devices.Values)
                    {
                        txtCheckResult.Text = txtCheckResult.Text + device.representingIP + ": " +
                                              "SNMP version=" + device.supportedSnmp.ToString() + ": " +
                                              "Name=" + device.sysName + Environment.NewLine;
                        txtCheckResult.Update();
                        // A device with Unknown SNMP support fails the check, but the remaining
                        // devices are still listed.
                        if (device.supportedSnmp == SNMPVersion.Unknown)
                            bIsValid = false;
                    }

                    // Any collector error is appended and fails the check.
                    foreach (string sErrorMsg in nmCollector.lstErrors)
                    {
                        txtCheckResult.Text = txtCheckResult.Text + sErrorMsg + Environment.NewLine;
                        bIsValid = false;
                    }

                    if (!bIsValid)
                    {
                        MainDlg.UserShowInfo(Properties.Resources.STR_CHECK_UNSUCCESS);
                        txtCheckResult.Text = txtCheckResult.Text + Properties.Resources.STR_CHECK_UNSUCCESS +
                                                                    Environment.NewLine;
                    }
                    else if (nmCollector.devices.Values.Count == 0)
                    {
                        MainDlg.UserShowInfo(Properties.Resources.STR_CHECK_COMPLETE);
                        txtCheckResult.Text = txtCheckResult.Text + Properties.Resources.STR_CHECK_COMPLETE +
                                                                    Environment.NewLine;
                        bIsValid = false;
                    }
                    else
                    {
                        MainDlg.UserShowInfo(Properties.Resources.STR_CHECK_SUCCESS);
                        txtCheckResult.Text = txtCheckResult.Text + Properties.Resources.STR_CHECK_SUCCESS +
                                                                    Environment.NewLine;
                    }
                    txtCheckResult.Update();
                }
            }

            // Green only when at least one device answered with a known version and no errors
            // occurred. The caption becomes "Checked" on every path, including a rejected IP or
            // port.
            if (bIsValid)
                this.btnCheck.ForeColor = System.Drawing.Color.ForestGreen;
            else
                this.btnCheck.ForeColor = System.Drawing.Color.Red;
            this.btnCheck.Text = "Checked";
        }

        /// <summary>
        /// panelV3 is enabled only when the combo text equals the name of VersionCode.V3.
        /// </summary>
        private void cboVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.panelV3.Enabled = (this.cboVersion.Text == VersionCode.V3.ToString());
        }

        private void txtIP_TextChanged(object sender, EventArgs e)
        {
            this.txtIPRangeMax.Enabled = !this.AddrContainsMask();
        }

        private void txtIP_Leave(object sender, EventArgs e)
        {
            if (!this.btCancel.Focus())
                IPRangeCalc();
        }

        private void txtIPRangeMax_Leave(object sender, EventArgs e)
        {
            IPRangeCalc();
        }

        /// <summary>
        /// Returns the address count and replaces the result box text, clearing any earlier Verify
        /// report. Empty input clears the box without validating, so no error box appears. Invalid
        /// input shows its error and then a count of 0.
        /// </summary>
        private int IPRangeCalc()
        {
            int nCount = 0;
            if (this.txtIP.Text.Length > 0)
            {
                string ipRangeString = this.ValidateAndGetIpRangeString();
                if (ipRangeString.Length > 0)
                {
                    IPRange rng = new IPRange(ipRangeString);
                    nCount = rng.includeResultCount;
                }
                else //Invalid IP Range
                    nCount = 0;
                this.txtCheckResult.Text = string.Format(Properties.Resources.STR_IP_RANGE_COUNT, nCount);
            }
            else
                this.txtCheckResult.Text = "";
            this.txtCheckResult.Update();
            return nCount;
        }

        private string ValidateAndGetIpRangeString()
        {
            string sRetAddr = "";
            string tmpIP = this.txtIP.Text;
            NetAddrValidation.InvalidIp bIsValid;
            if (!AddrContainsMask() && this.txtIPRangeMax.Text.Length > 0)
            {
                if (tmpIP.Contains("."))
                    tmpIP = tmpIP + " - " + tmpIP.Remove(tmpIP.LastIndexOf('.')) + "." + this.txtIPRangeMax.Text;
            }

            bIsValid = NetAddrValidation.ValidIP_Range(tmpIP);
            if (bIsValid != NetAddrValidation.InvalidIp.Valid)
            {
                if (bIsValid == NetAddrValidation.InvalidIp.InvalidIP)
                    MainDlg.UserShowError(string.Format(Properties.Resources.STR_ERR_INVALID_IP_OR_SUBNET, tmpIP));
                else if (bIsValid == NetAddrValidation.InvalidIp.InvalidRange)
                    MainDlg.UserShowError(string.Format(Properties.Resources.STR_ERR_INVALID_IP_RANGE, tmpIP));
                sRetAddr = "";
            }
            else if (!AddrContainsMask() && this.txtIPRangeMax.Text.Length > 0)
            {
                string[] beginOctet = this.txtIP.Text.Split(new char[] {'.'},
                                                            StringSplitOptions.RemoveEmptyEntries);
                // These parses assume the validated text has a fourth octet and a numeric maximum.
                int numBegin = int.Parse(beginOctet[3]);
                int numEnd = int.Parse(this.txtIPRangeMax.Text);
                if (numBegin > numEnd)
                {
                    string[] saIPrange = tmpIP.Split(new char[] { '-', ' ' },
                                                     StringSplitOptions.RemoveEmptyEntries);
                    tmpIP = saIPrange[1] + " - " + saIPrange[0];
                }
                sRetAddr = tmpIP;
            }
            else
                sRetAddr = tmpIP;
            return sRetAddr;
        }

        /// <summary>
        /// components is never assigned in InitializeComponent, so in practice only the base form's
        /// disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, wires the handlers this form depends on: cboVersion
        /// SelectedIndexChanged, txtIP TextChanged and Leave, txtIPRangeMax Leave, and the three
        /// button clicks. panelV3 starts disabled until a V3 version is selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblIPSubnet = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtCommunityRead = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.txtV3PrivPassword = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.line1 = new System.Windows.Forms.Label();
            this.cboVersion = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtV3UserName = new System.Windows.Forms.TextBox();
            this.txtV3AuthPassword = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cboV3AuthAlgorithm = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cboV3PrivAlgorithm = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtIP = new System.Windows.Forms.TextBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.btnCheck = new System.Windows.Forms.Button();
            this.lblIPSubnet_desc = new System.Windows.Forms.Label();
            this.panelV3 = new System.Windows.Forms.Panel();
            this.txtIPRangeMax = new System.Windows.Forms.TextBox();
            this.lblIPRange_inter = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtCheckResult = new System.Windows.Forms.TextBox();
            this.panelV3.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblIPSubnet
            // 
            this.lblIPSubnet.AutoSize = true;
            this.lblIPSubnet.Location = new System.Drawing.Point(12, 15);
            this.lblIPSubnet.Name = "lblIPSubnet";
            this.lblIPSubnet.Size = new System.Drawing.Size(106, 13);
            this.lblIPSubnet.TabIndex = 1;
            this.lblIPSubnet.Text = "IP/&Subnet or Range:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 82);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Por&t:";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(143, 79);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(161, 20);
            this.txtPort.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 106);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Read Co&mmunity:";
            // 
            // txtCommunityRead
            // 
            this.txtCommunityRead.Location = new System.Drawing.Point(143, 105);
            this.txtCommunityRead.Name = "txtCommunityRead";
            this.txtCommunityRead.Size = new System.Drawing.Size(161, 20);
            this.txtCommunityRead.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 134);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(79, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "SNMP &Version:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(0, 110);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(94, 13);
            this.label5.TabIndex = 17;
            this.label5.Text = "P&rivacy Password:";
            // 
            // txtV3PrivPassword
            // 
            this.txtV3PrivPassword.Location = new System.Drawing.Point(131, 107);
            this.txtV3PrivPassword.Name = "txtV3PrivPassword";
            this.txtV3PrivPassword.PasswordChar = '*';
            this.txtV3PrivPassword.Size = new System.Drawing.Size(161, 20);
            this.txtV3PrivPassword.TabIndex = 18;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 158);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(97, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "SNMP v.3 Security";
            // 
            // line1
            // 
            this.line1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.line1.Location = new System.Drawing.Point(115, 164);
            this.line1.Name = "line1";
            this.line1.Size = new System.Drawing.Size(189, 2);
            this.line1.TabIndex = 94;
            this.line1.Text = "label4";
            // 
            // cboVersion
            // 
            this.cboVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboVersion.FormattingEnabled = true;
            this.cboVersion.Location = new System.Drawing.Point(143, 131);
            this.cboVersion.Name = "cboVersion";
            this.cboVersion.Size = new System.Drawing.Size(161, 21);
            this.cboVersion.TabIndex = 8;
            this.cboVersion.SelectedIndexChanged += new System.EventHandler(this.cboVersion_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(0, 4);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "User &Name:";
            // 
            // txtV3UserName
            // 
            this.txtV3UserName.Location = new System.Drawing.Point(131, 1);
            this.txtV3UserName.Name = "txtV3UserName";
            this.txtV3UserName.Size = new System.Drawing.Size(161, 20);
            this.txtV3UserName.TabIndex = 10;
            // 
            // txtV3AuthPassword
            // 
            this.txtV3AuthPassword.Location = new System.Drawing.Point(131, 54);
            this.txtV3AuthPassword.Name = "txtV3AuthPassword";
            this.txtV3AuthPassword.PasswordChar = '*';
            this.txtV3AuthPassword.Size = new System.Drawing.Size(161, 20);
            this.txtV3AuthPassword.TabIndex = 14;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(0, 30);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(127, 13);
            this.label8.TabIndex = 11;
            this.label8.Text = "&Authentication  Algorithm:";
            // 
            // cboV3AuthAlgorithm
            // 
            this.cboV3AuthAlgorithm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboV3AuthAlgorithm.FormattingEnabled = true;
            this.cboV3AuthAlgorithm.Location = new System.Drawing.Point(131, 27);
            this.cboV3AuthAlgorithm.Name = "cboV3AuthAlgorithm";
            this.cboV3AuthAlgorithm.Size = new System.Drawing.Size(161, 21);
            this.cboV3AuthAlgorithm.TabIndex = 12;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(0, 57);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(130, 13);
            this.label9.TabIndex = 13;
            this.label9.Text = "A&uthentication  Password:";
            // 
            // cboV3PrivAlgorithm
            // 
            this.cboV3PrivAlgorithm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboV3PrivAlgorithm.FormattingEnabled = true;
            this.cboV3PrivAlgorithm.Location = new System.Drawing.Point(131, 80);
            this.cboV3PrivAlgorithm.Name = "cboV3PrivAlgorithm";
            this.cboV3PrivAlgorithm.Size = new System.Drawing.Size(161, 21);
            this.cboV3PrivAlgorithm.TabIndex = 16;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(0, 83);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(91, 13);
            this.label10.TabIndex = 15;
            this.label10.Text = "&Privacy Algorithm:";
            // 
            // txtIP
            // 
            this.txtIP.Location = new System.Drawing.Point(143, 12);
            this.txtIP.Name = "txtIP";
            this.txtIP.Size = new System.Drawing.Size(104, 20);
            this.txtIP.TabIndex = 1;
            this.txtIP.TextChanged += new System.EventHandler(this.txtIP_TextChanged);
            this.txtIP.Leave += new System.EventHandler(this.txtIP_Leave);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(229, 420);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 122;
            this.btCancel.Text = "&Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(148, 420);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.TabIndex = 121;
            this.btOk.Text = "&OK";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btnCheck
            // 
            this.btnCheck.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnCheck.Location = new System.Drawing.Point(12, 312);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(75, 23);
            this.btnCheck.TabIndex = 100;
            this.btnCheck.Text = "Veri&fy";
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // lblIPSubnet_desc
            // 
            this.lblIPSubnet_desc.Location = new System.Drawing.Point(24, 35);
            this.lblIPSubnet_desc.Name = "lblIPSubnet_desc";
            this.lblIPSubnet_desc.Size = new System.Drawing.Size(280, 41);
            this.lblIPSubnet_desc.TabIndex = 95;
            this.lblIPSubnet_desc.Text = "IP or Subnet or Range value must be in the following form: \"192.168.7.44\" or \"192.168.1.0/24\" or\r\n\"192.168.7.10 - 25\" (IP range from the last octet only).";
            // 
            // panelV3
            // 
            this.panelV3.Controls.Add(this.label7);
            this.panelV3.Controls.Add(this.txtV3PrivPassword);
            this.panelV3.Controls.Add(this.label5);
            this.panelV3.Controls.Add(this.txtV3UserName);
            this.panelV3.Controls.Add(this.txtV3AuthPassword);
            this.panelV3.Controls.Add(this.label10);
            this.panelV3.Controls.Add(this.label8);
            this.panelV3.Controls.Add(this.cboV3PrivAlgorithm);
            this.panelV3.Controls.Add(this.cboV3AuthAlgorithm);
            this.panelV3.Controls.Add(this.label9);
            this.panelV3.Enabled = false;
            this.panelV3.Location = new System.Drawing.Point(12, 178);
            this.panelV3.Name = "panelV3";
            this.panelV3.Size = new System.Drawing.Size(315, 128);
            this.panelV3.TabIndex = 96;
            // 
            // txtIPRangeMax
            // 
            this.txtIPRangeMax.Location = new System.Drawing.Point(269, 12);
            this.txtIPRangeMax.Name = "txtIPRangeMax";
            this.txtIPRangeMax.Size = new System.Drawing.Size(35, 20);
            this.txtIPRangeMax.TabIndex = 2;
            this.txtIPRangeMax.Leave += new System.EventHandler(this.txtIPRangeMax_Leave);
            // 
            // lblIPRange_inter
            // 
            this.lblIPRange_inter.AutoSize = true;
            this.lblIPRange_inter.Location = new System.Drawing.Point(253, 15);
            this.lblIPRange_inter.Name = "lblIPRange_inter";
            this.lblIPRange_inter.Size = new System.Drawing.Size(10, 13);
            this.lblIPRange_inter.TabIndex = 102;
            this.lblIPRange_inter.Text = "-";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(93, 317);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 104;
            this.label1.Text = "Verify the IP range";
            // 
            // txtCheckResult
            // 
            this.txtCheckResult.BackColor = System.Drawing.SystemColors.Control;
            this.txtCheckResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCheckResult.Location = new System.Drawing.Point(12, 341);
            this.txtCheckResult.Multiline = true;
            this.txtCheckResult.Name = "txtCheckResult";
            this.txtCheckResult.ReadOnly = true;
            this.txtCheckResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtCheckResult.Size = new System.Drawing.Size(292, 73);
            this.txtCheckResult.TabIndex = 105;
            // 
            // frmAdvancedSnmpAgent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 455);
            this.Controls.Add(this.txtCheckResult);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtIPRangeMax);
            this.Controls.Add(this.lblIPRange_inter);
            this.Controls.Add(this.lblIPSubnet_desc);
            this.Controls.Add(this.btnCheck);
            this.Controls.Add(this.txtIP);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.cboVersion);
            this.Controls.Add(this.line1);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtCommunityRead);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.lblIPSubnet);
            this.Controls.Add(this.panelV3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAdvancedSnmpAgent";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "";
            this.Text = "Device Connection Settings";
            this.panelV3.ResumeLayout(false);
            this.panelV3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
