using Xamarin.Forms;

namespace Gartevik.Controls
{
    /// <summary>
    /// The app's switch; all of its behaviour comes from Switch.
    /// </summary>
    public class CustomSwitch : Switch
    {
    }
}
