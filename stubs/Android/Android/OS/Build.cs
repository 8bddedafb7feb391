// Stand-in for Android.OS.Build and BuildVersionCodes of Mono.Android: this device runs Android 13.
namespace Android.OS
{
    /// <summary>
    /// Android API levels.
    /// </summary>
    public enum BuildVersionCodes
    {
        M = 23,
        O = 26,
        S = 31,
        Tiramisu = 33,
    }

    /// <summary>
    /// Facts about the device's build.
    /// </summary>
    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The API level of the running system.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}
