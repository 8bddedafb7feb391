/*
 * Shows a TimeSpan as hours and minutes, and parses typed text back to a TimeSpan, giving null
 * when the text cannot be parsed.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gartevik.Controls.Converters
{
    /// <summary>
    /// A time of day as "HH:mm", e.g. 09:30; null gives empty text.
    /// </summary>
    public class TimeSpanConverter : IValueConverter
    {
        /// <summary>
        /// Custom TimeSpan formats need the colon escaped. "hh" is only the hours part, so 1.02:30
        /// (one day, two and a half hours) shows as "02:30".
        /// </summary>
        private const string Format = "hh\\:mm";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan time)
            {
                return time.ToString(Format, CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (TimeSpan.TryParse(value as string, CultureInfo.InvariantCulture, out var time))
            {
                return time;
            }
            return null;
        }
    }
}
