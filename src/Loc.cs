/*
 * Holds every user-facing string for the dialog, tooltips, message boxes, progress window, about
 * box and exported workbook in two tables, English and Finnish. Both tables use the same dotted
 * keys, and the part before the dot groups each string by where it appears. Callers set the shared
 * static Language field once and then call T with a key. T reads Language on every call, so
 * changing it affects all later lookups without a reset. Some values are composite format strings
 * with {0} or {1} placeholders, and callers fill these in after lookup.
 */
using System;
using System.Collections.Generic;

namespace OutlookExcelListaus
{
    /// <summary>Static UI/export string bank for English (default) and Finnish.</summary>
    public static class Loc
    {
        /// <summary>
        /// These three constants are kept outside the string tables, so they are the same whatever
        /// Language holds. Because they are const, C# copies their values into each compiled
        /// caller. Any other assembly that reads them keeps the old value until it is rebuilt.
        /// ProductName has the same text as the "form.title" entry in both tables, but the two are
        /// separate. Changing one does not change the other.
        /// </summary>
        public const string ProductName = "Outlook: Search to Export";
        /// <summary>
        /// The homepage address is not translated and is not looked up through T. Callers read it
        /// directly, so it is identical for English and Finnish users.
        /// </summary>
        public const string HomepageUrl = "https://exporter.example/OutlookExporter";
        /// <summary>
        /// The GDPR guide address is kept apart from the "form.moreInfo" and "xlsx.gdprMoreInfo"
        /// labels. Those labels are translated, but the address they point to stays the same for
        /// both languages.
        /// </summary>
        public const string GdprInfoUrl = "https://exporter.example/OutlookExporter/gdpr-request";

        /// <summary>
        /// Public and mutable, and shared by every caller in the process. T compares it with ==
        /// against "fi", which is ordinal and case-sensitive. Only the exact value "fi" selects the
        /// Finnish table. Any other value, including "FI", "fi-FI", an empty string or null, reads
        /// the English table first. With the default "en", lookups go straight to English and never
        /// touch the Finnish table.
        /// </summary>
        public static string Language = "en";

        /// <summary>
        /// Returns the text for a key in the current language using a three-step fallback: the
        /// selected table, then English, then the key itself. A missing entry therefore shows up as
        /// its raw key in the UI or workbook instead of throwing an exception. A null key is not
        /// guarded here, and Dictionary.TryGetValue throws ArgumentNullException for a null key.
        /// Returned format strings still contain their placeholders; string.Format is left to the
        /// caller.
        /// </summary>
        public static string T(string key)
        {
            // A single out variable serves both lookups. Its value only matters after a
            // TryGetValue call that returned true.
            string s;
            // The conditional expression picks the table for this call only. Example: with
            // Language "fi" and key "form.cancel", the Finnish table holds the key and "Peruuta"
            // is returned at once. Keys are matched with the dictionary's default comparer, which
            // is case-sensitive, so "Form.Cancel" does not match. That lookup falls through to the
            // next step.
            if ((Language == "fi" ? Fi : En).TryGetValue(key, out s))
                return s;
            // This step is reached when the selected table lacks the key. When Language is not
            // "fi", English is searched a second time, which gives the same miss. Example: key
            // "xlsx.hNotThere" under either language is in neither table, so the string
            // "xlsx.hNotThere" itself is returned. A key present only in English would come back
            // in English even when Finnish is selected.
            return En.TryGetValue(key, out s) ? s : key;
        }

        /// <summary>
        /// The English table is the final source for any key, because T always searches it before
        /// falling back to the key. The prefixes group the entries. "form." holds dialog labels and
        /// validation texts. "tip." holds tooltips. "msg." holds message boxes. "progress." holds
        /// the progress window, where {0} is the processed count and {1} the matched count.
        /// "about." holds the about box, where {0} is a version. "xlsx." holds sheet names, column
        /// headers and summary rows; "xlsx.sPreviewNoteText" takes the line count as {0}. The index
        /// initializer assigns through the indexer, so a duplicated key silently keeps its last
        /// value instead of throwing.
        /// </summary>
        private static readonly Dictionary<string, string> En = new Dictionary<string, string>
        {
            ["form.title"] = "Outlook: Search to Export",
            ["form.language"] = "Language:",
            ["form.preset"] = "Date range:",
            ["form.presetCustom"] = "Custom",
            ["form.preset7"] = "Last 7 days",
            ["form.preset30"] = "Last 30 days",
            ["form.preset90"] = "Last 3 months",
            ["form.presetYear"] = "This year",
            ["form.start"] = "Start date:",
            ["form.end"] = "End date:",
            ["form.received"] = "Received",
            ["form.sent"] = "Sent",
            ["form.subfolders"] = "Include subfolders",
            ["form.selectedOnly"] = "Export selected messages only",
            ["form.details"] = "Include attachments, categories and importance",
            ["form.csv"] = "Export as CSV (instead of Excel)",
            ["form.chooseSave"] = "Choose where to save the file",
            ["form.filters"] = "Filters",
            ["form.contact"] = "Contact:",
            ["form.subject"] = "Subject:",
            ["form.message"] = "Message:",
            ["form.previewLines"] = "Message lines to export (0–10):",
            ["form.stripGreetings"] = "Strip greetings",
            ["form.skipMarketing"] = "Skip marketing email",
            ["form.gdpr"] = "GDPR request",
            ["form.moreInfo"] = "More information",
            ["form.about"] = "About…",
            ["form.ok"] = "Export",
            ["form.cancel"] = "Cancel",
            ["form.needType"] = "Select at least one of: Received or Sent.",
            ["form.endBeforeStart"] = "The end date cannot be before the start date.",
            ["form.gdprNeedsContact"] = "A GDPR request export requires the Contact field: enter the name or e-mail address of the data subject.",
            ["form.noSelection"] = "No messages are selected in Outlook.",
            ["form.saveTitle"] = "Save export as",

            ["tip.preset"] = "Quick date range selection. Choosing a preset updates the start and end dates; editing the dates switches back to Custom.",
            ["tip.subfolders"] = "Also search the subfolders of the Inbox and Sent Items folders.",
            ["tip.selectedOnly"] = "Export only the messages currently selected in the Outlook message list. Date range and folder choices are ignored; filters still apply.",
            ["tip.details"] = "Add three columns to the export: attachment names, categories and importance.",
            ["tip.csv"] = "Write a CSV text file (UTF-8, semicolon-separated) instead of an Excel workbook.",
            ["tip.chooseSave"] = "Ask where to save the file. Otherwise the file is created in a temporary folder and opened directly.",
            ["tip.language"] = "Language of the dialog and of the exported Excel file. Default is English.",
            ["tip.start"] = "First day of the export range (inclusive).",
            ["tip.end"] = "Last day of the export range (inclusive).",
            ["tip.received"] = "Include messages from the Inbox (default Inbox folder, subfolders are not included).",
            ["tip.sent"] = "Include messages from the Sent Items folder.",
            ["tip.contact"] = "Only include messages where this text matches the sender (received messages) or a recipient (sent messages). Matches both display names and e-mail addresses. Leave empty for no filtering.",
            ["tip.subject"] = "Only include messages whose subject contains this text. Leave empty for no filtering.",
            ["tip.message"] = "Only include messages whose body contains this text. Note: reading message bodies makes the export slower. Leave empty for no filtering.",
            ["tip.previewLines"] = "How many text lines of each message body are included in the export (0 = no message column).",
            ["tip.stripGreetings"] = "Remove short greeting lines (Hi, Hello, Moi, Hei…) and extra blank lines from the beginning of the message before picking the exported lines.",
            ["tip.skipMarketing"] = "Skip newsletters and marketing messages. Detection is based on message headers (List-Unsubscribe, List-Id, Precedence: bulk) and typical sender addresses such as noreply@ or newsletter@.",
            ["tip.gdpr"] = "Search both Received and Sent messages where the given contact appears as sender or recipient, for answering a GDPR data subject access request (Article 15). Marketing messages are never skipped in this mode.",
            ["tip.moreInfo"] = "Opens the GDPR request guide: what the export must contain, what may be left out, who may request and how often.",
            ["tip.about"] = "Version information and homepage.",
            ["tip.ok"] = "Collect the messages and open the result in Excel.",
            ["tip.cancel"] = "Close without exporting.",

            ["msg.noOutlook"] = "The Outlook connection is not available.",
            ["msg.noMessages"] = "No messages were found with the selected criteria.",
            ["msg.exportFailed"] = "Creating the export failed:",

            ["progress.title"] = "Exporting…",
            ["progress.status"] = "Processed {0} messages, {1} matched…",
            ["progress.cancel"] = "Cancel",

            ["about.title"] = "About",
            ["about.version"] = "Version {0}",
            ["about.copyright"] = "© Sample Company 2026",
            ["about.homepage"] = "Homepage:",
            ["about.close"] = "Close",
            ["about.latest"] = "Latest version: {0}",
            ["about.upToDate"] = "You have the latest version.",

            ["xlsx.sheetMessages"] = "Messages",
            ["xlsx.sheetSummary"] = "Summary",
            ["xlsx.hDate"] = "Date",
            ["xlsx.hTime"] = "Time",
            ["xlsx.hType"] = "Type",
            ["xlsx.hContactName"] = "Contact name",
            ["xlsx.hContactEmail"] = "Contact email",
            ["xlsx.hSubject"] = "Subject",
            ["xlsx.hAttachments"] = "Attachments",
            ["xlsx.hCategories"] = "Categories",
            ["xlsx.hImportance"] = "Importance",
            ["xlsx.hPreview"] = "Message",
            ["xlsx.impHigh"] = "High",
            ["xlsx.impLow"] = "Low",
            ["xlsx.typeReceived"] = "Received",
            ["xlsx.typeSent"] = "Sent",
            ["xlsx.sField"] = "Field",
            ["xlsx.sValue"] = "Value",
            ["xlsx.sRange"] = "Date range",
            ["xlsx.sTotal"] = "Messages total",
            ["xlsx.sReceived"] = "Received",
            ["xlsx.sSent"] = "Sent",
            ["xlsx.sGenerated"] = "Generated",
            ["xlsx.sContactNote"] = "Note",
            ["xlsx.sContactNoteText"] = "The Contact name and Contact email columns contain the sender for received messages and the recipient(s) for sent messages.",
            ["xlsx.sSelectedNote"] = "Scope",
            ["xlsx.sSelectedNoteText"] = "The export contains only the messages that were selected in Outlook.",
            ["xlsx.sPreviewNote"] = "Message column",
            ["xlsx.sPreviewNoteText"] = "The Message column contains the first {0} non-empty text line(s) of each message.",
            ["xlsx.sStripNoteText"] = "Short greeting lines were removed from the beginning of the messages.",
            ["xlsx.sFilterContact"] = "Contact filter",
            ["xlsx.sFilterSubject"] = "Subject filter",
            ["xlsx.sFilterMessage"] = "Message filter",
            ["xlsx.sSkipMarketing"] = "Marketing messages skipped",
            ["xlsx.sYes"] = "Yes",
            ["xlsx.gdprType"] = "Export type",
            ["xlsx.gdprTypeText"] = "GDPR data subject access request (Article 15 GDPR)",
            ["xlsx.gdprSubject"] = "Data subject (search term)",
            ["xlsx.gdprScope"] = "Search scope",
            ["xlsx.gdprScopeText"] = "Received and sent messages in the default Inbox and Sent Items folders where the data subject appears as sender or recipient. Subfolders, archives and shared mailboxes are not included – search them separately if used.",
            ["xlsx.gdprNote"] = "Before disclosure",
            ["xlsx.gdprNoteText"] = "Review the export before giving it to the requester: remove or redact personal data of third parties and information that would adversely affect the rights and freedoms of others (Article 15(4) GDPR).",
            ["xlsx.gdprMoreInfo"] = "More information",
        };

        private static readonly Dictionary<string, string> Fi = new Dictionary<string, string>
        {
            ["form.title"] = "Outlook: Search to Export",
            ["form.language"] = "Kieli:",
            ["form.preset"] = "Aikaväli:",
            ["form.presetCustom"] = "Mukautettu",
            ["form.preset7"] = "Viimeiset 7 päivää",
            ["form.preset30"] = "Viimeiset 30 päivää",
            ["form.preset90"] = "Viimeiset 3 kuukautta",
            ["form.presetYear"] = "Tämä vuosi",
            ["form.start"] = "Alkupäivä:",
            ["form.end"] = "Loppupäivä:",
            ["form.received"] = "Vastaanotetut",
            ["form.sent"] = "Lähetetyt",
            ["form.subfolders"] = "Sisällytä alikansiot",
            ["form.selectedOnly"] = "Vie vain valitut viestit",
            ["form.details"] = "Sisällytä liitteet, luokat ja tärkeys",
            ["form.csv"] = "Vie CSV-muodossa (Excelin sijaan)",
            ["form.chooseSave"] = "Valitse tallennuspaikka",
            ["form.filters"] = "Suodattimet",
            ["form.contact"] = "Yhteystieto:",
            ["form.subject"] = "Aihe:",
            ["form.message"] = "Viesti:",
            ["form.previewLines"] = "Viestin rivejä exportiin (0–10):",
            ["form.stripGreetings"] = "Poista tervehdykset",
            ["form.skipMarketing"] = "Ohita markkinointiviestit",
            ["form.gdpr"] = "GDPR-tietopyyntö",
            ["form.moreInfo"] = "Lisätietoja",
            ["form.about"] = "Tietoja…",
            ["form.ok"] = "Vie Exceliin",
            ["form.cancel"] = "Peruuta",
            ["form.needType"] = "Valitse vähintään toinen: Vastaanotetut tai Lähetetyt.",
            ["form.endBeforeStart"] = "Loppupäivä ei voi olla ennen alkupäivää.",
            ["form.gdprNeedsContact"] = "GDPR-tietopyyntö vaatii Yhteystieto-kentän: anna rekisteröidyn nimi tai sähköpostiosoite.",
            ["form.noSelection"] = "Outlookissa ei ole valittuja viestejä.",
            ["form.saveTitle"] = "Tallenna vienti nimellä",

            ["tip.preset"] = "Aikavälin pikavalinta. Valinta päivittää alku- ja loppupäivän; päivien muokkaus palauttaa Mukautettu-tilaan.",
            ["tip.subfolders"] = "Käy läpi myös Saapuneet- ja Lähetetyt-kansioiden alikansiot.",
            ["tip.selectedOnly"] = "Vie vain Outlookin viestilistassa valittuna olevat viestit. Aikaväli ja kansiovalinnat ohitetaan; suodattimet toimivat silti.",
            ["tip.details"] = "Lisää vientiin kolme saraketta: liitteiden nimet, luokat ja tärkeys.",
            ["tip.csv"] = "Kirjoita CSV-tekstitiedosto (UTF-8, puolipiste-erotin) Excel-työkirjan sijaan.",
            ["tip.chooseSave"] = "Kysy minne tiedosto tallennetaan. Muuten tiedosto luodaan väliaikaiskansioon ja avataan suoraan.",
            ["tip.language"] = "Dialogin ja Excel-tiedoston kieli. Oletus on englanti.",
            ["tip.start"] = "Aikavälin ensimmäinen päivä (mukaan lukien).",
            ["tip.end"] = "Aikavälin viimeinen päivä (mukaan lukien).",
            ["tip.received"] = "Sisällytä Saapuneet-kansion viestit (oletuskansio, alikansioita ei käydä läpi).",
            ["tip.sent"] = "Sisällytä Lähetetyt-kansion viestit.",
            ["tip.contact"] = "Ota mukaan vain viestit, joissa tämä teksti täsmää lähettäjään (saapuneet) tai vastaanottajaan (lähetetyt). Vertaa sekä nimiä että sähköpostiosoitteita. Tyhjä = ei suodatusta.",
            ["tip.subject"] = "Ota mukaan vain viestit, joiden aihe sisältää tämän tekstin. Tyhjä = ei suodatusta.",
            ["tip.message"] = "Ota mukaan vain viestit, joiden teksti sisältää tämän. Huom: viestirunkojen lukeminen hidastaa vientiä. Tyhjä = ei suodatusta.",
            ["tip.previewLines"] = "Montako tekstiriviä viestin alusta otetaan mukaan exportiin (0 = ei viestisaraketta).",
            ["tip.stripGreetings"] = "Poista lyhyet tervehdysrivit (Hi, Hello, Moi, Hei…) ja ylimääräiset tyhjät rivit viestin alusta ennen rivien poimintaa.",
            ["tip.skipMarketing"] = "Ohita uutiskirjeet ja markkinointiviestit. Tunnistus perustuu viestin otsakkeisiin (List-Unsubscribe, List-Id, Precedence: bulk) ja tyypillisiin lähettäjäosoitteisiin kuten noreply@ tai newsletter@.",
            ["tip.gdpr"] = "Hakee sekä saapuneista että lähetetyistä kaikki viestit, joissa annettu yhteystieto on lähettäjänä tai vastaanottajana – GDPR:n 15 artiklan tietopyyntöön vastaamista varten. Markkinointiviestejä ei ohiteta tässä tilassa.",
            ["tip.moreInfo"] = "Avaa GDPR-tietopyyntöoppaan: mitä exportin pitää sisältää, mitä saa jättää pois, kuka saa pyytää ja kuinka usein.",
            ["tip.about"] = "Versiotiedot ja kotisivu.",
            ["tip.ok"] = "Kerää viestit ja avaa tulos Excelissä.",
            ["tip.cancel"] = "Sulje viemättä.",

            ["msg.noOutlook"] = "Outlook-yhteyttä ei ole saatavilla.",
            ["msg.noMessages"] = "Valituilla ehdoilla ei löytynyt yhtään viestiä.",
            ["msg.exportFailed"] = "Viennin luonti epäonnistui:",

            ["progress.title"] = "Viedään…",
            ["progress.status"] = "Käsitelty {0} viestiä, {1} osumaa…",
            ["progress.cancel"] = "Peruuta",

            ["about.title"] = "Tietoja",
            ["about.version"] = "Versio {0}",
            ["about.copyright"] = "© Sample Company 2026",
            ["about.homepage"] = "Kotisivu:",
            ["about.close"] = "Sulje",
            ["about.latest"] = "Uusin versio: {0}",
            ["about.upToDate"] = "Sinulla on uusin versio.",

            ["xlsx.sheetMessages"] = "Viestit",
            ["xlsx.sheetSummary"] = "Yhteenveto",
            ["xlsx.hDate"] = "Päivämäärä",
            ["xlsx.hTime"] = "Kellonaika",
            ["xlsx.hType"] = "Tyyppi",
            ["xlsx.hContactName"] = "Yhteystiedon nimi",
            ["xlsx.hContactEmail"] = "Yhteystiedon sähköposti",
            ["xlsx.hSubject"] = "Aihe",
            ["xlsx.hAttachments"] = "Liitteet",
            ["xlsx.hCategories"] = "Luokat",
            ["xlsx.hImportance"] = "Tärkeys",
            ["xlsx.hPreview"] = "Viesti",
            ["xlsx.impHigh"] = "Suuri",
            ["xlsx.impLow"] = "Pieni",
            ["xlsx.typeReceived"] = "Saapunut",
            ["xlsx.typeSent"] = "Lähetetty",
            ["xlsx.sField"] = "Kenttä",
            ["xlsx.sValue"] = "Arvo",
            ["xlsx.sRange"] = "Aikaväli",
            ["xlsx.sTotal"] = "Viestejä yhteensä",
            ["xlsx.sReceived"] = "Saapuneet",
            ["xlsx.sSent"] = "Lähetetyt",
            ["xlsx.sGenerated"] = "Laadittu",
            ["xlsx.sContactNote"] = "Huomio",
            ["xlsx.sContactNoteText"] = "Yhteystietosarakkeissa (nimi ja sähköposti) on saapuneissa viesteissä lähettäjä ja lähetetyissä viesteissä vastaanottaja(t).",
            ["xlsx.sSelectedNote"] = "Kattavuus",
            ["xlsx.sSelectedNoteText"] = "Vienti sisältää vain Outlookissa valittuna olleet viestit.",
            ["xlsx.sPreviewNote"] = "Viesti-sarake",
            ["xlsx.sPreviewNoteText"] = "Viesti-sarake sisältää viestin {0} ensimmäistä ei-tyhjää tekstiriviä.",
            ["xlsx.sStripNoteText"] = "Lyhyet tervehdysrivit on poistettu viestien alusta.",
            ["xlsx.sFilterContact"] = "Yhteystietosuodatin",
            ["xlsx.sFilterSubject"] = "Aihesuodatin",
            ["xlsx.sFilterMessage"] = "Viestisuodatin",
            ["xlsx.sSkipMarketing"] = "Markkinointiviestit ohitettu",
            ["xlsx.sYes"] = "Kyllä",
            ["xlsx.gdprType"] = "Viennin tyyppi",
            ["xlsx.gdprTypeText"] = "GDPR-tietopyyntö (yleisen tietosuoja-asetuksen 15 artikla)",
            ["xlsx.gdprSubject"] = "Rekisteröity (hakuehto)",
            ["xlsx.gdprScope"] = "Haun kattavuus",
            ["xlsx.gdprScopeText"] = "Saapuneet- ja Lähetetyt-oletuskansioiden viestit, joissa rekisteröity on lähettäjänä tai vastaanottajana. Alikansiot, arkistot ja jaetut postilaatikot eivät ole mukana – tarkista ne erikseen, jos niitä käytetään.",
            ["xlsx.gdprNote"] = "Ennen luovutusta",
            ["xlsx.gdprNoteText"] = "Käy vienti läpi ennen luovutusta pyytäjälle: poista tai peitä kolmansien osapuolten henkilötiedot ja tiedot, jotka vaikuttaisivat haitallisesti muiden oikeuksiin ja vapauksiin (GDPR 15 artiklan 4 kohta).",
            ["xlsx.gdprMoreInfo"] = "Lisätietoja",
        };
    }
}
