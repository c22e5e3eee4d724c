/*
 * Holds, as plain settable properties, the choices made in the options dialog: date range, message
 * types, filters, output format and extras. The collector and the writers read it. Booleans
 * default to false and PreviewLineCount to 0, meaning no preview column. The string filters start
 * empty rather than null, and Language starts as "en".
 */
using System;

namespace OutlookExcelListaus
{
    /// <summary>
    /// Näytä-ikkunassa (OptionsForm) valitut asetukset: aikaväli, mitä tyyppejä sekä lisätiedot.
    /// </summary>
    public class ListingOptions
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IncludeSent { get; set; }
        public bool IncludeReceived { get; set; }

        public bool IncludeSubfolders { get; set; }
        public bool SelectedOnly { get; set; }
        public bool IncludeDetails { get; set; }
        /// <summary>
        /// True selects a .csv file and CsvWriter; false selects .xlsx and XlsxWriter.
        /// </summary>
        public bool CsvFormat { get; set; }
        public bool ChooseSaveLocation { get; set; }
        /// <summary>
        /// Values above zero add a preview column to both outputs.
        /// </summary>
        public int PreviewLineCount { get; set; }
        public bool StripGreetings { get; set; }
        public bool SkipMarketing { get; set; }
        public bool GdprRequest { get; set; }
        /// <summary>
        /// Initialized to empty strings so readers never meet null unless a caller assigns it.
        /// </summary>
        public string ContactFilter { get; set; } = string.Empty;
        public string SubjectFilter { get; set; } = string.Empty;
        public string MessageFilter { get; set; } = string.Empty;
        /// <summary>
        /// CsvWriter also falls back to "en" if this is set to null or empty.
        /// </summary>
        public string Language { get; set; } = "en";
    }
}
