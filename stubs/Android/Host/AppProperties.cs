// Part of the Android stand-in, for the device start (stubs/AndroidDevice): reads and writes the
// app's stored Application.Properties through the headless platform's own property store, as a
// device's settings screen would, before the app runs.
using System.Collections.Generic;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The Application.Properties kept in the app's data folder.
    /// </summary>
    public static class AppProperties
    {
        /// <summary>
        /// The stored properties (empty when none are stored).
        /// </summary>
        public static IDictionary<string, object> Read()
        {
            return new HeadlessDeserializer().DeserializePropertiesAsync().Result ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Stores <paramref name="properties"/> in place of what is stored.
        /// </summary>
        public static void Write(IDictionary<string, object> properties)
        {
            new HeadlessDeserializer().SerializePropertiesAsync(properties).Wait();
        }
    }
}
