/*
 * Builds the header list and the text-value list for both output formats from the same conditions,
 * so column counts stay aligned. Headers has two extra leading entries, date and time, which each
 * writer fills itself from MailRow.Date. TextValues starts at the type column. With details and
 * preview enabled that gives 10 headers against 2 date fields plus 8 text values.
 */
using System.Collections.Generic;

namespace OutlookExcelListaus
{
    /// <summary>
    /// Exceliin ja CSV:hen tulevat sarakkeet samasta lähteestä, jotta kieliasetukset
    /// ja valintojen mukainen rakenne pysyvät täsmälleen samoina molemmissa ulosteissa.
    /// </summary>
    public static class ExportColumns
    {
        /// <summary>
        /// The six base headers are always present, with three more for details and one for
        /// preview.
        /// </summary>
        public static List<string> Headers(ListingOptions options)
        {
            List<string> headers = new List<string>();
            headers.Add(Loc.T("xlsx.hDate"));
            headers.Add(Loc.T("xlsx.hTime"));
            headers.Add(Loc.T("xlsx.hType"));
            headers.Add(Loc.T("xlsx.hContactName"));
            headers.Add(Loc.T("xlsx.hContactEmail"));
            headers.Add(Loc.T("xlsx.hSubject"));
            // Must stay in step with the IncludeDetails check in TextValues, or values shift under
            // the wrong headers.
            if (options.IncludeDetails)
            {
                headers.Add(Loc.T("xlsx.hAttachments"));
                headers.Add(Loc.T("xlsx.hCategories"));
                headers.Add(Loc.T("xlsx.hImportance"));
            }
            // Any positive count adds the column; zero or negative omits it.
            if (options.PreviewLineCount > 0) headers.Add(Loc.T("xlsx.hPreview"));
            return headers;
        }

        /// <summary>
        /// Nulls become empty strings, so every row contributes exactly the same number of values.
        /// </summary>
        public static List<string> TextValues(MailRow r, ListingOptions options)
        {
            List<string> values = new List<string>();
            values.Add(r.Type ?? string.Empty);
            values.Add(r.PartyName ?? string.Empty);
            values.Add(r.PartyEmail ?? string.Empty);
            values.Add(r.Subject ?? string.Empty);
            if (options.IncludeDetails)
            {
                values.Add(r.Attachments ?? string.Empty);
                values.Add(r.Categories ?? string.Empty);
                values.Add(r.Importance ?? string.Empty);
            }
            // Only decides whether BodyLines is included; the count itself isn't applied here.
            if (options.PreviewLineCount > 0) values.Add(r.BodyLines ?? string.Empty);
            return values;
        }
    }
}
