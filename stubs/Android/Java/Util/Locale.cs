// Stand-in for Java.Util.Locale of Mono.Android: the device's locale is this process's current
// culture, written as Java writes it ("en_US").
using System.Globalization;

namespace Java.Util
{
    /// <summary>
    /// A language and region, as Java names them.
    /// </summary>
    public class Locale : Java.Lang.Object
    {
        readonly string _name;

        Locale(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The device's locale, taken from the current culture.
        /// </summary>
        public static Locale Default
        {
            get
            {
                // A process with no culture set runs as a device left at its factory locale, en_US.
                var name = CultureInfo.CurrentCulture.Name;
                var parts = (name.Length == 0 ? "en-US" : name).Split('-');
                // Java keeps the old ISO codes for Hebrew, Yiddish and Indonesian.
                switch (parts[0])
                {
                    case "he": parts[0] = "iw"; break;
                    case "yi": parts[0] = "ji"; break;
                    case "id": parts[0] = "in"; break;
                }
                return new Locale(string.Join("_", parts));
            }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
