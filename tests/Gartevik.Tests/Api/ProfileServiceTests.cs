/*
 * Updates the signed-in consumer's profile twice, first with a new mobile and then with an e-mail
 * that belongs to another account. It reads the profile back to see which change was kept.
 */
using System.Threading.Tasks;
using Gartevik.Models;
using Gartevik.MobileConsumer.Services;
using Xunit;
using static Gartevik.Tests.Ui;

namespace Gartevik.Tests.Api
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class ProfileServiceTests : ApiTestBase, IClassFixture<ApiServerFixture>
    {
        public ProfileServiceTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>As MyProfileViewModel.Save: a new mobile is stored, another account's e-mail is refused.</summary>
        [Fact]
        public void The_profile_is_updated_unless_the_email_belongs_to_another_account() => Run(async () =>
        {
            await SignInAsync("alice@example.com", "1234");
            var consumers = Resolve<IConsumerService>();
            var profile = await consumers.GetProfileAsync();

            profile.Mobile = "+23057009999";
            var saved = await consumers.UpdateProfileAsync(profile);
            // The same object still carries the new mobile, so the refused save resends it.
            profile.Email = "bruno@example.com";
            var duplicate = await consumers.UpdateProfileAsync(profile);

            Assert.True(saved.IsSuccess);
            Assert.True(!duplicate.IsSuccess && duplicate.IsEmailDuplicate);
            var stored = await consumers.GetProfileAsync();
            // The read-back shows the mobile from the first save and the original e-mail.
            Assert.Equal(("+23057009999", "alice@example.com"), (stored.Mobile, stored.Email));
        });
    }
}
