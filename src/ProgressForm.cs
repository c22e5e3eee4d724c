/*
 * Progress dialog for a collection that runs on the UI thread. The caller shows it and calls
 * Report after each step. Report updates the counts and pumps the message queue, so the Cancel
 * button, Esc and the close box can set Cancelled, a flag for the caller to read.
 */
using System.Windows.Forms;

namespace OutlookExcelListaus
{
    /// <summary>
    /// Edistymisikkuna listauksen ajaksi. Keräys ajetaan UI-säikeessä, joten Report päivittää
    /// tilarivin ja käsittelee odottavat tapahtumat, jotta Peruuta-painalluksen ehtii huomata.
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly Label _status;
        private bool _pumping;

        public bool Cancelled { get; private set; }

        public ProgressForm()
        {
            Text = Loc.T("progress.title");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(360, 96);
            Font = new System.Drawing.Font("Segoe UI", 9F);

            _status = new Label { Text = string.Format(Loc.T("progress.status"), 0, 0), Left = 16, Top = 18, Width = 328 };
            Button cancelButton = new Button { Text = Loc.T("progress.cancel"), Left = 254, Top = 56, Width = 90 };
            // Only the flag is set. The button has no DialogResult, so the form stays open, and
            // Esc triggers the same click because it is the CancelButton.
            cancelButton.Click += delegate { Cancelled = true; };

            Controls.AddRange(new Control[] { _status, cancelButton });
            CancelButton = cancelButton;
        }

        public void Report(int processed, int matched)
        {
            _status.Text = string.Format(Loc.T("progress.status"), processed, matched);
            // _pumping is true only inside DoEvents, so OnFormClosing refuses a close that arrives
            // during a report; at other times a close goes through.
            _pumping = true;
            Application.DoEvents();
            _pumping = false;
        }

        // Ikkunan sulkeminen kesken keräyksen on sama kuin Peruuta; ikkuna suljetaan vasta keräyksen jälkeen.
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_pumping)
            {
                Cancelled = true;
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
