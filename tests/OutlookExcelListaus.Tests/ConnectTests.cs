/*
 * Tests the Connect add-in's lifecycle, ribbon XML and Generate button against a
 * StandInApplication that reads the sample mailbox. Connected() calls OnConnection the way Outlook
 * startup would, so the add-in holds an application. ClickGenerate sends the click through
 * TestSupport.WithDialogs, which fills the options dialog and collects the texts of any message
 * boxes. Controls are found by their localized text, so the language is fixed to English first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Extensibility;
using OutlookStandIn;
using Xunit;

namespace OutlookExcelListaus.Tests
{
    public class ConnectTests
    {
        public ConnectTests()
        {
            // Loc.Language is shared static state. If another test leaves it Finnish, ByText
            // lookups and the Loc.T expectations below would no longer match the English labels.
            Loc.Language = "en";
        }

        private static Connect Connected()
        {
            Connect connect = new Connect();
            Array custom = new object[0];
            connect.OnConnection(new StandInApplication(TestSupport.MailboxPath), ext_ConnectMode.ext_cm_Startup, null, ref custom);
            return connect;
        }

        /// <summary>Clicks the ribbon button; <paramref name="fill"/> fills the options dialog, message box texts are returned.</summary>
        private static List<string> ClickGenerate(Connect connect, Action<OptionsForm> fill)
        {
            // The ribbon control argument is passed as null. Forms other than OptionsForm are left
            // untouched, and message boxes are closed and returned by WithDialogs.
            return TestSupport.WithDialogs(() => connect.OnGenerateClick(null), form =>
            {
                if (form is OptionsForm options)
                {
                    fill(options);
                    TestSupport.ByText<Button>(options, "form.ok").PerformClick();
                }
            });
        }

        private static void SetDates(OptionsForm options, DateTime start, DateTime end)
        {
            // This relies on control-tree order: the first DateTimePicker is the start date and
            // the second is the end date.
            List<DateTimePicker> dates = TestSupport.All<DateTimePicker>(options);
            dates[0].Value = start;
            dates[1].Value = end;
        }

        [Fact]
        public void LoadAndUnload_EachStepIsLogged()
        {
            // The log is deleted first so that the assertions see only the entries from this run;
            // File.Delete does not throw when the file is absent.
            string log = Path.Combine(Path.GetTempPath(), "OutlookExcelListaus_log.txt");
            File.Delete(log);
            Connect connect = Connected();
            Array custom = new object[0];
            connect.OnStartupComplete(ref custom);
            connect.OnBeginShutdown(ref custom);
            connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);

            string text = File.ReadAllText(log);
            // The first entry also shows that OnConnection stored the application object.
            foreach (string step in new[] { "OnConnection valmis, _application=True", "OnStartupComplete", "OnBeginShutdown", "OnDisconnection" })
                Assert.Contains(step, text);
        }

        [Fact]
        public void GetCustomUI_OnlyForTheExplorer()
        {
            Connect connect = new Connect();
            // Only the Explorer ribbon gets XML, with the button wired to OnGenerateClick. For any
            // other ribbon id, such as a mail read window, the add-in returns null and adds no
            // ribbon.
            Assert.Contains("onAction=\"OnGenerateClick\"", connect.GetCustomUI("Microsoft.Outlook.Explorer"));
            Assert.Null(connect.GetCustomUI("Microsoft.Outlook.Mail.Read"));
        }

        [Fact]
        public void Generate_WithoutOutlookOrMatchesShowsItsMessage()
        {
            // A Connect that was never connected has no application, so only the msg.noOutlook box
            // appears. With an application, a 2025 range matches no sample mail and gives
            // msg.noMessages.
            Assert.Equal(new[] { Loc.T("msg.noOutlook") }, ClickGenerate(new Connect(), options => { }));
            Assert.Equal(new[] { Loc.T("msg.noMessages") },
                ClickGenerate(Connected(), options => SetDates(options, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31))));
        }

        [Fact]
        public void Generate_WritesTheWorkbookOfTheCollectedMail()
        {
            // Starting one second early gives slack for timestamp rounding, so the workbook
            // written by this click passes the LastWriteTime filter below.
            DateTime started = DateTime.Now.AddSeconds(-1);
            ClickGenerate(Connected(), options => SetDates(options, new DateTime(2026, 3, 1), new DateTime(2026, 3, 31)));

            // The newest EmailExport_*.xlsx in the temp OutlookSearchToExport folder written since
            // the start is taken as this click's output.
            FileInfo written = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "OutlookSearchToExport")).GetFiles("EmailExport_*.xlsx")
                .Where(f => f.LastWriteTime >= started).OrderBy(f => f.LastWriteTime).Last();
            using (XLWorkbook workbook = new XLWorkbook(written.FullName))
            {
                IXLWorksheet messages = workbook.Worksheet("Messages");
                // Eight used rows are the header plus seven March messages, which matches the
                // count of 7 in Summary cell B3. Row 2 is the earliest message, and column 6 holds
                // the Subject.
                Assert.Equal(8, messages.LastRowUsed().RowNumber());
                Assert.Equal("Project kickoff", messages.Cell(2, 6).GetString());
                Assert.Equal("7", workbook.Worksheet("Summary").Cell(3, 2).GetString());
            }
        }
    }
}
