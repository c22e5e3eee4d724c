/*
 * Collects Outlook mail items that match a ListingOptions into MailRow records, either from the
 * active explorer's selection or by walking the default Inbox and Sent Items folders and,
 * optionally, every folder beneath them. Collect resets the per-run state (progress callback,
 * cancel check, processed and matched counters), which the folder walks and the selection loop
 * then share. Each mail gets a date, then goes through PassesFilters, which applies the subject,
 * contact, marketing and body filters in turn and builds the row. COM objects fetched along the
 * way are passed to Release once used, and the final list is sorted by date, oldest first.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace OutlookExcelListaus
{
    /// <summary>
    /// Kulkee saapuneet/sent-kansiot alaskopit mukaan, tai valittu kohta, ja poimii kriteerit täyttävät postit.
    /// </summary>
    public class MailCollector
    {
        // Postin message header -propertyn MAPI-schema
        private const string TransportHeadersSchema =
            "http://schemas.microsoft.com/mapi/proptag/0x007D001F";

        private Application _app;
        /// <summary>
        /// Called with (processed, matched) after every mail that reaches PassesFilters; may be
        /// null, hence the null-conditional invoke.
        /// </summary>
        private Action<int, int> _progress;
        /// <summary>
        /// Polled before each item and each subfolder, so a cancel stops the walk at the next item
        /// rather than immediately.
        /// </summary>
        private Func<bool> _isCancelled;
        /// <summary>
        /// Counts mails that reached PassesFilters; _matched counts those that produced a row. Both
        /// are reset at the start of every Collect call.
        /// </summary>
        private int _processed;
        private int _matched;

        public MailCollector(Application app)
        {
            _app = app;
        }

        /// <summary>
        /// Cancellation does not throw: whatever rows were gathered before the cancel are still
        /// sorted and returned.
        /// </summary>
        public List<MailRow> Collect(ListingOptions options, Action<int, int> progress = null, Func<bool> isCancelled = null)
        {
            _progress = progress;
            // A null cancel check becomes one that never cancels, so later calls need no null
            // test.
            _isCancelled = isCancelled ?? (() => false);
            _processed = 0;
            _matched = 0;

            var rows = new List<MailRow>();
            // Selection mode ignores IncludeReceived, IncludeSent, IncludeSubfolders and the date
            // range; only PassesFilters applies.
            if (options.SelectedOnly)
            {
                CollectSelection(options, rows);
            }
            else
            {
                var ns = _app.GetNamespace("MAPI");
                if (options.IncludeReceived)
                {
                    var inbox = ns.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
                    CollectFolder(inbox, options, received: true, rows: rows);
                    if (options.IncludeSubfolders)
                        CollectSubfolders(inbox, options, received: true, rows: rows);
                    Release(inbox);
                }
                // The Sent walk is skipped when the user cancelled during the Inbox walk.
                if (options.IncludeSent && !_isCancelled())
                {
                    var sent = ns.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
                    CollectFolder(sent, options, received: false, rows: rows);
                    if (options.IncludeSubfolders)
                        CollectSubfolders(sent, options, received: false, rows: rows);
                    Release(sent);
                }
                Release(ns);
            }

            // Each folder walk yields newest-first rows, so this sort merges them into one
            // ascending list; e.g. Inbox rows Mar 5 and Mar 1 plus a Sent row Mar 3 come out as
            // Mar 1, Mar 3, Mar 5.
            rows.Sort((a, b) => a.Date.CompareTo(b.Date));
            return rows;
        }

        private void CollectSelection(ListingOptions options, List<MailRow> rows)
        {
            var ns = _app.GetNamespace("MAPI");
            // Stays null if the Sent Items lookup throws, in which case every selected mail is
            // treated as received.
            string sentEntryId = null;
            try
            {
                var sentFolder = ns.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
                sentEntryId = sentFolder.EntryID;
                Release(sentFolder);
            }
            catch { }

            try
            {
                var explorer = _app.ActiveExplorer();
                if (explorer != null)
                {
                    var selection = explorer.Selection;
                    if (selection != null)
                    {
                        // Outlook collections are 1-based, so indexing runs from 1 to Count
                        // inclusive.
                        for (int i = 1; i <= selection.Count; i++)
                        {
                            if (_isCancelled())
                                break;
                            object item = selection[i];
                            if (item is MailItem mail)
                            {
                                // Only mails whose direct parent is the default Sent Items folder
                                // count as sent; mail in its subfolders or any other folder counts
                                // as received.
                                bool received = true;
                                try
                                {
                                    var parentFolder = mail.Parent as MAPIFolder;
                                    if (parentFolder != null)
                                    {
                                        if (sentEntryId != null && parentFolder.EntryID == sentEntryId)
                                            received = false;
                                        Release(parentFolder);
                                    }
                                }
                                catch { }
                                // If the date property for the guessed direction cannot be read,
                                // the other one is tried; if both fail the date stays
                                // DateTime.MinValue and the mail is still filtered and can be
                                // listed.
                                var date = SafeDate(mail, received);
                                if (date == DateTime.MinValue)
                                    date = SafeDate(mail, !received);

                                // Unlike CollectFolder, there is no StartDate/EndDate check here.
                                _processed++;
                                if (PassesFilters(mail, options, received, out var row, date))
                                {
                                    rows.Add(row);
                                    _matched++;
                                }
                                _progress?.Invoke(_processed, _matched);
                            }
                            // Every selected item is released, including non-mail items such as
                            // meeting requests.
                            Release(item);
                        }
                        Release(selection);
                    }
                    Release(explorer);
                }
            }
            catch { }
            Release(ns);
        }

        /// <summary>Kulkee valittu kansio alikansioineen rekursiivisesti.</summary>
        private void CollectSubfolders(MAPIFolder folder, ListingOptions options,
                                       bool received, List<MailRow> rows)
        {
            // If reading Folders throws, the folder is treated as having no subfolders.
            Folders subFolders = null;
            try { subFolders = folder.Folders; } catch { }
            if (subFolders == null) return;

            // Depth-first: each subfolder is collected and then its own subfolders before the next
            // sibling. The received flag is inherited from the root, so everything under Inbox
            // counts as received.
            foreach (MAPIFolder sub in subFolders)
            {
                try
                {
                    if (_isCancelled()) break;
                    CollectFolder(sub, options, received, rows);
                    CollectSubfolders(sub, options, received, rows);
                }
                finally
                {
                    // Runs on cancel as well, because break leaves through the finally block.
                    Release(sub);
                }
            }
            Release(subFolders);
        }

        /// <summary>Lajittele päivämäärään laskevasti ja lyö rikki alkamispäivässä, ei tarvitse juosta kaikkea läpi.</summary>
        private void CollectFolder(MAPIFolder folder, ListingOptions options,
                                   bool received, List<MailRow> rows)
        {
            Items items = folder.Items;
            // The sort key matches the property SafeDate reads, so the early break below compares
            // the same value the items were ordered by.
            string dateProp = received ? "[ReceivedTime]" : "[SentOn]";
            // Passing true sorts descending. If Sort throws, the walk continues in the folder's
            // own order.
            try { items.Sort(dateProp, true); } catch { }

            // GetFirst/GetNext must be called on the same Items instance that was sorted; a fresh
            // folder.Items would not carry the sort.
            object item = items.GetFirst();
            while (item != null)
            {
                if (_isCancelled())
                {
                    Release(item);
                    break;
                }
                if (item is MailItem mail)
                {
                    var date = SafeDate(mail, received);
                    // Mails with an unreadable date or newer than EndDate are skipped without
                    // ending the walk. With StartDate Mar 1 and EndDate Mar 31, a descending walk
                    // skips Apr 2, processes Mar 15, and stops at Feb 27.
                    if (date != DateTime.MinValue && date <= options.EndDate)
                    {
                        if (date < options.StartDate)
                        {
                            // Sort by date descending: rest of folder can't be in range.
                            Release(mail);
                            break;
                        }
                        _processed++;
                        if (PassesFilters(mail, options, received, out var row, date))
                        {
                            rows.Add(row);
                            _matched++;
                        }
                        _progress?.Invoke(_processed, _matched);
                    }
                }
                // The next item is fetched before the current one is released, because GetNext
                // relies on the collection's position, not on the released object.
                object next = items.GetNext();
                Release(item);
                item = next;
            }
            // Only the Items collection is released here; the folder itself belongs to the caller.
            Release(items);
        }

        /// <summary>
        /// Filters run roughly cheapest first (subject, contact, marketing, then body), so a mail
        /// rejected early never has its body loaded. On false, row stays null; the caller's date is
        /// stored as given.
        /// </summary>
        private bool PassesFilters(MailItem mail, ListingOptions options,
                                   bool received, out MailRow row, DateTime date)
        {
            row = null;

            var subject = SafeSubject(mail);
            if (!ContainsFilter(subject, options.SubjectFilter))
                return false;

            string partyName, partyEmail;
            // The listed party is the sender for received mail and the recipients for sent mail.
            if (received)
                GetSenderParts(mail, out partyName, out partyEmail);
            else
                GetRecipientParts(mail, out partyName, out partyEmail);

            if (!string.IsNullOrEmpty(options.ContactFilter))
            {
                string contactHay;
                // In GDPR mode the filter is tested against both sender and recipients whatever
                // the direction, so a person is found in mail they sent and mail they received.
                if (options.GdprRequest)
                {
                    // GDPR mode: the contact filter matches either the sender or the recipients.
                    GetSenderParts(mail, out var sn, out var se);
                    GetRecipientParts(mail, out var rn, out var re);
                    contactHay = sn + "\n" + se + "\n" + rn + "\n" + re;
                }
                else
                {
                    contactHay = partyName + "\n" + partyEmail;
                }
                if (!ContainsFilter(contactHay, options.ContactFilter))
                    return false;
            }

            // Marketing detection only applies to received mail; sent mail is never dropped by it.
            if (options.SkipMarketing && received)
            {
                // Builds "Name <email>" so MarketingSenderRegex can see a token after '<'; e.g.
                // text containing "<newsletter@" matches.
                var senderText = partyName + " <" + partyEmail + ">";
                if (IsMarketing(mail, senderText))
                    return false;
            }

            // Load the body only when a preview or a message keyword filter needs it.
            string body = (options.PreviewLineCount > 0 || !string.IsNullOrEmpty(options.MessageFilter))
                ? SafeBody(mail) : string.Empty;
            // An empty MessageFilter passes even when the body was not loaded, and a null body
            // fails any non-empty filter.
            if (!ContainsFilter(body, options.MessageFilter))
                return false;

            row = new MailRow
            {
                Date = date,
                Type = Loc.T(received ? "xlsx.typeReceived" : "xlsx.typeSent"),
                IsReceived = received,
                Subject = subject,
                PartyName = partyName,
                PartyEmail = partyEmail,
                BodyLines = options.PreviewLineCount > 0
                    ? ExtractPreview(body, options.PreviewLineCount, options.StripGreetings) : string.Empty
            };
            // Details cost extra COM calls per mail, so they are fetched only when asked for;
            // otherwise these properties stay null.
            if (options.IncludeDetails)
            {
                row.Attachments = GetAttachmentNames(mail);
                row.Categories = SafeCategories(mail);
                row.Importance = GetImportance(mail);
            }
            return true;
        }

        /// <summary>Case-insensitive ordinal substring match. Empty filter always matches.</summary>
        private static bool ContainsFilter(string text, string filter)
        {
            // An empty filter matches even null text; null or empty text never matches a non-empty
            // filter.
            if (string.IsNullOrEmpty(filter)) return true;
            if (string.IsNullOrEmpty(text)) return false;
            return text.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Heuristic newsletter/bulk-mail detection: List-Unsubscribe & friends in raw headers, or a bulk-ish sender address.</summary>
        internal static bool IsMarketingHeadersOrSender(string transportHeaders, string senderText)
        {
            // Either test alone marks the mail as marketing; a null or empty input simply skips
            // its test.
            if (!string.IsNullOrEmpty(transportHeaders) && MarketingHeaderRegex.IsMatch(transportHeaders))
                return true;
            if (!string.IsNullOrEmpty(senderText) && MarketingSenderRegex.IsMatch(senderText))
                return true;
            return false;
        }

        /// <summary>
        /// If the transport-header property is missing or unreadable, the decision rests on the
        /// sender text alone.
        /// </summary>
        private static bool IsMarketing(MailItem mail, string senderText)
        {
            string transportHeaders = null;
            try
            {
                var accessor = mail.PropertyAccessor;
                if (accessor != null)
                {
                    try { transportHeaders = accessor.GetProperty(TransportHeadersSchema) as string; } catch { }
                    Release(accessor);
                }
            }
            catch { }
            return IsMarketingHeadersOrSender(transportHeaders, senderText);
        }

        /// <summary>
        /// DateTime.MinValue is the sentinel callers check for an unreadable date.
        /// </summary>
        private static DateTime SafeDate(MailItem mail, bool received)
        {
            try
            {
                return received ? mail.ReceivedTime : mail.SentOn;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        private static string SafeSubject(MailItem mail)
        {
            try { return mail.Subject ?? string.Empty; }
            catch { return string.Empty; }
        }

        private static string SafeBody(MailItem mail)
        {
            // Body is not null-coalesced; callers cope because ContainsFilter and ExtractPreview
            // both treat null like empty text.
            try { return mail.Body; }
            catch { return string.Empty; }
        }

        private static string SafeCategories(MailItem mail)
        {
            try { return mail.Categories ?? string.Empty; }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Normal importance yields an empty string, so the column only shows low or high.
        /// </summary>
        private static string GetImportance(MailItem mail)
        {
            try
            {
                switch (mail.Importance)
                {
                    case OlImportance.olImportanceLow:
                        return Loc.T("xlsx.impLow");
                    case OlImportance.olImportanceHigh:
                        return Loc.T("xlsx.impHigh");
                    default:
                        return string.Empty;
                }
            }
            catch { return string.Empty; }
        }

        // Attachment file names; hidden attachments are skipped.
        private static string GetAttachmentNames(MailItem mail)
        {
            var names = new List<string>();
            try
            {
                var attachments = mail.Attachments;
                if (attachments != null)
                {
                    // 1-based indexing, as with other Outlook collections.
                    for (int i = 1; i <= attachments.Count; i++)
                    {
                        var att = attachments[i];
                        try
                        {
                            bool hidden = false;
                            try
                            {
                                var accessor = att.PropertyAccessor;
                                if (accessor != null)
                                {
                                    try
                                    {
                                        var h = accessor.GetProperty(AttachmentHiddenSchema);
                                        // Only a boxed true counts as hidden; a missing property
                                        // or any other type leaves the attachment listed.
                                        hidden = h is bool && (bool)h;
                                    }
                                    catch { }
                                    Release(accessor);
                                }
                            }
                            catch { }
                            // The continue still runs the finally block below, so hidden
                            // attachments are released too.
                            if (hidden) continue;
                            string fileName = null;
                            try { fileName = att.FileName; } catch { }
                            // DisplayName is tried only when FileName is missing or blank.
                            if (string.IsNullOrWhiteSpace(fileName))
                            {
                                try { fileName = att.DisplayName; } catch { }
                            }
                            if (!string.IsNullOrWhiteSpace(fileName))
                                names.Add(fileName.Trim());
                        }
                        finally
                        {
                            Release(att);
                        }
                    }
                    Release(attachments);
                }
            }
            catch { }
            // Names are joined with "; "; no visible attachments gives an empty string.
            return string.Join("; ", names);
        }

        /// <summary>MAPI-schema hidden-attachment flag for the "include details" column (inline signature logos etc.).</summary>
        private const string AttachmentHiddenSchema =
            "http://schemas.microsoft.com/mapi/proptag/0x7FFE000B";

        private static void GetSenderParts(MailItem mail, out string name, out string email)
        {
            name = string.Empty;
            email = string.Empty;
            try { name = (mail.SenderName ?? string.Empty).Trim(); } catch { }
            try
            {
                // An "EX" sender carries an Exchange address rather than SMTP, so the SMTP address
                // is resolved through the ExchangeUser; if that fails, email stays empty.
                if (string.Equals(mail.SenderEmailType, "EX", StringComparison.OrdinalIgnoreCase))
                {
                    var addr = mail.Sender;
                    if (addr != null)
                    {
                        try
                        {
                            var exchangeUser = addr.GetExchangeUser();
                            if (exchangeUser != null && !string.IsNullOrWhiteSpace(exchangeUser.PrimarySmtpAddress))
                                email = exchangeUser.PrimarySmtpAddress.Trim();
                        }
                        catch { }
                        Release(addr);
                    }
                }
                else
                {
                    email = (mail.SenderEmailAddress ?? string.Empty).Trim();
                }
            }
            catch { }
            // With no display name the email stands in, so the party name column is never blank
            // when an address is known.
            if (name.Length == 0 && email.Length > 0)
                name = email;
        }

        private static void GetRecipientParts(MailItem mail, out string names, out string emails)
        {
            var nameList = new List<string>();
            var emailList = new List<string>();
            try
            {
                var recipients = mail.Recipients;
                if (recipients != null)
                {
                    foreach (Recipient r in recipients)
                    {
                        try
                        {
                            string n = null;
                            try { n = r.Name; } catch { }
                            if (!string.IsNullOrWhiteSpace(n))
                                nameList.Add(n.Trim());

                            string addr = null;
                            try { addr = r.Address; } catch { }
                            if (!string.IsNullOrWhiteSpace(addr))
                            {
                                // Addresses starting with "/" are treated as Exchange-style and
                                // resolved through AddressEntry; if resolution fails no email is
                                // added, so the name and email lists can differ in length.
                                if (addr.StartsWith("/", StringComparison.Ordinal))
                                {
                                    try
                                    {
                                        var entry = r.AddressEntry;
                                        if (entry != null)
                                        {
                                            try
                                            {
                                                var exchangeUser = entry.GetExchangeUser();
                                                if (exchangeUser != null && !string.IsNullOrWhiteSpace(exchangeUser.PrimarySmtpAddress))
                                                    emailList.Add(exchangeUser.PrimarySmtpAddress.Trim());
                                            }
                                            catch { }
                                            Release(entry);
                                        }
                                    }
                                    catch { }
                                }
                                else
                                {
                                    emailList.Add(addr.Trim());
                                }
                            }
                        }
                        finally
                        {
                            Release(r);
                        }
                    }
                    Release(recipients);
                }
            }
            catch { }
            // Multiple recipients are joined with "; ", e.g. two recipients give "A; B".
            names = string.Join("; ", nameList);
            emails = string.Join("; ", emailList);
            // The raw To text is used only when no recipient yielded a name.
            if (names.Length == 0)
            {
                try
                {
                    var raw = mail.To;
                    if (!string.IsNullOrWhiteSpace(raw))
                        names = raw.Trim();
                }
                catch { }
            }
        }

        /// <summary>Pull the first <paramref name="lineCount"/> non-empty lines of a body (optionally skipping a greeting line).</summary>
        internal static string ExtractPreview(string body, int lineCount, bool stripGreetings)
        {
            if (string.IsNullOrEmpty(body) || lineCount <= 0) return string.Empty;
            // CRLF and lone CR are both normalised to LF first, so "a\r\nb\rc" splits into three
            // lines.
            var lines = (body.Replace("\r\n", "\n").Replace("\r", "\n")).Split('\n');
            var kept = new List<string>();
            bool checkGreeting = stripGreetings;
            foreach (var raw in lines)
            {
                var line = raw.Trim();
                // Blank and whitespace-only lines neither appear nor count toward lineCount.
                if (line.Length == 0) continue;
                if (checkGreeting && IsGreetingLine(line))
                    continue; // greetings are only skipped before the first kept line
                checkGreeting = false;
                kept.Add(line);
                // Example: body "Hello team,\n\nThanks for the update\nSee below\nMore", lineCount
                // 2, stripGreetings true gives "Thanks for the update\nSee below".
                if (kept.Count == lineCount) break;
            }
            return string.Join("\n", kept);
        }

        /// <summary>
        /// The trailing \b needs a word boundary after the greeting word, so "Hi," and "Hello team"
        /// match but "history" does not.
        /// </summary>
        private static readonly Regex GreetingRegex = new Regex(
            @"^(hi|hello|hey|dear|greetings|good\s+(morning|afternoon|evening|day)" +
            @"|moi|moikka|morjens|moro|hei|heippa|terve|tervehdys|huomenta|päivää|iltaa" +
            @"|hyvää\s+(huomenta|päivää|iltaa))\b",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        /// <summary>
        /// Lines longer than this are never treated as greetings, so a long first sentence
        /// beginning with "Hello" is kept.
        /// </summary>
        private const int GreetingMaxLength = 48;

        /// <summary>
        /// A token must start the text or follow '&lt;', ';' or whitespace and be followed by '@',
        /// '.', '_' or '-'; e.g. "no-reply@" or "&lt;promo." match.
        /// </summary>
        private static readonly Regex MarketingSenderRegex = new Regex(
            @"(^|[<;\s])(no-?reply|do-?not-?reply|newsletter|news|marketing|mailer" +
            @"|campaign|offers?|promo(tions?)?)[@._-]",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// The leading (?im) applies to the whole pattern, both alternatives included, so ^ anchors
        /// at each header line and case is ignored; e.g. a line "Precedence: bulk" matches.
        /// </summary>
        private static readonly Regex MarketingHeaderRegex = new Regex(
            @"(?im)^(list-unsubscribe|list-id|x-campaign(id)?|x-mailchimp-id|x-mailer-lid)\s*:" +
            @"|^precedence\s*:\s*(bulk|list|junk)",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Expects an already-trimmed line; leading spaces would defeat the ^ anchor.
        /// </summary>
        internal static bool IsGreetingLine(string trimmedLine)
        {
            if (string.IsNullOrEmpty(trimmedLine) || trimmedLine.Length > GreetingMaxLength)
                return false;
            return GreetingRegex.IsMatch(trimmedLine);
        }

        /// <summary>
        /// Null and non-COM objects are ignored and any failure is swallowed; a released object
        /// must not be used afterwards.
        /// </summary>
        private static void Release(object comObject)
        {
            try
            {
                if (comObject != null && Marshal.IsComObject(comObject))
                    Marshal.ReleaseComObject(comObject);
            }
            catch { }
        }
    }

    /// <summary>
    /// One output row per matching mail. Type holds display text while IsReceived holds the
    /// direction as a bool, and BodyLines is newline-joined preview text.
    /// </summary>
    public class MailRow
    {
        public DateTime Date { get; set; }
        public string Type { get; set; }
        public string PartyName { get; set; }
        public string PartyEmail { get; set; }
        public string Subject { get; set; }
        public string Attachments { get; set; }
        public string Categories { get; set; }
        public string Importance { get; set; }
        public string BodyLines { get; set; }
        public bool IsReceived { get; set; }
    }
}
