using Xamarin.Forms;

namespace Gartevik.Controls
{
    /// <summary>
    /// Base of the app's pickers (CustomIntPicker); all of its behaviour comes from Picker.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
