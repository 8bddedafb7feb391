namespace Gartevik.MobileConsumer.Views
{
    using Gartevik.Core.Base;
    using Gartevik.Core.Components;
    using Gartevik.Core.Extensions;
    using Gartevik.MobileConsumer.Components;
    using Gartevik.MobileConsumer.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeBackendView : ContentPageBase
    {
    }
}
