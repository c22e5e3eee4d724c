/*
 * Checks what CsvWriter and XlsxWriter produce from a fixed set of MailRow objects. For CSV it
 * covers the byte-order mark, separators, quoting, the formula guard, date formats and localized
 * headers; for xlsx, the Messages and Summary sheets. The ListingOptions passed to each writer
 * choose the language, the columns (IncludeDetails, PreviewLineCount) and what the summary shows.
 * Every file goes to a unique temp path. Tests that write in Finnish set Loc.Language back to
 * English so later tests see English texts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Xunit;

namespace OutlookExcelListaus.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// The first row has a semicolon in the name, quotes in the subject and a newline in the
        /// body, so it must be quoted. The second row has no body and leaves IsReceived unset.
        /// </summary>
        private static readonly List<MailRow> Rows = new List<MailRow>
        {
            new MailRow { Date = new DateTime(2026, 3, 2, 9, 5, 0), Type = "Received", IsReceived = true, PartyName = "Virtanen; Anna",
                PartyEmail = "anna@example.com", Subject = "Say \"hi\"", BodyLines = "line 1\nline 2" },
            new MailRow { Date = new DateTime(2026, 3, 3, 14, 30, 0), Type = "Sent", PartyName = "Pekka", PartyEmail = "pekka@example.net", Subject = "Plain" }
        };

        private static string TempFile(string extension)
        {
            // The "N" format gives 32 hex digits with no dashes, which makes a fresh file name on
            // each call.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        [Fact]
        public void Csv_BomSeparatorQuotingFormulaPrefixAndDateFormats()
        {
            string path = TempFile(".csv");
            // This added row starts its fields with +, = and -, which spreadsheet programs would
            // read as formulas.
            List<MailRow> rows = new List<MailRow>(Rows)
            {
                new MailRow { Date = new DateTime(2026, 3, 18, 7, 0, 0), Type = "Received", PartyName = "+Team Alpha",
                    PartyEmail = "team@example.com", Subject = "=1+2 totals", BodyLines = "-5% off; this week" }
            };
            // Without IncludeDetails, the header has the six base columns plus Message, filled
            // from the first two preview lines.
            new CsvWriter().Write(path, rows, new ListingOptions { PreviewLineCount = 2 });

            byte[] bytes = File.ReadAllBytes(path);
            // These three bytes are the UTF-8 byte-order mark.
            Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3));
            // Fields that contain a semicolon, a quote or a newline are wrapped in quotes, and
            // inner quotes are doubled. Dates use dd.MM.yyyy and times HH:mm. Rows end in CRLF
            // while the embedded LF is kept. An empty body leaves a trailing separator. Values
            // that look like formulas get a leading apostrophe, which goes inside the quotes when
            // the field is also quoted, as in "'-5% off; this week".
            Assert.Equal("Date;Time;Type;Contact name;Contact email;Subject;Message\r\n"
                + "02.03.2026;09:05;Received;\"Virtanen; Anna\";anna@example.com;\"Say \"\"hi\"\"\";\"line 1\nline 2\"\r\n"
                + "03.03.2026;14:30;Sent;Pekka;pekka@example.net;Plain;\r\n"
                + "18.03.2026;07:00;Received;'+Team Alpha;team@example.com;'=1+2 totals;\"'-5% off; this week\"\r\n", File.ReadAllText(path));
        }

        [Fact]
        public void Csv_FinnishHeadersFollowDetailsOption()
        {
            string path = TempFile(".csv");
            // With IncludeDetails and no PreviewLineCount, the header ends with the three detail
            // columns and has no message column.
            new CsvWriter().Write(path, Rows, new ListingOptions { IncludeDetails = true, Language = "fi" });
            Loc.Language = "en";

            Assert.Equal("Päivämäärä;Kellonaika;Tyyppi;Yhteystiedon nimi;Yhteystiedon sähköposti;Aihe;Liitteet;Luokat;Tärkeys",
                File.ReadLines(path).First());
        }

        [Fact]
        public void Xlsx_MessagesLikeCsvAndSummaryCounts()
        {
            ListingOptions options = new ListingOptions
            {
                StartDate = new DateTime(2026, 3, 1), EndDate = new DateTime(2026, 3, 31, 23, 59, 59), IncludeDetails = true, PreviewLineCount = 2
            };
            string xlsx = TempFile(".xlsx"), csv = TempFile(".csv");
            new XlsxWriter().Write(xlsx, Rows, options);
            new CsvWriter().Write(csv, Rows, options);

            using (XLWorkbook workbook = new XLWorkbook(xlsx))
            {
                IXLWorksheet messages = workbook.Worksheet("Messages");
                // TrimStart drops a byte-order mark character, in case the reader keeps it on the
                // first line.
                Assert.Equal(File.ReadLines(csv).First().TrimStart('\uFEFF'),
                    string.Join(";", messages.Row(1).CellsUsed().Select(c => c.GetString())));
                // The Date column holds a real DateTime cell with only the date part; the time
                // goes to column 2, formatted as 09:05.
                Assert.Equal(XLDataType.DateTime, messages.Cell(2, 1).DataType);
                Assert.Equal(new DateTime(2026, 3, 2), messages.Cell(2, 1).GetDateTime());
                Assert.Equal("09:05", messages.Cell(2, 2).GetFormattedString());
                // The body is in column 10, after the six base columns and the three detail
                // columns.
                Assert.Equal("line 1\nline 2", messages.Cell(2, 10).GetString());

                Dictionary<string, string> summary = Summary(workbook.Worksheet("Summary"));
                // The range is shown as dd.MM.yyyy joined by an en dash. The end time of 23:59:59
                // still shows as 31.03.2026.
                Assert.Equal("01.03.2026 – 31.03.2026", summary["Date range"]);
                Assert.Equal("2", summary["Messages total"]);
                Assert.Equal("1", summary["Received"]);
                Assert.Equal("1", summary["Sent"]);
                // A non-GDPR export writes no "Export type" row.
                Assert.False(summary.ContainsKey("Export type"));
            }
        }

        [Fact]
        public void Xlsx_FinnishGdprSummary()
        {
            string path = TempFile(".xlsx");
            // A GDPR export in Finnish gives Finnish sheet names. Its summary records the contact
            // filter as the registered person and adds the Loc.GdprInfoUrl link.
            new XlsxWriter().Write(path, Rows, new ListingOptions { GdprRequest = true, ContactFilter = "anna@example.com", Language = "fi" });
            Loc.Language = "en";

            using (XLWorkbook workbook = new XLWorkbook(path))
            {
                Assert.Equal(new[] { "Viestit", "Yhteenveto" }, workbook.Worksheets.Select(s => s.Name));
                Assert.Equal("Päivämäärä", workbook.Worksheet("Viestit").Cell(1, 1).GetString());
                Dictionary<string, string> summary = Summary(workbook.Worksheet("Yhteenveto"));
                Assert.Equal("anna@example.com", summary["Rekisteröity (hakuehto)"]);
                Assert.Equal(Loc.GdprInfoUrl, summary["Lisätietoja"]);
            }
        }

        [Fact]
        public void Xlsx_SelectedOnlyHasScopeNoteAndNoDateRange()
        {
            string path = TempFile(".xlsx");
            // An export of selected items gets a Scope note instead of a date range, because a
            // selection ignores dates.
            new XlsxWriter().Write(path, Rows, new ListingOptions { SelectedOnly = true });

            using (XLWorkbook workbook = new XLWorkbook(path))
            {
                Dictionary<string, string> summary = Summary(workbook.Worksheet("Summary"));
                Assert.Equal(Loc.T("xlsx.sSelectedNoteText"), summary["Scope"]);
                Assert.False(summary.ContainsKey("Date range"));
            }
        }

        /// <summary>
        /// Column A of each used row becomes the key and column B the value; a repeated key keeps
        /// the later row.
        /// </summary>
        private static Dictionary<string, string> Summary(IXLWorksheet sheet)
        {
            Dictionary<string, string> facts = new Dictionary<string, string>();
            foreach (IXLRow row in sheet.RowsUsed())
                facts[row.Cell(1).GetString()] = row.Cell(2).GetString();
            return facts;
        }
    }
}
