using System;
using System.Windows.Forms;
using NetWrixLib;
using System.Security.Principal;

public sealed class CredentialsDialog : Form
{
    private System.Windows.Forms.Label label4;
    public System.Windows.Forms.TextBox PasswordBox;
    public System.Windows.Forms.TextBox AccountBox;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox confirmPasswordBox;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.ComponentModel.IContainer components = null;

    public CredentialsDialog()
    {
        InitializeComponent();

        // strings not to translate
        AccountBox.Text = Environment.UserDomainName + "\\" + Environment.UserName;

        // Enter triggers okButton and Esc triggers cancelButton; InitializeComponent assigns the
        // same pair.
        this.AcceptButton = okButton;
        this.CancelButton = cancelButton;

        okButton.Enabled = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsDialog));
        this.confirmPasswordBox = new System.Windows.Forms.TextBox();
        this.PasswordBox = new System.Windows.Forms.TextBox();
        this.AccountBox = new System.Windows.Forms.TextBox();
        this.label2 = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.label5 = new System.Windows.Forms.Label();
        this.label6 = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // confirmPasswordBox
        // 
        this.confirmPasswordBox.Location = new System.Drawing.Point(111, 115);
        this.confirmPasswordBox.Name = "textBox5";
        this.confirmPasswordBox.PasswordChar = '*';
        this.confirmPasswordBox.Size = new System.Drawing.Size(207, 20);
        this.confirmPasswordBox.TabIndex = 8;
        this.confirmPasswordBox.UseSystemPasswordChar = true;
        this.confirmPasswordBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
        // 
        // PasswordBox
        // 
        this.PasswordBox.Location = new System.Drawing.Point(111, 89);
        this.PasswordBox.Name = "textBox4";
        this.PasswordBox.PasswordChar = '*';
        this.PasswordBox.Size = new System.Drawing.Size(207, 20);
        this.PasswordBox.TabIndex = 6;
        this.PasswordBox.UseSystemPasswordChar = true;
        this.PasswordBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
        // 
        // AccountBox
        // 
        this.AccountBox.Location = new System.Drawing.Point(111, 43);
        this.AccountBox.Name = "textBox2";
        this.AccountBox.Size = new System.Drawing.Size(208, 20);
        this.AccountBox.TabIndex = 3;
        this.AccountBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(12, 118);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(93, 13);
        this.label2.TabIndex = 7;
        this.label2.Text = ResourceStrings.ResolveString(429127651);
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(12, 92);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(56, 13);
        this.label3.TabIndex = 5;
        this.label3.Text = ResourceStrings.ResolveString(429127620);
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(12, 46);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(79, 13);
        this.label4.TabIndex = 2;
        this.label4.Text = ResourceStrings.ResolveString(429127637);
        // 
        // okButton
        // 
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Location = new System.Drawing.Point(158, 145);
        this.okButton.Name = "b1";
        this.okButton.Size = new System.Drawing.Size(77, 23);
        this.okButton.TabIndex = 9;
        this.okButton.Text = ResourceStrings.ResolveString(429127601);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.okButton_Click);
        // 
        // cancelButton
        // 
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(242, 145);
        this.cancelButton.Name = "b2";
        this.cancelButton.Size = new System.Drawing.Size(77, 23);
        this.cancelButton.TabIndex = 10;
        this.cancelButton.Text = ResourceStrings.ResolveString(429127563);
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // label5
        // 
        this.label5.Location = new System.Drawing.Point(10, 6);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(308, 30);
        this.label5.TabIndex = 0;
        this.label5.Text = ResourceStrings.ResolveString(429127577);
        // 
        // label6
        // 
        this.label6.AutoSize = true;
        this.label6.Location = new System.Drawing.Point(91, 68);
        this.label6.Name = "label6";
        this.label6.Size = new System.Drawing.Size(228, 13);
        this.label6.TabIndex = 4;
        this.label6.Text = ResourceStrings.ResolveString(429127441);
        // 
        // CredentialsDialog
        // 
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(330, 178);
        this.Controls.Add(this.label6);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.confirmPasswordBox);
        this.Controls.Add(this.PasswordBox);
        this.Controls.Add(this.AccountBox);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label4);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Location = new System.Drawing.Point(7, 31);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "c";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = ResourceStrings.ResolveString(429127333);
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private void okButton_Click(object sender, EventArgs e)
    {

        // The password and its confirmation in confirmPasswordBox must match.
        if (PasswordBox.Text != confirmPasswordBox.Text)
        {

            MessageBox.Show(AppResources.ResourceText025(),
                AppResources.ResourceText041(),
                MessageBoxButtons.OK, 
                MessageBoxIcon.Error);

            // Clearing DialogResult cancels the close that okButton's DialogResult.OK would cause,
            // so the user can retype without reopening the dialog.
            this.DialogResult = DialogResult.None;

        }
        else
        {


            // "DOMAIN\name" splits into two parts and a bare "name" into one; "DOMAIN\" gives two
            // parts with an empty name.
            string[] accountParts = AccountBox.Text.Split(new char[1] { '\\' });

            // For example "A\B\C" gives three parts and is refused before any credential check
            // runs.
            if (accountParts.Length > 2)
            {

                MessageBox.Show(AppResources.ResourceText017(),
                    AppResources.ResourceText041(),
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);

                this.DialogResult = DialogResult.None;

                return;
            }


            string errorText = string.Empty;
            bool isValid = false;

            if (accountParts.Length == 2)
            {
                isValid = Win32SDK.CheckSchedTaskAccount(accountParts[0], accountParts[1], PasswordBox.Text, ref errorText);
            }
            else
            {
                // With no backslash, the domain argument is an empty string and the whole text is
                // the account name.
                isValid = Win32SDK.CheckSchedTaskAccount(string.Empty, accountParts[0], PasswordBox.Text, ref errorText);
            }


            // errorText is filled by the check through ref and becomes the message shown to the
            // user.
            if (!isValid)
            {
                MessageBox.Show(errorText,
                    AppResources.ResourceText041(),
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error );
                this.DialogResult = DialogResult.None;
            }

        }



    }

    /// <summary>
    /// Shared by all three text boxes, but only an empty account disables OK; empty passwords are
    /// accepted here.
    /// </summary>
    private void textBox_TextChanged(object sender, EventArgs e)
    {
        if (AccountBox.Text.Length == 0)
        {
            okButton.Enabled = false;
        }
        else
        {
            okButton.Enabled = true;
        }
    }
}
