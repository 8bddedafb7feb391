// Stand-in for Android.Provider.Settings.Secure of Mono.Android: the device's secure settings; the
// Android id is made once for this app's data folder and kept there, as a device keeps it.
using System;
using System.Security.Cryptography;
using Android.App;
using Android.Content;

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            /// <summary>
            /// The 64-bit id of this device for this app, in hex.
            /// </summary>
            public const string AndroidId = "android_id";

            /// <summary>
            /// The setting of that name, or null when the device has no such setting.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                {
                    return null;
                }
                return ActivityHost.GetOrCreateStored(".android_id", () => Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
            }
        }
    }
}
