/*
 * Tests the settings service's persistence. Login writes the session into
 * Application.Current.Properties, where a freshly built SettingsService reads it back as it would
 * after a restart. Logout clears the session. SetGuestUser drops the account identity while
 * keeping the contact details.
 */
using System;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Xamarin.Forms;
using Xunit;
using MobileApp = Gartevik.MobileConsumer.App;

namespace Gartevik.Tests.App
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class SettingsServiceTests
    {
        public SettingsServiceTests()
        {
            TestApp.Start();
        }

        [Fact]
        public void Login_keeps_the_session_in_Application_Properties_and_Logout_clears_it()
        {
            // The app's own instance; the separate instance built below sees its changes only
            // through the shared properties store.
            var settings = MobileApp.SettingsService;
            var sessionGuid = Guid.NewGuid();
            var consumerGuid = Guid.NewGuid();

            settings.Login(new ConsumerSession
            {
                ConsumerSessionGUID = sessionGuid,
                Consumer = new Consumer { ID = 42, GUID = consumerGuid, Identifier = "ann@example.org", Name = "Ann Lee", Email = "ann@example.org", Mobile = "5550100" }
            });
            // Set after Login, so the test also checks that Logout clears them.
            settings.Password = "encrypted-pin";
            settings.AccessToken = "token";

            var properties = Application.Current.Properties;
            Assert.Equal(true, properties["id_isloggedin"]);
            Assert.Equal(42, properties["id_userid"]);
            // The session GUID is stored in uppercase.
            Assert.Equal(sessionGuid.ToString().ToUpper(), properties["id_loyaltymembersessionguid"]);
            // Checked with Contains because the tags string may hold more than the consumer GUID.
            Assert.Contains(consumerGuid.ToString(), (string)properties["id_AzureNotificationTags"]);
            // Another instance, as after a restart, reads the same session.
            var restarted = new SettingsService();
            Assert.True(restarted.IsLoggedIn);
            Assert.Equal("Ann Lee", restarted.Name);

            settings.Logout();

            // Read through the second instance, so it shows Logout cleared the stored properties
            // and not just the first instance's values.
            Assert.False(restarted.IsLoggedIn);
            Assert.Equal(0, restarted.ConsumerID);
            // Cleared values read back as empty strings and 0, not null.
            Assert.Equal("", restarted.ConsumerGUID);
            Assert.Equal("", restarted.ConsumerSessionGUID);
            Assert.Equal("", restarted.Password);
            Assert.Equal("", restarted.AccessToken);
            Assert.Equal("", restarted.Name);
            Assert.Equal("", restarted.Identifier);
        }

        [Fact]
        public void SetGuestUser_drops_the_account_but_keeps_the_contact_details()
        {
            var settings = MobileApp.SettingsService;
            settings.SetConsumer(new Consumer { ID = 7, GUID = Guid.NewGuid(), Name = "Bo", Email = "bo@example.org" });
            settings.Password = "encrypted-pin";

            settings.SetGuestUser();

            // The ID, GUID and encrypted PIN are reset while the name set by SetConsumer survives.
            Assert.True(settings.IsGuestUser);
            Assert.Equal(0, settings.ConsumerID);
            Assert.Equal("", settings.ConsumerGUID);
            Assert.Equal("", settings.Password);
            Assert.Equal("Bo", settings.Name);
        }
    }
}
