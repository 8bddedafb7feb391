using System;
using System.Globalization;
using Gartevik.Core.Helpers;
using Xamarin.Forms;

namespace Gartevik.Controls.Converters
{
    /// <summary>
    /// When a post, notification or event happens, in local time: "Today 14:30" for today, else
    /// "05 Mar 2021 14:30". With parameter "1" the time is left out. Null gives empty text.
    /// </summary>
    public class EventsDateTimeOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime local;
            if (value is DateTimeOffset offset)
            {
                local = offset.ToLocalTime().DateTime;
            }
            else if (value is DateTime dateTime)
            {
                local = dateTime;
            }
            else
            {
                return string.Empty;
            }

            var dateOnly = parameter?.ToString() == "1";
            var day = local.Date == DateTime.Today ? Translator.Translate("Today") : local.ToString("dd MMM yyyy", culture);
            return dateOnly ? day : day + " " + local.ToString("HH:mm", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
