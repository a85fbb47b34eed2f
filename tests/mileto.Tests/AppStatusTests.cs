/*
 * Checks the state an AppStatus reaches after TestSupport.StartedStatus starts it under a given
 * culture name: the three converted-file actions, the lists of OCR languages and locales, the
 * defaults taken from that culture, and how TaggedString items sort. Each test builds its own
 * status, so no state is carried from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using mileto;
using Xunit;

namespace mileto.Tests
{
    public class AppStatusTests
    {
        [Fact]
        public void Startup_FillsTheOptionListsAndTakesTheDefaultsFromTheUICulture()
        {
            // The culture name passed here decides the defaults checked below; under de-DE, German
            // is expected as the OCR language.
            AppStatus status = TestSupport.StartedStatus("de-DE");

            Assert.Equal(new[] { Converter.ConvertedFileActions.DontTouch, Converter.ConvertedFileActions.MoveToCommonFolder, Converter.ConvertedFileActions.Delete },
                status.lAvailableConvertedFileActions.Select(t => (Converter.ConvertedFileActions)t.Tag));
            Assert.Equal("Don't delete or move them", status.ActionWithConvertedFiles);
            Assert.Equal(Converter.ConvertedFileActions.DontTouch, status.ActionWithConvertedFiles_Code);

            // There are 44 entries, one per member of CONVMAX2PDF_OCRLANGUAGE, and the code chosen
            // for de-DE is the value of that enum's German member, which is 1.
            Assert.Equal(44, status.lAvailableOCRLanguages.Count);
            Assert.Equal("English (eng)", status.lAvailableOCRLanguages[0].Content);
            Assert.Equal("German (New spelling) (deu)", status.OCRLanguage);
            Assert.Equal((int)ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_GER, status.OCRLanguage_Code);

            // The MAX locale code defaults to the LCID of the current culture, and the output
            // folder defaults to Output under the user's Personal folder.
            Assert.Equal(CultureInfo.CurrentCulture.LCID, status.MAXLocale_Code);
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "Output", status.FolderForConvertedFiles);
            Assert.Equal("No", status.UseMRC);
            // UseOCR gives the flag as text, so setting bUseOCR to true makes it read "Yes".
            status.bUseOCR = true;
            Assert.Equal("Yes", status.UseOCR);
            Assert.False(status.IsPaperPortProFound());
        }

        [Fact]
        public void LocaleList_StartsWithTheCurrentLocaleThenIsSortedByName()
        {
            AppStatus status = TestSupport.StartedStatus("en-US");

            // The first locale entry is expected to be the current locale, tagged with its LCID,
            // so only the entries after it are checked for order.
            Assert.StartsWith("Current Locale ", status.lAvailableMAXLocales[0].Content);
            Assert.Equal(CultureInfo.CurrentCulture.LCID, status.lAvailableMAXLocales[0].Tag);
            List<TaggedString> rest = status.lAvailableMAXLocales.Skip(1).ToList();
            // Installed Windows cultures: none on Linux, so there only the first entry is checked.
            for (int i = 1; i < rest.Count; i++)
                Assert.True(String.Compare(rest[i - 1].Content, rest[i].Content, StringComparison.CurrentCulture) <= 0);
            Assert.All(rest, t => Assert.EndsWith("]", t.Content));
        }

        [Fact]
        public void DefaultOCRLanguage_MatchesTheBracketedCode_OrKeepsTheIndex()
        {
            AppStatus dutch = TestSupport.StartedStatus("nl-NL");
            Assert.Equal("Dutch (nld)", dutch.OCRLanguage);

            AppStatus swahili = TestSupport.StartedStatus("sw-KE");
            // No member of CONVMAX2PDF_OCRLANGUAGE matches Swahili, so the default stays at index
            // 0.
            Assert.Equal(0, swahili.iOCRLanguageIndex);

            // When the culture matches nothing, SetDefaultOCRLanguage is expected to leave an
            // index that is already set, here 5, as it is.
            swahili.iOCRLanguageIndex = 5;
            swahili.SetDefaultOCRLanguage();
            Assert.Equal(5, swahili.iOCRLanguageIndex);
        }

        [Fact]
        public void TaggedStrings_SortByTheirText()
        {
            List<TaggedString> list = new List<TaggedString> { new TaggedString("b", 1), new TaggedString("c", 2), new TaggedString("a", 3) };
            // CompareTo compares Content in the current culture, so the texts b, c, a sort to a,
            // b, c and the tags come out as 3, 1, 2.
            list.Sort();
            Assert.Equal(new object[] { 3, 1, 2 }, list.Select(t => t.Tag));
            Assert.Equal("a", list[0].ToString());
        }
    }
}
