/*
 * Turns a collection, a sequence or a plain number into whether its count reaches a minimum, for
 * bindings that show or enable a view only when there are enough items.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Gartevik.Controls.Converters
{
    /// <summary>
    /// True when a collection holds at least as many items as the parameter says (1 when no
    /// parameter is given); null gives false.
    /// </summary>
    public class CountToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var minimum = 1;
            if (parameter != null)
            {
                // The parameter is read with the invariant culture, so "2" means two. Text that is
                // not a number throws instead of falling back to 1.
                minimum = System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
            }

            int count = 0;
            // A collection gives its Count without being walked. Other sequences are counted item
            // by item, so a string is counted by its characters.
            if (value is ICollection collection)
            {
                count = collection.Count;
            }
            else if (value is IEnumerable enumerable)
            {
                foreach (var item in enumerable)
                {
                    count++;
                }
            }
            else if (value != null)
            {
                // A number counts as itself: a value of 3 with parameter "2" gives true.
                count = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }

            // For example, an empty list with no parameter gives 0 >= 1, which is false.
            return count >= minimum;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
