using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gartevik.Controls.Converters
{
    /// <summary>
    /// Turns a scroll position into a parallax offset. The parameter is
    /// "factor;minimum;maximum;invert;offset": the position is held within minimum..maximum,
    /// counted back from the maximum when invert is true, multiplied by factor, and offset is
    /// added. "-5;0;50;false;0" moves a header up five units per unit scrolled, for the first 50.
    /// </summary>
    public class ScrollValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var position = value == null ? 0d : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (parameter == null)
            {
                return position;
            }
            var parts = parameter.ToString().Split(';');

            var factor = double.Parse(parts[0], CultureInfo.InvariantCulture);
            var minimum = double.Parse(parts[1], CultureInfo.InvariantCulture);
            var maximum = double.Parse(parts[2], CultureInfo.InvariantCulture);
            var invert = bool.Parse(parts[3]);
            var offset = double.Parse(parts[4], CultureInfo.InvariantCulture);

            position = Math.Min(Math.Max(position, minimum), maximum);
            if (invert)
            {
                position = maximum - position;
            }
            return position * factor + offset;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
