/*
 * Checks that LocalizeCulture turns the thread's current culture, set here as the device locale
 * would be, into a culture name .NET knows. Each case puts the earlier culture back in the finally
 * block, so other tests in the shared collection keep theirs.
 */
using System.Globalization;
using Gartevik.LORDAFEN.Droid.Dependencies;
using Xunit;

namespace Gartevik.Tests.Android
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class LocalizeCultureTests
    {
        [Theory]
        [InlineData("fr-CA", "fr-CA")]
        [InlineData("id-ID", "id-ID")] // Android reports Indonesian as "in_ID"
        [InlineData("gsw-CH", "de-CH")] // Swiss German falls back to German (Switzerland)
        public void The_device_locale_gives_the_culture_that_NET_knows(string deviceCulture, string expected)
        {
            var saved = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo(deviceCulture);

                Assert.Equal(expected, new LocalizeCulture().GetCurrentCultureInfo().Name);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
