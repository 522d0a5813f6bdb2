/*
 * A Windows Forms test window whose buttons each start one check and print the outcome to
 * listBox1. SNMP checks build a NetworkAgentOption and run it through SnmpQuery or
 * NetworkDataCollector, or send a GetBulk message through SharpSnmpLib directly. Subnet checks
 * build a NetAddr from txtIP and txtMask, and the ping check hands its range to a Pinger on a
 * joined thread. MIB checks read the file list in listBox2, which the AddDef and browse buttons
 * fill, and pass it to MibLoader or the SharpSnmpLib parser. Several handlers set or read
 * MibLoader's static fields, so one load can change what the next one sees. Everything runs on the
 * UI thread, so a slow query holds the window until it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Mib;
using Lextm.SharpSnmpLib.Security;
using Lextm.SharpSnmpLib.Messaging;

namespace LANLANIA
{

    /// <summary>
    /// Test window. Each button runs one SNMP query, subnet computation, MIB load or check, and
    /// writes its results to listBox1. listBox2 holds the MIB file list that the loader buttons
    /// read.
    /// </summary>
    internal class frmTest : Form
    {
        /// <summary>
        /// Designer-made controls. InitializeComponent creates and places each one, so they are
        /// null until the constructor has run it.
        /// </summary>
        private System.Windows.Forms.Button btnRead;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnBulk;
        private System.Windows.Forms.Button btnDiscovery;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button btnTopology;
        private System.Windows.Forms.ListBox listBox2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button btnTopologyOb;
        private System.Windows.Forms.Button btnTestPingSubnet;
        private System.Windows.Forms.TextBox txtMask;
        private System.Windows.Forms.Button btnNetAddr;
        private System.Windows.Forms.Button btnWalk;
        private System.Windows.Forms.ComboBox txtIP;
        private System.Windows.Forms.Button btnParseMIB;
        private System.Windows.Forms.Button btnDiscovery2;
        private System.Windows.Forms.Button btnLANLANIACollect;
        private System.Windows.Forms.Button btnMIBLoader;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Button btnLANLANIAViewer;
        private System.Windows.Forms.Button btnLANLANIAMainFrm;
        private System.Windows.Forms.Button btnBrowseMultiMibFile;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnTestCacheToSession;
        private System.Windows.Forms.Button btnClearLeft;
        private System.Windows.Forms.Button btnMIBLoaderErrors;
        private System.Windows.Forms.Button btnClearCaches;
        private System.Windows.Forms.Button btnSharpSnmpLibParseChecker;
        private System.Windows.Forms.Button btnAddDefaultFiles;
        private System.Windows.Forms.Button btnFindGeneral;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label15;

        /// <summary>
        /// Disposes the designer container along with the form; components stays null unless the
        /// designer adds components to it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base call runs on both the disposing and the finalizer paths, after the
            // container, so the form's own handle and its controls are released last.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control and sets its position, size, tab order and text. It wires each
        /// Click to its handler and adds the controls to the form between SuspendLayout and
        /// ResumeLayout, so layout runs once at the end rather than once per control.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnRead = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnBulk = new System.Windows.Forms.Button();
            this.btnDiscovery = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.btnTopology = new System.Windows.Forms.Button();
            this.listBox2 = new System.Windows.Forms.ListBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btnTopologyOb = new System.Windows.Forms.Button();
            this.btnTestPingSubnet = new System.Windows.Forms.Button();
            this.txtMask = new System.Windows.Forms.TextBox();
            this.btnNetAddr = new System.Windows.Forms.Button();
            this.btnWalk = new System.Windows.Forms.Button();
            this.txtIP = new System.Windows.Forms.ComboBox();
            this.btnParseMIB = new System.Windows.Forms.Button();
            this.btnDiscovery2 = new System.Windows.Forms.Button();
            this.btnLANLANIACollect = new System.Windows.Forms.Button();
            this.btnMIBLoader = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnLANLANIAViewer = new System.Windows.Forms.Button();
            this.btnLANLANIAMainFrm = new System.Windows.Forms.Button();
            this.btnBrowseMultiMibFile = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnTestCacheToSession = new System.Windows.Forms.Button();
            this.btnClearLeft = new System.Windows.Forms.Button();
            this.btnMIBLoaderErrors = new System.Windows.Forms.Button();
            this.btnClearCaches = new System.Windows.Forms.Button();
            this.btnSharpSnmpLibParseChecker = new System.Windows.Forms.Button();
            this.btnAddDefaultFiles = new System.Windows.Forms.Button();
            this.btnFindGeneral = new System.Windows.Forms.Button();
            this.label16 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnRead
            // 
            this.btnRead.Location = new System.Drawing.Point(12, 12);
            this.btnRead.Name = "btnRead";
            this.btnRead.Size = new System.Drawing.Size(75, 23);
            this.btnRead.TabIndex = 0;
            this.btnRead.Text = "Read";
            this.btnRead.UseVisualStyleBackColor = true;
            this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(93, 12);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 1;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnBulk
            // 
            this.btnBulk.Location = new System.Drawing.Point(174, 12);
            this.btnBulk.Name = "btnBulk";
            this.btnBulk.Size = new System.Drawing.Size(75, 23);
            this.btnBulk.TabIndex = 2;
            this.btnBulk.Text = "Bulk";
            this.btnBulk.UseVisualStyleBackColor = true;
            this.btnBulk.Click += new System.EventHandler(this.btnBulk_Click);
            // 
            // btnDiscovery
            // 
            this.btnDiscovery.Location = new System.Drawing.Point(255, 12);
            this.btnDiscovery.Name = "btnDiscovery";
            this.btnDiscovery.Size = new System.Drawing.Size(75, 23);
            this.btnDiscovery.TabIndex = 3;
            this.btnDiscovery.Text = "Discovery";
            this.btnDiscovery.UseVisualStyleBackColor = true;
            this.btnDiscovery.Click += new System.EventHandler(this.btnDiscovery_Click);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.HorizontalScrollbar = true;
            this.listBox1.Location = new System.Drawing.Point(12, 65);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(611, 602);
            this.listBox1.TabIndex = 4;
            // 
            // btnTopology
            // 
            this.btnTopology.Location = new System.Drawing.Point(629, 480);
            this.btnTopology.Name = "btnTopology";
            this.btnTopology.Size = new System.Drawing.Size(75, 23);
            this.btnTopology.TabIndex = 5;
            this.btnTopology.Text = "Topology hs";
            this.btnTopology.UseVisualStyleBackColor = true;
            this.btnTopology.Click += new System.EventHandler(this.btnTopology_Click);
            // 
            // listBox2
            // 
            this.listBox2.FormattingEnabled = true;
            this.listBox2.HorizontalScrollbar = true;
            this.listBox2.Location = new System.Drawing.Point(710, 78);
            this.listBox2.Name = "listBox2";
            this.listBox2.Size = new System.Drawing.Size(539, 589);
            this.listBox2.TabIndex = 7;
            this.listBox2.SelectedIndexChanged += new System.EventHandler(this.listBox2_SelectedIndexChanged);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 673);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(100, 20);
            this.textBox1.TabIndex = 8;
            // 
            // btnTopologyOb
            // 
            this.btnTopologyOb.Location = new System.Drawing.Point(629, 509);
            this.btnTopologyOb.Name = "btnTopologyOb";
            this.btnTopologyOb.Size = new System.Drawing.Size(75, 23);
            this.btnTopologyOb.TabIndex = 9;
            this.btnTopologyOb.Text = "Topology ob";
            this.btnTopologyOb.UseVisualStyleBackColor = true;
            this.btnTopologyOb.Click += new System.EventHandler(this.btnTopologyOb_Click);
            // 
            // btnTestPingSubnet
            // 
            this.btnTestPingSubnet.Location = new System.Drawing.Point(12, 41);
            this.btnTestPingSubnet.Name = "btnTestPingSubnet";
            this.btnTestPingSubnet.Size = new System.Drawing.Size(75, 23);
            this.btnTestPingSubnet.TabIndex = 10;
            this.btnTestPingSubnet.Text = "PingSubnet";
            this.btnTestPingSubnet.UseVisualStyleBackColor = true;
            this.btnTestPingSubnet.Click += new System.EventHandler(this.btnTestPingSubnet_Click);
            // 
            // txtMask
            // 
            this.txtMask.Location = new System.Drawing.Point(200, 44);
            this.txtMask.Name = "txtMask";
            this.txtMask.Size = new System.Drawing.Size(104, 20);
            this.txtMask.TabIndex = 12;
            this.txtMask.Text = "24";
            // 
            // btnNetAddr
            // 
            this.btnNetAddr.Location = new System.Drawing.Point(310, 42);
            this.btnNetAddr.Name = "btnNetAddr";
            this.btnNetAddr.Size = new System.Drawing.Size(75, 23);
            this.btnNetAddr.TabIndex = 13;
            this.btnNetAddr.Text = "NetAddr";
            this.btnNetAddr.UseVisualStyleBackColor = true;
            this.btnNetAddr.Click += new System.EventHandler(this.btnNetAddr_Click);
            // 
            // btnWalk
            // 
            this.btnWalk.Location = new System.Drawing.Point(467, 12);
            this.btnWalk.Name = "btnWalk";
            this.btnWalk.Size = new System.Drawing.Size(75, 23);
            this.btnWalk.TabIndex = 14;
            this.btnWalk.Text = "Walk";
            this.btnWalk.UseVisualStyleBackColor = true;
            this.btnWalk.Click += new System.EventHandler(this.btnWalk_Click);
            // 
            // txtIP
            // 
            this.txtIP.FormattingEnabled = true;
            this.txtIP.Items.AddRange(new object[] {
            "127.0.0.1"});
            this.txtIP.Location = new System.Drawing.Point(93, 44);
            this.txtIP.Name = "txtIP";
            this.txtIP.Size = new System.Drawing.Size(101, 21);
            this.txtIP.TabIndex = 15;
            this.txtIP.Text = "127.0.0.1";
            // 
            // btnParseMIB
            // 
            this.btnParseMIB.Location = new System.Drawing.Point(629, 342);
            this.btnParseMIB.Name = "btnParseMIB";
            this.btnParseMIB.Size = new System.Drawing.Size(75, 23);
            this.btnParseMIB.TabIndex = 16;
            this.btnParseMIB.Text = "Parse MIB";
            this.btnParseMIB.UseVisualStyleBackColor = true;
            this.btnParseMIB.Click += new System.EventHandler(this.btnParseMIB_Click);
            // 
            // btnDiscovery2
            // 
            this.btnDiscovery2.Location = new System.Drawing.Point(336, 12);
            this.btnDiscovery2.Name = "btnDiscovery2";
            this.btnDiscovery2.Size = new System.Drawing.Size(75, 23);
            this.btnDiscovery2.TabIndex = 18;
            this.btnDiscovery2.Text = "Discovery2";
            this.btnDiscovery2.UseVisualStyleBackColor = true;
            this.btnDiscovery2.Click += new System.EventHandler(this.btnDiscovery2_Click);
            // 
            // btnLANLANIACollect
            // 
            this.btnLANLANIACollect.Location = new System.Drawing.Point(820, 3);
            this.btnLANLANIACollect.Name = "btnLANLANIACollect";
            this.btnLANLANIACollect.Size = new System.Drawing.Size(93, 32);
            this.btnLANLANIACollect.TabIndex = 19;
            this.btnLANLANIACollect.Text = "LANLANIA: Collect!";
            this.btnLANLANIACollect.UseVisualStyleBackColor = true;
            this.btnLANLANIACollect.Click += new System.EventHandler(this.btnLANLANIACollect_Click);
            // 
            // btnMIBLoader
            // 
            this.btnMIBLoader.Location = new System.Drawing.Point(629, 203);
            this.btnMIBLoader.Name = "btnMIBLoader";
            this.btnMIBLoader.Size = new System.Drawing.Size(75, 23);
            this.btnMIBLoader.TabIndex = 20;
            this.btnMIBLoader.Text = "MIB Loader";
            this.btnMIBLoader.UseVisualStyleBackColor = true;
            this.btnMIBLoader.Click += new System.EventHandler(this.btnMIBLoader_Click);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(961, 12);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 23);
            this.btnTest.TabIndex = 21;
            this.btnTest.Text = "Test";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnLANLANIAViewer
            // 
            this.btnLANLANIAViewer.Location = new System.Drawing.Point(721, 3);
            this.btnLANLANIAViewer.Name = "btnLANLANIAViewer";
            this.btnLANLANIAViewer.Size = new System.Drawing.Size(93, 32);
            this.btnLANLANIAViewer.TabIndex = 22;
            this.btnLANLANIAViewer.Text = "LANLANIA: Viewer!";
            this.btnLANLANIAViewer.UseVisualStyleBackColor = true;
            this.btnLANLANIAViewer.Click += new System.EventHandler(this.btnLANLANIAViewer_Click);
            // 
            // btnLANLANIAMainFrm
            // 
            this.btnLANLANIAMainFrm.Location = new System.Drawing.Point(622, 3);
            this.btnLANLANIAMainFrm.Name = "btnLANLANIAMainFrm";
            this.btnLANLANIAMainFrm.Size = new System.Drawing.Size(93, 32);
            this.btnLANLANIAMainFrm.TabIndex = 23;
            this.btnLANLANIAMainFrm.Text = "LANLANIA: MainFrm!";
            this.btnLANLANIAMainFrm.UseVisualStyleBackColor = true;
            this.btnLANLANIAMainFrm.Click += new System.EventHandler(this.btnLANLANIAMainFrm_Click);
            // 
            // btnBrowseMultiMibFile
            // 
            this.btnBrowseMultiMibFile.Location = new System.Drawing.Point(678, 174);
            this.btnBrowseMultiMibFile.Name = "btnBrowseMultiMibFile";
            this.btnBrowseMultiMibFile.Size = new System.Drawing.Size(26, 23);
            this.btnBrowseMultiMibFile.TabIndex = 25;
            this.btnBrowseMultiMibFile.Text = "...";
            this.btnBrowseMultiMibFile.UseVisualStyleBackColor = true;
            this.btnBrowseMultiMibFile.Click += new System.EventHandler(this.btnBrowseMultiMibFile_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(629, 116);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 26;
            this.btnClear.Text = "Clear ->";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnTestCacheToSession
            // 
            this.btnTestCacheToSession.Location = new System.Drawing.Point(629, 371);
            this.btnTestCacheToSession.Name = "btnTestCacheToSession";
            this.btnTestCacheToSession.Size = new System.Drawing.Size(75, 23);
            this.btnTestCacheToSession.TabIndex = 27;
            this.btnTestCacheToSession.Text = "Cache->Session";
            this.btnTestCacheToSession.UseVisualStyleBackColor = true;
            this.btnTestCacheToSession.Click += new System.EventHandler(this.btnTestCacheToSession_Click);
            // 
            // btnClearLeft
            // 
            this.btnClearLeft.Location = new System.Drawing.Point(629, 87);
            this.btnClearLeft.Name = "btnClearLeft";
            this.btnClearLeft.Size = new System.Drawing.Size(75, 23);
            this.btnClearLeft.TabIndex = 28;
            this.btnClearLeft.Text = "<- Clear";
            this.btnClearLeft.UseVisualStyleBackColor = true;
            this.btnClearLeft.Click += new System.EventHandler(this.btnClearLeft_Click);
            // 
            // btnMIBLoaderErrors
            // 
            this.btnMIBLoaderErrors.Location = new System.Drawing.Point(629, 232);
            this.btnMIBLoaderErrors.Name = "btnMIBLoaderErrors";
            this.btnMIBLoaderErrors.Size = new System.Drawing.Size(75, 23);
            this.btnMIBLoaderErrors.TabIndex = 29;
            this.btnMIBLoaderErrors.Text = "Loader errs";
            this.btnMIBLoaderErrors.UseVisualStyleBackColor = true;
            this.btnMIBLoaderErrors.Click += new System.EventHandler(this.btnMIBLoaderErrors_Click);
            // 
            // btnClearCaches
            // 
            this.btnClearCaches.Location = new System.Drawing.Point(629, 145);
            this.btnClearCaches.Name = "btnClearCaches";
            this.btnClearCaches.Size = new System.Drawing.Size(75, 23);
            this.btnClearCaches.TabIndex = 30;
            this.btnClearCaches.Text = "Clear cache";
            this.btnClearCaches.UseVisualStyleBackColor = true;
            this.btnClearCaches.Click += new System.EventHandler(this.btnClearCaches_Click);
            // 
            // btnSharpSnmpLibParseChecker
            // 
            this.btnSharpSnmpLibParseChecker.Location = new System.Drawing.Point(629, 261);
            this.btnSharpSnmpLibParseChecker.Name = "btnSharpSnmpLibParseChecker";
            this.btnSharpSnmpLibParseChecker.Size = new System.Drawing.Size(75, 23);
            this.btnSharpSnmpLibParseChecker.TabIndex = 31;
            this.btnSharpSnmpLibParseChecker.Text = "::= checker";
            this.btnSharpSnmpLibParseChecker.UseVisualStyleBackColor = true;
            this.btnSharpSnmpLibParseChecker.Click += new System.EventHandler(this.btnSharpSnmpLibParseChecker_Click);
            // 
            // btnAddDefaultFiles
            // 
            this.btnAddDefaultFiles.Location = new System.Drawing.Point(629, 174);
            this.btnAddDefaultFiles.Name = "btnAddDefaultFiles";
            this.btnAddDefaultFiles.Size = new System.Drawing.Size(43, 23);
            this.btnAddDefaultFiles.TabIndex = 32;
            this.btnAddDefaultFiles.Text = "AddDef";
            this.btnAddDefaultFiles.UseVisualStyleBackColor = true;
            this.btnAddDefaultFiles.Click += new System.EventHandler(this.btnAddDefaultFiles_Click);
            // 
            // btnFindGeneral
            // 
            this.btnFindGeneral.Enabled = false;
            this.btnFindGeneral.Location = new System.Drawing.Point(629, 428);
            this.btnFindGeneral.Name = "btnFindGeneral";
            this.btnFindGeneral.Size = new System.Drawing.Size(75, 23);
            this.btnFindGeneral.TabIndex = 33;
            this.btnFindGeneral.Text = "General";
            this.btnFindGeneral.UseVisualStyleBackColor = true;
            this.btnFindGeneral.Click += new System.EventHandler(this.btnFindGeneral_Click);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(1053, 51);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(26, 13);
            this.label16.TabIndex = 100;
            this.label16.Text = "min.";
            // 
            // textBox2
            // 
            this.textBox2.Enabled = false;
            this.textBox2.Location = new System.Drawing.Point(1012, 48);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(35, 20);
            this.textBox2.TabIndex = 99;
            this.textBox2.Text = "90";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(786, 51);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(220, 13);
            this.label15.TabIndex = 98;
            this.label15.Text = "?Limit the time of the program data collection:";
            // 
            // frmTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1251, 691);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.btnFindGeneral);
            this.Controls.Add(this.btnAddDefaultFiles);
            this.Controls.Add(this.btnSharpSnmpLibParseChecker);
            this.Controls.Add(this.btnClearCaches);
            this.Controls.Add(this.btnMIBLoaderErrors);
            this.Controls.Add(this.btnClearLeft);
            this.Controls.Add(this.btnTestCacheToSession);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnBrowseMultiMibFile);
            this.Controls.Add(this.btnLANLANIAMainFrm);
            this.Controls.Add(this.btnLANLANIAViewer);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.btnMIBLoader);
            this.Controls.Add(this.btnLANLANIACollect);
            this.Controls.Add(this.btnDiscovery2);
            this.Controls.Add(this.btnParseMIB);
            this.Controls.Add(this.txtIP);
            this.Controls.Add(this.btnWalk);
            this.Controls.Add(this.btnNetAddr);
            this.Controls.Add(this.txtMask);
            this.Controls.Add(this.btnTestPingSubnet);
            this.Controls.Add(this.btnTopologyOb);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.listBox2);
            this.Controls.Add(this.btnTopology);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.btnDiscovery);
            this.Controls.Add(this.btnBulk);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnRead);
            this.Name = "frmTest";
            this.Text = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region Globals

        /// <summary>
        /// This is left null here, and Dispose checks for null before using it, so a form with no
        /// designer components disposes without error.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Folder of the last MIB file pick; empty until the first pick.
        /// </summary>
        private string saveInitDir = "";

        #endregion

        /// <summary>
        /// The constructor only runs the designer setup. No query, load or file read happens until
        /// a button is clicked.
        /// </summary>
        internal frmTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Read, Next, Bulk, Discovery and Discovery2 handlers each forward to an internal
        /// method. Those methods can therefore run without a click, and each reads txtIP at the
        /// time it is called.
        /// </summary>
        private void btnRead_Click(object sender, EventArgs e)
        {
            Read();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            ReadNext();
        }

        private void btnBulk_Click(object sender, EventArgs e)
        {
            ReadBulk();
        }

        private void btnDiscovery_Click(object sender, EventArgs e)
        {
            Discovery();
        }

        private void btnDiscovery2_Click(object sender, EventArgs e)
        {
            Discovery2();
        }

        /// <summary>
        /// Loads two MIB files, collects a subtree over SNMP v2 and lists each device with its
        /// numbered parameters.
        /// </summary>
        internal void Discovery2()
        {
            // The agent address is whatever text txtIP holds when the method runs. The combo box
            // starts with the loopback address.
            NetworkAgentOption nAO = new NetworkAgentOption(txtIP.Text, SNMPVersion.V2);

            // GetSubtree asks for every object under this OID, so the size of the report depends
            // on how much the agent exposes below it.
            string oid = ".1.0";
            nAO.OIDs.Add(new NetworkAgentOption.OID(oid, OIDAction.GetSubtree));

            nAO.securityV3.userName = "us";
            nAO.securityV3.authAlgorithm = V3AuthAlgorithm.MD5;
            nAO.securityV3.authPassword = "12345678";
            nAO.securityV3.privAlgorithm = V3PrivacyAlgorithm.DES;
            nAO.securityV3.privPassword = "12345678";

            // The two file paths are built by plain string concatenation, so mibdir must end with
            // a separator or the names run together.
            string mibdir = "C:\\Program Files\\ireasoning\\mibbrowser\\mibs\\";
            List<string> files = new List<string>();
            files.Add(mibdir + "RFC1213-MIB.mib");
            files.Add(mibdir + "RFC1156-MIB");

            MibLoader ml = new MibLoader(files);
            // The OID set is assigned to a static field before the collector is built, so it
            // applies to every NetworkDataCollector, not only this one.
            NetworkDataCollector.oidsCollect = ml.loadedOids_session;

            NetworkDataCollector collector = new NetworkDataCollector(nAO);
            // The device list is read only after CollectDevices returns, and the window does not
            // repaint while it runs.
            collector.CollectDevices();

            // Sorting is turned off because a sorted list would scatter each device's parameter
            // lines away from the header line above them.
            listBox1.Items.Clear();
            listBox1.Sorted = false;

            // Devices and their parameters appear in the enumeration order of their dictionaries,
            // not in address or OID order.
            foreach (NetworkDevice d in collector.devices.Values)
            {
                listBox1.Items.Add(d.ToString());
                int count = 0;

                foreach (NetworkDeviceParameter p in d.parameters.Values)
                {
                    count++;
                    // The counter restarts for each device and is padded to four characters, so 7
                    // shows as "   7" and the columns line up up to 9999.
                    listBox1.Items.Add(count.ToString().PadLeft(4) + " " + p.TestString());
                }

                listBox1.Items.Add("--------------------------------------");
            }
        }

        internal void Discovery()
        {

        }

        /// <summary>
        /// Builds one V2 option with two Get bindings, runs it through SnmpQuery and prints each
        /// returned parameter twice, once through ToString and once through TestString, so the two
        /// formats can be compared.
        /// </summary>
        internal void Read()
        {
            List<NetworkAgentOption> opts = new List<NetworkAgentOption>();

            NetworkAgentOption op = new NetworkAgentOption(txtIP.Text, SNMPVersion.V2);

            op.OIDs.Add(new NetworkAgentOption.OID(".1.3.6.1.2.1.1.1.0", OIDAction.Get));
            op.OIDs.Add(new NetworkAgentOption.OID(".1.3.6.1.2.1.1.5.0", OIDAction.Get));
            opts.Add(op);

            SnmpQuery snmpRequest = new SnmpQuery(op);
            // ExecQuery returns the parameters keyed by string. Only the values are shown, in the
            // dictionary's enumeration order.
            Dictionary<string, NetworkDeviceParameter> dParams = snmpRequest.ExecQuery();

            // Sorted is switched off before the list is filled, so each parameter's two lines stay
            // next to each other.
            listBox1.Sorted = false;
            listBox1.Items.Clear();
            foreach (var param in dParams.Values)
            {
                listBox1.Items.Add("param.ToString()=" + param.ToString());
                listBox1.Items.Add("param.TestString()=" + param.TestString());
            }
        }

        /// <summary>
        /// Sends one GetNext binding starting at .1.0 with a read community of its own and lists
        /// the TestString of each parameter that comes back.
        /// </summary>
        internal void ReadNext()
        {
            NetworkAgentOption nAO = new NetworkAgentOption(txtIP.Text, SNMPVersion.V2);
            nAO.communityRead = "public2";
            // GetNext asks for the object that follows the given OID rather than the OID itself.
            nAO.OIDs.Add(new NetworkAgentOption.OID(".1.0", OIDAction.GetNext));
            SnmpQuery snmpRequest = new SnmpQuery(nAO);
            Dictionary<string, NetworkDeviceParameter> dParams = snmpRequest.ExecQuery();

            listBox1.Sorted = false;
            listBox1.Items.Clear();
            foreach (var param in dParams.Values)
            {
                listBox1.Items.Add("param.TestString()=" + param.TestString());
            }
        }

        /// <summary>
        /// Runs a Walk from .1.0 over SNMP V3 through SnmpQuery and lists the TestString of each
        /// parameter returned.
        /// </summary>
        internal void ReadBulk()
        {
            NetworkAgentOption nAO = new NetworkAgentOption(txtIP.Text, SNMPVersion.V3);
            nAO.communityRead = "public2";
            string oid = ".1.0";
            nAO.OIDs.Add(new NetworkAgentOption.OID(oid, OIDAction.Walk));

            // SNMPv3 messages carry a user name with authentication and privacy settings instead
            // of a community string, so these values decide whether the agent answers this
            // request.
            nAO.securityV3.userName = "us";
            nAO.securityV3.authAlgorithm = V3AuthAlgorithm.MD5;
            nAO.securityV3.authPassword = "12345678";
            nAO.securityV3.privAlgorithm = V3PrivacyAlgorithm.DES;
            nAO.securityV3.privPassword = "12345678";

            SnmpQuery snmpRequest = new SnmpQuery(nAO);
            // The whole walk completes inside ExecQuery before anything is added to the list.
            Dictionary<string, NetworkDeviceParameter> dParams = snmpRequest.ExecQuery();

            listBox1.Sorted = false;
            listBox1.Items.Clear();
            foreach (var param in dParams.Values)
            {
                listBox1.Items.Add("param.TestString()=" + param.TestString());
            }
        }

        /// <summary>
        /// The nested class reaches into the form's private controls, so its static helper needs a
        /// frmTest instance passed in and cannot run on its own.
        /// </summary>
        internal class Test
        {
            /// <summary>
            /// Sends one GetBulk request and lists the value of each returned variable in the
            /// form's listBox1.
            /// </summary>
            internal static void ReadBulk(frmTest frm)
            {
                // The OID is added with no action. This helper reads only the OID text and builds
                // and sends the bulk message itself instead of going through SnmpQuery.
                NetworkAgentOption opts = new NetworkAgentOption(frm.txtIP.Text, SNMPVersion.V2);
                opts.OIDs.Add(new NetworkAgentOption.OID(".1.0"));

                List<Variable> variables = new List<Variable>();
                // A GetBulk binding carries only a name, so the variable is built from the OID
                // with no value.
                Variable v1 = new Variable(new ObjectIdentifier(opts.OIDs[0].oid));

                variables.Add(v1);

                // IPAddress.Parse accepts only an address literal, so a host name or malformed
                // text in txtIP throws FormatException before anything is sent.
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(opts.ip), opts.port);
                // Only the v1 and v2c path is coded; for V3 this method sends nothing and leaves
                // the list as it is.
                if (opts.version != SNMPVersion.V3)
                {
                    int max_rep = 10;
                    VersionCode v = SnmpQuery.ConvertLanlaniaSnmpVersionToSharpLib(opts.version);
                    // SharpSnmpLib takes non-repeaters then max-repetitions as the fourth and
                    // fifth arguments: no non-repeaters, so the one binding is repeated max_rep
                    // times.
                    var request = new GetBulkRequestMessage(0, v, new OctetString(opts.communityRead), 0, max_rep, variables);
                    // GetResponse waits on the calling thread, which is the UI thread here, until
                    // the reply arrives or opts.timeout passes.
                    var response = request.GetResponse(opts.timeout, ep);
                    // Any non-zero error status in the response ends the method with an exception
                    // before the list is touched.
                    if (response.Pdu.ErrorStatus.ToInt32() != 0)
                    {
                        throw ErrorException.Create("error in response", ep.Address, response);
                    }

                    // The list is cleared only after a response with a zero error status, so a
                    // failed request leaves the earlier output in place.
                    frm.listBox1.Items.Clear();
                    foreach (var variable in response.Pdu.Variables)
                    {
                        // Only each variable's data is shown, not its OID, so rows cannot be
                        // matched to object names from this output.
                        frm.listBox1.Items.Add(variable.Data.ToString());
                    }
                }
            }

        }

        /// <summary>
        /// Both Log overloads append to listBox1 and send the same text to Trace, so the output
        /// also reaches any configured trace listener.
        /// </summary>
        internal void Log(string s, object arg0)
        {
            // String.Format is given a single argument, so s may use only {0}; any other
            // placeholder or a stray brace throws FormatException.
            s = String.Format(s, arg0);
            listBox1.Items.Add(s);
            System.Diagnostics.Trace.TraceInformation(s);
            // Update repaints at once because the handlers run long on the UI thread, and queued
            // paints would not show until they end.
            listBox1.Update();
        }

        /// <summary>
        /// Unlike the formatting overload, this one uses the text as given, so braces in it are
        /// safe.
        /// </summary>
        internal void Log(string s)
        {
            listBox1.Items.Add(s);
            System.Diagnostics.Trace.TraceInformation(s);
            listBox1.Update();
        }

        private void btnTopology_Click(object sender, EventArgs e)
        {
        }

        private void btnTopologyOb_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fills listBox2 with the distinct key names of the table, index suffixes removed.
        /// </summary>
        private void FillLboByKeys(Hashtable tparams)
        {
            // Clearing listBox2 first removes any MIB file list already there, so the loader
            // buttons read these key names instead afterwards.
            listBox2.Items.Clear();

            // Hashtable keys come out in no defined order and listBox2 is not sorted, so the names
            // appear in hash order.
            foreach (object k in tparams.Keys)
            {
                string sk = k.ToString();
                // An indexed key such as "ifDescr[3]" is cut back to "ifDescr", and the Contains
                // check keeps one entry per base name.
                if (sk.IndexOf('[') > -1) sk = sk.Substring(0, sk.IndexOf('['));
                if (!listBox2.Items.Contains(sk)) listBox2.Items.Add(sk);
            }
        }

        private void listBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (listBox2.Items.Count == 0) return;
            }
            catch (Exception)
            {
            }

        }

        private void btnTestPingSubnet_Click(object sender, EventArgs e)
        {
            NetAddr addr;
            // Text with a dot is taken as a dotted mask and anything else as a prefix length. The
            // default "24" takes the int.Parse path, which throws FormatException on text that is
            // not a number.
            if (txtMask.Text.IndexOf('.') > -1)
                addr = new NetAddr(txtIP.Text, txtMask.Text);
            else
                addr = new NetAddr(txtIP.Text, int.Parse(txtMask.Text));

            // AsyncPing runs on a second thread, but Join waits right away, so the handler and the
            // window stay blocked until the whole range has been pinged.
            Pinger ping = new Pinger();
            System.Threading.Thread t = new System.Threading.Thread(ping.AsyncPing);
            t.Start(new IPRange(addr.ToCidr()));
            t.Join();
            listBox1.Items.Clear();
            listBox1.Sorted = false;
            listBox1.Update();
            // The NetAddr report clears listBox1 again, so the count and addresses below follow
            // that report.
            btnNetAddr_Click(null, null);
            // aliveIPs is read only after Join has returned, so every result the ping thread
            // recorded is visible here.
            int count = ping.aliveIPs.Count;
            listBox1.Items.Add("IPCount=" + count);
            listBox1.Update();
            // Only the keys are printed, one line per responding address, in the collection's
            // enumeration order.
            foreach (string ip in ping.aliveIPs.Keys)
            {
                listBox1.Items.Add(ip);
                listBox1.Update();
            }
        }

        /// <summary>
        /// Prints the subnet, broadcast and range values for the address and mask typed in, then
        /// sample addresses from the range.
        /// </summary>
        private void btnNetAddr_Click(object sender, EventArgs e)
        {
            NetAddr addr;
            if (txtMask.Text.IndexOf('.') > -1)
                addr = new NetAddr(txtIP.Text, txtMask.Text);
            else
                addr = new NetAddr(txtIP.Text, int.Parse(txtMask.Text));
            // The NetAddr is built before the list is cleared, so a mask that fails to parse
            // throws and leaves the previous output on screen.
            listBox1.Items.Clear();
            listBox1.Sorted = false;
            listBox1.Update();
            listBox1.Items.Add("************************");
            listBox1.Items.Add("start IP=" + addr.ToString());
            listBox1.Items.Add("subnet IP=" + addr.GetSubnetIP());
            listBox1.Items.Add("------------------------");
            listBox1.Items.Add("GetSubnetIP=" + addr.GetSubnetIP());
            listBox1.Items.Add("GetBroadcastIP=" + addr.GetBroadcastIP());
            listBox1.Items.Add("------------------------");
            listBox1.Items.Add("rangeIPCountMax=" + addr.rangeIPCount);
            listBox1.Items.Add("rangeIPFirst=" + addr.rangeIPFirst);
            listBox1.Items.Add("rangeIPLast=" + addr.rangeIPLast);
            listBox1.Items.Add("");
            listBox1.Update();
            // For a rangeIPCount of 254 the test matches positions 0, 2, 112, 252 and 253.
            // Position 1023 is printed only when the range holds more than 1023 addresses.
            for (int i = 0; i < addr.rangeIPCount; i++)
            {
                // Every position in the range is computed even when it is not printed, so an
                // exception at any index ends the report at that point.
                string ip = addr.GetIPFromSubnetRange(i);
                // Only sample positions are printed: the first, the third, two fixed middle ones,
                // and the last two. i never reaches rangeIPCount inside the loop, so the last test
                // never matches.
                if (i == 0 || i == 2 || i == 112 || i == 1023 || i == (addr.rangeIPCount - 2) || i == (addr.rangeIPCount - 1) || i == addr.rangeIPCount)
                {
                    listBox1.Items.Add("i=" + i);
                    listBox1.Items.Add("GetIPFromSubnetRange=" + ip);
                }
            }
            listBox1.Items.Add("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            // A new NetAddr is built from the same input so its range values can be set beside
            // those read before the range was walked.
            if (txtMask.Text.IndexOf('.') > -1)
                addr = new NetAddr(txtIP.Text, txtMask.Text);
            else
                addr = new NetAddr(txtIP.Text, int.Parse(txtMask.Text));
            listBox1.Items.Add("rangeIPCount=" + addr.rangeIPCount);
            listBox1.Items.Add("rangeIPFirst=" + addr.rangeIPFirst);
            listBox1.Items.Add("rangeIPLast=" + addr.rangeIPLast);
            listBox1.Update();
        }

        private void btnWalk_Click(object sender, EventArgs e)
        {
        }

        private void btnTestCacheToSession_Click(object sender, EventArgs e)
        {
            // The capacity of 1 is only a starting size; the list grows to hold every item in
            // listBox2.
            List<string> files = new List<string>(1);
            // foreach casts each item to string, so listBox2 must hold only strings. The same
            // holds for every loader button that reads this list.
            foreach (string f in listBox2.Items)
            {
                files.Add(f);
            }
            // The list is not cleared first, so each click adds another block of counts under the
            // earlier ones.
            MibLoader ml = new MibLoader(files);

            // Each label is padded to 25 characters and all of them are shorter than that, so the
            // counts start in the same column.
            listBox1.Items.Add("loadedOids_session=".PadRight(25) + ml.loadedOids_session.Count);
            listBox1.Items.Add("mibmnem_oid_session=".PadRight(25) + ml.name_oid_session.Count);
            listBox1.Items.Add("modname_module_session=".PadRight(25) + ml.modname_module_session.Count);
            listBox1.Items.Add("oid_mibmnem_session=".PadRight(25) + ml.oid_name_session.Count);
            listBox1.Items.Add("lstErrors=".PadRight(25) + ml.lstErrors.Count);
            listBox1.Items.Add("-------------------------------------------------------");
        }

        /// <summary>
        /// The trace lines before and after the load mark where this check's output starts and ends
        /// in the trace log.
        /// </summary>
        private void btnMIBLoaderErrors_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.TraceInformation(Environment.NewLine + "=========================ERR Loader testing:====================" + Environment.NewLine);
            List<string> files = new List<string>(1);
            foreach (string f in listBox2.Items)
            {
                files.Add(f);
            }
            MibLoader ml = new MibLoader(files);

            listBox1.Items.Clear();
            // The 500-character line widens the list, so the horizontal scrollbar covers long
            // error lines.
            listBox1.Items.Add(new string('-', 500));
            // Load errors are printed first, between the 500-character line and a dashed
            // separator.
            foreach (string s in ml.GetErrorList())
            {
                listBox1.Items.Add("ERROR: " + s);
            }
            listBox1.Items.Add("-------------------------------------------------------");

            // Each loaded module is listed by name with the modules it depends on, indented eight
            // spaces underneath.
            foreach (KeyValuePair<string, Lextm.SharpSnmpLib.IModule> e1 in ml.modname_module_session)
            {
                listBox1.Items.Add(e1.Key + ". Dependents:");
                foreach (var str in e1.Value.Dependents)
                {
                    listBox1.Items.Add("        " + str);
                }
            }
            System.Diagnostics.Trace.TraceInformation(Environment.NewLine + "=========================ERR Loader tested!====================" + Environment.NewLine);
        }

        private void btnClearCaches_Click(object sender, EventArgs e)
        {
            // The loader is built only for what its constructor does with the flag set; the
            // instance itself is not kept.
            MibLoader ml = new MibLoader(new List<string>(), true);
        }

        /// <summary>
        /// Runs the same load and report as the errors button, then also prints the OID-to-name map
        /// and the name-to-OID map.
        /// </summary>
        private void btnMIBLoader_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.TraceInformation(Environment.NewLine + "=========================MIB Loader testing:====================" + Environment.NewLine);
            List<string> files = new List<string>(1);
            foreach (string f in listBox2.Items)
            {
                files.Add(f);
            }
            MibLoader ml = new MibLoader(files);

            listBox1.Items.Clear();
            listBox1.Items.Add(new string('-', 500));
            foreach (string s in ml.GetErrorList())
            {
                listBox1.Items.Add("ERROR: " + s);
            }
            listBox1.Items.Add("-------------------------------------------------------");

            foreach (KeyValuePair<string, Lextm.SharpSnmpLib.IModule> e1 in ml.modname_module_session)
            {
                listBox1.Items.Add(e1.Key + ". Dependents:");
                foreach (var str in e1.Value.Dependents)
                {
                    listBox1.Items.Add("        " + str);
                }
            }

            listBox1.Items.Add("-------------------------------------------------------");

            // Keys are padded to 25 characters before the colon. A longer key pushes its colon and
            // value further to the right.
            foreach (KeyValuePair<string, string> e2 in ml.oid_name_session)
            {
                listBox1.Items.Add(e2.Key.PadRight(25) + ":" + e2.Value);
            }
            listBox1.Items.Add("-------------------------------------------------------");

            foreach (KeyValuePair<string, string> e2 in ml.name_oid_session)
            {
                listBox1.Items.Add(e2.Key.PadRight(25) + ":" + e2.Value);
            }
            System.Diagnostics.Trace.TraceInformation(Environment.NewLine + "=========================MIB Loader tested!====================" + Environment.NewLine);
        }

        /// <summary>
        /// Matches each general MIB file to a file in the large set by module name, copies matches
        /// that agree in module count, and reports the rest.
        /// </summary>
        private void btnFindGeneral_Click(object sender, EventArgs e)
        {
            // The designer creates this button disabled, so a click cannot reach this handler
            // until Enabled is set to true.
            System.Diagnostics.Trace.TraceInformation(Environment.NewLine + "=========================GENERAL MIBs creating:====================" + Environment.NewLine);
            // The relative folder resolves against the process's current directory, not the
            // program's own folder.
            string[] sDirs = Directory.GetFiles(@".\MIBs\GENERAL");
            List<string> files = new List<string>(sDirs);
            MibLoader ml = new MibLoader(files, true);
            // A copy is taken so this snapshot of the general set stays as it is, whatever the
            // second load does to the static cache it shares.
            Dictionary<string, List<string>> path_mnamesGeneral = new Dictionary<string, List<string>>(MibLoader.path_modname_cache);

            // AllDirectories takes files from every subfolder too, so one module may be found in
            // several files.
            sDirs = Directory.GetFiles(@"D:\ELLAVAN\PROJECTS\LANLANIA\CurrentVersion\SetupsWix9\MIBs\!OK", "*.*", SearchOption.AllDirectories);
            string copyToDir = @"D:\ELLAVAN\PROJECTS\LANLANIA\CurrentVersion\SetupsWix9\MIBs\Dest";
            // CreateDirectory does nothing when the folder already exists, so the handler can run
            // again over the same target.
            Directory.CreateDirectory(copyToDir);
            List<string> files2 = new List<string>(sDirs);
            MibLoader ml2 = new MibLoader(files2, true);
            // These are the static caches as they stand after the second load, so they reflect
            // that load and not the general set.
            Dictionary<string, List<string>> path_mnames = MibLoader.path_modname_cache;
            Dictionary<string, Lextm.SharpSnmpLib.IModule> modname_module_cache = MibLoader.modname_module_cache;

            listBox1.Items.Clear();

            // Report codes: W means the file declares no module, M means its first module is not
            // in the module cache, Q means a file holding that module declares a different number
            // of modules, and F means no file in the second set declares it.
            foreach (KeyValuePair<string, List<string>> pathGeneral in path_mnamesGeneral)
            {
                if (pathGeneral.Value.Count == 0) listBox1.Items.Add("W::" + pathGeneral.Key + ": does not contain module.");
                else
                {
                    // A file is matched only by the first module name it declares; any further
                    // modules in the same file are compared only by count.
                    if (!modname_module_cache.ContainsKey(pathGeneral.Value[0])) listBox1.Items.Add("M::" + pathGeneral.Key + ": module not found: " + pathGeneral.Value[0]);
                    else
                    {
                        bool isFinded = false;
                        // The search does not stop at the first hit, so every file holding the
                        // module is compared and may be copied or reported.
                        foreach (KeyValuePair<string, List<string>> path_mname in path_mnames)
                        {
                            if (path_mname.Value.Contains(pathGeneral.Value[0]))
                            {
                                isFinded = true;
                                // For example, a general file with 2 modules matched against a
                                // source file with 3 adds "Q::" followed by the general path,
                                // "-2!=3-" and the source path.
                                if (pathGeneral.Value.Count != path_mname.Value.Count) listBox1.Items.Add("Q::" + pathGeneral.Key + "-" + pathGeneral.Value.Count + "!=" + path_mname.Value.Count + "-" + path_mname.Key);
                                else
                                {
                                    // An existing target is never overwritten. File.Copy without
                                    // the overwrite flag would throw if the name were already
                                    // taken, and the copy keeps the general file's name, not the
                                    // source name.
                                    if (!File.Exists(copyToDir + "\\" + Path.GetFileName(pathGeneral.Key)))
                                    {
                                        File.Copy(path_mname.Key, copyToDir + "\\" + Path.GetFileName(pathGeneral.Key));
                                        System.Diagnostics.Trace.TraceInformation(path_mname.Key + " --> " + Path.GetFileName(pathGeneral.Key));
                                    }
                                    else System.Diagnostics.Trace.TraceInformation(path_mname.Key + " xx> " + Path.GetFileName(pathGeneral.Key));
                                }
                            }
                        }

                        if (!isFinded)
                        {
                            listBox1.Items.Add("F::" + pathGeneral.Key + ": file not found: " + pathGeneral.Value[0]);
                        }
                    }
                }

            }

            System.Diagnostics.Trace.TraceInformation(Environment.NewLine + "=========================GENERAL MIBs created!====================" + Environment.NewLine);
        }

        /// <summary>
        /// Loads the listed files with the checker on, then compares for each file the entity names
        /// the parser found against the checker's names.
        /// </summary>
        private void btnSharpSnmpLibParseChecker_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.TraceInformation(Environment.NewLine + "=========================MIB Loader checking:====================" + Environment.NewLine);
            List<string> files = new List<string>(1);
            foreach (string f in listBox2.Items)
            {
                files.Add(f);
            }
            // The static flag is raised only around this one load and lowered right after it, so
            // loads started from the other buttons run with it off.
            MibLoader.testChecker = true;
            MibLoader ml = new MibLoader(files, true);
            MibLoader.testChecker = false;

            listBox1.Items.Clear();
            listBox1.Items.Add(new string('-', 500));
            foreach (string s in ml.GetErrorList())
            {
                listBox1.Items.Add("ERROR: " + s);
            }
            listBox1.Items.Add("-------------------------------------------------------");

            // isOk starts true and is cleared only on a count mismatch, so "OK." prints only when
            // every file's counts agree.
            bool isOk = true;
            Dictionary<string, int> entities = new Dictionary<string, int>();
            Dictionary<string, string> checkers = new Dictionary<string, string>();
            foreach (KeyValuePair<string, List<string>> mods in MibLoader.path_modname_cache)
            {
                string file = mods.Key;
                // The set is cleared for each file, so the counts compare one file's names with
                // that same file's checker entries. Using names as keys folds a name declared in
                // two modules of one file into a single entry.
                entities.Clear();
                foreach (string mod in mods.Value)
                {
                    // Module names missing from the module cache are skipped, so those modules add
                    // no names to the file's count.
                    if (!MibLoader.modname_module_cache.ContainsKey(mod)) continue;
                    Lextm.SharpSnmpLib.IModule firstModule = MibLoader.modname_module_cache[mod];

                    foreach (Lextm.SharpSnmpLib.IEntity ient in firstModule.Entities)
                    {
                        entities[ient.Name] = 0;
                    }
                }
                // Indexing the dictionary directly needs every file in path_modname_cache to have
                // an entry here; a missing key throws KeyNotFoundException and ends the whole
                // check.
                checkers = MibLoader.path_oids_checker[file];
                // Only the counts decide whether a file is reported. The name lists that follow
                // are printed in both directions so a mismatch shows which side holds each extra
                // name.
                int iEntity = entities.Count;
                int iChecker = checkers.Count;
                // This local hides object.Equals inside this method; it holds "=", "<" or ">" for
                // the report line.
                string Equals = "";
                if (iEntity == iChecker) Equals = "=";
                else
                {
                    if (iEntity < iChecker) Equals = "<";
                    else if (iEntity > iChecker) Equals = ">";
                }
                if (Equals != "=")
                {
                    System.Diagnostics.Trace.TraceInformation(file);
                    isOk = false;
                    listBox1.Items.Add(file);
                    // A file where the parser found 40 names and the checker holds 42 adds
                    // "#parser: checker: 40<42".
                    listBox1.Items.Add("#parser: checker: " + iEntity + Equals + iChecker);
                    // This lists the checker names that the parser did not produce for this file.
                    foreach (string iparsker in checkers.Keys)
                    {
                        if (!entities.ContainsKey(iparsker))
                        {
                            listBox1.Items.Add("#parser not contains: " + iparsker);
                            System.Diagnostics.Trace.TraceInformation("#parser not contains: " + iparsker);
                        }
                            
                    }
                    // This lists the reverse: parser names that the checker does not hold.
                    foreach (string ichecker in entities.Keys)
                    {
                        if (!checkers.ContainsKey(ichecker))
                        {
                            listBox1.Items.Add("checker not contains: " + ichecker);
                            System.Diagnostics.Trace.TraceInformation("checker not contains: " + ichecker);
                        }
                            
                    }
                }
            }

            if (isOk)
            {
                System.Diagnostics.Trace.TraceInformation("OK.");
                listBox1.Items.Add("OK.");
            }   

            System.Diagnostics.Trace.TraceInformation(Environment.NewLine + "=========================MIB Loader checked:====================" + Environment.NewLine);
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            listBox2.Items.Clear();
        }

        private void btnClearLeft_Click(object sender, EventArgs e)
        {
            listBox1.Items.Clear();
        }

        private void btnBrowseMibFile_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds the files found directly in the relative general folder, without subfolders. Names
        /// already in the list are added again, since AddRange does not check for duplicates.
        /// </summary>
        private void btnAddDefaultFiles_Click(object sender, EventArgs e)
        {
            string[] sDirs = Directory.GetFiles(@".\MIBs\GENERAL");
            listBox2.Items.AddRange(sDirs);
        }

        private void btnBrowseMultiMibFile_Click(object sender, EventArgs e)
        {
            string[] files = MibFileBrowse(true);
            // Nothing filters repeats, so picking a file that is already listed adds it a second
            // time.
            listBox2.Items.AddRange(files);
        }

        /// <summary>
        /// Shows a file dialog for MIB files and remembers the folder of the first file picked.
        /// </summary>
        private string[] MibFileBrowse(bool multiselect)
        {
            // A cancelled dialog returns this empty array, so the caller's AddRange adds nothing.
            string[] files = new string[0];

            OpenFileDialog dlg = new OpenFileDialog();
            // RestoreDirectory puts the process's current directory back after the dialog closes,
            // so relative paths such as the general folder keep resolving as before.
            dlg.RestoreDirectory = true;
            dlg.Multiselect = multiselect;
            // An empty saveInitDir means no file has been picked yet in this window; after that,
            // the folder of the last pick is reused.
            if (saveInitDir.Length == 0)
            {
                dlg.InitialDirectory = @"D:\ELLAVAN\PROJECTS\LANLANIA\CurrentVersion\SetupsWix9\MIBs";
            }
            else
                dlg.InitialDirectory = saveInitDir;
            // The dialog title comes from the project's string resources.
            dlg.Title = Properties.Resources.STR_SEL_LOCATION_MIB;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                files = dlg.FileNames;
                // When the dialog returns OK, at least one file name is present, so files[0] can
                // be read here.
                saveInitDir = Path.GetDirectoryName(files[0]);
            }
            // The dialog is disposed before returning. The file names have already been copied
            // into the array, so they stay usable.
            dlg.Dispose();
            return files;
        }

        /// <summary>
        /// Parses the listed files with SharpSnmpLib and prints dependents, entities and objects
        /// for each module.
        /// </summary>
        private void btnParseMIB_Click(object sender, EventArgs e)
        {
            // Unlike the loader buttons, this one drops list items that do not exist as files
            // instead of passing them on.
            List<string> files = new List<string>(1);
            foreach (string f in this.listBox2.Items)
            {
                // Only items that exist as files are parsed.
                if (File.Exists(f)) files.Add(f);
            }

            // The parser is used directly, apart from MibLoader, so that class's caches and static
            // flags play no part in this report.
            Lextm.SharpSnmpLib.Mib.Parser parser = new Lextm.SharpSnmpLib.Mib.Parser();
            IEnumerable<MibException> Exceptions;
            // Parse errors come back through the out parameter instead of being thrown. This
            // handler prints only the modules.
            IEnumerable<Lextm.SharpSnmpLib.IModule> modules = parser.ParseToModules(files, out Exceptions);

            listBox1.Items.Clear();
            listBox1.Sorted = false;
            listBox1.Update();
            // Each module prints in four blocks: its dependents, its entities, its objects, and
            // then the two-way comparison between entities and objects.
            foreach (Lextm.SharpSnmpLib.IModule module in modules)
            {
                listBox1.Items.Add("-------------" + module.Name + "-------------");

                listBox1.Items.Add("***Dependents:");
                foreach (string s in module.Dependents) listBox1.Items.Add(s);
                listBox1.Items.Add("-------------");
                listBox1.Update();

                listBox1.Items.Add("***Entities:");
                foreach (Lextm.SharpSnmpLib.IEntity ent in module.Entities)
                {
                    listBox1.Items.Add(ent.ModuleName + "::" + ent.Name + "=" + ent.Parent + "." + ent.Value);
                }
                listBox1.Items.Add("-------------");
                listBox1.Update();

                listBox1.Items.Add("***Objects:");
                foreach (Lextm.SharpSnmpLib.Mib.ObjectType obj in module.Objects)
                {
                    string icolumn = "";
                    // Table columns get a "(column)" tag so they can be told apart from other
                    // objects in the dump.
                    if (obj.isColumnOfTable) icolumn = "(column)";
                    listBox1.Items.Add(obj.Syntax + "--" + obj.ModuleName + "::" + obj.Name + icolumn + "=" + obj.Parent + "." + obj.Value);
                }
                listBox1.Items.Add("-------------");

                // This compares both ways. Entities with no matching object, then objects with no
                // matching entity, are added to listBox1, split by a dashed line. A match needs
                // parent, name and value to agree.
                foreach (Lextm.SharpSnmpLib.IEntity ent in module.Entities)
                {
                    bool isFinded = false;
                    // The inner search stops at the first match, so an entity is printed only when
                    // no object agrees with it on parent, name and value together.
                    foreach (Lextm.SharpSnmpLib.Mib.ObjectType obj in module.Objects)
                    {
                        if (ent.Parent == obj.Parent && ent.Name == obj.Name && ent.Value == obj.Value)
                        {
                            isFinded = true;
                            break;
                        }
                    }
                    if (!isFinded) listBox1.Items.Add(ent.ModuleName + "::" + ent.Name + "=" + ent.Parent + "." + ent.Value);
                }
                listBox1.Items.Add("-------------");
                // The loop variable is typed as IEntity, so only the members that objects share
                // with entities are compared and printed.
                foreach (Lextm.SharpSnmpLib.IEntity obj in module.Objects)
                {
                    bool isFinded = false;
                    foreach (Lextm.SharpSnmpLib.IEntity ent in module.Entities)
                    {
                        if (ent.Parent == obj.Parent && ent.Name == obj.Name && ent.Value == obj.Value)
                        {
                            isFinded = true;
                            break;
                        }
                    }
                    if (!isFinded) listBox1.Items.Add(obj.ModuleName + "::" + obj.Name + "=" + obj.Parent + "." + obj.Value);
                }
            }
        }

        private void btnLANLANIACollect_Click(object sender, EventArgs e)
        {
            // Collection runs on the UI thread, so the window does not respond until it returns;
            // the wait cursor shows this.
            Cursor = Cursors.WaitCursor;
            // The notifier gathers data without sending mail, as the trace line says, and
            // CollectData runs to the end before the cursor is reset.
            CNotifier notifier = new CNotifier();
            System.Diagnostics.Trace.TraceInformation("<<<<< Start TEST notifier (without mail).");
            // The snapshot returned is not used here; the call is made for its trace output.
            CRSnapshot cRS = notifier.CollectData();
            System.Diagnostics.Trace.TraceInformation("End TEST notifier. >>>>>");
            Cursor = Cursors.Default;
        }

        private void btnLANLANIAViewer_Click(object sender, EventArgs e)
        {
            // ShowDialog with this as owner keeps the viewer modal over the test window until it
            // closes.
            ReportDlg r = new ReportDlg(Program.ti);
            r.ShowDialog(this);
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // once it returns.
            r.Dispose();
        }

        private void btnLANLANIAMainFrm_Click(object sender, EventArgs e)
        {
            MainDlg m = new MainDlg();
            // As with the viewer, the main window is modal over this one and is disposed once
            // ShowDialog returns.
            m.ShowDialog(this);
            m.Dispose();
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                // Validates the address and mask only. Nothing is printed to the lists and no
                // network traffic is sent.
                NetAddr addr;
                int tmask;
                // This tries the prefix length first, the reverse of the order used elsewhere. Any
                // exception from either constructor is shown in a message box instead of ending
                // the handler.
                if (int.TryParse(txtMask.Text, out tmask))
                    addr = new NetAddr(txtIP.Text, tmask);
                else
                    addr = new NetAddr(txtIP.Text, txtMask.Text);

                // "OK" only confirms that the constructor accepted the input. No address or range
                // values are shown.
                MessageBox.Show("OK");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
