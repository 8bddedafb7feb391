using FFImageLoading.Forms;
using Gartevik.MobileConsumer.Manager;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.MobileConsumer.Views.Modal;
using Gartevik.Shared.Base;
using Gartevik.Shared.Logic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : Core.Base.ContentPageBase
    {
    }
}
