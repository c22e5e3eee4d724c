/*
 * Writes a two-sheet workbook with ClosedXML. The messages sheet takes its header row and text
 * columns from ExportColumns, and the summary sheet holds label and value pairs built from the
 * options and row counts. Write first sets the shared Loc.Language from the options, so every
 * sheet name, header and label comes out in the language chosen in the dialog, and that setting
 * stays in effect afterwards. The workbook is built and saved inside a using block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ClosedXML.Excel;

namespace OutlookExcelListaus
{
    /// <summary>
    /// Kirjoittaa sähköpostilistauksen Excel-työkirjaan (CsvWriterin kaksonen): viestit-välilehti
    /// samoilla sarakkeilla kuin CSV sekä yhteenveto-välilehti valinnoista.
    /// </summary>
    public class XlsxWriter
    {
        public void Write(string path, List<MailRow> rows, ListingOptions options)
        {
            // A null or empty language falls back to en.
            Loc.Language = string.IsNullOrEmpty(options.Language) ? "en" : options.Language;
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add(Loc.T("xlsx.sheetMessages"));
                List<string> headers = ExportColumns.Headers(options);
                // ClosedXML numbers rows and columns from 1, so header c goes in column c + 1 of
                // row 1.
                for (int c = 0; c < headers.Count; c++)
                    sheet.Cell(1, c + 1).Value = headers[c];
                sheet.Row(1).Style.Font.Bold = true;

                int row = 2;
                foreach (MailRow r in rows)
                {
                    // Columns 1 and 2 hold the date and the time of day as typed values with
                    // display formats. The values from TextValues follow from column 3 on.
                    sheet.Cell(row, 1).Value = r.Date.Date;
                    sheet.Cell(row, 1).Style.DateFormat.Format = "dd.MM.yyyy";
                    sheet.Cell(row, 2).Value = r.Date.TimeOfDay;
                    sheet.Cell(row, 2).Style.DateFormat.Format = "HH:mm";
                    List<string> values = ExportColumns.TextValues(r, options);
                    for (int c = 0; c < values.Count; c++)
                        sheet.Cell(row, c + 3).Value = values[c];
                    row++;
                }
                // Row 1 stays visible while scrolling; widths are fitted only after all rows are
                // written, so they match the data.
                sheet.SheetView.FreezeRows(1);
                sheet.Columns().AdjustToContents();

                WriteSummary(workbook.Worksheets.Add(Loc.T("xlsx.sheetSummary")), rows, options);
                workbook.SaveAs(path);
            }
        }

        private static void WriteSummary(IXLWorksheet sheet, List<MailRow> rows, ListingOptions options)
        {
            // Rows not marked IsReceived count as sent, so Sent is Total minus Received: 10 rows
            // with 4 received give 6 sent.
            int received = rows.FindAll(r => r.IsReceived).Count;
            List<string[]> facts = new List<string[]>();
            // The first pair becomes row 1, which is made bold further down.
            facts.Add(new[] { Loc.T("xlsx.sField"), Loc.T("xlsx.sValue") });
            // Valituista viesteistä vietäessä aikaväliä ei käytetä.
            if (!options.SelectedOnly)
                facts.Add(new[] { Loc.T("xlsx.sRange"), options.StartDate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture)
                    + " – " + options.EndDate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) });
            facts.Add(new[] { Loc.T("xlsx.sTotal"), rows.Count.ToString(CultureInfo.InvariantCulture) });
            facts.Add(new[] { Loc.T("xlsx.sReceived"), received.ToString(CultureInfo.InvariantCulture) });
            facts.Add(new[] { Loc.T("xlsx.sSent"), (rows.Count - received).ToString(CultureInfo.InvariantCulture) });
            facts.Add(new[] { Loc.T("xlsx.sGenerated"), DateTime.Now.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture) });
            facts.Add(new[] { Loc.T("xlsx.sContactNote"), Loc.T("xlsx.sContactNoteText") });
            if (options.SelectedOnly)
                facts.Add(new[] { Loc.T("xlsx.sSelectedNote"), Loc.T("xlsx.sSelectedNoteText") });
            if (options.PreviewLineCount > 0)
            {
                // Preview notes appear only when PreviewLineCount is above 0. The strip note
                // depends on that too, so StripGreetings with 0 lines adds nothing.
                facts.Add(new[] { Loc.T("xlsx.sPreviewNote"), string.Format(Loc.T("xlsx.sPreviewNoteText"), options.PreviewLineCount) });
                if (options.StripGreetings)
                    facts.Add(new[] { Loc.T("xlsx.sPreviewNote"), Loc.T("xlsx.sStripNoteText") });
            }
            if (!string.IsNullOrEmpty(options.ContactFilter))
                facts.Add(new[] { Loc.T("xlsx.sFilterContact"), options.ContactFilter });
            if (!string.IsNullOrEmpty(options.SubjectFilter))
                facts.Add(new[] { Loc.T("xlsx.sFilterSubject"), options.SubjectFilter });
            if (!string.IsNullOrEmpty(options.MessageFilter))
                facts.Add(new[] { Loc.T("xlsx.sFilterMessage"), options.MessageFilter });
            if (options.SkipMarketing)
                facts.Add(new[] { Loc.T("xlsx.sSkipMarketing"), Loc.T("xlsx.sYes") });
            if (options.GdprRequest)
            {
                facts.Add(new[] { Loc.T("xlsx.gdprType"), Loc.T("xlsx.gdprTypeText") });
                // The GDPR subject is the contact filter, which OptionsForm requires to be
                // non-empty when a GDPR request is ticked.
                facts.Add(new[] { Loc.T("xlsx.gdprSubject"), options.ContactFilter });
                facts.Add(new[] { Loc.T("xlsx.gdprScope"), Loc.T("xlsx.gdprScopeText") });
                facts.Add(new[] { Loc.T("xlsx.gdprNote"), Loc.T("xlsx.gdprNoteText") });
                facts.Add(new[] { Loc.T("xlsx.gdprMoreInfo"), Loc.GdprInfoUrl });
            }

            // Pair i goes to row i + 1, label in column 1 and value in column 2.
            for (int i = 0; i < facts.Count; i++)
            {
                sheet.Cell(i + 1, 1).Value = facts[i][0];
                sheet.Cell(i + 1, 2).Value = facts[i][1];
            }
            sheet.Row(1).Style.Font.Bold = true;
            sheet.Column(1).AdjustToContents();
            // Fixed width of 100 with wrapping, so long note texts break into lines instead of
            // widening the column.
            sheet.Column(2).Width = 100;
            sheet.Column(2).Style.Alignment.WrapText = true;
        }
    }
}
