/*
 * Checks text lookup in AppResources under the en-US culture that the fixture sets. It covers the
 * static call, the string extension and the XAML TranslateExtension, and it also checks the helper
 * that joins URI parts.
 */
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Xunit;

namespace Gartevik.Tests.Core
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class TranslatorTests
    {
        [Fact]
        public void Translate_reads_the_AppResources_text_in_both_call_forms()
        {
            Assert.Equal("Terms & Conditions", Translator.Translate("LBL_TermsAndConditions"));
            Assert.Equal("Cancel", "Cancel".Translate());
            Assert.Equal("Minimum value is {0}", Translator.Translate("MSG_MinValueIs"));
        }

        [Fact]
        public void TranslateExtension_gives_the_same_text_and_marks_a_missing_key()
        {
            Assert.Equal("Search item", new TranslateExtension { Text = "PHL_SearchItem" }.ProvideValue(null));
            // A missing key comes back as the key with _NotProvided appended, through both routes.
            Assert.Equal("NoSuchKey_NotProvided", new TranslateExtension { Text = "NoSuchKey" }.ProvideValue(null));
            Assert.Equal("NoSuchKey_NotProvided", Translator.Translate("NoSuchKey"));
        }

        [Theory]
        [InlineData("http://127.0.0.1:5080/api/Event/GetSlots?dateFrom=a", "http://127.0.0.1:5080/", "api/Event", "/GetSlots", "?dateFrom=a")]
        [InlineData("http://127.0.0.1:5080/api/genericv2/Article/7", "http://127.0.0.1:5080", "/api/genericv2/", "Article", "7")]
        [InlineData("http://h/api/Booking", "http://h/", "", "api/Booking", null)]
        public void CombineUri_joins_parts_with_single_slashes(string expected, string a, string b, string c, string d)
        {
            Assert.Equal(expected, UriHelper.CombineUri(a, b, c, d));
        }
    }
}
