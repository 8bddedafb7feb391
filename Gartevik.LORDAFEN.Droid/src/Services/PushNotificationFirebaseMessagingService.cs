/*
 * Receives Firebase Cloud Messaging events for the app. A new token is stored on the device
 * installation service, and then a registration refresh runs in the background. An incoming
 * message's data map is copied into an AndroidNotification. SendNotification turns that into a
 * system notification, and tapping it reopens MainActivity with the message's identifiers as
 * string extras. The three dependencies are resolved lazily on first use and cached in fields, so
 * the service needs no constructor arguments.
 */
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Firebase.Messaging;
using Android.Util;
using System.Collections.Generic;
using System.Linq;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Core.Exceptions;
using System;

namespace Gartevik.LORDAFEN.Droid.Services
{
    /// <summary>
    /// Exported = false keeps other apps from starting the service, and the messaging-event intent
    /// filter is how Firebase delivers tokens and messages to it.
    /// </summary>
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushNotificationFirebaseMessagingService : FirebaseMessagingService
    {
        // These backing fields stay null until the matching property below is first read.
        private IPushNotificationActionService _notificationActionService;
        private IAzureNotificationDeviceInstallationService _notificationRegistrationService;
        private IDeviceInstallationService _deviceInstallationService;

        // Each property resolves on its first read through ??, so later reads return the cached
        // instance. The first two come from ViewModelLocator and the third from ServiceContainer.
        private IPushNotificationActionService NotificationActionService => 
            _notificationActionService ?? (_notificationActionService = ViewModelLocator.Resolve<IPushNotificationActionService>());

        private IAzureNotificationDeviceInstallationService NotificationRegistrationService => 
            _notificationRegistrationService ?? (_notificationRegistrationService = ViewModelLocator.Resolve<IAzureNotificationDeviceInstallationService>());

        private IDeviceInstallationService DeviceInstallationService =>
            _deviceInstallationService ?? (_deviceInstallationService = MobileConsumer.Services.ServiceContainer.Resolve<IDeviceInstallationService>());

        /// <summary>
        /// Callback called when a new token is generated.
        /// This is where you can send the token to your application server.
        /// </summary> 
        /// <param name="token">The new token.</param>
        public override void OnNewToken(string token)
        {
            // The token is stored before the refresh starts. DeviceInstallationService in this
            // project builds its installation from Token and throws when it is blank.
            DeviceInstallationService.Token = token;

            /**
             * register this device to Notification Hub
             */
            NotificationRegistrationService.RefreshRegistrationAsync().ContinueWith(task =>
            {
                // The refresh is not awaited, so a fault rethrown here faults only the
                // continuation's task and never reaches the caller of OnNewToken.
                if (task.IsFaulted)
                {
                    throw task.Exception;
                }
            });
        }

        /// <summary>
        /// Called when message is received.
        /// </summary>
        /// <param name="message">The received message.</param>
        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                Android.Util.Log.Debug("AzureNotification", "From: " + message.From);

                // Mapping fills in this object field by field, so whatever was set before a
                // failure is kept.
                var notification = new AndroidNotification();

                try
                {
                    // For a missing key, FirstOrDefault yields a default pair whose Value is null,
                    // so every absent field reads as null.
                    List<KeyValuePair<string, string>> messageData = message.Data.ToList();

                    /**
                     * Map notification data received
                     */
                    string id = messageData.Where(x => x.Key.Equals("id")).FirstOrDefault().Value;
                    string guid = messageData.Where(x => x.Key.Equals("guid")).FirstOrDefault().Value;
                    string body = messageData.Where(x => x.Key.Equals("body")).FirstOrDefault().Value;
                    string title = messageData.Where(x => x.Key.Equals("title")).FirstOrDefault().Value;
                    string tag = messageData.Where(x => x.Key.Equals("tag")).FirstOrDefault().Value;
                    string objectID = messageData.Where(x => x.Key.Equals("objectID")).FirstOrDefault().Value;
                    string itemID = messageData.Where(x => x.Key.Equals("itemID")).FirstOrDefault().Value;
                    string itemGUID = messageData.Where(x => x.Key.Equals("itemGUID")).FirstOrDefault().Value;
                    string systemTransactionTypeID = messageData.Where(x => x.Key.Equals("systemTransactionTypeID")).FirstOrDefault().Value;
                    string channelId = messageData.Where(x => x.Key.Equals("channelId")).FirstOrDefault().Value;

                    if (id != null && id.Length > 0)
                    {
                        // int.Parse throws on non-numeric text, and the empty catch below then
                        // ends the mapping. For example, an id of "x7" leaves Id at 0 and Title
                        // still empty.
                        notification.Id = int.Parse(id);
                    }

                    // These are overwritten even when their keys are missing, which makes them
                    // null. The checks below treat null and empty alike.
                    notification.Title = title;
                    notification.Body = body;
                    notification.Tag = tag;

                    // GUIDs use TryParse, so a malformed value only leaves the property null
                    // instead of ending the mapping.
                    if (guid != null && guid.Length > 0 && Guid.TryParse(guid, out Guid outputGuid))
                    {
                        notification.GUID = outputGuid;
                    }

                    if (objectID != null && objectID.Length > 0)
                    {
                        notification.ObjectID = int.Parse(objectID);
                    }

                    if (itemID != null && itemID.Length > 0)
                    {
                        notification.ItemID = int.Parse(itemID);
                    }

                    if (itemGUID != null && itemGUID.Length > 0 && Guid.TryParse(itemGUID, out Guid outputItemGuid))
                    {
                        notification.ItemGUID = outputItemGuid;
                    }

                    if (systemTransactionTypeID != null && systemTransactionTypeID.Length > 0)
                    {
                        notification.SystemTransactionTypeID = int.Parse(systemTransactionTypeID);
                    }
                    
                    notification.ChannelID = channelId;
                }
                catch { }

                // If mapping stopped before Body was assigned, Body is still empty and the else
                // branch runs. That branch shows the first value of the data map as the body, with
                // Id 0 and an empty title.
                if (notification.Body != null && notification.Body.Length > 0)
                {
                    /**
                     * Received a notification message with a body, we can display the notification
                     * so the users knows what happened
                     */
                    Android.Util.Log.Debug("AzureNotification", "Notification Message Body: " + notification.Body);

                    SendNotification(notification);
                }
                else
                {
                    /**
                     * Did not receive a body, could be custom handled silent push notification
                     * An implementation will be necessary on the mobile app to silently handle the push
                     */
                    SendNotification(new AndroidNotification { Body = message.Data.Values.First() });
                }

            }
            catch (Exception ex)
            {
                // Any failure here, including First on an empty data map, is passed to
                // ExceptionHandler instead of leaving the callback.
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Creates and shows a Notification containing the received FCM message.
        /// </summary>
        /// <param name="notification">The notification data received.</param>
        void SendNotification(AndroidNotification notification)
        {

            try
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.PutExtra("id", notification.Id.ToString());
                intent.PutExtra("tag", notification.Tag?.ToString() ?? string.Empty);
                // GUID is always added; a null Guid? gives an empty string from ToString.
                intent.PutExtra("guid", notification.GUID.ToString());

                // The optional identifiers are added only when present, so the receiving activity
                // must treat those extras as possibly absent.
                if (notification.ItemID != null)
                {
                    intent.PutExtra("itemID", notification.ItemID.ToString());
                }

                if (notification.ItemGUID != null)
                {
                    intent.PutExtra("itemGUID", notification.ItemGUID.ToString());
                }

                if (notification.SystemTransactionTypeID != null)
                {
                    intent.PutExtra("systemTransactionTypeID", notification.SystemTransactionTypeID.ToString());
                }

                //clears the back stack
                intent.AddFlags(ActivityFlags.ClearTop);
                // From API 31 (S) a PendingIntent must declare its mutability, so Immutable is
                // added there. UpdateCurrent replaces the extras of an existing matching pending
                // intent.
                var pendingIntentFlags = Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.S ? PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent : PendingIntentFlags.UpdateCurrent;

                // Id is the request code. Two notifications with Id 5 therefore share one pending
                // intent, and the later message's extras win.
                PendingIntent pendingIntent = PendingIntent.GetActivity(this, notification.Id, intent, pendingIntentFlags);

                var manager = (NotificationManager)GetSystemService(NotificationService);

                // ChannelID comes from the payload and may be null. The lookup below overrides it
                // when the "gartevik-bookingalerts" channel exists.
                var notificationBuilder = new Notification.Builder(this, notification.ChannelID)
                    .SetSmallIcon(Resource.Drawable.notification_logo)
                    .SetColor(GetColor(Resource.Color.primaryColor))
                    .SetContentTitle(notification.Title)
                    .SetContentText(notification.Body)
                    .SetStyle(new Notification.BigTextStyle()
                    .SetBigContentTitle(notification.Title)
                    .BigText(notification.Body))
                    .SetAutoCancel(true)
                    .SetContentIntent(pendingIntent)
                    .SetShowWhen(true);


                // Notification channels exist only from API 26 (O), so below that the lookup is
                // skipped.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    var notificationChannel = manager.GetNotificationChannel(MainActivity.NotificationChannelID);
                    // If that channel has not been created, the builder keeps the ChannelID from
                    // the payload.
                    if (notificationChannel != null)
                    {
                        notificationBuilder.SetChannelId(notificationChannel.Id);
                    }

                }

                // Tag and Id together identify the notification, so a later message with the same
                // pair replaces this one instead of adding another.
                manager.Notify(notification.Tag, notification.Id, notificationBuilder.Build());

            }
            catch (Exception ex)
            {
                // Failures while building or posting are logged here, and the message is then
                // dropped without any notification shown.
                ExceptionHandler.HandleException(ex);
            }
        }

    }
}
