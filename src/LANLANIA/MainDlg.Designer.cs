namespace LANLANIA
{
	partial class MainDlg
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblAgents = new System.Windows.Forms.Label();
			this.lvSnmpAgent = new System.Windows.Forms.ListView();
			this.colIP = new System.Windows.Forms.ColumnHeader();
			this.colPort = new System.Windows.Forms.ColumnHeader();
			this.colVersion = new System.Windows.Forms.ColumnHeader();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.grpMail = new System.Windows.Forms.GroupBox();
			this.lblAdminAddrs = new System.Windows.Forms.Label();
			this.txtAdminAddrs = new System.Windows.Forms.TextBox();
			this.lblSmtpServer = new System.Windows.Forms.Label();
			this.txtSmtpServer = new System.Windows.Forms.TextBox();
			this.lblSmtpPort = new System.Windows.Forms.Label();
			this.txtSmtpPort = new System.Windows.Forms.TextBox();
			this.lblSmtpUser = new System.Windows.Forms.Label();
			this.txtSmtpUser = new System.Windows.Forms.TextBox();
			this.grpHistory = new System.Windows.Forms.GroupBox();
			this.chkSaveHistory = new System.Windows.Forms.CheckBox();
			this.lblKeep = new System.Windows.Forms.Label();
			this.numMonthsToSave = new System.Windows.Forms.NumericUpDown();
			this.lblMonths = new System.Windows.Forms.Label();
			this.grpMib = new System.Windows.Forms.GroupBox();
			this.lstMibFolders = new System.Windows.Forms.ListBox();
			this.btnAddMib = new System.Windows.Forms.Button();
			this.btnRemoveMib = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.grpMail.SuspendLayout();
			this.grpHistory.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numMonthsToSave)).BeginInit();
			this.grpMib.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblAgents
			// 
			this.lblAgents.AutoSize = true;
			this.lblAgents.Location = new System.Drawing.Point(12, 9);
			this.lblAgents.Name = "lblAgents";
			this.lblAgents.Size = new System.Drawing.Size(121, 13);
			this.lblAgents.TabIndex = 0;
			this.lblAgents.Text = "SNMP &agents to scan:";
			// 
			// lvSnmpAgent
			// 
			this.lvSnmpAgent.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colIP,
            this.colPort,
            this.colVersion});
			this.lvSnmpAgent.FullRowSelect = true;
			this.lvSnmpAgent.HideSelection = false;
			this.lvSnmpAgent.Location = new System.Drawing.Point(12, 25);
			this.lvSnmpAgent.MultiSelect = false;
			this.lvSnmpAgent.Name = "lvSnmpAgent";
			this.lvSnmpAgent.Size = new System.Drawing.Size(375, 150);
			this.lvSnmpAgent.TabIndex = 1;
			this.lvSnmpAgent.UseCompatibleStateImageBehavior = false;
			this.lvSnmpAgent.View = System.Windows.Forms.View.Details;
			this.lvSnmpAgent.DoubleClick += new System.EventHandler(this.lvSnmpAgent_DoubleClick);
			// 
			// colIP
			// 
			this.colIP.Text = "IP/Subnet or Range";
			this.colIP.Width = 200;
			// 
			// colPort
			// 
			this.colPort.Text = "Port";
			this.colPort.Width = 60;
			// 
			// colVersion
			// 
			this.colVersion.Text = "SNMP Version";
			this.colVersion.Width = 90;
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(393, 25);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "A&dd...";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.Location = new System.Drawing.Point(393, 54);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(75, 23);
			this.btnEdit.TabIndex = 3;
			this.btnEdit.Text = "&Edit...";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Location = new System.Drawing.Point(393, 83);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(75, 23);
			this.btnRemove.TabIndex = 4;
			this.btnRemove.Text = "&Remove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// grpMail
			// 
			this.grpMail.Controls.Add(this.lblAdminAddrs);
			this.grpMail.Controls.Add(this.txtAdminAddrs);
			this.grpMail.Controls.Add(this.lblSmtpServer);
			this.grpMail.Controls.Add(this.txtSmtpServer);
			this.grpMail.Controls.Add(this.lblSmtpPort);
			this.grpMail.Controls.Add(this.txtSmtpPort);
			this.grpMail.Controls.Add(this.lblSmtpUser);
			this.grpMail.Controls.Add(this.txtSmtpUser);
			this.grpMail.Location = new System.Drawing.Point(12, 185);
			this.grpMail.Name = "grpMail";
			this.grpMail.Size = new System.Drawing.Size(456, 150);
			this.grpMail.TabIndex = 5;
			this.grpMail.TabStop = false;
			this.grpMail.Text = "E-mail notification";
			// 
			// lblAdminAddrs
			// 
			this.lblAdminAddrs.AutoSize = true;
			this.lblAdminAddrs.Location = new System.Drawing.Point(10, 20);
			this.lblAdminAddrs.Name = "lblAdminAddrs";
			this.lblAdminAddrs.Size = new System.Drawing.Size(131, 13);
			this.lblAdminAddrs.TabIndex = 0;
			this.lblAdminAddrs.Text = "Re&cipients (one per line):";
			// 
			// txtAdminAddrs
			// 
			this.txtAdminAddrs.AcceptsReturn = true;
			this.txtAdminAddrs.Location = new System.Drawing.Point(10, 36);
			this.txtAdminAddrs.Multiline = true;
			this.txtAdminAddrs.Name = "txtAdminAddrs";
			this.txtAdminAddrs.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAdminAddrs.Size = new System.Drawing.Size(200, 104);
			this.txtAdminAddrs.TabIndex = 1;
			// 
			// lblSmtpServer
			// 
			this.lblSmtpServer.AutoSize = true;
			this.lblSmtpServer.Location = new System.Drawing.Point(225, 20);
			this.lblSmtpServer.Name = "lblSmtpServer";
			this.lblSmtpServer.Size = new System.Drawing.Size(71, 13);
			this.lblSmtpServer.TabIndex = 2;
			this.lblSmtpServer.Text = "SMTP &server:";
			// 
			// txtSmtpServer
			// 
			this.txtSmtpServer.Location = new System.Drawing.Point(225, 36);
			this.txtSmtpServer.Name = "txtSmtpServer";
			this.txtSmtpServer.Size = new System.Drawing.Size(221, 20);
			this.txtSmtpServer.TabIndex = 3;
			// 
			// lblSmtpPort
			// 
			this.lblSmtpPort.AutoSize = true;
			this.lblSmtpPort.Location = new System.Drawing.Point(225, 62);
			this.lblSmtpPort.Name = "lblSmtpPort";
			this.lblSmtpPort.Size = new System.Drawing.Size(62, 13);
			this.lblSmtpPort.TabIndex = 4;
			this.lblSmtpPort.Text = "SMTP &port:";
			// 
			// txtSmtpPort
			// 
			this.txtSmtpPort.Location = new System.Drawing.Point(225, 78);
			this.txtSmtpPort.Name = "txtSmtpPort";
			this.txtSmtpPort.Size = new System.Drawing.Size(60, 20);
			this.txtSmtpPort.TabIndex = 5;
			// 
			// lblSmtpUser
			// 
			this.lblSmtpUser.AutoSize = true;
			this.lblSmtpUser.Location = new System.Drawing.Point(225, 104);
			this.lblSmtpUser.Name = "lblSmtpUser";
			this.lblSmtpUser.Size = new System.Drawing.Size(93, 13);
			this.lblSmtpUser.TabIndex = 6;
			this.lblSmtpUser.Text = "Sender (&from):";
			// 
			// txtSmtpUser
			// 
			this.txtSmtpUser.Location = new System.Drawing.Point(225, 120);
			this.txtSmtpUser.Name = "txtSmtpUser";
			this.txtSmtpUser.Size = new System.Drawing.Size(221, 20);
			this.txtSmtpUser.TabIndex = 7;
			// 
			// grpHistory
			// 
			this.grpHistory.Controls.Add(this.chkSaveHistory);
			this.grpHistory.Controls.Add(this.lblKeep);
			this.grpHistory.Controls.Add(this.numMonthsToSave);
			this.grpHistory.Controls.Add(this.lblMonths);
			this.grpHistory.Location = new System.Drawing.Point(12, 343);
			this.grpHistory.Name = "grpHistory";
			this.grpHistory.Size = new System.Drawing.Size(456, 52);
			this.grpHistory.TabIndex = 6;
			this.grpHistory.TabStop = false;
			this.grpHistory.Text = "Snapshot history";
			// 
			// chkSaveHistory
			// 
			this.chkSaveHistory.AutoSize = true;
			this.chkSaveHistory.Location = new System.Drawing.Point(10, 22);
			this.chkSaveHistory.Name = "chkSaveHistory";
			this.chkSaveHistory.Size = new System.Drawing.Size(100, 17);
			this.chkSaveHistory.TabIndex = 0;
			this.chkSaveHistory.Text = "Save snaps&hots";
			this.chkSaveHistory.UseVisualStyleBackColor = true;
			this.chkSaveHistory.CheckedChanged += new System.EventHandler(this.chkSaveHistory_CheckedChanged);
			// 
			// lblKeep
			// 
			this.lblKeep.AutoSize = true;
			this.lblKeep.Location = new System.Drawing.Point(225, 23);
			this.lblKeep.Name = "lblKeep";
			this.lblKeep.Size = new System.Drawing.Size(50, 13);
			this.lblKeep.TabIndex = 1;
			this.lblKeep.Text = "&Keep for:";
			// 
			// numMonthsToSave
			// 
			this.numMonthsToSave.Location = new System.Drawing.Point(285, 21);
			this.numMonthsToSave.Maximum = new decimal(new int[] {
            120,
            0,
            0,
            0});
			this.numMonthsToSave.Name = "numMonthsToSave";
			this.numMonthsToSave.Size = new System.Drawing.Size(60, 20);
			this.numMonthsToSave.TabIndex = 2;
			// 
			// lblMonths
			// 
			this.lblMonths.AutoSize = true;
			this.lblMonths.Location = new System.Drawing.Point(351, 23);
			this.lblMonths.Name = "lblMonths";
			this.lblMonths.Size = new System.Drawing.Size(41, 13);
			this.lblMonths.TabIndex = 3;
			this.lblMonths.Text = "months";
			// 
			// grpMib
			// 
			this.grpMib.Controls.Add(this.lstMibFolders);
			this.grpMib.Controls.Add(this.btnAddMib);
			this.grpMib.Controls.Add(this.btnRemoveMib);
			this.grpMib.Location = new System.Drawing.Point(12, 403);
			this.grpMib.Name = "grpMib";
			this.grpMib.Size = new System.Drawing.Size(456, 110);
			this.grpMib.TabIndex = 7;
			this.grpMib.TabStop = false;
			this.grpMib.Text = "MIB folders";
			// 
			// lstMibFolders
			// 
			this.lstMibFolders.FormattingEnabled = true;
			this.lstMibFolders.HorizontalScrollbar = true;
			this.lstMibFolders.Location = new System.Drawing.Point(10, 20);
			this.lstMibFolders.Name = "lstMibFolders";
			this.lstMibFolders.Size = new System.Drawing.Size(355, 82);
			this.lstMibFolders.TabIndex = 0;
			// 
			// btnAddMib
			// 
			this.btnAddMib.Location = new System.Drawing.Point(371, 20);
			this.btnAddMib.Name = "btnAddMib";
			this.btnAddMib.Size = new System.Drawing.Size(75, 23);
			this.btnAddMib.TabIndex = 1;
			this.btnAddMib.Text = "Add f&older...";
			this.btnAddMib.UseVisualStyleBackColor = true;
			this.btnAddMib.Click += new System.EventHandler(this.btnAddMib_Click);
			// 
			// btnRemoveMib
			// 
			this.btnRemoveMib.Location = new System.Drawing.Point(371, 49);
			this.btnRemoveMib.Name = "btnRemoveMib";
			this.btnRemoveMib.Size = new System.Drawing.Size(75, 23);
			this.btnRemoveMib.TabIndex = 2;
			this.btnRemoveMib.Text = "Re&move";
			this.btnRemoveMib.UseVisualStyleBackColor = true;
			this.btnRemoveMib.Click += new System.EventHandler(this.btnRemoveMib_Click);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(312, 523);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 8;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(393, 523);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// MainDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(480, 558);
			this.Controls.Add(this.lblAgents);
			this.Controls.Add(this.lvSnmpAgent);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnEdit);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.grpMail);
			this.Controls.Add(this.grpHistory);
			this.Controls.Add(this.grpMib);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "MainDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Settings";
			this.grpMail.ResumeLayout(false);
			this.grpMail.PerformLayout();
			this.grpHistory.ResumeLayout(false);
			this.grpHistory.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numMonthsToSave)).EndInit();
			this.grpMib.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lblAgents;
		internal System.Windows.Forms.ListView lvSnmpAgent;
		private System.Windows.Forms.ColumnHeader colIP;
		private System.Windows.Forms.ColumnHeader colPort;
		private System.Windows.Forms.ColumnHeader colVersion;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.GroupBox grpMail;
		private System.Windows.Forms.Label lblAdminAddrs;
		private System.Windows.Forms.TextBox txtAdminAddrs;
		private System.Windows.Forms.Label lblSmtpServer;
		private System.Windows.Forms.TextBox txtSmtpServer;
		private System.Windows.Forms.Label lblSmtpPort;
		private System.Windows.Forms.TextBox txtSmtpPort;
		private System.Windows.Forms.Label lblSmtpUser;
		private System.Windows.Forms.TextBox txtSmtpUser;
		private System.Windows.Forms.GroupBox grpHistory;
		private System.Windows.Forms.CheckBox chkSaveHistory;
		private System.Windows.Forms.Label lblKeep;
		private System.Windows.Forms.NumericUpDown numMonthsToSave;
		private System.Windows.Forms.Label lblMonths;
		private System.Windows.Forms.GroupBox grpMib;
		private System.Windows.Forms.ListBox lstMibFolders;
		private System.Windows.Forms.Button btnAddMib;
		private System.Windows.Forms.Button btnRemoveMib;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
	}
}
