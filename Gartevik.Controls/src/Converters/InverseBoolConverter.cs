using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gartevik.Controls.Converters
{
    /// <summary>
    /// True for false and false for true; anything that is not a bool gives false.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && !b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && !b;
        }
    }
}
