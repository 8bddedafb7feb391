namespace Gartevik.MobileConsumer.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class HomeView : Gartevik.Core.Base.ContentPageBase
    {
    }
}
