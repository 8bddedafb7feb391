/*
 * Signs in through the app's sign-in path against the API server. After a successful sign-in it
 * checks the stored session settings; after a refused one it checks that the login is cleared and
 * the right alert is shown. If a token is already held, the status of the session post picks a
 * specific message. Without a token, the token request fails first and the generic login-failed
 * message is shown.
 */
using System.Threading.Tasks;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class SignInTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public SignInTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        [Theory]
        [InlineData("alice@example.com", "1234", 1, false)]
        [InlineData("bruno@example.com", "4321", 2, true)]
        public void Signing_in_stores_the_session_and_marks_pro_users(string email, string pin, int consumerID, bool isPro) => Run(async () =>
        {
            await SignInAsync(email, pin);

            Assert.True(Settings.IsLoggedIn);
            Assert.Equal(consumerID, Settings.ConsumerID);
            Assert.Equal(email, Settings.Identifier);
            Assert.NotEmpty(Settings.ConsumerSessionGUID);
            Assert.NotEmpty(Settings.AccessToken);
            // Only the second account is marked pro.
            Assert.Equal(isPro, Settings.IsPro);
            // A successful sign-in raises no alert.
            Assert.Empty(Alerts);
        });

        /// <summary>
        /// With a token already held (as after browsing as a guest), the session post is sent and
        /// its status picks the message; the stored login is cleared.
        /// </summary>
        [Theory]
        [InlineData("alice@example.com", "9999", "MSG_WrongPassword")]
        [InlineData("carla@example.com", "1111", "MSG_AccountDeactivated")]
        [InlineData("nobody@example.com", "1234", "MSG_AccountNotFound")]
        public void A_refused_session_shows_the_message_of_its_status(string email, string pin, string message) => Run(async () =>
        {
            Settings.SetGuestUser();
            // The guest token fetch must succeed; otherwise the refused sign-in would take the
            // no-token path tested last.
            Assert.NotNull(await Resolve<IGenericService>().GetItemsLiveAsync<Category>());

            await SignInAsync(email, pin);

            Assert.False(Settings.IsLoggedIn);
            // The stored encrypted PIN is cleared to an empty string, not left as the refused
            // value.
            Assert.Equal("", Settings.Password);
            Assert.Equal(new[] { Translator.Translate(message) }, Alerts);
        });

        [Fact]
        public void Without_a_token_a_wrong_PIN_fails_at_the_token_and_shows_the_generic_message() => Run(async () =>
        {
            // No guest token is fetched first, so the failure happens at the token request itself.
            await SignInAsync("alice@example.com", "9999");

            Assert.False(Settings.IsLoggedIn);
            Assert.Equal(new[] { CoreConstants.Message_LoginFailed }, Alerts);
        });
    }
}
