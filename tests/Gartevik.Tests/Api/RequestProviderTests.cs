using System;
using System.Threading.Tasks;
using Gartevik.Core.Helpers;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Views;
using Xamarin.Forms;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class RequestProviderTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public RequestProviderTests(ApiServerFixture fixture) : base(fixture)
        {
            Server.State.TokenLifetime = TimeSpan.FromHours(1);
        }

        /// <summary>A token that expires within a minute is renewed before the call; a longer one is kept.</summary>
        [Theory]
        [InlineData(30, true)]
        [InlineData(3600, false)]
        public void A_token_close_to_expiry_is_renewed_before_the_call(int lifetimeSeconds, bool renewed) => Run(async () =>
        {
            Server.State.TokenLifetime = TimeSpan.FromSeconds(lifetimeSeconds);
            await SignInAsync("alice@example.com", "1234");
            var token = Settings.AccessToken;

            Assert.NotEmpty(await Resolve<IGenericService>().GetItemsLiveAsync<Category>());

            Assert.Equal(renewed, token != Settings.AccessToken);
            Assert.True(Settings.IsLoggedIn);
        });

        [Fact]
        public void A_failed_renewal_signs_the_user_out_to_the_welcome_page() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            // The PIN was changed on another device and the token has run out.
            Settings.Password = Encryption.Encrypt("0000", "ENCRYPTION_KEY_PLACEHOLDER");
            Settings.TokenExpiryDateTime = DateTime.Now;

            Assert.Null(await Resolve<IGenericService>().GetItemsLiveAsync<Category>());

            Assert.False(Settings.IsLoggedIn);
            Assert.Equal(new[] { Translator.Translate("MSG_UserAccountStatusChanged") }, Alerts);
            Assert.IsType<WelcomeView>(((NavigationPage)Application.Current.MainPage).CurrentPage);
        });

        /// <summary>A token the server no longer knows answers 401: no result, no toast, the user stays signed in.</summary>
        [Fact]
        public void A_401_answer_gives_no_result_silently() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            Server.State.RevokeTokens();

            Assert.Null(await Resolve<IGenericService>().GetItemsLiveAsync<Category>());

            Assert.Empty(Toasts);
            Assert.True(Settings.IsLoggedIn);
        });

        /// <summary>The licence server refuses this build's licence (403): no record, no toast, no update check recorded.</summary>
        [Fact]
        public void The_licence_record_is_refused_silently() => Run(async () =>
        {
            Settings.LastUpdateCheck = null;

            Assert.Null(await Resolve<ILicenceService>().GetRecord());

            Assert.Empty(Toasts);
            Assert.Null(Settings.LastUpdateCheck);
        });

        [Fact]
        public void A_404_answer_gives_no_result_and_a_toast_of_its_status() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");

            Assert.Null(await Resolve<IGenericService>().GetItemsLiveAsync<Category>("NoSuchModule"));

            Assert.Equal(new[] { "NotFound" }, Toasts);
        });
    }
}
