using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace OutlookExcelListaus
{
    /// <summary>
    /// Tietoa-ikkuna: lisäosan versio ja kotisivulinkki. Hakee taustalla kotisivun
    /// version.txt-tiedoston ja kertoo, onko uudempi versio saatavilla.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Text = Loc.T("about.title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // Coordinates below are designed at 96 DPI, and Dpi scaling enlarges them
            // proportionally on higher-DPI screens.
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(380, 196);
            Font = new System.Drawing.Font("Segoe UI", 9F);

            Label title = new Label
            {
                Text = Loc.ProductName,
                Left = 16,
                Top = 16,
                Width = 348,
                Height = 34,
                Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold)
            };
            // The localized text is a format string whose {0} receives the file version, or "?"
            // when it can't be read.
            Label versionLabel = new Label
            {
                Text = string.Format(Loc.T("about.version"), GetVersion()),
                Left = 16,
                Top = 52,
                Width = 348
            };
            Label copyright = new Label
            {
                Text = Loc.T("about.copyright"),
                Left = 16,
                Top = 76,
                Width = 348
            };
            Label homeLabel = new Label { Text = Loc.T("about.homepage"), Left = 16, Top = 104, AutoSize = true };
            // Left = 96 places the link just right of the auto-sized homepage label, so a much
            // longer translated label could overlap it.
            LinkLabel link = new LinkLabel
            {
                Text = "https://www.exporter-site.example/OutlookExporter",
                Left = 96,
                Top = 104,
                Width = 274
            };
            // The page opens through the shell so the default browser handles it; any failure is
            // swallowed so a missing browser can't crash the dialog.
            link.LinkClicked += delegate
            {
                try { Process.Start(new ProcessStartInfo("https://www.exporter-site.example/OutlookExporter") { UseShellExecute = true }); }
                catch { }
            };
            // Stays empty until the background check succeeds, and remains empty on any network or
            // parsing failure.
            Label updateLabel = new Label
            {
                Text = string.Empty,
                Left = 16,
                Top = 130,
                Width = 348,
                ForeColor = System.Drawing.SystemColors.GrayText
            };
            // Because its DialogResult is OK, clicking closes a modal dialog; being both Accept
            // and Cancel button lets Enter and Esc close it too.
            Button closeButton = new Button { Text = Loc.T("about.close"), Left = 274, Top = 158, Width = 90, DialogResult = DialogResult.OK };

            Controls.AddRange(new Control[] { title, versionLabel, copyright, homeLabel, link, updateLabel, closeButton });
            AcceptButton = closeButton;
            CancelButton = closeButton;

            // Called last so the target label already exists and is added to the form before the
            // thread can write to it.
            CheckLatestVersion(updateLabel);
        }

        // Haetaan taustalla, ettei ikkuna jäädy, jos nouto kestää heikossa yhteydessä.
        private void CheckLatestVersion(Label target)
        {
            Thread t = new Thread(delegate()
            {
                string latest = null;
                try
                {
                    // ORs TLS 1.2 into the process-wide protocol set without removing others, so
                    // the HTTPS request works where the framework default excludes it.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create("https://www.exporter-site.example/OutlookExporter/version.txt");
                    // Both the connect/response and read timeouts are 3000 ms, so the thread gives
                    // up within seconds on a bad connection.
                    req.Timeout = 3000;
                    req.ReadWriteTimeout = 3000;
                    using (WebResponse resp = req.GetResponse())
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                        latest = (reader.ReadLine() ?? string.Empty).Trim();
                }
                catch { return; /* ei nettiä, ei näytetä mitään */ }

                // Rejects empty text and anything over 20 characters, so an unexpected response
                // such as an HTML page is never shown as a version.
                if (string.IsNullOrEmpty(latest) || latest.Length > 20) return;

                try
                {
                    // Controls may only be touched on the UI thread; BeginInvoke throws if the
                    // form's handle is gone (dialog already closed), and the catch drops the
                    // update.
                    BeginInvoke(new Action(delegate
                    {
                        target.Text = (latest == GetVersion()) ? Loc.T("about.upToDate") : string.Format(Loc.T("about.latest"), latest);
                    }));
                }
                catch { }
            });
            // A background thread doesn't keep the process alive, so closing Outlook isn't held up
            // by a pending request.
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Reads AssemblyFileVersionAttribute from this assembly; returns "?" when the attribute is
        /// absent or reflection throws.
        /// </summary>
        private static string GetVersion()
        {
            try
            {
                object[] attrs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                if (attrs.Length > 0) return ((AssemblyFileVersionAttribute)attrs[0]).Version;
            }
            catch { }
            return "?";
        }
    }
}
