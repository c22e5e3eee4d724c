/*
 * Checks that Loc.T gives Finnish for "fi", returns an unknown key unchanged, and falls back to
 * English for "FI".
 */
using Xunit;

namespace OutlookExcelListaus.Tests
{
    public class LocTests
    {
        [Fact]
        public void FinnishTextsUnknownKeyAndOtherLanguages()
        {
            Loc.Language = "fi";
            Assert.Equal("Peruuta", Loc.T("form.cancel"));
            Assert.Equal("no.such.key", Loc.T("no.such.key"));
            Loc.Language = "FI";
            Assert.Equal("Cancel", Loc.T("form.cancel"));
            Loc.Language = "en";
        }
    }
}
