using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Core.Base;
using Gartevik.Shared.DataModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Controls.Enums;
using Clutch.Calendar.Enums;
using Gartevik.MobileConsumer.PogToRefactor;
using Gartevik.MobileConsumer.Utilities.UserInterface.DynamicForms;
using Gartevik.Controls.Style;
using Gartevik.Core.ExtensionMethods;
using Gartevik.Controls.CustomControls;
using Xamarin.Essentials;
using Gartevik.MobileConsumer.Utilities.UserInterface.Calendar;
using Gartevik.Controls.CustomControls.PopupPages.Calendar;
using Gartevik.Core.Enums;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TenantOutletView : ContentPageBase
    {
    }
}
