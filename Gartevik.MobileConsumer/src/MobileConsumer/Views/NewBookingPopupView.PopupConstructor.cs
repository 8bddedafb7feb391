/*
 * Builds a partial page class: the constructor loads its compiled XAML layout, and an override
 * answers a background-tap query with a fixed value.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.Models;
using Xamanimation;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.Services;
using Gartevik.Shared.Controls.Stacklayout;
namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewBookingPopupView : ContentPageBase
    {
        public NewBookingPopupView()
        {
            // Builds the visual tree from the compiled markup, so named XAML elements are usable
            // only after this call.
            InitializeComponent();
        }

        protected override bool OnBackgroundClicked()
        {
            // Returns true on every background tap; the base class decides what that value
            // triggers.
            return true;
        }
    }
}
