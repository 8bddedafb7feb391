using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;
using Gartevik.Controls;
using Xamarin.CommunityToolkit.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Shared.Entities;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.Views.Controls;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.Converters;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Gartevik.MobileConsumer.Extensions;
using Gartevik.Shared.Extensions;
using Xamarin.Forms.Xaml.Diagnostics;
using xamforms.controls.calendar.Enums;
using xamforms.controls.calendar.Controls;
using Gartevik.MobileConsumer.Strings;

namespace Gartevik.MobileConsumer.Views
{
    public partial class NewBookingView : ContentPageBase
    {
    }
}
