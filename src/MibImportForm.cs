/*
 * A fixed dialog that imports MIB.zip files into the user cache folder and reports their status in
 * a read-only log box. Select (a multi-file picker) and Debug (a folder picker searched
 * recursively) both hand their files to CopyFiles and then reload the task info. Scan reloads
 * omits and task info, clears the MibLoader caches, and writes the loader's messages for every
 * configured MIB folder. Distribute opens the cache folder in an external window. lastFolder
 * carries the last picked location between both pickers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LANLANIA;

public sealed class MibImportForm : Form
{
    private IContainer components = null;

    private Label lbLoad;

    private Button btLoadSelect;

    private Button btExit;

    private TextBox tbLogs;

    private Button btScan;

    private Label lbSelect;

    private Label lbScan;

    private Button btDistribute;

    private Label lbDistribute;

    private Button btDebug;

    private LinkLabel lbDistLink;

    private LinkLabel lbGoogleLink;

    /// <summary>
    /// Read once when the form is built; CopyFiles and CheckMibFolders read
    /// AppLauncher.TaskInfo.lstMibFolders directly instead of this field.
    /// </summary>
    private CTaskInfo taskInfo = AppLauncher.TaskInfo;

    /// <summary>
    /// Empty until a pick succeeds; while empty, both pickers start in AppConfig.UserFolder.
    /// </summary>
    private string lastFolder = string.Empty;

    public MibImportForm(AgentStore agentStore)
    {
        InitializeComponent();
        // Exit is the AcceptButton, so pressing Enter closes the dialog.
        AcceptButton = btExit;
        Icon = AppResources.GetIcon();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The Scan handler is inline here: it reloads omits and task info, then clears MibLoader
    /// static caches, in that order, before CheckMibFolders. It logs timestamps before and after,
    /// joins only non-empty statuses with blank lines, and writes a fixed "No updated" message when
    /// every status is empty.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MibImportForm));
        lbLoad = new Label();
        btLoadSelect = new Button();
        btExit = new Button();
        tbLogs = new TextBox();
        btScan = new Button();
        lbSelect = new Label();
        lbScan = new Label();
        btDistribute = new Button();
        lbDistribute = new Label();
        btDebug = new Button();
        lbDistLink = new LinkLabel();
        lbGoogleLink = new LinkLabel();
        SuspendLayout();
        lbLoad.Location = new System.Drawing.Point(12, 9);
        lbLoad.Name = "linkLabel1";
        lbLoad.Size = new System.Drawing.Size(605, 40);
        lbLoad.TabIndex = 9;
        lbLoad.Text = resources.GetString("lbLoad");
        btLoadSelect.Location = new System.Drawing.Point(15, 56);
        btLoadSelect.Name = "btLoadSelect";
        btLoadSelect.Size = new System.Drawing.Size(91, 23);
        btLoadSelect.TabIndex = 11;
        btLoadSelect.Text = "Select";
        btLoadSelect.UseVisualStyleBackColor = true;
        btLoadSelect.Click += new EventHandler(btLoadSelect_Click);
        btExit.Location = new System.Drawing.Point(542, 323);
        btExit.Name = "btExit";
        btExit.Size = new System.Drawing.Size(75, 23);
        btExit.TabIndex = 0;
        btExit.Text = "Exit";
        btExit.UseVisualStyleBackColor = true;
        btExit.Click += new EventHandler(btExit_Click);
        tbLogs.BackColor = System.Drawing.SystemColors.Control;
        tbLogs.BorderStyle = BorderStyle.FixedSingle;
        tbLogs.Location = new System.Drawing.Point(15, 205);
        tbLogs.Multiline = true;
        tbLogs.Name = "tbLogs";
        tbLogs.ReadOnly = true;
        tbLogs.ScrollBars = ScrollBars.Vertical;
        tbLogs.Size = new System.Drawing.Size(602, 112);
        tbLogs.TabIndex = 40;
        btScan.Location = new System.Drawing.Point(15, 176);
        btScan.Name = "btScan";
        btScan.Size = new System.Drawing.Size(91, 23);
        btScan.TabIndex = 29;
        btScan.Text = "Scan";
        btScan.UseVisualStyleBackColor = true;
        btScan.Click += delegate (object sender, EventArgs e)
        {
            Trace.TraceInformation("btScan_Click() !");
            Cursor = Cursors.WaitCursor;
            FolderScanner.LoadOmits();
            taskInfo.Reload();
            tbLogs.Text = DateTime.Now.ToString() + AppConfig.LineEnding;
            tbLogs.Update();
            MibLoader.ClearStaticCaches();
            Dictionary<string, string> results = new Dictionary<string, string>();
            CheckMibFolders(results);
            string report = string.Empty;
            foreach (string status in results.Values)
            {
                if (status.Length > 0)
                {
                    report = report + status + AppConfig.LineEnding + AppConfig.LineEnding;
                }
            }
            if (report.Length == 0)
            {
                report = "No updated MIB.zip files found." + AppConfig.LineEnding;
            }
            tbLogs.Text += report;
            tbLogs.Text += DateTime.Now.ToString() + AppConfig.LineEnding;
            Cursor = Cursors.Default;
            Trace.TraceInformation("btScan_Click() finish.");
        };
        lbSelect.Location = new System.Drawing.Point(109, 56);
        lbSelect.Name = "lbSelect";
        lbSelect.Size = new System.Drawing.Size(508, 42);
        lbSelect.TabIndex = 31;
        lbSelect.Text = resources.GetString("lbSelect");
        lbScan.Location = new System.Drawing.Point(109, 181);
        lbScan.Name = "lbScan";
        lbScan.Size = new System.Drawing.Size(508, 16);
        lbScan.TabIndex = 33;
        lbScan.Text = "Scan based on these folders to get latest MIB.zip.";
        btDistribute.Location = new System.Drawing.Point(15, 118);
        btDistribute.Name = "btDistribute";
        btDistribute.Size = new System.Drawing.Size(91, 23);
        btDistribute.TabIndex = 28;
        btDistribute.Text = "Distribute";
        btDistribute.UseVisualStyleBackColor = true;
        btDistribute.Click += new EventHandler(btDistribute_Click);
        lbDistribute.Location = new System.Drawing.Point(109, 118);
        lbDistribute.Name = "lbDistribute";
        lbDistribute.Size = new System.Drawing.Size(508, 42);
        lbDistribute.TabIndex = 35;
        lbDistribute.Text = resources.GetString("lbDistribute");
        btDebug.Location = new System.Drawing.Point(15, 85);
        btDebug.Name = "btDebug";
        btDebug.Size = new System.Drawing.Size(91, 23);
        btDebug.TabIndex = 41;
        btDebug.Text = "Debug";
        btDebug.UseVisualStyleBackColor = true;
        btDebug.Click += new EventHandler(btDebug_Click);
        lbDistLink.AutoSize = true;
        lbDistLink.Location = new System.Drawing.Point(109, 98);
        lbDistLink.Name = "lbDistLink";
        lbDistLink.Size = new System.Drawing.Size(398, 13);
        lbDistLink.TabIndex = 42;
        lbDistLink.TabStop = true;
        lbDistLink.Text = "https://www.manageengine.com/network-monitoring/netsnmp_mibs.html";
        lbDistLink.LinkClicked += new LinkLabelLinkClickedEventHandler(lbDistLink_LinkClicked);
        lbGoogleLink.AutoSize = true;
        lbGoogleLink.Location = new System.Drawing.Point(109, 160);
        lbGoogleLink.Name = "lbGoogleLink";
        lbGoogleLink.Size = new System.Drawing.Size(361, 13);
        lbGoogleLink.TabIndex = 43;
        lbGoogleLink.TabStop = true;
        lbGoogleLink.Text = "https://www.google.com/search?q=Manage+Update+Mibs+for+NetWatcher+download";
        lbGoogleLink.LinkClicked += new LinkLabelLinkClickedEventHandler(delegate (object sender, LinkLabelLinkClickedEventArgs e)
        {
            lbGoogleLink.LinkVisited = true;
            try
            {
                Process.Start("https://www.google.com/search?q=Manage+Update+Mibs+for+NetWatcher+download");
            }
            catch (Exception)
            {
            }
        });
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(629, 358);
        Controls.Add(lbGoogleLink);
        Controls.Add(lbDistLink);
        Controls.Add(btDebug);
        Controls.Add(lbDistribute);
        Controls.Add(btDistribute);
        Controls.Add(lbScan);
        Controls.Add(lbSelect);
        Controls.Add(btScan);
        Controls.Add(tbLogs);
        Controls.Add(btExit);
        Controls.Add(btLoadSelect);
        Controls.Add(lbLoad);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "About";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Tag = "UpdateMibs";
        Text = "UpdateMibs";
        ResumeLayout(false);
        PerformLayout();
    }

    private void btDebug_Click(object sender, EventArgs e)
    {
        try
        {
            tbLogs.Text = string.Empty;
            tbLogs.Update();
            Cursor = Cursors.WaitCursor;
            // Only files whose names start with MIB.zip, found anywhere under the chosen folder,
            // are imported.
            string[] files = SelectFolderFiles();
            if (files.Length > 0)
            {
                CopyFiles(files);
            }
            // Reload runs even when the picker was cancelled or found nothing.
            taskInfo.Reload();
        }
        catch (Exception ex)
        {
            string text = AppResources.ResourceText024() + AppConfig.LineEnding + ex.Message;
            Trace.TraceInformation(text + ex.StackTrace);
            AgentStore.UserShowInfo(text);
        }
        // Placed after the catch, so the cursor is restored on both success and failure.
        Cursor = Cursors.Default;
    }

    /// <summary>
    /// Returns an empty array when the dialog is cancelled or gives an empty path; the dialog is
    /// disposed on every path.
    /// </summary>
    private string[] SelectFolderFiles()
    {
        string[] files = new string[0];
        FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
        folderBrowserDialog.ShowNewFolderButton = false;
        if (lastFolder.Length == 0)
        {
            folderBrowserDialog.SelectedPath = AppConfig.UserFolder;
        }
        else
        {
            folderBrowserDialog.SelectedPath = lastFolder;
        }
        string selectedPath = string.Empty;
        folderBrowserDialog.Description = AppResources.ResourceText092();
        if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
        {
            selectedPath = folderBrowserDialog.SelectedPath;
            if (selectedPath.Length > 0)
            {
                // The pattern also matches length-suffixed copies such as "MIB.zip-2048", the
                // names CopyFiles gives on collision.
                files = Directory.GetFiles(selectedPath, "MIB.zip*", SearchOption.AllDirectories);
                // Updated only after a successful pick, so a cancel keeps the previous start
                // folder.
                lastFolder = selectedPath;
            }
        }
        folderBrowserDialog.Dispose();
        return files;
    }

    /// <summary>
    /// Same flow as btDebug_Click, but the files come from a multi-select file dialog.
    /// </summary>
    private void btLoadSelect_Click(object sender, EventArgs e)
    {
        try
        {
            tbLogs.Text = string.Empty;
            tbLogs.Update();
            Cursor = Cursors.WaitCursor;
            string[] loadFiles = SelectFiles();
            if (loadFiles.Length > 0)
            {
                CopyFiles(loadFiles);
            }
            taskInfo.Reload();
            Cursor = Cursors.Default;
        }
        catch (Exception ex)
        {
            string text = AppResources.ResourceText024() + AppConfig.LineEnding + ex.Message;
            Trace.TraceInformation(text + ex.StackTrace);
            AgentStore.UserShowInfo(text);
        }
        Cursor = Cursors.Default;
    }

    /// <summary>
    /// Files are matched by lowercase name plus "-" plus byte length, so a 2048-byte "MIB.zip" gets
    /// the key "mib.zip-2048". A source file that already has a key in a configured folder counts
    /// as a success without being copied. Errors in one file are counted and do not stop the loop.
    /// </summary>
    private void CopyFiles(string[] sourceFiles)
    {
        int successCount = 0;
        int failedCount = 0;
        Hashtable knownFiles = new Hashtable();
        List<string> existingFiles = new List<string>();
        // Configured folders that do not exist are skipped without a message.
        foreach (string folder in AppLauncher.TaskInfo.lstMibFolders)
        {
            if (Directory.Exists(folder))
            {
                existingFiles.AddRange(Directory.GetFiles(folder));
            }
        }
        foreach (string existingFile in existingFiles)
        {
            FileInfo fileInfo = new FileInfo(existingFile);
            knownFiles[fileInfo.Name.ToLower() + "-" + fileInfo.Length.ToString()] = 0;
            fileInfo = null;
        }
        foreach (string sourceFile in sourceFiles)
        {
            try
            {
                // Excluded files are neither copied nor counted.
                if (!FolderScanner.IsExcluded(sourceFile))
                {
                    FileInfo sourceInfo = new FileInfo(sourceFile);
                    if (knownFiles.Contains(sourceInfo.Name.ToLower() + "-" + sourceInfo.Length.ToString()))
                    {
                        successCount++;
                        ShowProgress(successCount, failedCount, 100);
                    }
                    else
                    {
                        string targetFile = AppConfig.UserCacheFolder + "\\" + Path.GetFileName(sourceFile);
                        if (!Directory.Exists(AppConfig.UserCacheFolder))
                        {
                            Directory.CreateDirectory(AppConfig.UserCacheFolder);
                        }
                        // On a name clash the byte length is appended, e.g. "MIB.zip" becomes
                        // "MIB.zip-2048"; if that name exists too, the file counts as already
                        // imported.
                        if (File.Exists(targetFile))
                        {
                            targetFile += "-" + sourceInfo.Length.ToString();
                            if (File.Exists(targetFile))
                            {
                                successCount++;
                                ShowProgress(successCount, failedCount, 100);
                                continue;
                            }
                        }
                        sourceInfo.CopyTo(targetFile, true);
                        // Recording the key means an identical file later in the same batch is
                        // treated as known and not copied again.
                        knownFiles[sourceInfo.Name.ToLower() + "-" + sourceInfo.Length.ToString()] = 1;
                        sourceInfo = null;
                        successCount++;
                        // Copies refresh the log every 50 successes, skips every 100; the final
                        // call with step 1 always refreshes.
                        ShowProgress(successCount, failedCount, 50);
                        Thread.Sleep(1);
                    }
                }
            }
            catch (Exception ex)
            {
                failedCount++;
                tbLogs.Text = string.Concat(new string[]
                {
                    tbLogs.Text,
                    sourceFile,
                    " is not file:",
                    ex.Message,
                    AppConfig.LineEnding,
                    AppConfig.LineEnding
                });
                Trace.TraceWarning("CopyFiles() for MIB.zip err:" + sourceFile + AppConfig.LineEnding + ex.ToString());
            }
        }
        ShowProgress(successCount, failedCount, 1);
        // Appended after the final counts, which replace the whole log text.
        tbLogs.Text += Environment.NewLine + "Finish import.";
        tbLogs.Update();
    }

    /// <summary>
    /// Replaces the log with the two counts when successCount is a multiple of step; with step 50,
    /// counts 50 and 100 show but 75 does not. A successCount of 0 always shows, since 0 % step is
    /// 0.
    /// </summary>
    private void ShowProgress(int successCount, int failedCount, int step)
    {
        if (successCount % step == 0)
        {
            tbLogs.Text = "Success copy:" + successCount.ToString();
            tbLogs.Text += Environment.NewLine + "Failed copy:" + failedCount.ToString();
            tbLogs.Update();
        }
    }

    /// <summary>
    /// On OK, lastFolder becomes the directory of the first selected file; a cancel returns an
    /// empty array.
    /// </summary>
    private string[] SelectFiles()
    {
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.Multiselect = true;
        if (lastFolder.Length == 0)
        {
            openFileDialog.InitialDirectory = AppConfig.UserFolder;
        }
        else
        {
            openFileDialog.InitialDirectory = lastFolder;
        }
        string[] files = new string[0];
        openFileDialog.Title = AppResources.ResourceText092();
        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
            files = openFileDialog.FileNames;
            if (files.Length > 0)
            {
                lastFolder = Path.GetDirectoryName(files[0]);
            }
        }
        openFileDialog.Dispose();
        return files;
    }

    /// <summary>
    /// Every missing folder writes to the same fixed key, so with several missing folders only the
    /// last one's message remains. Files from all existing folders go to a single MibLoader, and
    /// its messages are joined with blank lines under "MIB.ZIP Status:"; an exception puts its
    /// message under that key instead.
    /// </summary>
    private void CheckMibFolders(Dictionary<string, string> results)
    {
        string[] files = new string[0];
        List<string> folderFiles = new List<string>();
        foreach (string folder in AppLauncher.TaskInfo.lstMibFolders)
        {
            if (Directory.Exists(folder))
            {
                folderFiles.AddRange(Directory.GetFiles(folder));
            }
            else
            {
                Trace.TraceWarning(" Source MIB DataPath does not Exists!" + folder);
                results["No find MIB.zip"] = "No find Mib folder: " + folder;
            }
        }
        files = folderFiles.ToArray();
        try
        {
            List<string> targets = new List<string>(files);
            MibLoader loader = new MibLoader(targets);
            tbLogs.Text += "Find targets: " + targets.Count.ToString() + Environment.NewLine;
            tbLogs.Update();
            results["MIB.ZIP Status:"] = string.Join(AppConfig.LineEnding + AppConfig.LineEnding, loader.GetAllMessages().ToArray());
        }
        catch (Exception ex)
        {
            Trace.TraceError("Match.Execute() finished:" + ex.ToString());
            results["MIB.ZIP Status:"] = ex.Message;
        }
    }

    /// <summary>
    /// Keyed by full path, so two spellings of the same folder are checked once; a bad path stores
    /// its error text under that folder's key.
    /// </summary>
    private void CheckFolder(string folder, Dictionary<string, string> results)
    {
        folder = Path.GetFullPath(folder);
        if (!results.ContainsKey(folder))
        {
            try
            {
                string[] files = Directory.GetFiles(folder);
                List<string> targets = new List<string>(files);
                MibLoader loader = new MibLoader(targets);
                tbLogs.Text += "Find targets: " + targets.Count.ToString() + Environment.NewLine;
                tbLogs.Update();
                results[folder] = string.Join(AppConfig.LineEnding + AppConfig.LineEnding, loader.GetAllMessages().ToArray());
            }
            catch (Exception ex)
            {
                Trace.TraceError(folder + "is bad path!" + ex.ToString());
                results[folder] = folder + "is bad path!" + ex.Message;
            }
        }
    }

    private void btDistribute_Click(object sender, EventArgs e)
    {
        // Opens the cache folder through the shell rather than running a file.
        StartMinimized(AppConfig.CacheFolder);
    }

    /// <summary>
    /// Starts the target minimized, waits up to 3000 ms for it to become idle, then restores its
    /// main window to normal state. It then moves the window to (20,20) and keeps it topmost, with
    /// its size kept by SWP_NOSIZE. Any exception ends in a warning to the user, and the Process
    /// object is disposed in every case.
    /// </summary>
    private void StartMinimized(string path)
    {
        Process process = new Process();
        try
        {
            SuspendLayout();
            ProcessStartInfo processStartInfo = new ProcessStartInfo(path);
            process.StartInfo = processStartInfo;
            processStartInfo.WindowStyle = ProcessWindowStyle.Minimized;
            process.Start();
            ResumeLayout();
            process.WaitForInputIdle(3000);
            IntPtr mainWindowHandle = process.MainWindowHandle;
            NativeMethods.ShowWindow(mainWindowHandle, NativeMethods.ShowCommand.SW_SHOWNORMAL);
            // A handle value of -1 is the Win32 HWND_TOPMOST placement.
            IntPtr hWndInsertAfter = new IntPtr(-1);
            NativeMethods.SetWindowPos(mainWindowHandle, hWndInsertAfter, 20, 20, 0, 0, NativeMethods.WindowPosFlags.SWP_NOSIZE);
        }
        catch (Exception ex)
        {
            // Resumes layout here as well, so a failed Start does not leave the form suspended.
            ResumeLayout();
            Trace.TraceInformation(ex.Message);
            AgentStore.UserShowInfo("Warning:not installed " + AppConfig.BackupFolder);
        }
        finally
        {
            process.Dispose();
        }
    }

    private void btExit_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void lbDistLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // The link is marked visited before launching, and any error from opening the browser is
        // ignored.
        lbDistLink.LinkVisited = true;
        try
        {
            Process.Start("https://www.manageengine.com/network-monitoring/netsnmp_mibs.html");
        }
        catch (Exception)
        {
        }
    }
}
