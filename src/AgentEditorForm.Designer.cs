using System;
using System.ComponentModel;
using System.Windows.Forms;
using Lextm.SharpSnmpLib;
using LANLANIA;

public sealed partial class AgentEditorForm
{
    #region Windows Form Designer generated code

    /// <summary>
    ///     Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">
    ///     true if managed resources should be disposed; otherwise, false.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        label1 = new Label();
        label2 = new Label();
        txtPort = new TextBox();
        label3 = new Label();
        txtCommunityStringRead = new TextBox();
        label4 = new Label();
        label5 = new Label();
        txtV3Priv = new TextBox();
        label7 = new Label();
        label8 = new Label();
        cboBoxSecurityMode = new ComboBox();
        label9 = new Label();
        txtIP = new TextBox();
        txtUserName = new TextBox();
        label10 = new Label();
        cboV3AuthAlgorithm = new ComboBox();
        label11 = new Label();
        cboV3PrivAlgorithm = new ComboBox();
        label12 = new Label();
        txtV3AuthPassword = new TextBox();
        btnCancel = new Button();
        btnOK = new Button();
        btnTest = new Button();
        label13 = new Label();
        panelSNMPv3 = new Panel();
        txtToIpPart = new TextBox();
        label14 = new Label();
        label15 = new Label();
        txtValidatedIpList = new TextBox();
        panelSNMPv3.SuspendLayout();
        SuspendLayout();
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new System.Drawing.Point(12, 15);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(106, 13);
        label1.TabIndex = 1;
        label1.Text = "&Network Agent IP/Host:";
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new System.Drawing.Point(12, 82);
        label2.Name = "label2";
        label2.Size = new System.Drawing.Size(29, 13);
        label2.TabIndex = 3;
        label2.Text = "&Port:";
        // 
        // txtPort
        // 
        txtPort.Location = new System.Drawing.Point(143, 79);
        txtPort.Name = "txtPort";
        txtPort.Size = new System.Drawing.Size(161, 20);
        txtPort.TabIndex = 3;
        // 
        // label3
        // 
        label3.AutoSize = true;
        label3.Location = new System.Drawing.Point(12, 106);
        label3.Name = "label3";
        label3.Size = new System.Drawing.Size(90, 13);
        label3.TabIndex = 4;
        label3.Text = "Read Community:";
        // 
        // txtCommunityStringRead
        // 
        txtCommunityStringRead.Location = new System.Drawing.Point(143, 105);
        txtCommunityStringRead.Name = "txtCommunityStringRead";
        txtCommunityStringRead.Size = new System.Drawing.Size(161, 20);
        txtCommunityStringRead.TabIndex = 5;
        // 
        // label4
        // 
        label4.AutoSize = true;
        label4.Location = new System.Drawing.Point(12, 134);
        label4.Name = "label4";
        label4.Size = new System.Drawing.Size(79, 13);
        label4.TabIndex = 7;
        label4.Text = "SNMP Version:";
        // 
        // label5
        // 
        label5.AutoSize = true;
        label5.Location = new System.Drawing.Point(0, 110);
        label5.Name = "label5";
        label5.Size = new System.Drawing.Size(94, 13);
        label5.TabIndex = 17;
        label5.Text = "Authentication:";
        // 
        // txtV3Priv
        // 
        txtV3Priv.Location = new System.Drawing.Point(131, 107);
        txtV3Priv.Name = "txtV3Priv";
        txtV3Priv.PasswordChar = '*';
        txtV3Priv.Size = new System.Drawing.Size(161, 20);
        txtV3Priv.TabIndex = 18;
        // 
        // label7
        // 
        label7.AutoSize = true;
        label7.Location = new System.Drawing.Point(12, 158);
        label7.Name = "label7";
        label7.Size = new System.Drawing.Size(97, 13);
        label7.TabIndex = 0;
        label7.Text = "Security Settings";
        // 
        // label8
        // 
        label8.BorderStyle = BorderStyle.Fixed3D;
        label8.Location = new System.Drawing.Point(115, 164);
        label8.Name = "label8";
        label8.Size = new System.Drawing.Size(189, 2);
        label8.TabIndex = 94;
        label8.Text = " ";
        // 
        // cboBoxSecurityMode
        // 
        cboBoxSecurityMode.DropDownStyle = ComboBoxStyle.DropDownList;
        cboBoxSecurityMode.FormattingEnabled = true;
        cboBoxSecurityMode.Location = new System.Drawing.Point(143, 131);
        cboBoxSecurityMode.Name = "cboBoxSecurityMode";
        cboBoxSecurityMode.Size = new System.Drawing.Size(161, 21);
        cboBoxSecurityMode.TabIndex = 8;
        cboBoxSecurityMode.SelectedIndexChanged += new System.EventHandler(OnVersionChanged);
        // 
        // label9
        // 
        label9.AutoSize = true;
        label9.Location = new System.Drawing.Point(0, 4);
        label9.Name = "label9";
        label9.Size = new System.Drawing.Size(63, 13);
        label9.TabIndex = 9;
        label9.Text = "User Name:";
        // 
        // txtIP
        // 
        txtIP.Location = new System.Drawing.Point(143, 12);
        txtIP.Name = "txtIP";
        txtIP.Size = new System.Drawing.Size(104, 20);
        txtIP.TabIndex = 1;
        txtIP.TextChanged += new System.EventHandler(OnTxtIpChanged);
        txtIP.Leave += new System.EventHandler(ProcessRange);
        // 
        // txtUserName
        // 
        txtUserName.Location = new System.Drawing.Point(131, 1);
        txtUserName.Name = "txtUserName";
        txtUserName.Size = new System.Drawing.Size(161, 20);
        txtUserName.TabIndex = 10;
        // 
        // label10
        // 
        label10.AutoSize = true;
        label10.Location = new System.Drawing.Point(0, 30);
        label10.Name = "label10";
        label10.Size = new System.Drawing.Size(127, 13);
        label10.TabIndex = 11;
        label10.Text = "Authentication Algorithm:";
        // 
        // cboV3AuthAlgorithm
        // 
        cboV3AuthAlgorithm.DropDownStyle = ComboBoxStyle.DropDownList;
        cboV3AuthAlgorithm.FormattingEnabled = true;
        cboV3AuthAlgorithm.Location = new System.Drawing.Point(131, 27);
        cboV3AuthAlgorithm.Name = "cboV3AuthAlgorithm";
        cboV3AuthAlgorithm.Size = new System.Drawing.Size(161, 21);
        cboV3AuthAlgorithm.TabIndex = 12;
        // 
        // label11
        // 
        label11.AutoSize = true;
        label11.Location = new System.Drawing.Point(0, 57);
        label11.Name = "label11";
        label11.Size = new System.Drawing.Size(130, 13);
        label11.TabIndex = 13;
        label11.Text = "Authentication Password:";
        // 
        // cboV3PrivAlgorithm
        // 
        cboV3PrivAlgorithm.DropDownStyle = ComboBoxStyle.DropDownList;
        cboV3PrivAlgorithm.FormattingEnabled = true;
        cboV3PrivAlgorithm.Location = new System.Drawing.Point(131, 80);
        cboV3PrivAlgorithm.Name = "cboV3PrivAlgorithm";
        cboV3PrivAlgorithm.Size = new System.Drawing.Size(161, 21);
        cboV3PrivAlgorithm.TabIndex = 16;
        // 
        // label12
        // 
        label12.AutoSize = true;
        label12.Location = new System.Drawing.Point(0, 83);
        label12.Name = "label12";
        label12.Size = new System.Drawing.Size(91, 13);
        label12.TabIndex = 15;
        label12.Text = "Privacy Algorithm:";
        // 
        // txtV3AuthPassword
        // 
        txtV3AuthPassword.Location = new System.Drawing.Point(131, 54);
        txtV3AuthPassword.Name = "txtV3AuthPassword";
        txtV3AuthPassword.PasswordChar = '*';
        txtV3AuthPassword.Size = new System.Drawing.Size(161, 20);
        txtV3AuthPassword.TabIndex = 14;
        // 
        // btnCancel
        // 
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Location = new System.Drawing.Point(229, 420);
        btnCancel.Name = "btnCancel";
        btnCancel.Size = new System.Drawing.Size(75, 23);
        btnCancel.TabIndex = 122;
        btnCancel.Text = "&Cancel";
        btnCancel.UseVisualStyleBackColor = true;
        btnCancel.Click += new System.EventHandler(btnCancel_Click);
        // 
        // btnOK
        // 
        btnOK.Location = new System.Drawing.Point(148, 420);
        btnOK.Name = "btnOK";
        btnOK.Size = new System.Drawing.Size(75, 23);
        btnOK.TabIndex = 121;
        btnOK.Text = "&OK";
        btnOK.UseVisualStyleBackColor = true;
        btnOK.Click += new System.EventHandler(btnOK_Click);
        // 
        // btnTest
        // 
        btnTest.ForeColor = System.Drawing.SystemColors.ControlText;
        btnTest.Location = new System.Drawing.Point(12, 312);
        btnTest.Name = "btnTest";
        btnTest.Size = new System.Drawing.Size(75, 23);
        btnTest.TabIndex = 100;
        btnTest.Text = "Test Settings";
        btnTest.UseVisualStyleBackColor = true;
        btnTest.Click += new System.EventHandler(btnTest_Click);
        // 
        // label13
        // 
        label13.Location = new System.Drawing.Point(24, 35);
        label13.Name = "label13";
        label13.Size = new System.Drawing.Size(280, 41);
        label13.TabIndex = 95;
        label13.Text = "Communication settings are configured on your SNMP agent, not within Ellavan. The values here must match the values on your SNMP agent.";
        // 
        // panelSNMPv3
        // 
        panelSNMPv3.Controls.Add(label9);
        panelSNMPv3.Controls.Add(txtV3Priv);
        panelSNMPv3.Controls.Add(label5);
        panelSNMPv3.Controls.Add(txtUserName);
        panelSNMPv3.Controls.Add(txtV3AuthPassword);
        panelSNMPv3.Controls.Add(label12);
        panelSNMPv3.Controls.Add(label10);
        panelSNMPv3.Controls.Add(cboV3PrivAlgorithm);
        panelSNMPv3.Controls.Add(cboV3AuthAlgorithm);
        panelSNMPv3.Controls.Add(label11);
        panelSNMPv3.Enabled = false;
        panelSNMPv3.Location = new System.Drawing.Point(12, 178);
        panelSNMPv3.Name = "panelSNMPv3";
        panelSNMPv3.Size = new System.Drawing.Size(315, 128);
        panelSNMPv3.TabIndex = 96;
        // 
        // txtToIpPart
        // 
        txtToIpPart.Location = new System.Drawing.Point(269, 12);
        txtToIpPart.Name = "txtToIpPart";
        txtToIpPart.Size = new System.Drawing.Size(35, 20);
        txtToIpPart.TabIndex = 2;
        txtToIpPart.Leave += new System.EventHandler(UpdateResolvedIps);
        // 
        // label14
        // 
        label14.AutoSize = true;
        label14.Location = new System.Drawing.Point(253, 15);
        label14.Name = "label14";
        label14.Size = new System.Drawing.Size(10, 13);
        label14.TabIndex = 102;
        label14.Text = "-";
        // 
        // label15
        // 
        label15.AutoSize = true;
        label15.Location = new System.Drawing.Point(93, 317);
        label15.Name = "label15";
        label15.Size = new System.Drawing.Size(94, 13);
        label15.TabIndex = 104;
        label15.Text = "IP Analyzer Results";
        // 
        // txtValidatedIpList
        // 
        txtValidatedIpList.BackColor = System.Drawing.SystemColors.Control;
        txtValidatedIpList.BorderStyle = BorderStyle.FixedSingle;
        txtValidatedIpList.Location = new System.Drawing.Point(12, 341);
        txtValidatedIpList.Multiline = true;
        txtValidatedIpList.Name = "txtValidatedIpList";
        txtValidatedIpList.ReadOnly = true;
        txtValidatedIpList.ScrollBars = ScrollBars.Vertical;
        txtValidatedIpList.Size = new System.Drawing.Size(292, 73);
        txtValidatedIpList.TabIndex = 105;
        // 
        // AgentEditorForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(316, 455);
        Controls.Add(txtValidatedIpList);
        Controls.Add(label15);
        Controls.Add(txtToIpPart);
        Controls.Add(label14);
        Controls.Add(label13);
        Controls.Add(btnTest);
        Controls.Add(txtIP);
        Controls.Add(btnCancel);
        Controls.Add(cboBoxSecurityMode);
        Controls.Add(label8);
        Controls.Add(btnOK);
        Controls.Add(label7);
        Controls.Add(label4);
        Controls.Add(label3);
        Controls.Add(txtCommunityStringRead);
        Controls.Add(label2);
        Controls.Add(txtPort);
        Controls.Add(label1);
        Controls.Add(panelSNMPv3);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "NetworkAgentConnectionsForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Tag = "";
        Text = "Configure network agent";
        panelSNMPv3.ResumeLayout(false);
        panelSNMPv3.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private Label label1;
    private Label label2;
    private TextBox txtPort;
    private Label label3;
    private TextBox txtCommunityStringRead;
    private Label label4;
    private Label label5;
    private TextBox txtV3Priv;
    private Label label7;
    private Label label8;
    private ComboBox cboBoxSecurityMode;
    private Label label9;
    private TextBox txtIP;
    private TextBox txtUserName;
    private Label label10;
    private ComboBox cboV3AuthAlgorithm;
    private Label label11;
    private ComboBox cboV3PrivAlgorithm;
    private Label label12;
    private TextBox txtV3AuthPassword;
    private Button btnCancel;
    private Button btnOK;
    private IContainer components = null;
    private NetworkAgentOption newOption = null;
    private int _selectedIndex = -1;
    private EditMode mode;
    private AgentStore parentSettingsForm;
    private ListView listViewConnections;
    private Button btnTest;
    private Label label13;
    private Panel panelSNMPv3;
    private TextBox txtToIpPart;
    private Label label14;
    private Label label15;
    private TextBox txtValidatedIpList;
}
