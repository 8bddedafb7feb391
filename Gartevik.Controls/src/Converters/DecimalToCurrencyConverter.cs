using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gartevik.Controls.Converters
{
    /// <summary>
    /// An amount with group separators and two decimals, e.g. 1234.5 gives "1,234.50"; the
    /// currency symbol is shown beside it by the page. Null gives empty text.
    /// </summary>
    public class DecimalToCurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString("N2", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (decimal.TryParse(value as string, NumberStyles.Number, culture, out var amount))
            {
                return amount;
            }
            return null;
        }
    }
}
