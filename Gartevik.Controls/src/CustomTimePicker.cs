using Xamarin.Forms;

namespace Gartevik.Controls
{
    /// <summary>
    /// The app's time picker; all of its behaviour comes from TimePicker.
    /// </summary>
    public class CustomTimePicker : TimePicker
    {
    }
}
