using System;
using System.Globalization;
using Gartevik.Core.Extensions;
using Xamarin.Forms;

namespace Gartevik.Controls.Converters
{
    /// <summary>
    /// A name as its initials for an avatar, at most two letters: "Anna Maria Berg" gives "AM".
    /// </summary>
    public class TextToInitialConverter : IValueConverter
    {
        private const int MaxInitials = 2;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }
            return text.GetInitials(MaxInitials);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
