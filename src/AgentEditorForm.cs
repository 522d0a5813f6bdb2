/*
 * Runs a dialog that adds or edits one SNMP network agent row in a list view owned by AgentStore.
 * The constructor loads either a fresh NetworkAgentOption or the Tag of the focused or selected
 * row into the controls. OK copies the control values back through UpdateItemFromUI, asks
 * AgentStore to validate the address, then appends or rewrites the row. Address entry is split
 * between a start box and an optional last-octet box; GetIpRange merges them into one range
 * string, which also feeds the live address count and the Test button. Testing collects responding
 * addresses with ChangeTracker.AsyncPing, runs NetworkScanner.DiscoverDevices on them, and writes
 * each step to the read-only results box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;
using LANLANIA;

public sealed partial class AgentEditorForm : Form
{
    public AgentEditorForm(AgentStore parentSettingsForm, EditMode dialogMode)
    {
        // Must run first, because every later step reads or writes the designer-created controls.
        InitializeComponent();
        AcceptButton = btnOK;
        CancelButton = btnCancel;
        this.Icon = AppResources.GetIcon();

        this.parentSettingsForm = parentSettingsForm;
        // The dialog edits the parent's list view directly; rows are added or rewritten in place
        // rather than returned to the caller.
        listViewConnections = parentSettingsForm.listViewConnections;
        mode = dialogMode;

        if (mode == EditMode.EditItem)
        {
            InitializeForEditMode();
        }
        else if (mode == EditMode.NewItem)
        {
            InitializeForNewConnection();
        }

        // Fills the results box with the address count for whatever was loaded into txtIP, or
        // clears it when txtIP is empty.
        UpdateResolvedIps(null, null);
    }

    private void InitializeForNewConnection()
    {
        newOption = new NetworkAgentOption();
        txtIP.Text = string.Empty;
        UpdateUIWithItemData();
    }

    private void InitializeForEditMode()
    {
        ListViewItem item;

        // The focused row wins over the selection; if neither exists, _selectedIndex stays -1 and
        // the dialog shows a message and closes.
        if (listViewConnections.FocusedItem != null)
        {
            _selectedIndex = listViewConnections.FocusedItem.Index;
        }
        else if (listViewConnections.SelectedItems.Count > 0)
        {
            _selectedIndex = listViewConnections.SelectedItems[0].Index;
        }

        if (_selectedIndex == -1)
        {
            AgentStore.UserShowInfo(AppResources.ResourceText084());
            Close();
        }
        else
        {
            item = listViewConnections.Items[_selectedIndex];
            // newOption is the same object as this item's Tag; btnOK_Click fills a copy and puts it
            // in the item only once ValidateUpdateOption accepts it.
            newOption = (NetworkAgentOption)item.Tag;

            // Setting txtIP.Text below raises TextChanged, so OnTxtIpChanged re-evaluates this
            // state from the loaded address.
            txtToIpPart.Enabled = !_IsIpRangeDefined;

            string ipHost = newOption.ip;
            if (!ipHost.Contains("-"))
            {
                txtIP.Text = ipHost;
            }
            else
            {
                var parts = ipHost.Split(new[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var rangeEnd = parts[1];
                var endOctets = rangeEnd.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                txtIP.Text = parts[0];
                if (endOctets.Length == 4)
                {
                    txtToIpPart.Text = endOctets[3];
                }
            }

            UpdateUIWithItemData();
        }
    }

    private bool _IsIpRangeDefined
    {
        get
        {
            // True when txtIP already holds a full range by itself; the separate end-octet box is
            // then ignored and disabled.
            return txtIP.Text.Contains("-") || txtIP.Text.Contains(" ");
        }
    }

    private void UpdateUIWithItemData()
    {
        txtPort.Text = newOption.port.ToString();
        txtCommunityStringRead.Text = newOption.communityRead;

        // DataSource is assigned before SelectedItem so that the value to select is already in the
        // list. The stored version is matched by its name into VersionCode, and the selection
        // change runs OnVersionChanged to enable or disable the v3 panel.
        cboBoxSecurityMode.DataSource = Enum.GetValues(typeof(VersionCode));
        cboBoxSecurityMode.SelectedItem =
            Enum.Parse(typeof(VersionCode), newOption.version.ToString());

        txtUserName.Text = newOption.securityV3.userName;
        txtV3AuthPassword.Text = newOption.securityV3.authPassword;
        txtV3Priv.Text = newOption.securityV3.privPassword;

        cboV3AuthAlgorithm.DataSource = Enum.GetValues(typeof(V3AuthAlgorithm));
        cboV3AuthAlgorithm.SelectedItem = newOption.securityV3.authAlgorithm;

        cboV3PrivAlgorithm.DataSource = Enum.GetValues(typeof(V3PrivacyAlgorithm));
        cboV3PrivAlgorithm.SelectedItem = newOption.securityV3.privAlgorithm;
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
        bool bClose = true;
        // In edit mode a copy is filled, so a rejected edit leaves the row's Tag untouched. In new
        // mode option and newOption are the same object, which is why the new-item check below can
        // read newOption.ip.
        NetworkAgentOption option = mode == EditMode.EditItem ? new NetworkAgentOption(newOption) : newOption;
        // A false result keeps the dialog open; the user has already seen an error, except when no
        // address is entered at all.
        if (!UpdateItemFromUI(option))
        {
            bClose = false;
        }
        else if (mode == EditMode.NewItem)
        {
            if (!parentSettingsForm.ValidateNewOption(newOption.ip))
            {
                bClose = false;
            }
            else
            {
                AddConnectionToList();
            }
        }
        else if (mode == EditMode.EditItem)
        {
            if (!parentSettingsForm.ValidateUpdateOption(option.ip, _selectedIndex))
            {
                bClose = false;
            }
            else
            {
                ListViewItem item = listViewConnections.Items[_selectedIndex];

                // The copy replaces the Tag only after validation has passed. Sub-items 1 and 2
                // are port and version, the same order AddConnectionToList creates them in.
                item.Tag = newOption = option;
                item.Text = newOption.ip;
                item.SubItems[1].Text = newOption.port.ToString();
                item.SubItems[2].Text = newOption.version.ToString();
            }
        }

        // The dialog stays open on any failure, so the user can correct the input without losing
        // it.
        if (bClose)
        {
            Close();
        }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    // AddConnectionToList
    private void AddConnectionToList()
    {
        try
        {
            listViewConnections.LabelEdit = true;

            // Each row takes the address as its text, then port and version as sub-items, with the
            // option object in Tag; btnOK_Click's edit path relies on this layout.
            listViewConnections.Items.Add(newOption.ip);
            listViewConnections.Items[listViewConnections.Items.Count - 1].SubItems.Add(newOption.port.ToString());
            listViewConnections.Items[listViewConnections.Items.Count - 1].SubItems.Add(
                newOption.version.ToString());
            listViewConnections.Items[listViewConnections.Items.Count - 1].Tag = newOption;

            listViewConnections.LabelEdit = false;
        }
        catch (Exception ex)
        {
            // A failure here is only traced; btnOK_Click still closes the dialog.
            Trace.TraceError("AddConnectionToList " + ex.Message + ex.StackTrace);
        }
    }

    private bool UpdateItemFromUI(NetworkAgentOption item)
    {
        bool ret = true;

        string ipHost = GetIpRange();

        // An empty result means GetIpRange rejected the address (it shows its own error for
        // invalid addresses and ranges), so the port is not checked.
        if (ipHost.Length == 0)
        {
            ret = false;
        }
        else if (!NetworkValidator.IsValidPortText(txtPort.Text))
        {
            AgentStore.UserShowError(string.Format(AppResources.ResourceText046(), txtPort.Text));
            ret = false;
        }
        else
        {
            // Fields are written only after both checks pass, so a false return leaves the item
            // unchanged. IsValidPortText is relied on to make this parse succeed.
            item.port = int.Parse(txtPort.Text);
            item.ip = ipHost;
            item.communityRead = txtCommunityStringRead.Text;

            item.version = (SNMPVersion)cboBoxSecurityMode.SelectedItem;

            item.securityV3.userName = txtUserName.Text;
            item.securityV3.authPassword = txtV3AuthPassword.Text;
            item.securityV3.privPassword = txtV3Priv.Text;
            item.securityV3.authAlgorithm = (V3AuthAlgorithm)cboV3AuthAlgorithm.SelectedItem;
            item.securityV3.privAlgorithm = (V3PrivacyAlgorithm)cboV3PrivAlgorithm.SelectedItem;
        }

        return ret;
    }

    private void btnTest_Click(object sender, EventArgs e)
    {
        // TestSettings runs synchronously on the UI thread, so the wait cursor covers the whole
        // test.
        Cursor = Cursors.WaitCursor;
        TestSettings();
        Cursor = Cursors.Default;
    }

    private void TestSettings()
    {
        bool allOk = false;

        txtValidatedIpList.Text = string.Empty;
        // Update() repaints the box at once, since the UI thread stays busy until the test ends;
        // every later Update() call shows progress the same way.
        txtValidatedIpList.Update();

        Trace.TraceInformation("Starting test connection");

        // A scratch option is used, so testing never changes newOption or the list row.
        NetworkAgentOption option = new NetworkAgentOption();
        allOk = UpdateItemFromUI(option);

        if (allOk)
        {
            string ipRange = option.ip;

            Trace.TraceInformation("Analyzing range " + ipRange);
            IpRangeSet rangeSet = new IpRangeSet(ipRange);

            txtValidatedIpList.Text +=
                string.Format(AppResources.ResourceText048(), rangeSet.TotalCount) + Environment.NewLine;

            txtValidatedIpList.Update();

            ChangeTracker ipValidator = new ChangeTracker();

            Thread t = new Thread(ipValidator.AsyncPing);
            t.Start(rangeSet);
            // Join blocks until AsyncPing has finished, so the counts read below are complete;
            // the UI thread waits meanwhile.
            t.Join();
            t = null;

            txtValidatedIpList.Text +=
                string.Format(AppResources.ResourceText001(), ipValidator.aliveIPs.Keys.Count) + Environment.NewLine;

            txtValidatedIpList.Update();

            Trace.TraceInformation("Validation result is " + ipValidator.aliveIPs.Keys.Count);

            // create a list of all concerned lanlania agents
            List<NetworkAgentOption> ellavanAgents = new List<NetworkAgentOption>();
            foreach (string ip in ipValidator.aliveIPs.Keys)
            {
                // Each responding address gets its own option carrying the dialog's port,
                // community and v3 settings.
                ellavanAgents.Add(new NetworkAgentOption(option, ip));
            }

            allOk = ellavanAgents.Count > 0;
            if (!allOk)
            {
                AgentStore.UserShowError(AppResources.ResourceText005());
                txtValidatedIpList.Text += AppResources.ResourceText005() + Environment.NewLine;
                txtValidatedIpList.Update();
            }
            else
            {
                NetworkScanner scanner = new NetworkScanner(ellavanAgents);

                // allOk is reset to true here and is then cleared by any device with an Unknown
                // SNMP version or by any scanner message.
                scanner.Devices = scanner.DiscoverDevices();
                allOk = true;
                txtValidatedIpList.Text += string.Format(AppResources.ResourceText006(),
                                               scanner.Devices.Keys.Count) + Environment.NewLine;

                txtValidatedIpList.Update();

                foreach (var device in scanner.Devices.Values)
                {
                    txtValidatedIpList.Text += device.representingIP + ", protocol " + device.supportedSnmp + ", style " +
                                               device.sysName + Environment.NewLine;
                    txtValidatedIpList.Update();

                    if (device.supportedSnmp == SNMPVersion.Unknown)
                    {
                        allOk = false;
                    }
                }

                foreach (var statusMessage in scanner.Messages)
                {
                    txtValidatedIpList.Text += statusMessage + Environment.NewLine;
                    allOk = false;
                }

                if (!allOk)
                {
                    AgentStore.UserShowInfo(AppResources.ResourceText008());
                    txtValidatedIpList.Text += AppResources.ResourceText008() + Environment.NewLine;
                }
                else
                {
                    // Even with no device or message failures, finding zero devices still counts
                    // as a failed test.
                    if (scanner.Devices.Values.Count == 0)
                    {
                        AgentStore.UserShowInfo(AppResources.ResourceText002());
                        txtValidatedIpList.Text += AppResources.ResourceText002() + Environment.NewLine;
                        allOk = false;
                    }
                    else
                    {
                        AgentStore.UserShowInfo(AppResources.ResourceText007());
                        txtValidatedIpList.Text += AppResources.ResourceText007() + Environment.NewLine;
                    }
                }

                txtValidatedIpList.Update();
            }
        }

        // The button colour records the last result: green only when every step above passed, red
        // otherwise.
        if (allOk)
        {
            btnTest.ForeColor = Color.ForestGreen;
        }
        else
        {
            btnTest.ForeColor = Color.Red;
        }

        btnTest.Text = "Test Again";

        Trace.TraceInformation(txtValidatedIpList.Text);
        Trace.TraceInformation("Test connection finished.");
    }

    private void OnVersionChanged(object sender, EventArgs e)
    {
        // Compares the displayed text with the V3 enum name, so the v3 credential panel is
        // editable only for version 3.
        panelSNMPv3.Enabled = cboBoxSecurityMode.Text == VersionCode.V3.ToString();
    }

    private void ProcessRange(object sender, EventArgs e)
    {
        // Leaving txtIP for the Cancel button skips the recount, so GetIpRange's error boxes don't
        // appear while the user is cancelling.
        if (!btnCancel.Focused)
        {
            UpdateResolvedIps(null, null);
        }
    }

    private void UpdateResolvedIps(object sender, EventArgs e)
    {
        CountResolvedIps();
    }

    private int CountResolvedIps()
    {
        int ipCount = 0;
        // With no start address, the results box is cleared instead of showing a count or an
        // address error.
        if (txtIP.Text.Length <= 0)
        {
            txtValidatedIpList.Text = string.Empty;
            txtValidatedIpList.Update();
            return 0;
        }

        string ipRange = GetIpRange();
        if (ipRange.Length > 0)
        {
            IpRangeSet bounds = new IpRangeSet(ipRange);
            ipCount = bounds.TotalCount;
        }
        else
        {
            ipCount = 0;
        }

        // This replaces any earlier test output in the results box with the count alone.
        txtValidatedIpList.Text = string.Format(AppResources.ResourceText048(), ipCount);
        txtValidatedIpList.Update();
        return ipCount;
    }

    private string GetIpRange()
    {
        string ip = string.Empty;

        string ipHost = txtIP.Text;
        // Despite its name, this is true whenever the end-octet box is not used: either txtIP
        // already holds a range or the box is empty.
        bool isIpProbablySingle = _IsIpRangeDefined || (txtToIpPart.Text.Length <= 0);
        if (!isIpProbablySingle && ipHost.Contains("."))
        {
            ipHost = ipHost + " - " + ipHost.Remove(ipHost.LastIndexOf('.')) + "." + txtToIpPart.Text;
        }

        var ipType = NetworkValidator.ValidIP_Range(ipHost);
        if (ipType == NetworkValidator.ValidationResult.InvalidIP)
        {
            // an invalid address or subnet
            AgentStore.UserShowError(string.Format(AppResources.ResourceText020(), ipHost));
            ip = string.Empty;
        }
        else if (ipType == NetworkValidator.ValidationResult.InvalidRange)
        {
            // an invalid range
            AgentStore.UserShowError(string.Format(AppResources.ResourceText021(), ipHost));
            ip = string.Empty;
        }
        else if (ipType != NetworkValidator.ValidationResult.Valid)
        {
            ip = string.Empty;
        }
        else
        {
            // tricky part here
            // we support range in the format [192.168.1.2 - 192.168.1.4]
            // we also support it this format [192.168.1.2 - 4]
            // if the end is lower than the start, the two ends are swapped
            if (!isIpProbablySingle)
            {
                string[] firstIpSplit = txtIP.Text.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                // Only the last octets are compared because both ends share the first three.
                var lastIpOctetStart = int.Parse(firstIpSplit[3]);
                var lastIpOctetEnd = int.Parse(txtToIpPart.Text);
                if (lastIpOctetStart > lastIpOctetEnd)
                {
                    string[] asSegments = ipHost.Split(new char[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    ipHost = asSegments[1] + " - " + asSegments[0];
                }
            }

            ip = ipHost;
        }

        return ip;
    }

    private void OnTxtIpChanged(object sender, EventArgs e)
    {
        // Keeps the end-octet box disabled while txtIP holds a full range, which matches the
        // single-or-range rule GetIpRange applies.
        txtToIpPart.Enabled = !_IsIpRangeDefined;
    }
}
