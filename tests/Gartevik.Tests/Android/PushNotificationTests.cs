/*
 * Drives the Android app from its launcher activity on the headless host. Each test starts with
 * MainActivity launched, hands Firebase data messages to the app, and then checks or taps the
 * notifications it posts. Dispose resets the host and registers the shared platform services again
 * in place of the ones the launch replaced. Without that, later tests in the collection would get
 * this app's database path, culture and push-enabled device installation service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Gartevik.LORDAFEN.Droid;
using Gartevik.LORDAFEN.Droid.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Core.Database;
using Gartevik.Core.Models;
using Gartevik.Core.Services;
using Xamarin.Forms;
using Xunit;

namespace Gartevik.Tests.Android
{
    /// <summary>
    /// Push (job 28) on the Android stand-in: the app launched from its launcher activity, a
    /// Firebase message given to the app's messaging service, the notification it posts tapped.
    /// </summary>
    [Collection(HeadlessPlatformCollection.Name)]
    public class PushNotificationTests : IDisposable
    {
        /// <summary>
        /// A new pair is made for each test, because xUnit builds a new instance for every fact, so
        /// a handled notification can only match the message this test sent.
        /// </summary>
        private readonly Guid _guid = Guid.NewGuid();
        private readonly Guid _itemGuid = Guid.NewGuid();

        public PushNotificationTests()
        {
            // The reset comes first so that activities or notifications left by an earlier test
            // cannot break the Single() and Empty checks.
            ActivityHost.Reset();
            ActivityHost.StartLauncher(typeof(MainActivity).Assembly);
        }

        /// <summary>
        /// The app closed, and the other tests' platform services back in place of the ones
        /// MainActivity registers: their database folder and language, and no push token (so a
        /// sign-in there sends no device installation).
        /// </summary>
        public void Dispose()
        {
            ActivityHost.Reset();
            // Cleared so the App that MainActivity created is not taken as the running application
            // by later tests.
            Xamarin.Forms.Application.Current = null;
            DependencyService.Register<IDatabasePathService, TestDatabasePathService>();
            DependencyService.Register<ILocalizeCulture, TestLocalizeCulture>();
            ServiceContainer.Register<IDeviceInstallationService>(() => new DeviceInstallationService());
        }

        /// <summary>
        /// Every value is a string, as in a Firebase data message; AssertIsTheMessage then checks
        /// that itemID "5", systemTransactionTypeID "1" and both guids come back as typed fields.
        /// </summary>
        private Dictionary<string, string> Message(string tag) => new Dictionary<string, string>
        {
            { "id", "7" }, { "guid", _guid.ToString() }, { "title", "Booking confirmed" }, { "body", "See you at 10:00" },
            { "tag", tag }, { "itemID", "5" }, { "itemGUID", _itemGuid.ToString() }, { "systemTransactionTypeID", "1" },
        };

        private void AssertIsTheMessage(MobileNotification notification)
        {
            Assert.Equal(_guid, notification.GUID);
            Assert.Equal(5, notification.ItemID);
            Assert.Equal(_itemGuid, notification.ItemGUID);
            Assert.Equal(1, notification.SystemTransactionTypeID);
        }

        [Fact]
        public void Launch_opens_MainActivity_with_the_App_and_a_device_installation_for_push()
        {
            // Runs the queued main-thread work, so that the launch has created the App and
            // registered its services before the asserts read them.
            ActivityHost.PumpMainThread();

            Assert.IsType<MainActivity>(ActivityHost.Activities.Single());
            Assert.IsType<Gartevik.MobileConsumer.App>(Xamarin.Forms.Application.Current);
            // The "consumer" tag passed here is expected back as the installation's only tag.
            var installation = ServiceContainer.Resolve<IDeviceInstallationService>().GetDeviceInstallation("consumer");
            Assert.Equal("fcm", installation.Platform);
            Assert.False(string.IsNullOrEmpty(installation.PushChannel));
            Assert.False(string.IsNullOrEmpty(installation.InstallationId));
            Assert.Equal(new[] { "consumer" }, installation.Tags);
        }

        [Fact]
        public void A_tapped_notification_reaches_the_running_App_as_its_alert()
        {
            var activity = ActivityHost.TopActivity;
            MobileNotification triggered = null;
            EventHandler<MobileNotification> handler = (sender, notification) => triggered = notification;
            var actions = ViewModelLocator.Resolve<IPushNotificationActionService>();
            actions.ActionTriggered += handler;
            try
            {
                // Delivery posts one notification, keyed by the message's tag "booking" and its id
                // field 7.
                ActivityHost.DeliverFirebaseMessage(Message("booking"));
                var posted = ActivityHost.Notifications.Single();
                Assert.Equal(("booking", 7), (posted.Tag, posted.Id));
                Assert.Equal(MainActivity.NotificationChannelID, posted.Notification.ChannelId);
                Assert.Equal(("Booking confirmed", "See you at 10:00"), (posted.Notification.ContentTitle, posted.Notification.ContentText));

                // With the app running, the tap goes back to the same activity, which raises
                // ActionTriggered with the parsed message and clears the posted notification.
                ActivityHost.OpenNotification(posted);
                ActivityHost.PumpMainThread();

                AssertIsTheMessage(triggered);
                Assert.Same(activity, ActivityHost.Activities.Single());
                Assert.Empty(ActivityHost.Notifications);
            }
            finally
            {
                // Unhooked so that the resolved action service does not keep calling this test's
                // handler later.
                actions.ActionTriggered -= handler;
            }
        }

        [Fact]
        public void A_notification_tapped_with_the_app_closed_is_handed_to_the_App_and_a_launch_hands_none()
        {
            try
            {
                ActivityHost.DeliverFirebaseMessage(Message("booking"));
                var posted = ActivityHost.Notifications.Single();
                // The posted notification is still held in a local; Reset closes the app, so the
                // tap below has to start a new MainActivity.
                ActivityHost.Reset();

                ActivityHost.OpenNotification(posted);
                ActivityHost.PumpMainThread();

                Assert.IsType<MainActivity>(ActivityHost.Activities.Single());
                // With no App running before the tap, the parsed message is expected in the App's
                // static field, for the App to act on after start-up.
                AssertIsTheMessage(Gartevik.MobileConsumer.App._mobileNotification);

                ActivityHost.Reset();
                // A plain launch must leave that field empty, so an old notification is not
                // handled again.
                ActivityHost.StartLauncher(typeof(MainActivity).Assembly);
                Assert.Null(Gartevik.MobileConsumer.App._mobileNotification);
            }
            finally
            {
                // The field is static and shared across tests, so it is cleared even when an
                // assert fails.
                Gartevik.MobileConsumer.App._mobileNotification = null;
            }
        }

        [Fact]
        public void A_message_without_a_body_shows_its_first_value_and_one_without_a_tag_is_shown_too()
        {
            ActivityHost.DeliverFirebaseMessage(new Dictionary<string, string> { { "title", "Silent update" }, { "tag", "silent" } });
            ActivityHost.DeliverFirebaseMessage(new Dictionary<string, string> { { "id", "8" }, { "body", "Untagged" } });

            // Expected in delivery order: with no body, the text is the first value (the title),
            // and a missing id is posted as 0.
            Assert.Equal(new[] { ("", 0, "Silent update"), ((string)null, 8, "Untagged") },
                ActivityHost.Notifications.Select(posted => (posted.Tag, posted.Id, posted.Notification.ContentText)));
        }
    }
}
