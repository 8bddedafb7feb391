using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gartevik.Controls.Converters
{
    /// <summary>
    /// A date and time (DateTimeOffset or DateTime) in local time, in the form the parameter
    /// chooses: none gives day, date and time ("Fri 05 Mar 2021 14:30"), "1" the date
    /// ("05 Mar 2021"), "3" day, date and time without the year ("Fri 05 Mar 14:30"), "4" the time
    /// ("14:30"). Null gives empty text.
    /// </summary>
    public class DateTimeOffsetConverter : IValueConverter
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

            switch (parameter?.ToString())
            {
                case "1":
                    return local.ToString("dd MMM yyyy", culture);
                case "3":
                    return local.ToString("ddd dd MMM HH:mm", culture);
                case "4":
                    return local.ToString("HH:mm", culture);
                default:
                    return local.ToString("ddd dd MMM yyyy HH:mm", culture);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
