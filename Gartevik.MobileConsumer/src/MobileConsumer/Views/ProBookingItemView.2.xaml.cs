using Gartevik.Core.Base;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProBookingItemView : ContentPageBase
    {
    }
}
