/*
 * Acts as the COM add-in entry point for classic Outlook. Outlook hands over its Application
 * object in OnConnection, and the Explorer ribbon gets its XML from an embedded resource through
 * GetCustomUI. OnGenerateClick runs the whole export: options dialog, then MailCollector with
 * progress and cancel callbacks, then a save path, then CsvWriter or XlsxWriter, then opening the
 * file. It depends on OnConnection having stored the Application first. Log writes a timestamped
 * trail of these callbacks to a temp file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OfficeApplication = Microsoft.Office.Interop.Outlook.Application;

namespace OutlookExcelListaus
{
    /// <summary>
    /// Classic Outlook (.NET Framework 4.8) -lisäosa, jonka XML-nauha lisätään itse (GetCustomUI).
    /// "Luo raportti..." -painike avaa Näytä-ikkunan; alta valitaan uloste (CSV tai Excel).
    /// </summary>
    [ComVisible(true)]
    [Guid("7F3B9A21-4C8E-4E2A-9B1D-2A6F5C3E1D40")]
    [ProgId("OutlookExcelListaus.Connect")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class Connect : IDTExtensibility2, IRibbonExtensibility
    {
        /// <summary>
        /// Set in OnConnection and cleared in OnDisconnection; null means either not connected or
        /// the host object wasn't an Outlook Application.
        /// </summary>
        private OfficeApplication _application;
        /// <summary>
        /// Set in OnRibbonLoad and cleared in OnDisconnection.
        /// </summary>
        private IRibbonUI _ribbon;

        // Diag-loki temp-kansioon, jotta toimintaa voi seurata VSTO:ton Event Viewerin sijaan.
        private static void Log(string message)
        {
            // Each call appends one timestamped line; any I/O error is swallowed so logging can
            // never break an Outlook callback.
            try { File.AppendAllText(Path.Combine(Path.GetTempPath(), "OutlookExcelListaus_log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message + Environment.NewLine); }
            catch { }
        }

        #region IDTExtensibility2

        public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            Log("OnConnection alkoi, ConnectMode=" + ConnectMode.ToString());
            // The as-cast yields null instead of throwing when the host isn't Outlook, which
            // OnGenerateClick later reports.
            _application = Application as OfficeApplication;
            Log("OnConnection valmis, _application=" + (_application != null));
        }

        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            Log("OnDisconnection, RemoveMode=" + RemoveMode.ToString());
            _application = null;
            _ribbon = null;
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
            Log("OnStartupComplete");
        }

        public void OnBeginShutdown(ref Array custom)
        {
            Log("OnBeginShutdown");
        }

        #endregion

        #region IRibbonExtensibility

        /// <summary>
        /// A null RibbonID passes the filter and still gets the XML; only non-null IDs lacking
        /// "Explorer" are refused.
        /// </summary>
        public string GetCustomUI(string RibbonID)
        {
            Log("GetCustomUI kutsuttiin, RibbonID=" + RibbonID);
            // Vain Explorer-ikkunan nauhaan (esim. "Microsoft.Outlook.Explorer").
            if (RibbonID != null && RibbonID.IndexOf("Explorer", StringComparison.OrdinalIgnoreCase) < 0)
            {
                // Returning null gives that ribbon type no custom UI.
                Log("GetCustomUI: ei Explorer-nauha, palautetaan null");
                return null;
            }
            // The resource name is the default namespace plus the file name; if the XML isn't
            // embedded under exactly that name, the stream is null.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("OutlookExcelListaus.Ribbon.xml"))
            {
                if (stream == null) { Log("GetCustomUI: Ribbon.xml-resurssia ei löytynyt!"); return null; }
                using (StreamReader reader = new StreamReader(stream))
                {
                    string xml = reader.ReadToEnd();
                    Log("GetCustomUI: palautetaan XML, pituus=" + xml.Length);
                    return xml;
                }
            }
        }

        public void OnRibbonLoad(IRibbonUI ribbonUI)
        {
            Log("OnRibbonLoad");
            _ribbon = ribbonUI;
        }

        // Callback "Luo raportti..." -painikkeelle: avaa Näytä-ikkunan, ja listauksen jälkeen
        // luodaan CSV- tai Excel-tiedosto ja avataan se.
        public void OnGenerateClick(IRibbonControl control)
        {
            Log("OnGenerateClick kutsuttiin");
            // Any exception in the export flow ends in the error box below instead of propagating
            // into Outlook.
            try
            {
                if (_application == null)
                {
                    MessageBox.Show(Loc.T("msg.noOutlook"),
                        Loc.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                using (OptionsForm form = new OptionsForm())
                {
                    // Cancelling the options dialog ends the click with no collection or file.
                    if (form.ShowDialog() != DialogResult.OK) return;
                    ListingOptions options = form.Result;

                    // Haetaan viestit edistymisikkunassa, jossa on Peruuta-nappi.
                    List<MailRow> rows;
                    // Created before the try so the finally block can always close and dispose it.
                    ProgressForm progress = new ProgressForm();
                    try
                    {
                        progress.Show();
                        Cursor.Current = Cursors.WaitCursor;
                        MailCollector collector = new MailCollector(_application);
                        // Collect gets two callbacks: one forwards processed and matched counts to
                        // the progress form, the other polls its Cancel state.
                        rows = collector.Collect(options, delegate(int processed, int matched)
                        {
                            progress.Report(processed, matched);
                        }, delegate()
                        {
                            return progress.Cancelled;
                        });
                    }
                    finally
                    {
                        // Runs even if Collect throws; the exception then reaches the outer catch
                        // with the progress window already gone.
                        Cursor.Current = Cursors.Default;
                        progress.Close();
                        progress.Dispose();
                    }

                    // Peruuttaminen katkaisee listauksen ilman, että mitään jätetään kesken.
                    if (progress.Cancelled) return;

                    // An empty result gives an information message and writes no file.
                    if (rows.Count == 0)
                    {
                        MessageBox.Show(Loc.T("msg.noMessages"),
                            Loc.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    string extension = options.CsvFormat ? ".csv" : ".xlsx";
                    string path;
                    if (options.ChooseSaveLocation)
                    {
                        using (SaveFileDialog dialog = new SaveFileDialog())
                        {
                            dialog.Title = Loc.T("form.saveTitle");
                            // Suggested name is EmailExport_ plus the local date and time to the
                            // second plus the chosen extension.
                            dialog.FileName = "EmailExport_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + extension;
                            dialog.Filter = options.CsvFormat
                                ? "CSV (*.csv)|*.csv"
                                : "Excel (*.xlsx)|*.xlsx";
                            // DefaultExt takes the extension without its dot ("csv" or "xlsx") and
                            // is appended when the user types a bare name.
                            dialog.DefaultExt = extension.TrimStart('.');
                            // Cancelling here discards the already collected rows.
                            if (dialog.ShowDialog() != DialogResult.OK) return;
                            path = dialog.FileName;
                        }
                    }
                    else
                    {
                        path = BuildOutputPath(extension);
                    }

                    // CsvFormat decides both the extension above and which writer produces the
                    // file, so the two always agree.
                    if (options.CsvFormat)
                        new CsvWriter().Write(path, rows, options);
                    else
                        new XlsxWriter().Write(path, rows, options);
                    // Opens the file with whatever program the shell associates with its
                    // extension.
                    Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                }
            }
            catch (System.Exception ex)
            {
                // Resets the cursor in case the exception came from a step that left the wait
                // cursor showing.
                Cursor.Current = Cursors.Default;
                MessageBox.Show(Loc.T("msg.exportFailed") + "\r\n\r\n" + ex.Message,
                    Loc.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Tallennetaan listaus temp-kansioon aikaleimatulla nimellä.
        private static string BuildOutputPath(string extension)
        {
            // CreateDirectory does nothing when the folder already exists.
            string dir = Path.Combine(Path.GetTempPath(), "OutlookSearchToExport");
            Directory.CreateDirectory(dir);
            // Names are unique only to the second, so two exports within the same second get the
            // same path.
            string name = "EmailExport_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + extension;
            return Path.Combine(dir, name);
        }

        #endregion
    }
}
