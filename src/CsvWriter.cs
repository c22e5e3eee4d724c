/*
 * Turns collected mail rows into a semicolon-separated text file. It writes a localized header row
 * from ExportColumns, then one line per row: the date and time from MailRow.Date, followed by the
 * shared text values. Lines end in CRLF and the file is UTF-8 with a BOM. Escape protects each
 * field against formula evaluation and quotes it when needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace OutlookExcelListaus
{
    /// <summary>
    /// Kirjoittaa sähköpostilistauksen CSV-tiedostoon.
    /// Suomen Excel avaa erottimella ; ja UTF-8-merkistön kanssa (BOM) oikein.
    /// </summary>
    public class CsvWriter
    {
        /// <summary>
        /// Used both to join fields and, in Escape, to decide when a field needs quoting.
        /// </summary>
        private const char Separator = ';';

        public void Write(string path, List<MailRow> rows, ListingOptions options)
        {
            // Sets the shared Loc.Language before headers are built, falling back to "en" for null
            // or empty; the setting stays in effect after the write.
            Loc.Language = string.IsNullOrEmpty(options.Language) ? "en" : options.Language;
            StringBuilder sb = new StringBuilder();
            AppendLine(sb, ExportColumns.Headers(options));

            foreach (MailRow r in rows)
            {
                List<string> fields = new List<string>();
                // Invariant culture fixes the digits and separators regardless of the user's
                // locale, e.g. 05.03.2024 and 14:07.
                fields.Add(r.Date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));
                fields.Add(r.Date.ToString("HH:mm", CultureInfo.InvariantCulture));
                fields.AddRange(ExportColumns.TextValues(r, options));
                AppendLine(sb, fields);
            }

            // UTF-8 BOM, jotta skandit näkyvät oikein Excelissä.
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(true));
        }

        /// <summary>
        /// Joins the escaped fields with the separator and ends the line with CRLF; an empty list
        /// yields just CRLF.
        /// </summary>
        private static void AppendLine(StringBuilder sb, List<string> fields)
        {
            for (int i = 0; i < fields.Count; i++)
            {
                if (i > 0) sb.Append(Separator);
                sb.Append(Escape(fields[i]));
            }
            sb.Append("\r\n");
        }

        /// <summary>
        /// Null or empty gives an empty field. "=SUM(A1)" becomes '=SUM(A1). Text containing ; or a
        /// quote is wrapped in quotes with inner quotes doubled, so a"b becomes "a""b". A field
        /// starting with \r gets both the prefix and the quoting.
        /// </summary>
        internal static string Escape(string field)
        {
            if (string.IsNullOrEmpty(field)) return string.Empty;
            // Kaavamerkillä alkavan kentän eteen heittomerkki, jottei Excel laske sitä kaavana.
            if ("=+-@\t\r".IndexOf(field[0]) >= 0) field = "'" + field;
            bool mustQuote = field.IndexOf(Separator) >= 0
                || field.IndexOf('"') >= 0 || field.IndexOf('\n') >= 0 || field.IndexOf('\r') >= 0;
            if (!mustQuote) return field;
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }
}
