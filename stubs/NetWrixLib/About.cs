// Stand-in for the vendor library's About box: product name, version, edition and licence state, plus the system-menu entry that opens it.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NetWrixLib
{
    public static class About
    {
        /// <summary>System-menu command id of the "About..." entry (the program handles WM_SYSCOMMAND with it).</summary>
        private const int AboutCommandId = 775;

        public static string title = string.Empty;
        public static string version = string.Empty;
        public static string productCode = string.Empty;
        public static Image iconImage;
        public static bool bShowUpdSettingsBtn;

        private static string productStatus = string.Empty;
        private static string licenseInfo = string.Empty;

        /// <summary>Takes title and version from the entry assembly's attributes. Creates no window.</summary>
        public static void SetProductInfoByAssembly()
        {
            try
            {
                Assembly asm = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                AssemblyTitleAttribute t = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyTitleAttribute));
                AssemblyProductAttribute p = (AssemblyProductAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyProductAttribute));
                AssemblyFileVersionAttribute v = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyFileVersionAttribute));
                title = !string.IsNullOrEmpty(t?.Title) ? t.Title : !string.IsNullOrEmpty(p?.Product) ? p.Product : asm.GetName().Name;
                version = !string.IsNullOrEmpty(v?.Version) ? v.Version : asm.GetName().Version.ToString();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("About.SetProductInfoByAssembly: " + ex.Message);
            }
        }

        public static void SetProductTypeAndStatus(LicenseHelper lh)
        {
            if (lh == null || (!lh.isCommercial && !lh.IsEval()))
                productStatus = "Freeware";
            else if (lh.IsEval())
                productStatus = "Evaluation version (" + lh.GetDaysLeft() + " days left)";
            else
                productStatus = "Commercial version";
        }

        /// <summary>There is no product web site here, so no links are shown.</summary>
        public static void SetUrlsDefault(string productKey)
        {
        }

        /// <summary>There are no support contacts here, so none are shown.</summary>
        public static void SetTechSupportDefault()
        {
        }

        public static void SetCheckLicenseInfo(LicenseHelper lh)
        {
            if (lh != null && lh.isCommercial)
                licenseInfo = "Licensed agents: " + lh.licenseCount;
            else
                licenseInfo = "No licence key is installed.";
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        /// <summary>Adds a separator and "About..." (command AboutCommandId) to the window's system menu. Never throws.</summary>
        public static void AppendSystemMenu(int hWnd)
        {
            try
            {
                IntPtr menu = GetSystemMenu(new IntPtr(hWnd), false);
                if (menu == IntPtr.Zero)
                    return;
                AppendMenu(menu, 0x800, 0, null); // MF_SEPARATOR
                AppendMenu(menu, 0x0, AboutCommandId, "About..."); // MF_STRING
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("About.AppendSystemMenu: " + ex.Message);
            }
        }

        /// <summary>Shows a small modal About window.</summary>
        public static void Show()
        {
            using (Form f = new Form())
            {
                f.Text = "About " + title;
                f.FormBorderStyle = FormBorderStyle.FixedDialog;
                f.StartPosition = FormStartPosition.CenterScreen;
                f.MinimizeBox = false;
                f.MaximizeBox = false;
                f.ShowInTaskbar = false;
                f.ClientSize = new Size(380, 150);

                int left = 12;
                if (iconImage != null)
                {
                    f.Controls.Add(new PictureBox { Image = iconImage, SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(12, 12, 48, 48) });
                    left = 72;
                }
                f.Controls.Add(new Label
                {
                    Bounds = new Rectangle(left, 12, f.ClientSize.Width - left - 12, 90),
                    Text = title + Environment.NewLine + "Version " + version + Environment.NewLine
                        + productStatus + (string.IsNullOrEmpty(productCode) ? "" : " (" + productCode + ")") + Environment.NewLine + licenseInfo
                });

                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(f.ClientSize.Width - 87, 112, 75, 25) };
                f.Controls.Add(ok);
                f.AcceptButton = ok;
                f.CancelButton = ok;
                if (bShowUpdSettingsBtn)
                {
                    Button upd = new Button { Text = "Update settings...", Bounds = new Rectangle(12, 112, 130, 25) };
                    upd.Click += (s, e) => MessageBox.Show(f, "No update server is configured, so updates are not checked.", title);
                    f.Controls.Add(upd);
                }
                f.ShowDialog();
            }
        }
    }
}
