// Stand-in for Firebase.Messaging (Xamarin.Firebase.Messaging): the app's messaging service, the
// messages it receives and the registration token. The token is made once for the app's data folder
// and kept there; when it is new, the app's messaging service is told (OnNewToken), as Firebase does.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Android.App;

namespace Firebase.Messaging
{
    /// <summary>
    /// A data message from Firebase.
    /// </summary>
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(string from, IDictionary<string, string> data)
        {
            From = from;
            Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
        }

        public string From { get; }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>
    /// The app's service that receives Firebase messages and token changes.
    /// </summary>
    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    /// <summary>
    /// This installation's Firebase messaging.
    /// </summary>
    public class FirebaseMessaging : Java.Lang.Object
    {
        const string TokenFile = ".firebase_token";

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>
        /// The registration token, whose result is a Java string.
        /// </summary>
        public Android.Gms.Tasks.Task GetToken()
        {
            return new Android.Gms.Tasks.Task(() =>
            {
                var created = false;
                var token = ActivityHost.GetOrCreateStored(TokenFile, () =>
                {
                    created = true;
                    return Convert.ToBase64String(RandomNumberGenerator.GetBytes(48)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
                });
                if (created)
                {
                    ActivityHost.DeliverNewToken(token);
                }
                return new Java.Lang.String(token);
            });
        }
    }
}
