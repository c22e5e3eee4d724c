/*
 * Tests MailCollector against a StandInApplication that reads the sample mailbox. It covers the
 * static ExtractPreview and IsMarketingHeadersOrSender helpers, then Collect across the default
 * folders with date range, types, subfolders, filters, GDPR, marketing skip, details, selection
 * and cancellation. Each test starts from March(), which selects both types for all of March 2026,
 * and the expected subjects and counts come from the sample mail. Collect fixes the language to
 * English because row texts such as Type and Importance are localized. xUnit creates a new
 * instance for each test, so items added to SelectedItems do not carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Xunit;

namespace OutlookExcelListaus.Tests
{
    public class MailCollectorTests
    {
        private readonly StandInApplication _outlook = new StandInApplication(TestSupport.MailboxPath);

        private static ListingOptions March()
        {
            return new ListingOptions
            {
                StartDate = new DateTime(2026, 3, 1), EndDate = new DateTime(2026, 3, 31, 23, 59, 59), IncludeReceived = true, IncludeSent = true
            };
        }

        private List<MailRow> Collect(ListingOptions options)
        {
            Loc.Language = "en";
            return new MailCollector(_outlook).Collect(options);
        }

        private List<string> Subjects(ListingOptions options)
        {
            return Collect(options).Select(r => r.Subject).ToList();
        }

        [Fact]
        public void ExtractPreview_LinesAndGreetings()
        {
            // CRLF, CR and LF all split lines, blank lines are skipped and lines are trimmed. With
            // a count of 2, only "a" and "b" are kept and "c" is dropped; the kept lines are
            // joined with "\n".
            Assert.Equal("a\nb", MailCollector.ExtractPreview("a\r\n\r\n  b\rc", 2, false));
            // With the last argument false, the greeting line is kept. Asking for five lines
            // returns only the two that exist.
            Assert.Equal("Hei Anna\nThanks", MailCollector.ExtractPreview("Hei Anna\r\nThanks\r\n", 5, false));
            // With true, the short greeting "Hi Anna," is skipped, and the next two non-blank
            // lines are taken.
            Assert.Equal("Thanks\nHello again", MailCollector.ExtractPreview("Hi Anna,\n\nThanks\nHello again\nBye", 2, true));
            string longGreeting = "Hi, about the invoice we talked about on the phone";
            // A long line that only starts with a greeting counts as content and is kept.
            Assert.Equal(longGreeting, MailCollector.ExtractPreview(longGreeting + "\nmore", 1, true));
            Assert.Equal(string.Empty, MailCollector.ExtractPreview("text", 0, true));
        }

        [Fact]
        public void IsMarketing_HeaderOrSender()
        {
            // A List-Unsubscribe header, a "Precedence: bulk" header or a no-reply sender each
            // mark a message as marketing, and either argument may be null. The word "news" in a
            // subject and "newsom" in an address do not count.
            Assert.True(MailCollector.IsMarketingHeadersOrSender("Subject: x\r\nList-Unsubscribe: <mailto:u@x>\r\n", "Anna <anna@example.com>"));
            Assert.True(MailCollector.IsMarketingHeadersOrSender("Precedence: bulk\r\n", null));
            Assert.True(MailCollector.IsMarketingHeadersOrSender(null, "Desk <no-reply@service.example>"));
            Assert.False(MailCollector.IsMarketingHeadersOrSender("Subject: news of the day\r\n", "Anna <anna.newsom@example.com>"));
        }

        [Fact]
        public void FolderWalk_DateRangeTypesAndAscendingOrder()
        {
            ListingOptions options = March();
            // The narrowed range is 3 to 15 March. Rows from the Sent and received folders are
            // merged in ascending date order. A sent row lists its recipients in PartyName, joined
            // by "; ".
            options.StartDate = new DateTime(2026, 3, 3);
            options.EndDate = new DateTime(2026, 3, 15, 23, 59, 59);
            List<MailRow> rows = Collect(options);

            Assert.Equal(new[] { "Re: Project kickoff", "Spring offers for you", "Your password was changed", "Invoice 1042", "Contract draft" },
                rows.Select(r => r.Subject));
            Assert.Equal(new[] { "Sent", "Received", "Received", "Received", "Received" }, rows.Select(r => r.Type));
            Assert.Equal("Anna Virtanen; Pekka Korhonen", rows[0].PartyName);
            Assert.Equal("billing@supplier.example.org", rows[3].PartyEmail);
        }

        [Fact]
        public void FolderWalk_SubfoldersOnlyWhenAsked()
        {
            ListingOptions options = March();
            options.IncludeSent = false;
            // "Site visit" is only found when subfolders are walked, and then it comes last.
            Assert.DoesNotContain("Site visit", Subjects(options));
            options.IncludeSubfolders = true;
            Assert.Equal("Site visit", Subjects(options).Last());
        }

        [Fact]
        public void Filters_SubjectContactAndMessage()
        {
            ListingOptions options = March();
            // The subject filter ignores case, the contact filter matches part of an address, and
            // the message filter finds "Invoice 1042" from lowercase text.
            options.SubjectFilter = "KICKOFF";
            Assert.Equal(new[] { "Project kickoff", "Re: Project kickoff" }, Subjects(options));

            options = March();
            options.ContactFilter = "anna.virtanen";
            Assert.Equal(new[] { "Project kickoff", "Re: Project kickoff", "Contract draft" }, Subjects(options));

            options = March();
            options.MessageFilter = "invoice 1042";
            Assert.Equal(new[] { "Invoice 1042" }, Subjects(options));
        }

        [Fact]
        public void Gdpr_ContactMatchesSenderOrRecipients()
        {
            ListingOptions options = March();
            // This address matches no row as a plain contact filter. It matches seven rows once
            // GdprRequest is set.
            options.ContactFilter = "matti@example.com";
            Assert.Empty(Subjects(options));
            options.GdprRequest = true;
            Assert.Equal(7, Subjects(options).Count);
        }

        [Fact]
        public void SkipMarketing_ByHeaderAndSenderOnlyOnReceived()
        {
            ListingOptions options = March();
            // Skip-marketing drops the two flagged received messages and leaves five of the seven.
            options.SkipMarketing = true;
            List<string> subjects = Subjects(options);
            Assert.DoesNotContain("Spring offers for you", subjects);
            Assert.DoesNotContain("Your password was changed", subjects);
            Assert.Equal(5, subjects.Count);
        }

        [Fact]
        public void Details_VisibleAttachmentsCategoriesImportance()
        {
            ListingOptions options = March();
            // Details fill Attachments, Categories joined with ", ", and the English importance
            // text.
            options.IncludeDetails = true;
            List<MailRow> rows = Collect(options);
            Assert.Equal("invoice-1042.pdf", rows.Single(r => r.Subject == "Invoice 1042").Attachments);
            MailRow contract = rows.Single(r => r.Subject == "Contract draft");
            Assert.Equal("Customer, Important", contract.Categories);
            Assert.Equal("High", contract.Importance);
        }

        [Fact]
        public void Selection_IgnoresDateRangeAndTellsSentFromParent()
        {
            // The "Project kickoff" mail from each default folder is selected, which gives the
            // received original and the sent "Re:" reply. A 2020 date range matches neither, yet
            // both come back, typed from their parent folder.
            foreach (StandInFolder folder in _outlook.DefaultFolders)
                _outlook.SelectedItems.Add(folder.Mails.First(m => m.Subject.EndsWith("Project kickoff")));
            ListingOptions options = March();
            options.SelectedOnly = true;
            options.StartDate = options.EndDate = new DateTime(2020, 1, 1);

            List<MailRow> rows = Collect(options);
            Assert.Equal(new[] { "Received", "Sent" }, rows.Select(r => r.Type));
        }

        [Fact]
        public void Cancel_StopsTheWalk()
        {
            bool cancelled = false;
            // The progress callback sets the flag on its first report, and the cancel check then
            // stops the walk. Only the one row matched so far, "Contract draft", is returned.
            List<MailRow> rows = new MailCollector(_outlook).Collect(March(), (processed, matched) => cancelled = true, () => cancelled);
            Assert.Equal("Contract draft", Assert.Single(rows).Subject);
        }
    }
}
