/*
 * Builds the options dialog in code and turns the user's choices into a ListingOptions in Result.
 * Every control is placed through Add, which also records its text and tooltip keys, so ApplyTexts
 * can relabel the whole window through Loc when the language box changes Loc.Language, which is
 * shared with the rest of the program. The period presets write both date pickers while
 * _settingPreset is true, and a manual date edit flips the preset back to index 0. Ticking the
 * GDPR box forces and locks five other boxes. OK validates first and only then fills Result and
 * sets DialogResult; if validation fails, the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace OutlookExcelListaus
{
    /// <summary>
    /// Näytä-ikkuna: kieli, aikaväli, viestityypit, suodattimet ja vientimuoto. OK-painike
    /// tarkistaa valinnat ja täyttää Result-olion (ListingOptions).
    /// </summary>
    public class OptionsForm : Form
    {
        /// <summary>
        /// Order matters: ApplyPreset switches on the selected index, where 0 changes nothing, 1
        /// goes back 7 days, 2 goes back 30 days, 3 goes back three months and 4 starts on 1
        /// January.
        /// </summary>
        private static readonly string[] PresetKeys = { "form.presetCustom", "form.preset7", "form.preset30", "form.preset90", "form.presetYear" };

        private readonly ToolTip _toolTip = new ToolTip();
        /// <summary>
        /// Each list pairs a control with its Loc key. Only Add fills them and ApplyTexts replays
        /// them, so a control created without Add keeps its text after a language change.
        /// </summary>
        private readonly List<KeyValuePair<Control, string>> _texts = new List<KeyValuePair<Control, string>>();
        private readonly List<KeyValuePair<Control, string>> _tips = new List<KeyValuePair<Control, string>>();
        private readonly ComboBox _language, _preset;
        private readonly DateTimePicker _start, _end;
        private readonly CheckBox _received, _sent, _subfolders, _selectedOnly, _details, _csv, _chooseSave;
        private readonly CheckBox _stripGreetings, _skipMarketing, _gdpr;
        private readonly TextBox _contact, _subject, _message;
        private readonly NumericUpDown _previewLines;
        /// <summary>
        /// True only while ApplyPreset writes the pickers, so OnDateEdited can tell those changes
        /// from the user's own edits.
        /// </summary>
        private bool _settingPreset;

        /// <summary>
        /// Set only when OK passes validation, just before DialogResult becomes OK; after Cancel or
        /// closing the window it stays null.
        /// </summary>
        public ListingOptions Result { get; private set; }

        public OptionsForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // Coordinates below are 96-DPI pixels; AutoScaleMode.Dpi scales them to the screen's
            // DPI.
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(460, 566);
            Font = new System.Drawing.Font("Segoe UI", 9F);

            Add(this, new Label(), "form.language", "tip.language", 16, 19, 140);
            // A null text key keeps the combo out of _texts, so ApplyTexts never overwrites its
            // selection; the tooltip key is the same one its label uses.
            _language = Add(this, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, null, "tip.language", 160, 16, 150);
            // Index 0 is English and 1 is Suomi; the start-up selection and the change handler map
            // index 1 to fi and any other index to en.
            _language.Items.AddRange(new object[] { "English", "Suomi" });
            Add(this, new Label(), "form.preset", "tip.preset", 16, 49, 140);
            _preset = Add(this, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, null, "tip.preset", 160, 46, 150);
            Add(this, new Label(), "form.start", "tip.start", 16, 79, 140);
            _start = Add(this, new DateTimePicker { Format = DateTimePickerFormat.Short }, null, "tip.start", 160, 76, 150);
            Add(this, new Label(), "form.end", "tip.end", 16, 109, 140);
            _end = Add(this, new DateTimePicker { Format = DateTimePickerFormat.Short }, null, "tip.end", 160, 106, 150);

            _received = Add(this, new CheckBox { Checked = true }, "form.received", "tip.received", 16, 140, 140);
            _sent = Add(this, new CheckBox { Checked = true }, "form.sent", "tip.sent", 160, 140, 140);
            _subfolders = Add(this, new CheckBox(), "form.subfolders", "tip.subfolders", 16, 166, 428);
            _selectedOnly = Add(this, new CheckBox(), "form.selectedOnly", "tip.selectedOnly", 16, 190, 428);
            _details = Add(this, new CheckBox(), "form.details", "tip.details", 16, 214, 428);
            _csv = Add(this, new CheckBox(), "form.csv", "tip.csv", 16, 238, 428);
            _chooseSave = Add(this, new CheckBox(), "form.chooseSave", "tip.chooseSave", 16, 262, 428);

            // The group box is the parent of the three filter rows, so their coordinates are
            // relative to it.
            GroupBox filters = Add(this, new GroupBox { Height = 112 }, "form.filters", null, 16, 292, 428);
            Add(filters, new Label(), "form.contact", "tip.contact", 12, 27, 128);
            _contact = Add(filters, new TextBox(), null, "tip.contact", 144, 24, 270);
            Add(filters, new Label(), "form.subject", "tip.subject", 12, 55, 128);
            _subject = Add(filters, new TextBox(), null, "tip.subject", 144, 52, 270);
            Add(filters, new Label(), "form.message", "tip.message", 12, 83, 128);
            _message = Add(filters, new TextBox(), null, "tip.message", 144, 80, 270);

            Add(this, new Label(), "form.previewLines", "tip.previewLines", 16, 417, 240);
            // Range 0 to 10; OnOkClick casts it to int for PreviewLineCount.
            _previewLines = Add(this, new NumericUpDown { Minimum = 0, Maximum = 10 }, null, "tip.previewLines", 260, 414, 60);
            _stripGreetings = Add(this, new CheckBox { Checked = true }, "form.stripGreetings", "tip.stripGreetings", 16, 444, 428);
            _skipMarketing = Add(this, new CheckBox(), "form.skipMarketing", "tip.skipMarketing", 16, 468, 428);
            _gdpr = Add(this, new CheckBox(), "form.gdpr", "tip.gdpr", 16, 492, 180);
            Button moreInfo = Add(this, new Button(), "form.moreInfo", "tip.moreInfo", 200, 489, 140);

            Button about = Add(this, new Button(), "form.about", "tip.about", 16, 528, 90);
            Button ok = Add(this, new Button(), "form.ok", "tip.ok", 254, 528, 90);
            // Only Cancel carries a DialogResult. OK has none, so OnOkClick can keep the dialog
            // open on an error and set OK itself.
            Button cancel = Add(this, new Button { DialogResult = DialogResult.Cancel }, "form.cancel", "tip.cancel", 354, 528, 90);
            AcceptButton = ok;
            CancelButton = cancel;

            // Order matters: ApplyTexts fills the preset items, saving and restoring SelectedIndex
            // -1 the first time, so the preset index can be set only afterwards. The handlers are
            // attached below, so none of them runs during this set-up, and ApplyPreset is
            // therefore called directly.
            _language.SelectedIndex = Loc.Language == "fi" ? 1 : 0;
            ApplyTexts();
            // Default preset 2: start 30 days before today, end today.
            _preset.SelectedIndex = 2;
            ApplyPreset();

            _language.SelectedIndexChanged += delegate
            {
                Loc.Language = _language.SelectedIndex == 1 ? "fi" : "en";
                ApplyTexts();
            };
            _preset.SelectedIndexChanged += delegate { ApplyPreset(); };
            _start.ValueChanged += OnDateEdited;
            _end.ValueChanged += OnDateEdited;
            _gdpr.CheckedChanged += OnGdprChanged;
            moreInfo.Click += delegate
            {
                // With UseShellExecute the URL opens in the default browser; any exception is
                // caught and ignored, so the dialog stays open.
                try { Process.Start(new ProcessStartInfo(Loc.GdprInfoUrl) { UseShellExecute = true }); }
                catch { }
            };
            about.Click += delegate
            {
                // Shown modally over this dialog and disposed when it closes.
                using (AboutForm form = new AboutForm()) form.ShowDialog(this);
            };
            ok.Click += OnOkClick;
        }

        /// <summary>
        /// Sets position and width and leaves the default height. Records the text and tooltip keys
        /// that are not null, adds the control to parent and returns it typed as T, so the
        /// constructor can keep a field for it.
        /// </summary>
        private T Add<T>(Control parent, T control, string textKey, string tipKey, int left, int top, int width) where T : Control
        {
            control.Left = left;
            control.Top = top;
            control.Width = width;
            if (textKey != null) _texts.Add(new KeyValuePair<Control, string>(control, textKey));
            if (tipKey != null) _tips.Add(new KeyValuePair<Control, string>(control, tipKey));
            parent.Controls.Add(control);
            return control;
        }

        // Kielen vaihto nimeää koko ikkunan uudelleen heti.
        private void ApplyTexts()
        {
            Text = Loc.T("form.title");
            foreach (KeyValuePair<Control, string> t in _texts) t.Key.Text = Loc.T(t.Value);
            foreach (KeyValuePair<Control, string> t in _tips) _toolTip.SetToolTip(t.Key, Loc.T(t.Value));
            // Clearing the items resets SelectedIndex to -1, so the index is saved and restored to
            // keep the chosen preset. Restoring it raises SelectedIndexChanged, which recomputes
            // the dates from today for presets 1 to 4 and leaves custom dates alone.
            int preset = _preset.SelectedIndex;
            _preset.Items.Clear();
            foreach (string key in PresetKeys) _preset.Items.Add(Loc.T(key));
            _preset.SelectedIndex = preset;
        }

        private void ApplyPreset()
        {
            // Example on 15 March: case 3 gives 15 December of the previous year, and case 4 gives
            // 1 January. AddMonths clamps to the month's last day, so 31 May minus three months is
            // the last day of February.
            DateTime today = DateTime.Today;
            DateTime start;
            switch (_preset.SelectedIndex)
            {
                case 1: start = today.AddDays(-7); break;
                case 2: start = today.AddDays(-30); break;
                case 3: start = today.AddMonths(-3); break;
                case 4: start = new DateTime(today.Year, 1, 1); break;
                // Custom (0) and no selection (-1) leave the pickers untouched.
                default: return;
            }
            // Both assignments raise ValueChanged; without the flag, OnDateEdited would flip the
            // preset straight back to custom.
            _settingPreset = true;
            _start.Value = start;
            _end.Value = today;
            _settingPreset = false;
        }

        // Päivän muokkaus käsin palauttaa pikavalinnan Mukautettu-tilaan.
        private void OnDateEdited(object sender, EventArgs e)
        {
            // Setting index 0 raises SelectedIndexChanged again, but ApplyPreset returns at once
            // for 0, so this does not loop.
            if (!_settingPreset) _preset.SelectedIndex = 0;
        }

        // GDPR-tietopyyntö kattaa aina saapuneet ja lähetetyt oletuskansioista, ei ohita markkinointia.
        private void OnGdprChanged(object sender, EventArgs e)
        {
            // Unticking enables the five boxes again but does not restore their earlier values.
            bool on = _gdpr.Checked;
            if (on)
            {
                _received.Checked = true;
                _sent.Checked = true;
                _skipMarketing.Checked = false;
                _subfolders.Checked = false;
                _selectedOnly.Checked = false;
            }
            foreach (Control c in new Control[] { _received, _sent, _skipMarketing, _subfolders, _selectedOnly })
                c.Enabled = !on;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            string error = null;
            // Checks run in order and only the first failure is shown. Selected-only counts as a
            // message type, so both type boxes may be off. Dates compare by day, so a start equal
            // to the end passes.
            if (!_received.Checked && !_sent.Checked && !_selectedOnly.Checked) error = "form.needType";
            else if (_end.Value.Date < _start.Value.Date) error = "form.endBeforeStart";
            else if (_gdpr.Checked && _contact.Text.Trim().Length == 0) error = "form.gdprNeedsContact";
            if (error != null)
            {
                // DialogResult stays unset here, so the dialog remains open for correction.
                MessageBox.Show(this, Loc.T(error), Loc.T("form.title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Time parts of the pickers are dropped: an end picked as 5 May gives EndDate 5 May
            // 23:59:59.9999999. Filters are trimmed, so a blank box gives an empty string.
            // Language is reduced to fi or en.
            Result = new ListingOptions
            {
                StartDate = _start.Value.Date,
                // Loppupäivä mukaan kokonaan: keräin ottaa viestit, joiden aika <= EndDate.
                EndDate = _end.Value.Date.AddDays(1).AddTicks(-1),
                IncludeReceived = _received.Checked,
                IncludeSent = _sent.Checked,
                IncludeSubfolders = _subfolders.Checked,
                SelectedOnly = _selectedOnly.Checked,
                IncludeDetails = _details.Checked,
                CsvFormat = _csv.Checked,
                ChooseSaveLocation = _chooseSave.Checked,
                PreviewLineCount = (int)_previewLines.Value,
                StripGreetings = _stripGreetings.Checked,
                SkipMarketing = _skipMarketing.Checked,
                GdprRequest = _gdpr.Checked,
                ContactFilter = _contact.Text.Trim(),
                SubjectFilter = _subject.Text.Trim(),
                MessageFilter = _message.Text.Trim(),
                Language = Loc.Language == "fi" ? "fi" : "en"
            };
            // On a modal form, setting DialogResult closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }
    }
}
