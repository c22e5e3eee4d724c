/*
 * Drives OptionsForm, ProgressForm and AboutForm the way a user would. ShowOptions opens the
 * options dialog modally through TestSupport.WithDialogs and runs a drive action on its controls
 * inside the modal loop. It then returns the message box texts and the DialogResult. Controls are
 * found by localized text (ByText) or by position in the control tree (All), so these tests depend
 * on the order in which the dialog adds its controls. The tests cover validation messages, the
 * Result options, date presets, GDPR overrides, the Finnish relabel, the cancel flag and the
 * version label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace OutlookExcelListaus.Tests
{
    public class FormTests
    {
        public FormTests()
        {
            Loc.Language = "en";
        }

        /// <summary>Shows the dialog as Connect does, <paramref name="drive"/> works its controls; returns the message box texts.</summary>
        private static List<string> ShowOptions(OptionsForm options, Action drive, out DialogResult result)
        {
            // ShowDialog returns only after the form closes inside WithDialogs, so the closure
            // captures its result in this variable.
            DialogResult shown = DialogResult.None;
            List<string> messages = TestSupport.WithDialogs(() => shown = options.ShowDialog(), form =>
            {
                // Message boxes never reach this callback, because WithDialogs closes them itself.
                // Any form other than this dialog is ignored.
                if (form != options) return;
                drive();
                // If validation kept the dialog open, closing it here ends the modal loop. A modal
                // form ended by Close reports DialogResult.Cancel.
                if (options.Visible) options.Close();
            });
            result = shown;
            return messages;
        }

        private static void ClickExport(OptionsForm form)
        {
            TestSupport.ByText<Button>(form, "form.ok").PerformClick();
        }

        private static CheckBox Check(OptionsForm form, string key)
        {
            return TestSupport.ByText<CheckBox>(form, key);
        }

        [Fact]
        public void Export_EachWrongInputShowsItsMessageAndKeepsDialogOpen()
        {
            using (OptionsForm form = new OptionsForm())
            {
                List<DateTimePicker> dates = TestSupport.All<DateTimePicker>(form);
                List<bool> openAfterClick = new List<bool>();
                DialogResult result;
                // Three invalid states are tried in order: no message type, an end date before the
                // start date, and GDPR with no contact. Each should show its own message and leave
                // the dialog visible.
                List<string> messages = ShowOptions(form, () =>
                {
                    Check(form, "form.received").Checked = false;
                    Check(form, "form.sent").Checked = false;
                    ClickExport(form);
                    openAfterClick.Add(form.Visible);
                    Check(form, "form.sent").Checked = true;
                    dates[1].Value = dates[0].Value.AddDays(-1);
                    ClickExport(form);
                    openAfterClick.Add(form.Visible);
                    dates[1].Value = dates[0].Value;
                    Check(form, "form.gdpr").Checked = true;
                    ClickExport(form);
                    openAfterClick.Add(form.Visible);
                }, out result);

                Assert.Equal(new[] { Loc.T("form.needType"), Loc.T("form.endBeforeStart"), Loc.T("form.gdprNeedsContact") }, messages);
                Assert.Equal(new[] { true, true, true }, openAfterClick);
                Assert.Equal(DialogResult.Cancel, result);
                // Result stays null when the dialog ends without a valid export.
                Assert.Null(form.Result);
            }
        }

        [Fact]
        public void Export_ResultHasWholeEndDayAndChosenOptions()
        {
            using (OptionsForm form = new OptionsForm())
            {
                DialogResult result;
                List<string> messages = ShowOptions(form, () =>
                {
                    List<DateTimePicker> dates = TestSupport.All<DateTimePicker>(form);
                    // The times of day are deliberate. The start is cut back to midnight, and the
                    // end is pushed to the last tick of its day, which is 1 April 2026 minus one
                    // tick.
                    dates[0].Value = new DateTime(2026, 3, 1, 15, 0, 0);
                    dates[1].Value = new DateTime(2026, 3, 31, 9, 0, 0);
                    List<TextBox> filters = TestSupport.All<TextBox>(form);
                    // The first TextBox is the contact filter and the second is the subject
                    // filter. The contact text is trimmed, so " anna " becomes "anna".
                    filters[0].Text = " anna ";
                    filters[1].Text = "Invoice";
                    Check(form, "form.details").Checked = true;
                    Check(form, "form.csv").Checked = true;
                    // The first NumericUpDown sets PreviewLineCount.
                    TestSupport.All<NumericUpDown>(form)[0].Value = 3;
                    ClickExport(form);
                }, out result);

                Assert.Empty(messages);
                Assert.Equal(DialogResult.OK, result);
                ListingOptions options = form.Result;
                Assert.Equal(new DateTime(2026, 3, 1), options.StartDate);
                Assert.Equal(new DateTime(2026, 4, 1).AddTicks(-1), options.EndDate);
                Assert.Equal("anna", options.ContactFilter);
                Assert.Equal("Invoice", options.SubjectFilter);
                Assert.True(options.IncludeDetails && options.CsvFormat && options.IncludeReceived && options.IncludeSent);
                Assert.Equal(3, options.PreviewLineCount);
                // With the language box untouched, Result.Language is "en".
                Assert.Equal("en", options.Language);
            }
        }

        [Fact]
        public void Preset_SetsDatesAndHandEditReturnsToCustom()
        {
            using (OptionsForm form = new OptionsForm())
            {
                // The second ComboBox is the date preset. As checked here, index 4 runs from 1
                // January to today, index 1 covers the last seven days, and index 0 is custom.
                ComboBox preset = TestSupport.All<ComboBox>(form)[1];
                List<DateTimePicker> dates = TestSupport.All<DateTimePicker>(form);
                preset.SelectedIndex = 4;
                Assert.Equal(new DateTime(DateTime.Today.Year, 1, 1), dates[0].Value.Date);
                Assert.Equal(DateTime.Today, dates[1].Value.Date);
                preset.SelectedIndex = 1;
                Assert.Equal(DateTime.Today.AddDays(-7), dates[0].Value.Date);
                // Editing a date by hand moves the preset back to index 0.
                dates[0].Value = dates[0].Value.AddDays(-1);
                Assert.Equal(0, preset.SelectedIndex);
            }
        }

        [Fact]
        public void Gdpr_CoversBothTypesDefaultFoldersAndNoMarketingSkip()
        {
            using (OptionsForm form = new OptionsForm())
            {
                DialogResult result;
                // Sent is switched off and subfolders and skip-marketing are switched on before
                // GDPR. The assertions show that GDPR forces both types on and turns subfolders,
                // skip-marketing and SelectedOnly off.
                ShowOptions(form, () =>
                {
                    Check(form, "form.sent").Checked = false;
                    Check(form, "form.subfolders").Checked = true;
                    Check(form, "form.skipMarketing").Checked = true;
                    Check(form, "form.gdpr").Checked = true;
                    TestSupport.All<TextBox>(form)[0].Text = "anna@example.com";
                    ClickExport(form);
                }, out result);

                ListingOptions options = form.Result;
                Assert.True(options.GdprRequest && options.IncludeReceived && options.IncludeSent);
                Assert.False(options.SkipMarketing || options.IncludeSubfolders || options.SelectedOnly);
            }
        }

        [Fact]
        public void Suomi_RelabelsDialogAndSetsResultLanguage()
        {
            using (OptionsForm form = new OptionsForm())
            {
                DialogResult result;
                List<string> texts = new List<string>();
                ShowOptions(form, () =>
                {
                    // The first ComboBox chooses the language, and index 1 relabels the open
                    // dialog at once. Both the first control's label and the preset's first item
                    // change to Finnish texts.
                    TestSupport.All<ComboBox>(form)[0].SelectedIndex = 1;
                    texts.Add(form.Controls[0].Text);
                    texts.Add((string)TestSupport.All<ComboBox>(form)[1].Items[0]);
                    ClickExport(form);
                }, out result);

                Assert.Equal(new[] { "Kieli:", "Mukautettu" }, texts);
                // Loc.Language may stay Finnish after this test; the constructor sets it back for
                // the next one.
                Assert.Equal("fi", form.Result.Language);
            }
        }

        [Fact]
        public void Progress_CancelSetsCancelled()
        {
            using (ProgressForm progress = new ProgressForm())
            {
                // Report alone leaves Cancelled false; only the Cancel button sets it.
                progress.Show();
                progress.Report(3, 1);
                Assert.False(progress.Cancelled);
                TestSupport.ByText<Button>(progress, "progress.cancel").PerformClick();
                Assert.True(progress.Cancelled);
                progress.Close();
            }
        }

        [Fact]
        public void About_ShowsFileVersion()
        {
            using (AboutForm about = new AboutForm())
            {
                // The version is read from the assembly file and pinned to 1.0.0.0. The label must
                // show it after the English "Version " prefix.
                string version = FileVersionInfo.GetVersionInfo(typeof(AboutForm).Assembly.Location).FileVersion;
                Assert.Equal("1.0.0.0", version);
                Assert.Contains(TestSupport.All<Label>(about), l => l.Text == "Version " + version);
            }
        }
    }
}
