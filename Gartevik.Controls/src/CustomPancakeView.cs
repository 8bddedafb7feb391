/*
 * Subclass of PancakeView whose constructor adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace Gartevik.Controls
{
    public class CustomPancakeView : Xamarin.Forms.PancakeView.PancakeView
    {
        public CustomPancakeView()
        {

        }
    }
}
