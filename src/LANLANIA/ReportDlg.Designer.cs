namespace LANLANIA
{
	partial class ReportDlg
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportDlg));
			this.cbFirst = new System.Windows.Forms.ComboBox();
			this.cbSecond = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblMoreSolutions = new System.Windows.Forms.LinkLabel();
			this.lblWebSite = new System.Windows.Forms.LinkLabel();
			this.label12 = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnGenerate = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.fw_text1 = new System.Windows.Forms.Label();
			this.fw_text2 = new System.Windows.Forms.LinkLabel();
			this.fw_text3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// cbFirst
			// 
			this.cbFirst.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFirst.FormattingEnabled = true;
			this.cbFirst.Location = new System.Drawing.Point(143, 62);
			this.cbFirst.Name = "cbFirst";
			this.cbFirst.Size = new System.Drawing.Size(200, 21);
			this.cbFirst.TabIndex = 1;
			// 
			// cbSecond
			// 
			this.cbSecond.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSecond.FormattingEnabled = true;
			this.cbSecond.Location = new System.Drawing.Point(143, 89);
			this.cbSecond.Name = "cbSecond";
			this.cbSecond.Size = new System.Drawing.Size(200, 21);
			this.cbSecond.TabIndex = 2;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(50, 12);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(303, 47);
			this.label4.TabIndex = 27;
			this.label4.Text = "Reports the changes made to network infrastructure and delivers a summary and det" +
    "ailed information on a daily basis.";
			// 
			// pictureBox
			// 
			this.pictureBox.BackColor = System.Drawing.SystemColors.Control;
			this.pictureBox.Location = new System.Drawing.Point(12, 12);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(32, 32);
			this.pictureBox.TabIndex = 32;
			this.pictureBox.TabStop = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 65);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(75, 13);
			this.label1.TabIndex = 33;
			this.label1.Text = "&First snapshot:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(13, 92);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(93, 13);
			this.label2.TabIndex = 34;
			this.label2.Text = "&Second snapshot:";
			// 
			// lblMoreSolutions
			// 
			this.lblMoreSolutions.AutoSize = true;
			this.lblMoreSolutions.Location = new System.Drawing.Point(13, 194);
			this.lblMoreSolutions.Name = "lblMoreSolutions";
			this.lblMoreSolutions.Size = new System.Drawing.Size(262, 13);
			this.lblMoreSolutions.TabIndex = 39;
			this.lblMoreSolutions.TabStop = true;
			this.lblMoreSolutions.Text = "More compliance and identity management solutions...";
			this.lblMoreSolutions.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblMoreSolutions_LinkClicked);
			// 
			// lblWebSite
			// 
			this.lblWebSite.AutoSize = true;
			this.lblWebSite.Location = new System.Drawing.Point(204, 176);
			this.lblWebSite.Name = "lblWebSite";
			this.lblWebSite.Size = new System.Drawing.Size(121, 13);
			this.lblWebSite.TabIndex = 38;
			this.lblWebSite.TabStop = true;
			this.lblWebSite.Text = "http://www.examplesoft.example";
			this.lblWebSite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblWebSite_LinkClicked);
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(13, 176);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(195, 13);
			this.label12.TabIndex = 37;
			this.label12.Text = "Copyright (C) 2009 Examplesoft Corporation.";
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(268, 145);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 36;
			this.btnClose.Text = "&Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnGenerate
			// 
			this.btnGenerate.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnGenerate.Location = new System.Drawing.Point(268, 116);
			this.btnGenerate.Name = "btnGenerate";
			this.btnGenerate.Size = new System.Drawing.Size(75, 23);
			this.btnGenerate.TabIndex = 10;
			this.btnGenerate.Text = "&Generate...";
			this.btnGenerate.UseVisualStyleBackColor = true;
			this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(13, 121);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(221, 13);
			this.label3.TabIndex = 41;
			this.label3.Text = "Generate change report on sessions selected";
			// 
			// fw_text1
			// 
			this.fw_text1.Location = new System.Drawing.Point(12, 214);
			this.fw_text1.Name = "fw_text1";
			this.fw_text1.Size = new System.Drawing.Size(341, 47);
			this.fw_text1.TabIndex = 43;
			this.fw_text1.Text = "The freeware version is limited to two snapshots only. The commercial version has" +
    " no limitations on the amount of stored data and can hold data for years. ";
			// 
			// fw_text2
			// 
			this.fw_text2.AutoSize = true;
			this.fw_text2.Location = new System.Drawing.Point(81, 240);
			this.fw_text2.Name = "fw_text2";
			this.fw_text2.Size = new System.Drawing.Size(86, 13);
			this.fw_text2.TabIndex = 44;
			this.fw_text2.TabStop = true;
			this.fw_text2.Text = "Request a quote";
			this.fw_text2.Click += new System.EventHandler(this.fw_text2_Click);
			// 
			// fw_text3
			// 
			this.fw_text3.Location = new System.Drawing.Point(164, 240);
			this.fw_text3.Name = "fw_text3";
			this.fw_text3.Size = new System.Drawing.Size(144, 17);
			this.fw_text3.TabIndex = 45;
			this.fw_text3.Text = "for the commercial version.";
			// 
			// ReportDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(355, 262);
			this.Controls.Add(this.btnGenerate);
			this.Controls.Add(this.fw_text3);
			this.Controls.Add(this.fw_text2);
			this.Controls.Add(this.fw_text1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblMoreSolutions);
			this.Controls.Add(this.lblWebSite);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cbSecond);
			this.Controls.Add(this.cbFirst);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "ReportDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Examplesoft Network Infrastructure Server Change Reporter Viewer";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ComboBox cbFirst;
		private System.Windows.Forms.ComboBox cbSecond;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.LinkLabel lblMoreSolutions;
		private System.Windows.Forms.LinkLabel lblWebSite;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button btnGenerate;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label fw_text1;
		private System.Windows.Forms.LinkLabel fw_text2;
		private System.Windows.Forms.Label fw_text3;
	}
}
