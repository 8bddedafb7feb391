using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Core.Exceptions;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingDetailView : ContentPageBase
    {
        public BookingDetailView()
        {
            // Any failure here, including XAML inflation, goes to the central handler so page
            // construction never throws; the page may then show with some elements missing.
            try
            {
                InitializeComponent();
                // Shell reads these attached properties for this page only, so other pages keep
                // their bars.
                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

    }
}
