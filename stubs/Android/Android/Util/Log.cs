// Stand-in for Android.Util.Log and DisplayMetrics of Mono.Android: log lines go to standard error,
// as logcat would take them.
using System;

namespace Android.Util
{
    /// <summary>
    /// The device log.
    /// </summary>
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            return Write("D", tag, msg);
        }

        public static int Warn(string tag, string msg)
        {
            return Write("W", tag, msg);
        }

        static int Write(string level, string tag, string msg)
        {
            var line = level + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }

    /// <summary>
    /// The size and density of the screen.
    /// </summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Pixels a density-independent pixel.
        /// </summary>
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}
