// Stand-in for Android.App.Notification (with its Builder and styles), NotificationChannel and
// NotificationManager of Mono.Android: notifications are kept in the device's list as they are
// posted, so they can be shown and tapped (ActivityHost.Notifications, ActivityHost.OpenNotification).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    /// <summary>
    /// A notification as it was built.
    /// </summary>
    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public int SmallIcon { get; private set; }
        public int Color { get; private set; }
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }
        public Style NotificationStyle { get; private set; }
        public bool AutoCancel { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        public bool ShowWhen { get; private set; }
        public DateTime When { get; private set; }

        /// <summary>
        /// Builds a notification for a channel.
        /// </summary>
        public class Builder
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) { _notification.SmallIcon = icon; return this; }
            public Builder SetColor(int argb) { _notification.Color = argb; return this; }
            public Builder SetContentTitle(string title) { _notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _notification.ContentText = text; return this; }
            public Builder SetStyle(Style style) { _notification.NotificationStyle = style; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            public Builder SetShowWhen(bool show) { _notification.ShowWhen = show; return this; }
            public Builder SetChannelId(string channelId) { _notification.ChannelId = channelId; return this; }

            public Notification Build()
            {
                var built = (Notification)_notification.MemberwiseClone();
                built.When = DateTime.Now;
                return built;
            }
        }

        /// <summary>
        /// How an expanded notification looks.
        /// </summary>
        public abstract class Style : Java.Lang.Object
        {
        }

        /// <summary>
        /// An expanded notification with a long text.
        /// </summary>
        public class BigTextStyle : Style
        {
            public string BigContentTitle { get; private set; }
            public string Text { get; private set; }

            public BigTextStyle SetBigContentTitle(string title) { BigContentTitle = title; return this; }
            public BigTextStyle BigText(string text) { Text = text; return this; }
        }
    }

    public enum NotificationImportance
    {
        Low = 2,
        Default = 3,
        High = 4,
    }

    /// <summary>
    /// A channel the app posts notifications in.
    /// </summary>
    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    /// <summary>
    /// A notification on show: its tag and id and what was built.
    /// </summary>
    public class PostedNotification
    {
        internal PostedNotification(string tag, int id, Notification notification)
        {
            Tag = tag;
            Id = id;
            Notification = notification;
        }

        public string Tag { get; }
        public int Id { get; }
        public Notification Notification { get; }
    }

    /// <summary>
    /// The notification system service.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();
        readonly List<PostedNotification> _posted = new List<PostedNotification>();

        /// <summary>
        /// The notifications on show, oldest first.
        /// </summary>
        internal IReadOnlyList<PostedNotification> Posted
        {
            get { lock (_posted) { return _posted.ToList(); } }
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                // As on Android, creating a channel that exists keeps the first one.
                if (!_channels.ContainsKey(channel.Id))
                {
                    _channels[channel.Id] = channel;
                }
            }
        }

        /// <summary>
        /// The channel with that id, or null.
        /// </summary>
        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels)
            {
                return channelId != null && _channels.TryGetValue(channelId, out var channel) ? channel : null;
            }
        }

        /// <summary>
        /// Shows a notification; one with the same tag and id is replaced. From Android 8 a
        /// notification whose channel does not exist is not shown.
        /// </summary>
        public void Notify(string tag, int id, Notification notification)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && GetNotificationChannel(notification.ChannelId) == null)
            {
                Android.Util.Log.Warn("NotificationService", "No Channel found for channelId=" + notification.ChannelId + ": notification not posted");
                return;
            }

            lock (_posted)
            {
                _posted.RemoveAll(p => p.Tag == tag && p.Id == id);
                _posted.Add(new PostedNotification(tag, id, notification));
            }
        }

        public void Cancel(string tag, int id)
        {
            lock (_posted)
            {
                _posted.RemoveAll(p => p.Tag == tag && p.Id == id);
            }
        }

        internal void Clear()
        {
            lock (_posted) { _posted.Clear(); }
            lock (_channels) { _channels.Clear(); }
        }
    }
}
