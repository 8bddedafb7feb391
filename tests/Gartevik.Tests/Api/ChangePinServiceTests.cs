/*
 * Changes the PIN through the consumer service against the API server: a change quoting a wrong
 * current PIN is refused, and one quoting the right PIN succeeds. The token requests afterwards
 * show that only the new PIN still signs in.
 */
using System;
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
    public class ChangePinServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public ChangePinServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>As ChangePinViewModel: the current PIN is checked, then the new one signs in.</summary>
        [Fact]
        public void The_PIN_is_changed_only_with_the_current_PIN_and_the_new_one_signs_in() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var consumers = Resolve<IConsumerService>();
            // Local builder, so the two attempts differ only in the current PIN; every PIN here is
            // encrypted with the same key the token requests below use.
            ConsumerChangePasswordParameter Change(string current) => new ConsumerChangePasswordParameter
            {
                ConsumerGUID = Guid.Parse(Settings.ConsumerGUID),
                CurrentPasswordEnc = Encryption.Encrypt(current, "ENCRYPTION_KEY_PLACEHOLDER"),
                NewPasswordEnc = Encryption.Encrypt("2468", "ENCRYPTION_KEY_PLACEHOLDER")
            };

            Assert.True((await consumers.ChangePasswordAsync(Change("1111"))).IsCurrentPasswordInvalid);
            // Must follow the refused attempt, because a successful change would make the first
            // attempt's PIN check meaningless.
            Assert.True((await consumers.ChangePasswordAsync(Change("1234"))).IsSuccessful);

            var identity = Resolve<IIdentityService>();
            // A null token for the old PIN shows the change was stored, not only reported as
            // successful.
            Assert.Null(await identity.GetTokenAsync("alice@example.com", Encryption.Encrypt("1234", "ENCRYPTION_KEY_PLACEHOLDER")));
            Assert.NotNull(await identity.GetTokenAsync("alice@example.com", Encryption.Encrypt("2468", "ENCRYPTION_KEY_PLACEHOLDER")));
        });
    }
}
